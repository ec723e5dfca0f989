/*
 * Maps CyOptimizationLevel values to and from the display strings in CyPrjMgmtResource, so a
 * property grid shows those texts instead of enum member names. Sources that are not strings, and
 * targets other than string, go to the standard EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;


namespace NorleNo.Common.ProjMgmt.Common
{
	public class CyOptimizationLevelConverter : EnumConverter
	{
		public CyOptimizationLevelConverter() : base(typeof(CyOptimizationLevel)) {}

		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (!value.GetType().Equals(typeof(string)))
			{
				return base.ConvertFrom(context, culture, value);
			}

			string val = (string)value;
			if (val == CyPrjMgmtResource.OptimizationLevelNone)
			{
				return CyOptimizationLevel.None;
			}
			if (val == CyPrjMgmtResource.OptimizationLevelSize)
			{
				return CyOptimizationLevel.Size;
			}
			if (val == CyPrjMgmtResource.OptimizationLevelSpeed)
			{
				return CyOptimizationLevel.Speed;
			}

			// A string that matches none of the three resource texts yields null; it is not passed
			// to the base converter.
			return null;
		}

		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (!destinationType.Equals(typeof(string)))
			{
				return base.ConvertTo(context, culture, value, destinationType);
			}

			// A value outside None, Speed and Size falls through the switch and yields null.
			CyOptimizationLevel level = (CyOptimizationLevel)value;
			switch (level)
			{
				case CyOptimizationLevel.None:
					return CyPrjMgmtResource.OptimizationLevelNone;
				case CyOptimizationLevel.Speed:
					return CyPrjMgmtResource.OptimizationLevelSpeed;
				case CyOptimizationLevel.Size:
					return CyPrjMgmtResource.OptimizationLevelSize;
			}
			return null;
		}
	}
}
