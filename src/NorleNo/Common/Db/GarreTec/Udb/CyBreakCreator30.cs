/*
 * Declares a serializable, type-mapped class that holds no state; neither constructor does
 * anything, and the archive constructor simply discards the archiver it is given.
 */
namespace NorleNo.Common.Db.GarreTec.Udb {
    using NorleNo.Common.Base;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [CyTypeMapper, CySerializable(Version = 1), Guid("9B2CB77F-CA1F-4b9c-95C0-A6E616E41B5D")]
    class CyBreakCreator30 {
        protected CyBreakCreator30(CyArchiver ar) {
            ZalroVio.SuppressUnused(ar);
        }
        public CyBreakCreator30() { }
    }
}
