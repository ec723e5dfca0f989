/*
 * Defines the int expression type, whose values are boxed ints. Other numeric kinds are cast to
 * int, enums give their Value as is, and strings are classified by GetExprTypeFromStringValue
 * before being parsed or routed through another type.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;


namespace NorleNo.Common.Base
{
    [Guid("5ABC5A46-9F45-461f-9A8A-30B59947C4B1")]
    [CyTypeMapperAttribute]
    [CySerializable(Version = 1)]
    [DebuggerDisplay("Name={Name}")]
    class CyExprTypeInt : CyExprType
    {
        public CyExprTypeInt(CyExprTypeMgr typeMgr)
            : base(CyExprKind.INT, NAME, typeMgr)
        {
        }

        protected CyExprTypeInt(CyArchiver ar) :
            base(ar)
        {
        }

        public override object ConvertValue(bool src) { return (src ? 1 : 0); }
        public override object ConvertValue(CyExprEnumValue src) { return src.Value; }
        public override object ConvertValue(CyErr src) { ConversionError(src); return null; }
        /// <summary>
        /// The cast truncates toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
        /// </summary>
        public override object ConvertValue(double src) { return (int)src; }
        public override object ConvertValue(int src) { return src; }
        /// <summary>
        /// Under unchecked arithmetic a value above int.MaxValue wraps, e.g. 4294967295 becomes -1.
        /// </summary>
        public override object ConvertValue(uint src) { return (int)src; }
        public override object ConvertValue(short src) { return (int)src; }
        public override object ConvertValue(ushort src) { return (int)src; }
        public override object ConvertValue(byte src) { return (int)src; }
        public override object ConvertValue(sbyte src) { return (int)src; }
        public override object ConvertValue(string src)
        {
            object ret;
            var dstTypeStr = GetExprTypeFromStringValue(src);
            if (dstTypeStr == null)
                ret = 0;
            else if (dstTypeStr.IsIntType)
            {
                int val;
                // The value ParseIntegerX returns is ignored; whatever it leaves in val is boxed
                // as the result.
                CyBasic.ParseIntegerX(src, out val);
                ret = val;
            }
            else
            {
                // Strings of another kind go through that type's own conversion, then the base
                // class's object overload.
                var intVal = dstTypeStr.ConvertValue(src);
                ret = base.ConvertValue(intVal);
            }
            return ret;
        }

        public override bool IsOfType(object obj) { return (obj is int); }

        public override string GetDefaultValue() { return "0"; }

        public const string NAME = "int";
    }
}
