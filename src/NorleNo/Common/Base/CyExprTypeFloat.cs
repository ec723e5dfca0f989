/*
 * Defines the float expression type, whose values are boxed doubles. Numeric and enum sources are
 * widened to double, while strings are first classified by GetExprTypeFromStringValue and then
 * parsed directly or routed through the type that classification picks.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;


namespace NorleNo.Common.Base
{
    [Guid("CD3690F2-9897-4ec9-831E-7614A2D99AE8")]
    [CyTypeMapperAttribute]
    [CySerializable(Version = 1)]
    [DebuggerDisplay("Name={Name}")]
    class CyExprTypeFloat : CyExprType
    {
        public CyExprTypeFloat(CyExprTypeMgr typeMgr)
            : base(CyExprKind.FLOAT, NAME, typeMgr)
        {
        }

        protected CyExprTypeFloat(CyArchiver ar) :
            base(ar)
        {
        }

        /// <summary>
        /// The conditional's type is double, so false yields 0.0 as a double and not an int 0,
        /// which keeps IsOfType true for both results.
        /// </summary>
        public override object ConvertValue(bool src) { return (src ? 1d : 0); }
        public override object ConvertValue(CyExprEnumValue src) { return ConvertValue(src.Value); }
        public override object ConvertValue(CyErr src) { ConversionError(src); return null; }
        public override object ConvertValue(double src) { return src; }
        public override object ConvertValue(int src) { return (double)src; }
        public override object ConvertValue(uint src) { return (double)src; }
        public override object ConvertValue(short src) { return (double)src; }
        public override object ConvertValue(ushort src) { return (double)src; }
        public override object ConvertValue(byte src) { return (double)src; }
        public override object ConvertValue(sbyte src) { return (double)src; }
        public override object ConvertValue(string src)
        {
            object ret;
            // Text that classifies to no type converts to 0.0 rather than failing.
            var dstTypeStr = GetExprTypeFromStringValue(src);
            if (dstTypeStr == null)
                ret = 0d;
            else if (dstTypeStr.IsFloatType)
                ret = CyBasic.ParseDouble(src);
            else
            {
                // For a literal of another kind, that type converts it first and the intermediate
                // value goes to the base class's object overload of ConvertValue.
                var intVal = dstTypeStr.ConvertValue(src);
                ret = base.ConvertValue(intVal);
            }
            return ret;
        }

        public override bool IsOfType(object obj) { return (obj is double); }

        public override string GetDefaultValue() { return "0.0"; }

        public const string NAME = "float";
    }
}
