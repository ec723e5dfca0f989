/*
 * Defines the int32 expression type as an alias of the manager's int type: every ConvertValue
 * overload forwards to TypeMgr.IntType, so int32 conversions give boxed ints under exactly the int
 * rules, including its string parsing and error handling. Only the kind, name and serialization
 * identity differ.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;


namespace NorleNo.Common.Base
{
    [Guid("E354D382-4283-403d-882C-E0B740788092")]
    [CyTypeMapperAttribute]
    [CySerializable(Version = 1)]
    [DebuggerDisplay("Name={Name}")]
    class CyExprTypeInt32 : CyExprType
    {
        public CyExprTypeInt32(CyExprTypeMgr typeMgr)
            : base(CyExprKind.INT32, NAME, typeMgr)
        {
        }

        protected CyExprTypeInt32(CyArchiver ar) :
            base(ar)
        {
        }

        /// <summary>
        /// Changing the int type's conversions changes these results too, since nothing here
        /// converts on its own.
        /// </summary>
        public override object ConvertValue(bool src) { return TypeMgr.IntType.ConvertValue(src); }
        public override object ConvertValue(CyExprEnumValue src) { return TypeMgr.IntType.ConvertValue(src); }
        public override object ConvertValue(CyErr src) { return TypeMgr.IntType.ConvertValue(src); }
        public override object ConvertValue(double src) { return TypeMgr.IntType.ConvertValue(src); }
        public override object ConvertValue(int src) { return TypeMgr.IntType.ConvertValue(src); }
        public override object ConvertValue(uint src) { return TypeMgr.IntType.ConvertValue(src); }
        public override object ConvertValue(short src) { return TypeMgr.IntType.ConvertValue(src); }
        public override object ConvertValue(ushort src) { return TypeMgr.IntType.ConvertValue(src); }
        public override object ConvertValue(byte src) { return TypeMgr.IntType.ConvertValue(src); }
        public override object ConvertValue(sbyte src) { return TypeMgr.IntType.ConvertValue(src); }
        public override object ConvertValue(string src) { return TypeMgr.IntType.ConvertValue(src); }

        /// <summary>
        /// This is the same check the int type makes, so a value converted by either type passes
        /// IsOfType for both.
        /// </summary>
        public override bool IsOfType(object obj)
        {
            return (obj is int);
        }

        public override string GetDefaultValue() { return "0"; }

        public const string NAME = "int32";
    }
}
