/*
 * Items that take part in copy and paste: they serialize through a CyArchiver, check and perform
 * pasting into an ICyPasteTarget at an offset with a name map, react to renames, and supply a
 * temporary shape and an undo object. The CyPasteType argument has only two distinct values, Paste
 * and Drop.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

using NorleNo.Common;

namespace NorleNo.Common.Db.GarreTec
{
    [CyTypeMapper]
    [Guid("37DE6E4E-6C33-44b4-A568-1EC7E347DF99")]
    public interface ICyPastable
    {
        void SerializeForPaste(CyArchiver ar);
        CyErr PasteIntoTarget(ICyPasteTarget tgt, PointF delta, CyNameChangeMap nameMap, CyPasteType type);
        bool CanPasteIntoTarget(ICyPasteTarget tgt);
        void PastedItemsRenamed(CyNameChangeMap nameMap);
        CyShape GetTemporaryShape(ICyPasteTarget tgt);
        ICyUndoObj UndoObj { get; }
    }
}
