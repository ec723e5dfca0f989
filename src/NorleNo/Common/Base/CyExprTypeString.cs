/*
 * Defines the string expression type. Every non-error source is rendered as text: booleans through
 * CyExprTypeBool.GetBoolStr, enums and numbers through ToString, and strings unchanged; only
 * strings pass IsOfType.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;


namespace NorleNo.Common.Base
{
    [Guid("E12789D1-997E-43a5-8523-55DD70E5B940")]
    [CyTypeMapperAttribute]
    [CySerializable(Version = 1)]
    [DebuggerDisplay("Name={Name}")]
    class CyExprTypeString : CyExprType
    {
        public CyExprTypeString(CyExprTypeMgr typeMgr)
            : base(CyExprKind.STRING, NAME, typeMgr)
        {
        }

        protected CyExprTypeString(CyArchiver ar) :
            base(ar)
        {
        }

        public override object ConvertValue(bool src) { return CyExprTypeBool.GetBoolStr(src); }
        public override object ConvertValue(CyExprEnumValue src) { return src.ToString(); }
        /// <summary>
        /// Errors are reported through ConversionError and give null instead of text.
        /// </summary>
        public override object ConvertValue(CyErr src) { ConversionError(src); return null; }
        /// <summary>
        /// double.ToString with no arguments uses the current culture, so 1.5 may render as "1,5".
        /// </summary>
        public override object ConvertValue(double src) { return src.ToString(); }
        public override object ConvertValue(int src) { return src.ToString(); }
        public override object ConvertValue(uint src) { return src.ToString(); }
        public override object ConvertValue(short src) { return src.ToString(); }
        public override object ConvertValue(ushort src) { return src.ToString(); }
        public override object ConvertValue(byte src) { return src.ToString(); }
        public override object ConvertValue(sbyte src) { return src.ToString(); }
        public override object ConvertValue(string src) { return src; }

        public override bool IsOfType(object obj)
        {
            return (obj is string);
        }

        /// <summary>
        /// The default is the empty string, unlike the numeric types' "0".
        /// </summary>
        public override string GetDefaultValue() { return string.Empty; }

        public const string NAME = "string";
    }
}
