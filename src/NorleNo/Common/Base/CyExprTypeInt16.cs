/*
 * Defines the int16 expression type, whose values are boxed shorts, with the same layout as the
 * other integer types: casts for numbers, and classification followed by parsing for strings. It
 * is archived at version 2, and a fixup hook runs on deserialization for objects read from version
 * 1 archives.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;


namespace NorleNo.Common.Base
{
    [Guid("F10EB46A-1DB0-4044-BAF3-0758E6EC6207")]
    [CyTypeMapperAttribute]
    [CySerializable(Version = 2)]
    [DebuggerDisplay("Name={Name}")]
    class CyExprTypeInt16 : CyExprType
    {
        public CyExprTypeInt16(CyExprTypeMgr typeMgr)
            : base(CyExprKind.INT16, NAME, typeMgr)
        {
        }

        protected CyExprTypeInt16(CyArchiver ar) :
            base(ar)
        {
        }

        /// <summary>
        /// Invoked through its attribute rather than by direct calls; the instance descriptor is
        /// unused and only the class descriptor's version matters.
        /// </summary>
        [CyOnDeserializationFixupV2]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void DeserializationFixup(CyInstanceDesc id, CyClassDesc cd)
        {
            ZalroVio.SuppressUnused(id);
            var version = cd.Version;
            // Objects from any version other than 1 are left as read; only version 1 objects reach
            // the base helper call with INT16.
            if (version != 1)
                return;

            pvt_FixupExprKindDueToCopyPasteBug(CyExprKind.INT16);
        }

        public override object ConvertValue(bool src) { return (short)(src ? 1 : 0); }
        public override object ConvertValue(CyExprEnumValue src) { return (short)src.Value; }
        public override object ConvertValue(CyErr src) { ConversionError(src); return null; }
        public override object ConvertValue(double src) { return (short)src; }
        public override object ConvertValue(int src) { return (short)src; }
        public override object ConvertValue(uint src) { return (short)src; }
        public override object ConvertValue(short src) { return src; }
        public override object ConvertValue(ushort src) { return (short)src; }
        public override object ConvertValue(byte src) { return (short)src; }
        public override object ConvertValue(sbyte src) { return (short)src; }
        public override object ConvertValue(string src)
        {
            object ret;
            var dstTypeStr = GetExprTypeFromStringValue(src);
            if (dstTypeStr == null)
                ret = (short)0;
            else if (dstTypeStr.IsInt16Type)
            {
                int val;
                CyBasic.ParseIntegerX(src, out val);
                // Parsed text is held as int before narrowing: with checked arithmetic an
                // out-of-range value throws and the catch yields 0, while unchecked it wraps, e.g.
                // 70000 becomes 4464.
                try
                {
                    ret = (short)val;
                }
                catch (System.Exception)
                {
                    ret = (short)0;
                }
            }
            else
            {
                // Strings classified as another kind are converted by that type and then by the
                // base class's object overload.
                var intVal = dstTypeStr.ConvertValue(src);
                ret = base.ConvertValue(intVal);
            }
            return ret;
        }

        public override bool IsOfType(object obj)
        {
            return (obj is short);
        }

        public override string GetDefaultValue() { return "0"; }


        public const string NAME = "int16";
    }
}
