/*
 * Defines the error expression type, whose values are CyErr objects. Converting any bool, enum or
 * numeric value into it yields a fresh CyErr with the "#ERROR" message, so the source value is
 * lost; IsOfType accepts only CyErr instances.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;


namespace NorleNo.Common.Base
{
    [Guid("E3EDCA21-9B9C-46f9-A669-D03FBF32A022")]
    [CyTypeMapperAttribute]
    [CySerializable(Version = 1)]
    [DebuggerDisplay("Name={Name}")]
    public class CyExprTypeError : CyExprType
    {
        public CyExprTypeError(CyExprTypeMgr typeMgr)
            : base(CyExprKind.ERROR, NAME, typeMgr)
        {
        }

        protected CyExprTypeError(CyArchiver ar) :
            base(ar)
        {
        }

        public override object ConvertValue(bool src) { return new CyErr(ERROR_MSG); }
        public override object ConvertValue(CyExprEnumValue src) { return new CyErr(ERROR_MSG); }
        /// <summary>
        /// An existing error passes through unchanged and keeps its own message rather than getting
        /// #ERROR.
        /// </summary>
        public override object ConvertValue(CyErr src) { return src; }
        public override object ConvertValue(double src) { return new CyErr(ERROR_MSG); }
        public override object ConvertValue(int src) { return new CyErr(ERROR_MSG); }
        public override object ConvertValue(uint src) { return new CyErr(ERROR_MSG); }
        public override object ConvertValue(short src) { return new CyErr(ERROR_MSG); }
        public override object ConvertValue(ushort src) { return new CyErr(ERROR_MSG); }
        public override object ConvertValue(byte src) { return new CyErr(ERROR_MSG); }
        public override object ConvertValue(sbyte src) { return new CyErr(ERROR_MSG); }
        /// <summary>
        /// A string is handed to the new CyErr in place of #ERROR, so "bad" yields an error built
        /// from "bad".
        /// </summary>
        public override object ConvertValue(string src) { return new CyErr(src); }

        public override bool IsOfType(object obj) { return (obj is CyErr); }

        /// <summary>
        /// The default is the same #ERROR text used for converted values.
        /// </summary>
        public override string GetDefaultValue() { return ERROR_MSG; }

        private const string ERROR_MSG = "#ERROR";
        public const string NAME = "error";
    }
}
