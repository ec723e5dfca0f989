/*
 * Defines the equation component definition that CyCompEqn looks up by RAW_NAME, so one must be
 * constructed for a design before any CyCompEqn is made there.
 */
using System;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// Helper compdef for dealing with Eqn-valued attributes.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Name={Name}")]
    [System.Runtime.InteropServices.Guid("69241EDC-E81D-49e0-A0DA-C89DE1CD7A0C")]
    [CyTypeMapper]
    [CySerializable(Version = 1u)]
    public class CyCompDefEqn : CyCompDef
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="design">Design.</param>
        public CyCompDefEqn(DralaLix design) : base (design, RAW_NAME)
        {
            // x gets the manager's implicit width name instead of a fixed width, and
            // ClearAllowSetSignal is applied to it at once, before y is added.
            x = AddPortDef("x", CyDirection.IN, (string)design.CompDefMgr.ImplicitWidth, CySignalType.DIGITAL);
            x.ClearAllowSetSignal();
            y = AddPortDef("y", CyDirection.OUT, CySignalType.DIGITAL);
        }

        /// <summary>
        /// Serialization constructor.
        /// </summary>
        /// <param name="ar">Archive.</param>
        protected CyCompDefEqn(CyArchiver ar) : base (ar) { }

        #region Public Members

        /// <summary>
        /// CyCompEqn's Eqn setter hands this x port to SetEqn.
        /// </summary>
        public readonly CyPortDef x;
        public readonly CyPortDef y;

        #endregion

        #region Private Members

        public const string RAW_NAME = "EqnComp";

        #endregion
    }
}
