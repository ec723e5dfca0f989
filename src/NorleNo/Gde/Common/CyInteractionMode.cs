/*
 * Names the operation an editor has under way, from idle through selecting, moving or pasting,
 * wire drawing, text editing and creating shapes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;

namespace NorleNo.Gde.Common
{
    public enum CyInteractionMode
    {
        /// <summary>Nothing under way; the editor waits for the next action.</summary>
        Ready,
        /// <summary>
        /// Normal has the same value as Ready, so the two compare equal and a switch cannot list
        /// both.
        /// </summary>
        Normal = Ready,
        ReadyToBeginOperation,
        Select,
        PointerTool,
        Move,
        PasteMove,
        ZoomSelect,
        DrawWire,
        AddingTerminal,
        AddingSheetConn,
        EditingTextShape,
        CreatingAnnotation,
        CreatingAttachedAnnotation,
        CreatingRect,
        CreatingEllipse,
        CreatingLine,
        CreatingArc,
        InsertPicture,
    }
}
