/*
 * Defines the uint8 expression type, whose values are boxed bytes. Numbers and enums are narrowed
 * by casts, while strings are classified by GetExprTypeFromStringValue and then parsed or
 * converted through the type it names. The class is archived at version 2, and a deserialization
 * fixup handles objects read from version 1 archives.
 */
using System.Diagnostics;
using System;
using System.Runtime.InteropServices;


namespace NorleNo.Common.Base
{
    [Guid("F2328601-672B-4c47-9312-74D7F6CC0204")]
    [CyTypeMapperAttribute]
    [CySerializable(Version = 2)]
    [DebuggerDisplay("Name={Name}")]
    class CyExprTypeUInt8 : CyExprType
    {
        public CyExprTypeUInt8(CyExprTypeMgr typeMgr)
            : base(CyExprKind.UINT8, NAME, typeMgr)
        {
        }

        protected CyExprTypeUInt8(CyArchiver ar) :
            base(ar)
        {
        }

        /// <summary>
        /// Runs through its attribute, not by direct calls; the instance descriptor is ignored.
        /// </summary>
        [CyOnDeserializationFixupV2]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void DeserializationFixup(CyInstanceDesc id, CyClassDesc cd)
        {
            ZalroVio.SuppressUnused(id);
            var version = cd.Version;
            // Only version 1 objects get the base helper call with UINT8.
            if (version != 1)
                return;

            pvt_FixupExprKindDueToCopyPasteBug(CyExprKind.UINT8);
        }

        public override object ConvertValue(bool src) { return (byte)(src ? 1 : 0); }
        public override object ConvertValue(CyExprEnumValue src) { return (byte)src.Value; }
        public override object ConvertValue(CyErr src) { ConversionError(src); return null; }
        /// <summary>
        /// The double is truncated toward zero before narrowing, e.g. 3.9 becomes 3.
        /// </summary>
        public override object ConvertValue(double src) { return (byte)src; }
        public override object ConvertValue(int src) { return (byte)src; }
        public override object ConvertValue(uint src) { return (byte)src; }
        public override object ConvertValue(short src) { return (byte)src; }
        public override object ConvertValue(ushort src) { return (byte)src; }
        public override object ConvertValue(byte src) { return src; }
        public override object ConvertValue(sbyte src) { return (byte)src; }
        public override object ConvertValue(string src)
        {
            object ret;
            var dstTypeStr = GetExprTypeFromStringValue(src);
            if (dstTypeStr == null)
                ret = (byte)0;
            else if (dstTypeStr.IsUInt8Type)
            {
                int val;
                CyBasic.ParseIntegerX(src, out val);
                // The parse fills an int; narrowing to byte wraps under unchecked arithmetic, e.g.
                // 300 becomes 44, and under checked arithmetic the overflow is caught and 0
                // returned.
                try
                {
                    ret = (byte)val;
                }
                catch (System.Exception)
                {
                    ret = (byte)0;
                }
            }
            else
            {
                // Other literal kinds are converted by their own type first, then by the base
                // class's object overload.
                var intVal = dstTypeStr.ConvertValue(src);
                ret = base.ConvertValue(intVal);
            }
            return ret;
        }

        public override bool IsOfType(object obj)
        {
            return (obj is byte);
        }

        public override string GetDefaultValue() { return "0"; }

        public const string NAME = "uint8";
    }
}
