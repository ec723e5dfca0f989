/*
 * Defines the uint32 expression type, whose values are boxed uints. Numeric and enum sources are
 * cast to uint, and strings are classified by GetExprTypeFromStringValue before being parsed or
 * converted by the type that classification names.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;


namespace NorleNo.Common.Base
{
    [Guid("691B8765-4F97-44ef-BD15-2D239D08E69F")]
    [CyTypeMapperAttribute]
    [CySerializable(Version = 1)]
    [DebuggerDisplay("Name={Name}")]
    class CyExprTypeUInt32 : CyExprType
    {
        public CyExprTypeUInt32(CyExprTypeMgr typeMgr)
            : base(CyExprKind.UINT32, NAME, typeMgr)
        {
        }

        protected CyExprTypeUInt32(CyArchiver ar) :
            base(ar)
        {
        }

        public override object ConvertValue(bool src) { return (uint)(src ? 1 : 0); }
        public override object ConvertValue(CyExprEnumValue src) { return (uint)src.Value; }
        public override object ConvertValue(CyErr src) { ConversionError(src); return null; }
        public override object ConvertValue(double src) { return (uint)src; }
        /// <summary>
        /// Negative ints wrap under unchecked arithmetic, e.g. -1 becomes 4294967295.
        /// </summary>
        public override object ConvertValue(int src) { return (uint)src; }
        public override object ConvertValue(uint src) { return src; }
        public override object ConvertValue(short src) { return (uint)src; }
        public override object ConvertValue(ushort src) { return (uint)src; }
        public override object ConvertValue(byte src) { return (uint)src; }
        public override object ConvertValue(sbyte src) { return (uint)src; }
        public override object ConvertValue(string src)
        {
            object ret;
            var dstTypeStr = GetExprTypeFromStringValue(src);
            // Unclassified text yields a zero uint.
            if (dstTypeStr == null)
                ret = (uint)0;
            else if (dstTypeStr.IsUInt32Type)
            {
                // Text is parsed into an int and then cast to uint, so a negative parse result
                // wraps like the int overload above; ParseIntegerX's return value is ignored.
                int val;
                CyBasic.ParseIntegerX(src, out val);
                ret = (uint)val;
            }
            else
            {
                // Other kinds go through that type and then the base class's object overload.
                var intVal = dstTypeStr.ConvertValue(src);
                ret = base.ConvertValue(intVal);
            }
            return ret;
        }

        public override bool IsOfType(object obj) { return (obj is uint); }

        public override string GetDefaultValue() { return "0"; }

        public const string NAME = "uint32";
    }
}
