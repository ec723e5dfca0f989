/*
 * Defines the int8 expression type, whose values are boxed sbytes. Numeric sources are narrowed by
 * casts and enums by casting their Value, while strings are classified by
 * GetExprTypeFromStringValue and then parsed or passed through the chosen type.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;


namespace NorleNo.Common.Base
{
    [Guid("AD3ECBBE-4004-44b1-AAAE-AA575A75094D")]
    [CyTypeMapperAttribute]
    [CySerializable(Version = 1)]
    [DebuggerDisplay("Name={Name}")]
    class CyExprTypeInt8 : CyExprType
    {
        public CyExprTypeInt8(CyExprTypeMgr typeMgr)
            : base(CyExprKind.INT8, NAME, typeMgr)
        {
        }

        protected CyExprTypeInt8(CyArchiver ar) :
            base(ar)
        {
        }

        public override object ConvertValue(bool src) { return (src ? (sbyte)1 : (sbyte)0); }
        public override object ConvertValue(CyExprEnumValue src) { return (sbyte)src.Value; }
        public override object ConvertValue(CyErr src) { ConversionError(src); return null; }
        public override object ConvertValue(double src) { return (sbyte)src; }
        public override object ConvertValue(int src) { return (sbyte)src; }
        public override object ConvertValue(uint src) { return (sbyte)src; }
        public override object ConvertValue(short src) { return (sbyte)src; }
        public override object ConvertValue(ushort src) { return (sbyte)src; }
        /// <summary>
        /// A byte above 127 wraps under unchecked arithmetic, e.g. 200 becomes -56.
        /// </summary>
        public override object ConvertValue(byte src) { return (sbyte)src; }
        public override object ConvertValue(sbyte src) { return src; }
        public override object ConvertValue(string src)
        {
            object ret;
            var dstTypeStr = GetExprTypeFromStringValue(src);
            // Text that classifies to no type converts to a zero sbyte.
            if (dstTypeStr == null)
                ret = (sbyte)0;
            else if (dstTypeStr.IsInt8Type)
            {
                int val;
                CyBasic.ParseIntegerX(src, out val);
                // Parsing goes through int first; narrowing to sbyte either wraps (unchecked, 200
                // becomes -56) or throws under checked arithmetic, where the catch substitutes 0.
                try
                {
                    ret = (sbyte)val;
                }
                catch (System.Exception)
                {
                    ret = (sbyte)0;
                }
            }
            else
            {
                // Other kinds of literal use that type's conversion followed by the base class's
                // object overload.
                var intVal = dstTypeStr.ConvertValue(src);
                ret = base.ConvertValue(intVal);
            }
            return ret;
        }

        public override bool IsOfType(object obj)
        {
            // Only sbyte counts, so an int holding a small value is not of this type.
            return (obj is sbyte);
        }

        public override string GetDefaultValue() { return "0"; }

        public const string NAME = "int8";
    }
}
