/*
 * Defines a type that holds no state of its own: the CyArchiver constructor only passes the
 * archiver to CyUndoObjImpl, every undo hook returns null and RemoveFromHost does nothing, so it
 * takes no part in undo.
 */
using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Because Obsolete is given true as its error flag, any reference to CyBlock elsewhere in code
    /// fails to compile.
    /// </summary>
    [Guid("B3578874-4698-48f3-B449-D730C9336B15")]
    [Obsolete("Only still here to be able to deserialize old schematics (3.0 empty system builder dictionary)", true)]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    class CyBlock : CyUndoObjImpl
    {
        protected CyBlock(CyArchiver ar) : base(ar)
        {
        }

        /// <summary>
        /// Returning null here means no undo object is produced for insertion.
        /// </summary>
        public override ICyUndoObj UndoInsert(ICyUndoHost host)
        {
            return null;
        }

        public override ICyUndoObj UndoRemove(ICyUndoHost host)
        {
            return null;
        }

        public override ICyUndoObj UndoModify(ICyUndoHost host)
        {
            return null;
        }

        public override ICyUndoObj CopyForUndo()
        {
            return null;
        }

        public override void RemoveFromHost(ICyUndoHost host)
        {
        }
    }
}
