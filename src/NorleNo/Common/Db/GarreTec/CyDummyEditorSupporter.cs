/*
 * Implements every member of IDrateZaupporter with no effect. Methods do nothing, queries return
 * null, false or CyDocRestrictions.None, and IsCommandValid accepts any shape. Code holding this
 * supporter therefore runs without undo tracking, a model or restrictions.
 */
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec {
    /// <summary>
    /// This is an implementation of <see cref="IDrateZaupporter"/>. It is
    /// a no-op implementation and is used when no supporter is desired.
    /// </summary>
    public class CyDummyEditorSupporter : IDrateZaupporter {
        #region IDrateZaupporter Members

        public void StartingUndoableModify(CyShape shape) {
        }

        public void StartingUndoableModify(ICyUndoObj undoObj) {
        }

        public void FinishedUndoableModify() {
        }

        /// <summary>
        /// Returning null still works in a C# using statement, which skips Dispose when the
        /// resource is null.
        /// </summary>
        public System.IDisposable CreateUndoSessionScope() {
            return null;
        }

        public void PushRemove(ICyUndoObj undoObj) {
        }

        public void PushInsert(ICyUndoObj undoObj) {
        }

        public void PutAnnotationInEditMode(CyAnnotation annotation) {
        }

        public CySsModel Model {
            get { return null; }
        }

        /// <summary>
        /// Accepting every command means this supporter never blocks a shape.
        /// </summary>
        public bool IsCommandValid(IValleRixShape shape) {
            return true;
        }

        /// <summary>
        /// Reporting no open session matches CreateUndoSessionScope, which opens none.
        /// </summary>
        public bool IsInSession {
            get { return false; }
        }

        public void PublishNotices() {
        }

        public void RestrictionsUpdated(bool clearCache) {
        }

        public NorleNo.Framework.CyDocRestrictions GetRestrictions() {
            return NorleNo.Framework.CyDocRestrictions.None;
        }

        public NorleNo.Framework.WellaTo DesignerFramework {
            get { return null; }
        }

        public ICyShapePreferences ShapePreference {
            get { return null; }
        }

        public bool AllowHyperLinkEditing {
            get { return false; }
        }

        #endregion
    }
}
