/*
 * Type converter that accepts only string as a source and offers no target types. Both conversion
 * directions ignore their input and return an empty string, so any value shown or entered through
 * it becomes empty.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace NorleNo.Common.ProjMgmt.Common
{
	public class CyEmptyStringTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType.Equals(typeof(string))) return true;
			return false;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return false;
		}

		public override object ConvertFrom(
		ITypeDescriptorContext context,
		CultureInfo culture,
		object value)
		{
			return String.Empty;
		}

		public override object ConvertTo(
		ITypeDescriptorContext context,
		CultureInfo culture,
		object value,
		Type destinationType)
		{
			return String.Empty;
		}
	}
}
