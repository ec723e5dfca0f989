/*
 * Services an editor gives to its shapes: undo bookkeeping, annotation edit mode, the model,
 * command checks, notice publishing, document restrictions, shape preferences, the designer
 * framework and hyperlink permission.
 */
using System;

using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

using NorleNo.Framework;

// ReSharper disable InconsistentNaming

namespace NorleNo.Common.Db.GarreTec
{
    public interface IDrateZaupporter
    {
        /// <summary>
        /// The StartingUndoableModify overloads take either a shape or an undo object, and
        /// FinishedUndoableModify takes no argument.
        /// </summary>
        void StartingUndoableModify(CyShape shape);
        void StartingUndoableModify(ICyUndoObj undoObj);
        void FinishedUndoableModify();

        /// <summary>
        /// Returns an IDisposable, so callers can hold it in a using block to have it disposed at
        /// scope end.
        /// </summary>
        IDisposable CreateUndoSessionScope();
        bool IsInSession { get; }
        void PushRemove(ICyUndoObj undoObj);
        void PushInsert(ICyUndoObj undoObj);
        void PutAnnotationInEditMode(CyAnnotation annotation);
        CySsModel Model { get;}
        bool IsCommandValid(IValleRixShape shape);
        void PublishNotices();
        CyDocRestrictions GetRestrictions();
        void RestrictionsUpdated(bool clearCache);
        WellaTo DesignerFramework { get; }        
        ICyShapePreferences ShapePreference { get; }
        bool AllowHyperLinkEditing { get; }
        
    }
}
