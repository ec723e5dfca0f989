/*
 * Connects symbol models to the document framework. When a model is set, it reports missing fonts,
 * and it clears those notices when the model is removed and after a save. It builds a symbol
 * editor for each sheet and the automation wrappers for documents and sheets. Adding sheets and
 * Save As are turned off. A rename raises a refresh event. UpdateParamDefsAndUndoStack pushes
 * restore and set entries for parameter definitions and types onto the undo stack, then assigns
 * the new values to the model.
 */
using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Gde.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Containers;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Model;
using System.IO;

namespace NorleNo.Gde.Symbol
{
    public class CySymbolDocument : ValleRixDocument<CySymbol>
    {
        public CySymbolDocument(WellaTo framework, string mode, string defaultSaveAsExt, string saveAsFilters)
            : base(framework, mode, defaultSaveAsExt, saveAsFilters, GarreTecShapePreferences.ShapePreference)
        {}

        /// <summary>
        /// Pushes a restore/set pair for the parameter definitions and another for the types, all
        /// within one session scope on the active sheet, then stores both new values on the model.
        /// </summary>
        internal void UpdateParamDefsAndUndoStack(CyParamDefSet newParamDefs, CyUndoVector<CySimpleEnumSet> propsedTypes)
        {
            CySymbol symbol = Model;
            // Setup the undo context operation scope object
            ValleRixUndoHelper udoHelper = new ValleRixUndoHelper(this, ActiveSheet);
            // The restore entries read the model's current ParamDefSet and UndoTypes, so they must
            // be pushed before the assignments below replace them.
            using (ValleRixSessionScope.Create(UndoStack, udoHelper))
            {
                // It has already changed so we need to set it back to the old state
                UndoStack.Push(CyUndoAction.Restore, symbol.ParamDefSet, symbol.IsModified, udoHelper);

                // Set the new param defs with the undo operation
                UndoStack.Push(CyUndoAction.Set, newParamDefs, symbol.IsModified, udoHelper);

                //  TypeUndo/Redo
                UndoStack.Push(CyUndoAction.Restore, symbol.UndoTypes, symbol.IsModified, udoHelper);
                UndoStack.Push(CyUndoAction.Set, propsedTypes, symbol.IsModified, udoHelper);
            }
            // If these assignments came before the pushes, the restore entries would record the
            // new values instead of the old ones.
            symbol.ParamDefSet = newParamDefs;
            symbol.UndoTypes = propsedTypes;
        }

        protected override void SetModel(CySymbol model)
        {
            // Missing fonts are reported only when the model has substitute fonts, with an empty
            // location list, before the base class takes the model.
            if (model.SubstituteFonts != null)
                gde.SchematicMissingFontFamily(model.NoticeSet, CySsModel.GetProjectId(model), model.MissingFontsAgent,
                                               new CyDocLoc[0], model.SubstituteFonts, model.ReplaceFont);

            base.SetModel(model);
        }

        protected override void RemoveModel()
        {
            // Clears the notices posted under the model's missing-fonts agent, which SetModel may
            // have added, before the base class drops the model.
            Model.NoticeSet.Purge(null, Model.MissingFontsAgent, null);
            base.RemoveModel();
        }

        protected override IValleRixSheetEditor CreateSheetEditor(CySheet sheet, CySymbol model)
        {
            return new CySymbolEditor(model.Project.Project, Framework, sheet, this);
        }

        protected override void DestroySheetEditor(IValleRixSheetEditor editor)
        {
            editor.Dispose();
        }

        protected override string SaveAsInitialDirectory
        {
            get { return string.Empty; }
        }

        protected override void OnBeforeFileNameChanged(CySymbol model)
        { }

        protected override void OnAfterFileNameChanged(CySymbol model)
        { }

        /// <summary>
        /// After a save, the same missing-fonts notices are cleared that RemoveModel clears.
        /// </summary>
        protected override void PrugePostSaveNotices(CySymbol model)
        {
            Model.NoticeSet.Purge(null, Model.MissingFontsAgent, null);
        }

        protected override bool CanAddSheet
        {
            get { return false; }
        }

        protected override CySpecialTabLocation SpecialTabLocation
        {
            get { return CySpecialTabLocation.None; }
        }

        protected override void DocumentRenamed(CySymbol model, string oldCompName)
        {
            // Passes the project's marker and the component name from before the rename, with an
            // empty string and false as the last arguments.
            CyApp.GetCurrentApp().RfrMgr.RaiseEvent(
                CyRfrMgrAction.RefreshBecauseOfSymbolAction,
                model.Project.Project.GetAsMarker(),
                oldCompName,
                string.Empty,
                false);
        }

        protected override ValleRixDocumentFactory<CySymbol> GetFactory()
        {
            return ValleRixPlugin.GetAppPlugin().SymbolFactory;
        }

        public override bool IsSaveAsMenuItemCurrentlyValid
        {
            get { return false; }
        }

        protected override string GetAddSheetDisplayName()
        {
            return string.Empty;
        }
        protected override ICyAutoGdeSheet CreateAutomationSheetProxy(WellaTo fwk, CySheet sheet, IValleRixSheetEditor editor)
        {
            // The `as` cast passes null if the editor is not a CySymbolEditor; CreateSheetEditor
            // here only makes CySymbolEditor instances.
            return new CyAutoGdeGdeSheet<CySymbolDocument, CySymbol>(fwk, sheet, editor as CySymbolEditor);
        }

        protected override ICyAutoFwkDoc CreateAutomationProxy()
        {
            return new CyAutoGdeSymbolDoc(Framework, this);
        }
    }
}
