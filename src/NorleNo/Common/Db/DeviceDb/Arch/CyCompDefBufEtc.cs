/*
 * Defines three fixed component definitions. Each constructor passes RAW_NAME to CyCompDef, which
 * registers the definition with the design's CompDefMgr under that name. It then adds ports in a
 * fixed order and keeps each returned CyPortDef in a readonly field. Ports added this way carry no
 * width name, have a fixed width of 0 and are not marked generated.
 */
using System;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// CompDef for the Buf primitive.
    /// </summary>
    [CySerializable(Version = 1u)]
    [System.Diagnostics.DebuggerDisplay("Name={Name}")]
    [CyTypeMapper]
    [System.Runtime.InteropServices.Guid("F5848147-8853-4aca-8915-584955F2B40F")]
    public class CyCompDefBuf : CyCompDef
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="design">Design.</param>
        public CyCompDefBuf(DralaLix design)
            : base(design, RAW_NAME)
        {
            // Order matters: PortDefs returns the ports, and Print writes them, in the order they
            // are added here, so x comes before y.
            x = AddPortDef("x", CyDirection.IN, CySignalType.DIGITAL);
            y = AddPortDef("y", CyDirection.OUT, CySignalType.DIGITAL);
        }

        /// <summary>
        /// Serialization constructor.
        /// </summary>
        /// <param name="ar">Archive.</param>
        protected CyCompDefBuf(CyArchiver ar) : base(ar) { }

        #region Public Members

        public readonly CyPortDef x;
        public readonly CyPortDef y;

        #endregion

        #region Private Members

        /// <summary>
        /// Key under which the manager stores this definition and by which CompDefMgr.Locate finds
        /// it again.
        /// </summary>
        public const string RAW_NAME = "cy_buf";

        #endregion
    }

    /// <summary>
    /// CompDef for the ABufInternal primitive.
    /// </summary>
    [CySerializable(Version = 1u)]
    [System.Diagnostics.DebuggerDisplay("Name={Name}")]
    [CyTypeMapper]
    [System.Runtime.InteropServices.Guid("973CFC4A-34AC-4989-B451-2B4F10AAD0ED")]
    public class CyCompDefABufInternal : CyCompDef
    {
        public const string RAW_NAME = "cy_abuf";

        public CyCompDefABufInternal(DralaLix design)
            : base(design, RAW_NAME)
        {
            // Same two-port shape as CyCompDefBuf, but both ports accept ANALOG signals instead of
            // DIGITAL.
            x = AddPortDef("x", CyDirection.IN, CySignalType.ANALOG);
            y = AddPortDef("y", CyDirection.OUT, CySignalType.ANALOG);
        }

        /// <summary>
        /// Serialization constructor.
        /// </summary>
        /// <param name="ar">Archive.</param>
        protected CyCompDefABufInternal(CyArchiver ar) : base(ar) { }

        #region Public Members

        /// <summary>
        /// As with the buffer's fields, only the public constructor assigns these.
        /// </summary>
        public readonly CyPortDef x;
        public readonly CyPortDef y;

        #endregion
    }

    /// <summary>
    /// CompDef for the Bufoe primitive.
    /// </summary>
    [CySerializable(Version = 1u)]
    [System.Diagnostics.DebuggerDisplay("Name={Name}")]
    [CyTypeMapper]
    [System.Runtime.InteropServices.Guid("A85FC65F-2552-476f-9CA5-AB559D3F7AAA")]
    public class CyCompDefBufoe : CyCompDef
    {
        public const string RAW_NAME = "cy_bufoe";
        public readonly CyPortDef x;
        public readonly CyPortDef oe;
        public readonly CyPortDef y;
        public readonly CyPortDef yfb;

        /// <summary>
        /// Serialization constructor.
        /// </summary>
        /// <param name="ar">Archive.</param>
        protected CyCompDefBufoe(CyArchiver ar) : base(ar) { }

        /// <summary>
        /// Adds four ports in the order x, oe, y, yfb: two inputs, then an INOUT and an OUT.
        /// </summary>
        public CyCompDefBufoe(DralaLix design)
            : base(design, RAW_NAME)
        {
            x = AddPortDef("x", CyDirection.IN, CySignalType.DIGITAL);
            oe = AddPortDef("oe", CyDirection.IN, CySignalType.DIGITAL);
            // y is the only INOUT port among these three definitions.
            y = AddPortDef("y", CyDirection.INOUT, CySignalType.DIGITAL);
            yfb = AddPortDef("yfb", CyDirection.OUT, CySignalType.DIGITAL);
        }
    }
}
