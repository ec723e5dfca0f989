/*
 * Document wrapper around a CySchematic model that ties it into the rest of the application. The
 * model is registered with the background elaborator's schematic manager under its file name when
 * set and after a rename, and unregistered when removed and before a rename. A settings
 * subscription, added in the constructor and removed in Dispose, restyles terminals, wires and
 * sheet connectors when drawing preferences change. Two document properties track the active
 * sheet's name and one-based number. Shape locations are filtered before navigation and
 * highlighting. Sheet enable and disable run as undoable edits.
 */
#region Using directives

using System;
using System.Windows.Forms;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt;

using NorleNo.Common.Db;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Properties;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Gde.Common;
using NorleNo.Extensions.Common;
using NorleNo.JalneMex;

#endregion Using directives

namespace NorleNo.Gde.Schematic
{
    public class CySchematicDocument : ValleRixDocument<CySchematic>,
        ICyComponentCatalogClient, ICySchematicDocument
    {
        #region Constructors

        /// <summary>
        /// Chains to the protected constructor with the default GarreTec shape preferences.
        /// </summary>
        public CySchematicDocument(WellaTo framework, string mode, string defaultSaveAsExt, string saveAsFilters)
            : this(framework, mode, defaultSaveAsExt, saveAsFilters, GarreTecShapePreferences.ShapePreference)
        {
        }

        /// <summary>
        /// A schematic drawn with other shape preferences (an architecture diagram's).
        /// </summary>
        protected CySchematicDocument(WellaTo framework, string mode, string defaultSaveAsExt, string saveAsFilters, ICyShapePreferences preferences)
            : base(framework, mode, defaultSaveAsExt, saveAsFilters, preferences)
        {
            // The settings object holds a reference to this handler, so it must be removed in
            // Dispose or the settings would keep the document reachable and keep restyling its
            // model.
            CyApp.AquireSettings<GarreTecSettings>().PropertyChanged += GarreTecSettings_PropertyChanged;
        }

        #endregion Constructors

        #region IDisposable Members

        /// <summary>
        /// The handler is removed only on the disposing path, mirroring the subscription made in
        /// the constructor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CyApp.AquireSettings<GarreTecSettings>().PropertyChanged -= GarreTecSettings_PropertyChanged;
            }
            base.Dispose(disposing);
        }

        #endregion IDisposable Members

        /// <summary>
        /// Reports substituted fonts as a notice, then registers the model with the elaborator, and
        /// only then passes it to the base class.
        /// </summary>
        protected override void SetModel(CySchematic model)
        {
            if (model.SubstitutedFonts != null)
            {
                // The notice carries no document locations; it is tagged with the model's
                // MissingFontAgent so RemoveModel and PrugePostSaveNotices can purge it by that
                // agent.
                gde.SchematicMissingFontFamily(
                    model.NoticeSet,
                    CySsModel.GetProjectId(model),
                    model.MissingFontAgent,
                    new CyDocLoc[0],
                    model.SubstitutedFonts,
                    model.ReplaceFont);
            }
            // GetAppPlugin can return null, in which case the registration is skipped.
            CyBGElaborator e = CyBGElaborator.GetAppPlugin();
            if (e != null)
            {
                e.ElabSchMgr.RegisterSchematic(model.FileName, model);
            }
            base.SetModel(model);
        }

        /// <summary>
        /// Purges the missing-font notices added in SetModel and unregisters from the elaborator;
        /// Model is read here, before base.RemoveModel runs.
        /// </summary>
        protected override void RemoveModel()
        {
            Model.NoticeSet.Purge(null, Model.MissingFontAgent, null);
            CyBGElaborator e = CyBGElaborator.GetAppPlugin();
            if (e != null)
            {
                e.ElabSchMgr.UnRegisterSchematic(Model.FileName, Model);
            }
            base.RemoveModel();
        }

        /// <summary>
        /// One CySchematicEditor per sheet, given the owning project and this document.
        /// </summary>
        protected override IValleRixSheetEditor CreateSheetEditor(CySheet sheet, CySchematic model)
        {
            IValleRixSheetEditor editor = new CySchematicEditor(model.Project.Project, this.Framework, sheet, this);
            return editor;
        }

        protected override void DestroySheetEditor(IValleRixSheetEditor editor)
        {
            editor.Dispose();
        }

        protected override string SaveAsInitialDirectory
        {
            get { return (string.Empty); }
        }

        /// <summary>
        /// Registration is keyed by file name, so the entry is removed under the old name here and
        /// re-added under the new name in OnAfterFileNameChanged; skipping either half leaves the
        /// manager with the old name.
        /// </summary>
        protected override void OnBeforeFileNameChanged(CySchematic model)
        {
            CyBGElaborator e = CyBGElaborator.GetAppPlugin();
            if (e != null)
            {
                e.ElabSchMgr.UnRegisterSchematic(model.FileName, model);
            }
        }

        protected override void OnAfterFileNameChanged(CySchematic model)
        {
            CyBGElaborator e = CyBGElaborator.GetAppPlugin();
            if (e != null)
            {
                e.ElabSchMgr.RegisterSchematic(model.FileName, model);
            }
        }

        /// <summary>
        /// After a save, the missing-font notices tagged with the model's agent are cleared.
        /// </summary>
        protected override void PrugePostSaveNotices(CySchematic model)
        {
            model.NoticeSet.Purge(null, model.MissingFontAgent, null);
        }

        protected override bool CanAddSheet
        {
            get { return (true); }
        }

        protected override CySpecialTabLocation SpecialTabLocation
        {
            get { return CySpecialTabLocation.None; }
        }

        /// <summary>
        /// Broadcasts the rename with the project's marker and the old component name.
        /// </summary>
        protected override void DocumentRenamed(CySchematic model, string oldCompName)
        {
            CyApp.GetCurrentApp().RfrMgr.RaiseEvent(CyRfrMgrAction.DocumentNameChanged, model.Project.Project.GetAsMarker(), oldCompName, string.Empty, false);
        }

        protected override ValleRixDocumentFactory<CySchematic> GetFactory()
        {
            return ValleRixPlugin.GetAppPlugin().SchematicFactory;
        }

        /// <summary>
        /// Solder dots are recomputed before the base class applies the remaining preference
        /// updates.
        /// </summary>
        protected override void PerformUpdateFromPerferences()
        {
            Model.UpdateSolderDots();

            base.PerformUpdateFromPerferences();
        }

        public override bool IsSaveAsMenuItemCurrentlyValid
        {
            get { return (false); }
        }

        #region Sheet related methods

        protected override string GetAddSheetDisplayName()
        {
            return (ValleRixResource.SchematicString);
        }
        #endregion Sheet related methods

        #region Automation Methods

        /// <summary>
        /// The editor is passed on only as a CySchematicEditor; with the as cast, any other editor
        /// type arrives as null.
        /// </summary>
        protected override ICyAutoGdeSheet CreateAutomationSheetProxy(WellaTo fwk, CySheet sheet, IValleRixSheetEditor editor)
        {
            CySchematicEditor editorEx = editor as CySchematicEditor;
            return new CyAutoGdeSchematicSheet(fwk, sheet, editorEx);
        }

        #endregion Automation Methods

        #region Event Handlers

        /// <summary>
        /// Two independent checks decide what to restyle, and some names appear in both. For
        /// example, "WireDotSize" restyles terminals and then wires and sheet connectors;
        /// "WireSize" restyles only wires and connectors; "TerminalContactColor" restyles only
        /// terminals.
        /// </summary>
        private void GarreTecSettings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            CySchematic schematic = Model;

            // These properties names must match names in GarreTecSettings
            const string SCHEMATIC_ANALOG_TERMINAL_COLOR_NAME = "SchematicAnalogTerminalColor";
            const string SCHEMATIC_DIGITAL_TERMINAL_COLOR_NAME = "SchematicDigitalTerminalColor";
            const string SCHEMATIC_ANNOTATION_TERMINAL_COLOR_NAME = "SchematicAnnotationTerminalColor";
            const string SYMBOL_ANALOG_TERMINAL_COLOR_NAME = "SymbolAnalogTerminalColor";
            const string SYMBOL_DIGITAL_TERMINAL_COLOR_NAME = "SymbolDigitalTerminalColor";
            const string SYMBOL_ANNOTATION_TERMINAL_COLOR_NAME = "SymbolAnnotationTerminalColor";
            const string TERMINAL_CONTACT_COLOR_NAME = "TerminalContactColor";
            const string TERMINAL_CONTACT_SIZE_NAME = "TerminalContactSize";
            const string WIRE_DOT_SIZE_NAME = "WireDotSize";
            const string ANALOG_WIRE_COLOR_NAME = "AnalogWireColor";
            const string DIGITAL_WIRE_COLOR_NAME = "DigitalWireColor";
            const string ANNOTATION_WIRE_COLOR_NAME = "AnnotationWireColor";
            // Terminal styles are refreshed both on the schematic's own terminals and on every
            // terminal of every instance.
            if ((e.PropertyName == SCHEMATIC_ANALOG_TERMINAL_COLOR_NAME) ||
                (e.PropertyName == SCHEMATIC_DIGITAL_TERMINAL_COLOR_NAME) ||
                (e.PropertyName == SCHEMATIC_ANNOTATION_TERMINAL_COLOR_NAME) ||
                (e.PropertyName == SYMBOL_ANALOG_TERMINAL_COLOR_NAME) ||
                (e.PropertyName == SYMBOL_DIGITAL_TERMINAL_COLOR_NAME) ||
                (e.PropertyName == SYMBOL_ANNOTATION_TERMINAL_COLOR_NAME) ||
                (e.PropertyName == TERMINAL_CONTACT_COLOR_NAME) ||
                    (e.PropertyName == TERMINAL_CONTACT_SIZE_NAME) ||
                    (e.PropertyName == WIRE_DOT_SIZE_NAME) ||
                    (e.PropertyName == ANALOG_WIRE_COLOR_NAME) ||
                    (e.PropertyName == DIGITAL_WIRE_COLOR_NAME) ||
                    (e.PropertyName == ANNOTATION_WIRE_COLOR_NAME))
            {
                foreach (CySchematicTerminal sterm in schematic.Terminals)
                {
                    sterm.TermShape.SetupStyles();
                }
                foreach (CyInst s in schematic.Insts)
                {
                    foreach (CyInstTerminal t in s.Terminals)
                    {
                        t.TermShape.SetupStyles();
                    }
                }
            }

            // "WireBusSize" and "WireSize" are matched as literals, with no named constants.
            if ((e.PropertyName == "WireBusSize") ||
                (e.PropertyName == WIRE_DOT_SIZE_NAME) ||
                (e.PropertyName == DIGITAL_WIRE_COLOR_NAME) ||
                (e.PropertyName == ANALOG_WIRE_COLOR_NAME) ||
                (e.PropertyName == "WireSize"))
            {
                foreach (CyWire w in schematic.Wires)
                {
                    w.SetupStyles();
                }
                foreach (CySheetConn s in schematic.SheetConns)
                {
                    s.SheetConnShape.SetupStyles();
                }
            }
        }

        #endregion Event Handlers

        #region ICyComponentCatalogClient Members

        /// <summary>
        /// The catalog's bind context is built from the whole model.
        /// </summary>
        CyInstBindContext ICyComponentCatalogClient.CreateBindContext()
        {
            return new CyEditorInstBindContext(this.Model);
        }

        #endregion ICyComponentCatalogClient Members

        #region ICySchematicDocument Members

        CySchematic ICySchematicDocument.Schematic { get { return Model; } }

        #endregion ICySchematicDocument Members

        /// <summary>
        /// Only a rename of the active sheet changes the page-name property; other sheets' renames
        /// go straight to the base class.
        /// </summary>
        protected override void OnSheetRenamed(CySheet sheet)
        {
            if (sheet == ActiveSheet)
                UpdateDocProp_ActiveSheetName(sheet);
            base.OnSheetRenamed(sheet);
        }

        /// <summary>
        /// When editor is null, both page properties keep their previous values.
        /// </summary>
        protected override void OnActiveSheetChanged(
            IValleRixSheetEditor prevEditor,
            IValleRixSheetEditor editor)
        {
            var sheet = ActiveSheet;

            if (editor != null)
            {
                UpdateDocProp_ActiveSheetName(sheet);
                UpdateDocProp_ActiveSheetNumber(sheet);
            }
            
            base.OnActiveSheetChanged(prevEditor, editor);
        }

        protected override void OnSheetsReordered()
        {
            // The page number is refreshed because reordering changes the active sheet's index
            // even though the active sheet is the same.
            var sheet = ActiveSheet;
            // Note that the sheet could be null while the schematic is openning
            if (sheet != null)
                UpdateDocProp_ActiveSheetNumber(sheet);

            base.OnSheetsReordered();
        }

        private void UpdateDocProp_ActiveSheetName(CySheet sheet)
        {
            var docProp = Model.DocProps.Lookup("Doc.PageName");
            docProp.Value = sheet.Name;
        }

        private void UpdateDocProp_ActiveSheetNumber(CySheet sheet)
        {
            var docProp = Model.DocProps.Lookup("Doc.PageNumber");
            // SheetIndex is zero-based while the page number is one-based: the sheet at index 0
            // shows as page 1.
            docProp.Value = sheet.SheetIndex + 1;
        }

        /// <summary>
        /// Only the "shape" entries are rebuilt. A location is added once for every entry
        /// FindShapesForLocs yields for it, so a location with no matching shapes is dropped. If no
        /// shape location survives, the base class is not called at all, even when other namespaces
        /// had locations.
        /// </summary>
        protected override void GoToLocs(
            Dictionary<string, List<CyDocLoc>> locsByNamespace)
        {
            List<CyDocLoc> shapeLocs;
            locsByNamespace.TryGetValue("shape", out shapeLocs);

            var locs = new List<CyDocLoc>();

            if ((shapeLocs != null) && (shapeLocs.Count > 0))
            {
                foreach (var loc in shapeLocs)
                {
                    var stop = false;
                    foreach (var kvp in FindShapesForLocs(new[] { loc }))
                    {
                        var shapes = kvp.Value;
                        foreach (var shape in shapes)
                        {
                            for (var temp = shape; temp.Parent != null; temp = temp.Parent)
                            {
                            }
                        }

                        if (!stop)
                            locs.Add(loc);
                    }
                }
            }

            if (locs.Count > 0)
            {
                // The caller's dictionary is copied so that replacing the "shape" list does not
                // change it; the other namespaces pass through unchanged.
                var newLocs = new Dictionary<string, List<CyDocLoc>>(locsByNamespace);
                newLocs["shape"] = locs;
                base.GoToLocs(newLocs);
            }
        }

        /// <summary>
        /// Locations outside the "shape" namespace are never highlighted here. Each shape location
        /// is added once for every entry FindShapesForLocs yields for it, and the base class is
        /// called only when at least one location was added.
        /// </summary>
        protected override void SetShapeHighlightState(
            IList<CyDocLoc> locations,
            bool showHighlight)
        {
            var highlightable = new List<CyDocLoc>();

            foreach (var location in locations)
            {
                if (location.NameSpace != "shape")
                    continue;

                CyDocLoc[] locs = { location };
                foreach (var kvp in FindShapesForLocs(locs))
                {
                    var shapes = kvp.Value;
                    foreach (var shape in shapes)
                    {
                        for (var temp = shape; temp.Parent != null; temp = temp.Parent)
                        {
                        }
                    }

                    highlightable.Add(location);
                }
            }
            if (highlightable.Count > 0)
                base.SetShapeHighlightState(highlightable, showHighlight);
        }

        #region Operations
        /// <summary>
        /// The undo record is pushed before the sheet changes, inside one session scope, so undo
        /// sees the disable as a single generic edit.
        /// </summary>
        internal void DisableSheet(ValleRixUndoHelper helper, CySheet sheet)
        {
            using (ValleRixSessionScope.Create(UndoStack, null))
            {
                UndoStack.Push(
                    CyUndoAction.GenericEdit,
                    new CySheetUndoInfo(sheet.Name, CySheetUndoInfo.OperationType.DISABLE),
                    helper);
                sheet.DisableSheet();
            }
        }

        /// <summary>
        /// The merge form finds name conflicts between the sheet and the rest of the model. The
        /// dialog is shown only for soft or hard conflicts, and a result other than OK leaves the
        /// sheet disabled. Silent renames are applied without a dialog. With neither, the sheet is
        /// enabled with an empty rename list.
        /// </summary>
        internal void EnableSheet(ValleRixUndoHelper helper, CySheet sheet)
        {
            using (CyMergeDisabled form = new CyMergeDisabled(Model, sheet))
            {
                if (form.SoftConflictsExist || form.HardConflictsExist)
                {
                    if (form.ShowDialog() == DialogResult.OK)
                        PerformSheetEnable(helper, sheet, form.Renames);
                }
                else if (form.SilentRenamesExist)
                {
                    PerformSheetEnable(helper, sheet, form.Renames);
                }
                else
                {
                    PerformSheetEnable(helper, sheet, new CyMergeInfo[0]);
                }
            }
        }

        /// <summary>
        /// The renames run before sheet.EnableSheet and inside the same session scope as the undo
        /// record, so they and the enable form a single undoable edit.
        /// </summary>
        private void PerformSheetEnable(ValleRixUndoHelper helper, CySheet sheet, IEnumerable<CyMergeInfo> mergeInfos)
        {
            using (ValleRixSessionScope.Create(UndoStack, null))
            {
                UndoStack.Push(
                    CyUndoAction.GenericEdit,
                    new CySheetUndoInfo(sheet.Name, CySheetUndoInfo.OperationType.ENABLE),
                    helper);
                foreach (var mergeInfo in mergeInfos)
                {
                    mergeInfo.Item.ApplyMergeInfo(mergeInfo.NewName);
                }
                sheet.EnableSheet();
            }
        }
        #endregion Operations

        /// <summary>
        /// The automation proxy wraps this document together with its framework.
        /// </summary>
        protected override ICyAutoFwkDoc CreateAutomationProxy()
        {
            return new CyAutoGdeSchematicDoc(Framework, this);
        }
    }
}
