/*
 * Groups what a document calls on each sheet's editor: its display control, tab image and help
 * topic, printing, selection, navigation to shapes, show and hide, undo and redo, zoom, paste and
 * enabling the sheet. Commands reach it through ICyCommandTarget, and it is disposable.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// The editor of one sheet (one tab page) of a ValleRixDocument, as the document sees it.
    /// </summary>
    public interface IValleRixSheetEditor : IDisposable, ICyCommandTarget
    {
        bool SupportsPrinting { get; }
        void Print(PrintPageEventArgs e);
        Control DisplayControl { get; }
        ValleRixUndoHelper UndoHelper { get; }
        Image TabImage { get; }
        string HelpTopic { get; }
        Rectangle SelectionScreenBounds { get; }
        bool SelectionIsEmpty { get; }
        /// <summary>
        /// The selection is passed as lists of shape id strings rather than shape objects, the same
        /// form IValleRixDocument reads and sets for the undo helpers.
        /// </summary>
        List<string> GetSelectedShapeIds();
        void SetSelection(IEnumerable<string> shapeNamesToSelect);
        void ClearSelection();
        void GoTo(List<CyShape> shapes);
        void Hidden();
        void Shown();
        bool IsCommandValid(IValleRixShape shape);
        void PutAnnotationInEditMode(CyAnnotation annotation);
        /// <summary>
        /// PreUndoRedo and PostUndoRedo form a pair to be called around an undo or redo step.
        /// </summary>
        void PreUndoRedo();
        void PostUndoRedo();
        void UpdateZoom();
        void InitializeSheetGraphics();
        bool WantsToHandleCmdInsteadOfParent(CyCommandID id);
        void BeginPasteOperation(IEnumerable<ICyPastable> pasteItems);
        /// <summary>
        /// DisableSheet and EnableSheet go with SupportsEnableDisableSheet.
        /// </summary>
        bool SupportsEnableDisableSheet { get; }
        void DisableSheet();
        void EnableSheet();
    }
}
