/*
 * Defines the uint16 expression type, whose values are boxed ushorts. Numbers and enums are
 * narrowed by casts, and strings are classified and then parsed or routed through another type.
 * The class is archived at version 2 and carries a fixup hook that runs on deserialization for
 * objects read from version 1 archives.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;


namespace NorleNo.Common.Base
{
    [Guid("4B7C2352-9DF3-4598-ADD3-25427123EA07")]
    [CyTypeMapperAttribute]
    [CySerializable(Version = 2)]
    [DebuggerDisplay("Name={Name}")]
    class CyExprTypeUInt16 : CyExprType
    {
        public CyExprTypeUInt16(CyExprTypeMgr typeMgr)
            : base(CyExprKind.UINT16, NAME, typeMgr)
        {
        }

        protected CyExprTypeUInt16(CyArchiver ar) :
            base(ar)
        {
        }

        /// <summary>
        /// Invoked through its attribute rather than called directly; only the class descriptor's
        /// version is used.
        /// </summary>
        [CyOnDeserializationFixupV2]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void DeserializationFixup(CyInstanceDesc id, CyClassDesc cd)
        {
            ZalroVio.SuppressUnused(id);
            var version = cd.Version;
            // Only version 1 objects get the base helper call with UINT16; objects from other
            // versions are left as read.
            if (version != 1)
                return;

            pvt_FixupExprKindDueToCopyPasteBug(CyExprKind.UINT16);
        }

        public override object ConvertValue(bool src) { return (ushort)(src ? 1 : 0); }
        public override object ConvertValue(CyExprEnumValue src) { return (ushort)src.Value; }
        public override object ConvertValue(CyErr src) { ConversionError(src); return null; }
        public override object ConvertValue(double src) { return (ushort)src; }
        public override object ConvertValue(int src) { return (ushort)src; }
        public override object ConvertValue(uint src) { return (ushort)src; }
        public override object ConvertValue(short src) { return (ushort)src; }
        public override object ConvertValue(ushort src) { return src; }
        public override object ConvertValue(byte src) { return (ushort)src; }
        /// <summary>
        /// A negative sbyte wraps under unchecked arithmetic, e.g. -1 becomes 65535.
        /// </summary>
        public override object ConvertValue(sbyte src) { return (ushort)src; }
        public override object ConvertValue(string src)
        {
            object ret;
            var dstTypeStr = GetExprTypeFromStringValue(src);
            if (dstTypeStr == null)
                ret = (ushort)0;
            else if (dstTypeStr.IsUInt16Type)
            {
                int val;
                CyBasic.ParseIntegerX(src, out val);
                // Parsed text is an int first; with checked arithmetic an out-of-range value
                // throws and falls back to 0, while unchecked it wraps, e.g. 70000 becomes 4464.
                try
                {
                    ret = (ushort)val;
                }
                catch (System.Exception)
                {
                    ret = (ushort)0;
                }
            }
            else
            {
                // Literals of another kind go through that type, then the base class's object
                // overload.
                var intVal = dstTypeStr.ConvertValue(src);
                ret = base.ConvertValue(intVal);
            }
            return ret;
        }

        public override bool IsOfType(object obj)
        {
            return (obj is ushort);
        }

        public override string GetDefaultValue() { return "0"; }

        public const string NAME = "uint16";
    }
}
