/*
 * Provides an abstract schematic editor on top of the terminal-enabled editor base. The
 * constructor creates per-editor command IDs, puts them on the design palette, and registers
 * handlers for them and for shared factory commands. It also subscribes to settings, idle,
 * project, drag-drop and refresh-manager events, which Dispose later detaches. Canvas mouse, key
 * and paint handlers branch on InteractionMode: DrawWire hands input to a CyWireTool,
 * AddingSheetConn moves a floating sheet-connector shape until a left click commits it in an undo
 * session, and other modes go to the base. IsValid answers command enablement through a
 * per-command dispatch cache built on the first query. Catalog drags preview temporary shapes on
 * canvas layer 2 and, on drop, insert an instance or paste macro items into the model.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ActiproSoftware.ComponentModel;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Gde.Common;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Properties;
using NorleNo.Gde.SchMacros;
using NorleNo.Gde.Symbol;
using NorleNo.Gde.Tuner;
using NorleNo.Common.Db.DeviceDb;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Extensions.Gde;

namespace NorleNo.Gde.Schematic
{
    /// <summary>
    /// Tdoc must hold a Tmodel that is a CySchematic, so Model exposes schematic members such as
    /// IsTopSchematic, CompName and InsertSheetConn. Implementing ICyRfrReceivingClient lets the
    /// refresh manager deliver tickets to ProcessTkt.
    /// </summary>
    public abstract class CySchematicEditor<Tdoc, Tmodel> : CyTerminalEnabledEditor<Tdoc, Tmodel>, ICyRfrReceivingClient
        where Tdoc : ValleRixDocument<Tmodel>
        where Tmodel : CySchematic
    {
        #region fields
        /// <summary>
        /// Reset to false each time a shape popup menu is built, and set to true by
        /// AddAnalogEditorDocLocs once at least one analog-editor location link exists. The IsValid
        /// delegate for the two analog-editor commands returns it, so those commands are enabled
        /// only when a location was found for the menu just built.
        /// </summary>
        private bool m_showInAnalogEditorValid;
        private CyPrjMgmtProject m_project;
        /// <summary>
        /// Replaced by a new CyWireTool each time wire drawing starts, in AddWireClicked or
        /// AddDefaultShapeForDep. It is null until then. The DrawWire branches of the mouse and key
        /// handlers call it directly, so DrawWire mode has to be entered through one of those paths
        /// first.
        /// </summary>
        private CyWireTool m_wireTool;
        /// <summary>
        /// Set once in the constructor to a CySimpleRouter and handed to every CyWireTool through
        /// the WireRouter property.
        /// </summary>
        private ICyWireRouter m_wireRouter;
        /// <summary>
        /// This ID and the sheet-connector ID below are built in FillDEPWithSchElements with
        /// EditorID appended, so each open editor has its own palette commands.
        /// </summary>
        private CyCommandID m_drawWireId;
        private CyCommandID m_addSheetConnId;
        /// <summary>
        /// The floating sheet-connector shape that follows the mouse in AddingSheetConn mode. It is
        /// null whenever no connector is being placed. SetUpSheetConnShape sets it, and
        /// AddSheetConn and CancelCurrentOperation clear it.
        /// </summary>
        private CySheetConnShape m_addingSheetConnShape;
        /// <summary>
        /// Per-editor command that opens a help page. It is added to the system-reference menu only
        /// when there are no component datasheets, and IsValid always reports it as valid.
        /// </summary>
        private CyCommandID m_PrivoNo6HelpId;
        #endregion

        #region ctor
        /// <summary>
        /// Chains to the full constructor with showAxis set to false.
        /// </summary>
        protected CySchematicEditor(CyPrjMgmtProject project, WellaTo framework, CySheet sheet, Tdoc parent)
             : this(project, framework, sheet, parent, false)
        {
        }

        /// <summary>
        /// The base receives the help topic path used for this editor type.
        /// </summary>
        protected CySchematicEditor(CyPrjMgmtProject project, WellaTo framework, CySheet sheet, Tdoc parent, bool showAxis)
            : base(framework, sheet, parent, showAxis, "GDE/Schematic_Editor.htm")
        {
            m_project = project;

            // The command IDs must exist before the RegisterCommandHandler calls below use them.
            // RevisitDEPTerminals reads m_project through TerminalsDisabled and
            // ContainsSymbolFile, so the m_project assignment above must stay ahead of it.
            FillDEPWithSchElements(framework);
            RevisitDEPTerminals();

            // Like the palette IDs, the help command ID carries EditorID so each editor registers
            // a distinct command.
            m_PrivoNo6HelpId = CyCommandID.ObtainID("Schematic", "ShowPrivoNo6Help" + EditorID.ToString());

            // The per-editor palette IDs are registered without a click delegate. Their clicks
            // arrive through HandleLinkMouseDown and the base palette handling rather than through
            // a method here.
            framework.RegisterCommandHandler(m_addSheetConnId, this);
            framework.RegisterCommandHandler(m_addDigitalInOutTermId, this);
            framework.RegisterCommandHandler(m_addDigitalInputTermId, this);
            framework.RegisterCommandHandler(m_addDigitalOutputTermId, this);
            framework.RegisterCommandHandler(m_addAnalogInOutTermId, this);
            framework.RegisterCommandHandler(m_addAnnotationInOutTermId, this);
            framework.RegisterCommandHandler(m_drawWireId, this);
            // The shared factory and plugin command IDs are each bound to a click handler on this
            // instance. The same ID is therefore registered by every open schematic editor.
            framework.RegisterCommandHandler(CySchematicEditorFactory.GenerateSymbolId, this, new EventHandler<CyCommandClickedEventArgs>(GenerateSymbolClicked));
            framework.RegisterCommandHandler(CySchematicEditorFactory.GenerateMacroId, this, new EventHandler<CyCommandClickedEventArgs>(GenerateMacroClicked));
            framework.RegisterCommandHandler(CySchematicEditorFactory.OpenDwDatasheetId, this, new EventHandler<CyCommandClickedEventArgs>(OpenDwDatasheetClicked));
            framework.RegisterCommandHandler(CySchematicEditorFactory.OpenDwDatasheetUrlId, this, new EventHandler<CyCommandClickedEventArgs>(OpenDwUrlClicked));
            framework.RegisterCommandHandler(CySchematicEditorFactory.OpenDSId, this, new EventHandler<CyCommandClickedEventArgs>(OpenSelectedInstDatasheetClicked));
            framework.RegisterCommandHandler(CySchematicEditorFactory.ToggleInstEnabledStateId, this, new EventHandler<CyCommandClickedEventArgs>(ToggleInstEnabledStateClicked));
            framework.RegisterCommandHandler(CySchematicEditorFactory.OpenComponentWebpageId, this, new EventHandler<CyCommandClickedEventArgs>(OpenSelectedInstWebpageClicked));
            framework.RegisterCommandHandler(CySchematicEditorFactory.FindExamplePrjId, this, new EventHandler<CyCommandClickedEventArgs>(OpenExamplePrjClicked));
            framework.RegisterCommandHandler(CySchematicEditorFactory.LaunchTunerId, this, new EventHandler<CyCommandClickedEventArgs>(LaunchTunerClicked));
            framework.RegisterCommandHandler(CySchematicEditorFactory.ChangeTemplateId, this, new EventHandler<CyCommandClickedEventArgs>(ChangeTemplateClicked));
            framework.RegisterCommandHandler(ValleRixPlugin.ShowInAnalogEditorMenuId, this, new EventHandler<CyCommandClickedEventArgs>(ShowInAnalogEditorClicked));
            framework.RegisterCommandHandler(ValleRixPlugin.GotoInAnalogEditorId, this, new EventHandler<CyCommandClickedEventArgs>(GotoInAnalogEditorClicked));
            framework.RegisterCommandHandler(m_PrivoNo6HelpId, this, new EventHandler<CyCommandClickedEventArgs>(ShowPrivoNo6Help));

            // No sheet connector is pending when the editor opens, so the mouse, paint and cancel
            // handlers see null until the sheet-connector command runs.
            m_wireRouter = new CySimpleRouter();
            m_addingSheetConnShape = null;
            // Changes to rubber-banding colours, the rubber-banding switch and the terminal
            // setting reach this editor through GarreTecSettings_PropertyChanged.
            CyApp.AquireSettings<GarreTecSettings>().PropertyChanged += GarreTecSettings_PropertyChanged;
            // Idle events drive the rubber-banding work in Framework_Idle: the route timer, route
            // requests, error previews and mock-up routes.
            this.Framework.Idle += Framework_Idle;
            // A change of the project's top component can turn this schematic into, or out of, the
            // top schematic, so the terminal palette links are rechecked in PossibleDEPChanges.
            m_project.ProjectTopComponentChanged += PossibleDEPChanges;

            // The drag handlers below show preview shapes while a catalog item hovers over the
            // canvas and insert the item on drop.
            Canvas.AllowDrop = true;
            Canvas.DragDrop += Canvas_DragDrop;
            Canvas.DragEnter += Canvas_DragEnter;
            Canvas.DragLeave += Canvas_DragLeave;
            Canvas.DragOver += Canvas_DragOver;

            // Tickets for these two actions arrive in ProcessTkt. Dispose removes both
            // registrations with UnRegisterAllActions.
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.ComponentChanged, this);
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.ProjectTreeChanged, this);
        }
        #endregion

        #region propties
        /// <summary>
        /// Looked up from the app plugin on every access rather than stored. It loads symbols by
        /// canonical name for the drop checks and for AddInst.
        /// </summary>
        private CySymbolCache SymbolCache
        {
            get { return GarreTecFactory.GetAppPlugin().SymbolFactory; }
        }

        /// <summary>
        /// Macro counterpart of SymbolCache, used by the macro drop check, the macro preview and
        /// AddMacro.
        /// </summary>
        private CySchematicMacroCache SchMacroCache
        {
            get { return GarreTecFactory.GetAppPlugin().SchMacroFactory; }
        }

        /// <summary>
        /// Turns on the base class rubber-banding support, whose state fields are read in
        /// Framework_Idle and GarreTecSettings_PropertyChanged.
        /// </summary>
        protected override bool RbrEditorSupportsRubberBanding
        {
            get { return true; }
        }

        /// <summary>
        /// Besides the base clipboard use, the EditPaste validity check scans these formats while
        /// drawing a wire. Any one of them being present enables paste in that mode.
        /// </summary>
        protected override IEnumerable<string> SupportedClipboardFormats
        {
            get
            {
                yield return "NorleNo GDE Graphics";
                yield return "NorleNo Schematic Graphics";
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Holds, per command ID, the CyIsValidDispatch chosen on the first IsValid query. Entries
        /// are never removed, so the choice for an ID stays fixed for the editor's life. Delegate
        /// entries still evaluate the current sheet, selection and settings on every call.
        /// </summary>
        private CyDictionary<CyCommandID, CyIsValidDispatch> m_dispatchMap = new CyDictionary<CyCommandID, CyIsValidDispatch>();
        /// <summary>
        /// Click handler for m_PrivoNo6HelpId, which opens a fixed help topic through the
        /// application help provider.
        /// </summary>
        private void ShowPrivoNo6Help(object sender, CyCommandClickedEventArgs e)
        {
            CyApp.CyHelpProvider.ShowHelp("build/Generated_Files_(PrivoNo_6).htm");
        }

        /// <summary>
        /// Undoes the constructor's subscriptions only when disposing is true. It also clears the
        /// model's EditInstParamDelegate so the model no longer holds a method of this editor. The
        /// base Dispose runs last in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Framework.Idle -= Framework_Idle;
                S3DbSettings.PropertyChanged -= GarreTecSettings_PropertyChanged;
                m_project.ProjectTopComponentChanged -= PossibleDEPChanges;
                Canvas.DragDrop -= Canvas_DragDrop;
                Canvas.DragEnter -= Canvas_DragEnter;
                Canvas.DragLeave -= Canvas_DragLeave;
                Canvas.DragOver -= Canvas_DragOver;
                Model.EditInstParamDelegate = null;
                RfrMgr.UnRegisterAllActions(this);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The model's parameter-edit callback points at this editor only while the editor is
        /// shown. Hidden clears it again, so double-click parameter edits route to the visible
        /// editor.
        /// </summary>
        public override void Shown()
        {
            Model.EditInstParamDelegate = LaunchInstParamEditor;
            base.Shown();
        }

        public override void Hidden()
        {
            // Clears the callback before the base hides the editor, the counterpart of Shown.
            Model.EditInstParamDelegate = null;
            base.Hidden();
        }

        /// <summary>
        /// Each setting name is checked on its own, and only the matching rubber-banding field or
        /// the terminal visibility is refreshed. Other property names change nothing.
        /// </summary>
        private void GarreTecSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SchematicRubberBanding")
            {
                m_rbrUseRbrByDefault = (S3DbSettings.SchematicRubberBanding == CyRubberBandingOffOn.On);
            }
            if (e.PropertyName == "SchematicRubberBandingManhattanColor")
            {
                m_rbrPreviewManhattanColor = S3DbSettings.SchematicRubberBandingManhattanColor;
            }

            if (e.PropertyName == "SchematicRubberBandingRatsNestColor")
            {
                m_rbrPreviewRatsNestColor = S3DbSettings.SchematicRubberBandingRatsNestColor;
            }
            // Showing or hiding the terminals based on the global settings
            if (e.PropertyName == "EnableDEPTerminal" && Model.IsTopSchematic && !ContainsSymbolFile())
            {
                // Only a top schematic whose component has no symbol representation follows the
                // global terminal setting. Every other schematic keeps its terminal links as they
                // are.
                HandleDEPTerminals(S3DbSettings.EnableDEPTerminal);
            }
        }

        /// <summary>
        /// Builds the floating sheet connector. Rendering is suspended while it is created at the
        /// origin, styled, placed on the foreground layer, put into edit mode and moved to the
        /// mouse, so it is drawn once at its final place.
        /// </summary>
        private void SetUpSheetConnShape()
        {
            Canvas.SuspendRendering();
            // Create a new sheet conn shape to add
            m_addingSheetConnShape = new CySheetConnShape(0, 0);
            m_addingSheetConnShape.SetupStyles();
            ValleRixSheetEditor.SetupShapeOther(m_addingSheetConnShape);

            // Move the new shape with the mouse
            // The shape is always on the foreground layer
            Canvas.Add(Canvas.ForegroundLayer, m_addingSheetConnShape);
            m_addingSheetConnShape.EditStart(true);

            // The mouse position goes from screen to client to world coordinates and is rounded to
            // whole units, for example world (12.4, 7.6) becomes (12, 8). It is not grid-snapped
            // here; the first mouse move snaps it with ForceAdjustForGrid.
            Point seed = Point.Round(Canvas.ClientToWorld(Canvas.PointToClient(Control.MousePosition)));
            m_addingSheetConnShape.EditMoveTo(seed.X, seed.Y);
            Canvas.ResumeRendering();
        }

        /// <summary>
        /// Keeps the palette state, status message and cursor in line with the current mode. Wire
        /// drawing uses a cross cursor and sheet-connector placement the default cursor.
        /// AddingTerminal and all other modes are handled by the base.
        /// </summary>
        protected override void SetCommandIconAndCursor()
        {
            BarCommand cmd;
            switch (InteractionMode)
            {
                case CyInteractionMode.DrawWire:
                    CreateStatusMsg(ValleRixResource.CreatingWireStatusMsg);
                    cmd = Framework.GetCommand(m_drawWireId);
                    // The command is raised only when its button is not already checked, so a
                    // button that is already checked is left as it is.
                    if (!((CyButtonCommand)cmd).Checked)
                        this.Framework.RaiseCommand(cmd);
                    ChangeCursor(Cursors.Cross);
                    break;
                case CyInteractionMode.AddingSheetConn:
                    CreateStatusMsg(ValleRixResource.CreatingSheetConnStatusMsg);
                    cmd = Framework.GetCommand(GetAddSheetConnId());
                    if (!((CyButtonCommand)cmd).Checked)
                        this.Framework.RaiseCommand(cmd);
                    ChangeCursor(Cursors.Default);
                    break;
                case CyInteractionMode.AddingTerminal:
                default:
                    base.SetCommandIconAndCursor();
                    break;
            }
        }
        /// <summary>
        /// Factory method the base uses to create the model object for a new terminal. Here it is a
        /// CySchematicTerminal bound to Model, with the direction and type taken from the palette
        /// info.
        /// </summary>
        protected override CyTerminal GetTerminal(CyTerminalInfo info, string termName)
        {
            CySchematicTerminal terminal;
            CySchematicTerminal.Create(Model, termName, info.Direction, info.Type, out terminal);
            return terminal;
        }

        /// <summary>
        /// Drawing counterpart of GetTerminal: a CySchematicTermShape with the same direction and
        /// type, the attached annotation and the given position.
        /// </summary>
        protected override CyTermShape GetTermShape(CyTerminalInfo info, CyAttachedAnnotation ann, float x, float y, bool putTermNameNearTerminal)
        {
            return new CySchematicTermShape(info.Direction, info.Type, ann, x, y, putTermNameNearTerminal);
        }

        private CyCommandID GetAddSheetConnId()
        {
            return m_addSheetConnId;
        }

        /// <summary>
        /// Adds a design-wide documentation submenu only for CyPrjMgmtProjectPrivoNoExe projects
        /// that have a component resource model. For each selected component datasheet, in the
        /// model's sorted order, it adds an "Open X Datasheet" link and an "Open X Webpage" link. A
        /// help link is appended when there are no datasheets and the device uses driver-style
        /// APIs.
        /// </summary>
        protected override void GetSystemReferencePopupMenu(ref CyPopupMenu popupMenu)
        {
            CyPrjMgmtProjectPrivoNoExe exePrj = Model.Project as CyPrjMgmtProjectPrivoNoExe;
            if (exePrj != null)
            {
                IDralaZaModel comAndResModel = exePrj.DWRMgr.GetResourceModel<IDralaZaModel>(CyResourceType.Component);
                if (comAndResModel != null)
                {
                    CyPopupButtonCommand popupCommand = (CyPopupButtonCommand)this.Framework.GetCommand(WellaTo.SystemRefId);
                    popupCommand.CanCustomizeCreate = false;

                    BarPopupButtonLink popupLink = new BarPopupButtonLink(popupCommand);
                    // Create the list of datasheets
                    SortedList<CyCompDoc, string> datasheetList = comAndResModel.GetSortedSelectedSupportedComponentDataSheets();
                    // Create the open datasheet command
                    CyButtonCommand openCmd = CyButtonCommand.Obtain(Framework,
                        CySchematicEditorFactory.OpenDwDatasheetId, "Open design-wide datasheet", 2, ValleRixSheetEditor.DataSheetImageId);
                    openCmd.CanCustomizeCreate = false;
                    // Create the open url command
                    CyButtonCommand openUrlCmd = CyButtonCommand.Obtain(Framework,
                        CySchematicEditorFactory.OpenDwDatasheetUrlId, "Open design-wide URL");
                    openUrlCmd.CanCustomizeCreate = false;

                    List<BarCommandLink> datasheetLinks = new List<BarCommandLink>();
                    List<BarCommandLink> urlLinks = new List<BarCommandLink>();

                    // Create all the open datasheet command links
                    foreach (KeyValuePair<CyCompDoc, string> kvp in datasheetList)
                    {
                        CyCompDoc datasheet = kvp.Key;
                        string url = kvp.Value;

                        BarCommandLink datasheetLink = openCmd.CreateCommandLink(string.Format("Open {0} Datasheet", datasheet.Name));
                        // The CyCompDoc tag is what OpenDwDatasheetClicked reads to find the file
                        // to open.
                        datasheetLink.Tag = datasheet;
                        datasheetLinks.Add(datasheetLink);

                        BarCommandLink urlLink = openUrlCmd.CreateCommandLink(string.Format("Open {0} Webpage", datasheet.Name));
                        // The URL tag is what OpenDwUrlClicked opens. A null or empty URL leaves
                        // the link visible but disabled.
                        urlLink.Tag = url;
                        urlLink.Enabled = string.IsNullOrEmpty(url) ? DefaultableBoolean.False : DefaultableBoolean.True;
                        urlLinks.Add(urlLink);
                    }
                    BarCommandLink privono6link = null;

                    CyPrjMgmtProjectPrivoNoExe prj = Model.Project.Project as CyPrjMgmtProjectPrivoNoExe;
                    // The help entry appears only in place of datasheets. With one or more
                    // datasheets it is never added.
                    if (datasheetList.Count == 0 && prj != null && CyDcUtils.UsesDriverStyleApis(prj.SelectedDevice))
                    {
                        CyButtonCommand privono6Cmd = CyButtonCommand.Obtain(Framework,
                            m_PrivoNo6HelpId, ValleRixResource.PrivoNo6Help);

                        privono6link = privono6Cmd.CreateCommandLink(ValleRixResource.PrivoNo6Help);
                    }

                    // Menu order is datasheet links, then webpage links, then the help link. There
                    // is one webpage link per datasheet link, so the webpage group separator
                    // exists only when there are datasheets.
                    popupLink.CommandLinks.AddRange(datasheetLinks.ToArray());
                    if (urlLinks.Count > 0)
                    {
                        urlLinks[0].BeginAGroup = true;
                        popupLink.CommandLinks.AddRange(urlLinks.ToArray());
                    }

                    if(privono6link != null)
                    {
                        popupLink.CommandLinks.Add(privono6link);
                    }

                    popupMenu.CommandLinks.Add(popupLink);
                }
            }
        }
        /// <summary>
        /// The editor's context menu always gets the template and page commands. Generate Symbol is
        /// added in front of them only when component creation is supported. The page command is
        /// Enable Page for a disabled sheet and Disable Page otherwise.
        /// </summary>
        protected override void GetEditorSpecifiedPopupMenu(ref CyPopupMenu popupMenu)
        {
            CyButtonCommand cmd = CyButtonCommand.Obtain(this.Framework, CySchematicEditorFactory.GenerateSymbolId, ValleRixResource.GenerateSymbol, 1, CySchematicEditorFactory.ImageID, true, true, false, ValleRixPlugin.InteractionModeGroup);
            CyButtonCommand mCmd = (CyButtonCommand)Framework.GetCommand(CySchematicEditorFactory.ChangeTemplateId);
            BarCommand pageCmd = Sheet.Disabled ? Framework.GetCommand(CySchematicEditorFactory.EnablePageId) : Framework.GetCommand(CySchematicEditorFactory.DisablePageId);

            bool compCreationSupported = CompCreationSupported;

            if (compCreationSupported)
            {
                popupMenu.CommandLinks.AddRange(new BarCommandLink[]{cmd.CreateCommandLink(true),
                                                                mCmd.CreateCommandLink(),
                                                                pageCmd.CreateCommandLink()});
            }
            else
            {
                popupMenu.CommandLinks.AddRange(new BarCommandLink[]{
                                                                mCmd.CreateCommandLink(true),
                                                                pageCmd.CreateCommandLink()});
            }
        }

        /// <summary>
        /// True for any project that is not a CyPrjMgmtProjectPrivoNoExe, and for exe projects
        /// whose device's marketing series allows user customization. Otherwise the EXT_DEV feature
        /// configuration decides. It gates Generate Symbol and Generate Macro both in the menus and
        /// in IsValid.
        /// </summary>
        private bool CompCreationSupported
        {
            get
            {
                CyPrjMgmtProjectPrivoNoExe exePrj = Model.Project.Project as CyPrjMgmtProjectPrivoNoExe;
                if ((exePrj != null) && !(exePrj.SelectedDevice.MarketingSeries.AllowUserCustomization))
                {
                    return CyApp.Current.IsFeatureCfgSet(CyAppFeatureCfg.EXT_DEV);
                }
                return true;
            }
        }

        /// <summary>
        /// The shape context menu gains Generate Macro only when component creation is supported.
        /// </summary>
        protected override void GetShapeEditorSpecifiedPopupMenu(ref CyPopupMenu popupMenu)
        {
            CyButtonCommand cmd = CyButtonCommand.Obtain(this.Framework, CySchematicEditorFactory.GenerateMacroId, ValleRixResource.GenerateMacro, -1, CyUniqueID.Empty, true, true, false, ValleRixPlugin.InteractionModeGroup);

            bool compCreationSupported = CompCreationSupported;

            if (compCreationSupported)
            {
                popupMenu.CommandLinks.AddRange(new BarCommandLink[]{ cmd.CreateCommandLink() });
            }
        }
        /// <summary>
        /// Opens the template picker with the current template preselected and the schematic's file
        /// name in the title. On OK it swaps templates inside one undo session: it records the old
        /// template proxy as overwritten, removes it, then wraps the chosen template in a new
        /// proxy, records it as added and inserts it. UpdateZoom runs after the session closes.
        /// </summary>
        private void ChangeTemplateClicked(object sender, CyCommandClickedEventArgs e)
        {
            using (CySheetTemplatePicker sheetTemplatePicker = new CySheetTemplatePicker(string.Empty))
            {
                sheetTemplatePicker.DefaultTemplate = Model.SheetMgr.Template;
                sheetTemplatePicker.Text = string.Format(ValleRixResource.ChangeTemplateDialogText, Path.GetFileName(Model.FileName));
                if (sheetTemplatePicker.ShowDialog() == DialogResult.OK)
                {
                    using (ValleRixSessionScope scope = ValleRixSessionScope.Create(Parent.UndoStack, UndoHelper))
                    {
                        Parent.UndoStack.Push(CyUndoAction.Overwrite, Model.SheetMgr.TemplateUndoProxy, null);
                        Model.RemoveSheetTemplate(Model.SheetMgr.TemplateUndoProxy);
                        CySheetTemplateUndoProxy undoObj = new CySheetTemplateUndoProxy(sheetTemplatePicker.SheetTemplate);
                        Parent.UndoStack.Push(CyUndoAction.Add, undoObj, null);
                        Model.InsertSheetTemplate(undoObj);
                    }
                    UpdateZoom();
                }
            }
        }
        /****************************GenerateMacroClicked**************************/
        private void GenerateMacroClicked(object sender, CyCommandClickedEventArgs e)
        {
            // Does nothing unless shapes are selected. It derives a free macro name from the
            // plugin's name template and the component name, finds this schematic's project file
            // by canonical path, and creates the macro in the same virtual directory under the
            // same parent. It then copies the selection into the new macro's editor.
            CyShape[] selectedShapes = Canvas.SelectedShapes;

            if (selectedShapes.Length > 0)
            {
                ValleRixPlugin gdePlugin = ValleRixPlugin.GetAppPlugin();
                var macroNameTemplate = gdePlugin.SCH_MACRO_NAME_TEMPLATE;

                string specificName = CyNewComponentItemDialog.GetSpecificName(macroNameTemplate, Model.CompName, false, m_project);
                CyPrjMgmtFile file = m_project.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(Model.FileName).Value, false);
                string fileName = Path.Combine(file.VirtualDirectoryName, specificName);
			    if (gdePlugin.CreateNewSchMacroOnDisk(fileName, null, Model.Project, file.Parent, null))
                {
					ICyDocument document;
                    // The document is fetched by the same path it was created under, and its
                    // active editor is cast to CySchMacroEditor. This relies on
                    // CreateNewSchMacroOnDisk having opened the new macro in an editor.
                    Framework.DocumentManager.TryGetDocument(fileName, out document);
                    CySchMacroDocument doc = (CySchMacroDocument)document;
                    CySchMacroEditor schMacroEditor = (CySchMacroEditor)doc.ActiveEditor;
                    PopulateMacro(schMacroEditor, selectedShapes);
                }
            }
        }

        /// <summary>
        /// Copies the given shapes into the macro editor's model. Only shapes whose Tag is a
        /// CyCarton with a pastable item that accepts the target are used. The copies are shifted
        /// together so the centre of their combined bounds lands on the centre of the macro page,
        /// snapped to the grid. Each paste that succeeds pushes an Add undo entry; failed pastes
        /// are skipped.
        /// </summary>
        private static void PopulateMacro(CySchMacroEditor schMacroEditor, IEnumerable<CyShape> sourceShapes)
        {
            CySsModel targetModel = schMacroEditor.Model;

            ICyPastable item;
            List<ICyPastable> CPS = new List<ICyPastable>();

            // Starts as an empty rectangle; the first accepted shape's bounds replace it, and
            // later ones are unioned in.
            RectangleF boundsRect = RectangleF.Empty;
            foreach (CyShape shape in sourceShapes)
            {
                CyCarton cCarton = shape.Tag as CyCarton;
                if (cCarton != null)
                {
                    item = cCarton.Pastable;
                    if (item != null && item.CanPasteIntoTarget(targetModel))
                    {
                        // A paste copy is taken so the items in the source schematic are not
                        // changed by the paste.
                        var pasteableItem = CySsModel.CopyForPaste<ICyPastable>(item);
                        CPS.Add(pasteableItem);
                        if (boundsRect.IsEmpty)
                        {
                            boundsRect = shape.EditBounds;
                        }
                        else
                        {
                            boundsRect = RectangleF.Union(boundsRect, shape.EditBounds);
                        }
                    }
                }
            }

            schMacroEditor.Canvas.SuspendRendering();
            {
                using (ValleRixSessionScope scope = ValleRixSessionScope.Create(schMacroEditor.Parent.UndoStack, schMacroEditor.UndoHelper))
                {
                    {
                        // One name-change map is shared by all pastes in this batch, so names
                        // renamed to avoid clashes are resolved consistently across the copied
                        // items.
                        CyNameChangeMap nameChangeMap = new CyNameChangeMap();
                        var center = CyRectangleF.GetCenterCenter(boundsRect);
                        var dropPos = CyRectangleF.GetCenterCenter(schMacroEditor.Sheet.PageShape.EditBounds);
                        // Example: combined bounds centred at (100, 50) and a page centred at
                        // (300, 200) give a delta of (200, 150), which AdjustForGrid then snaps
                        // before every item is pasted with that offset.
                        var delta = new PointF(dropPos.X - center.X, dropPos.Y - center.Y);
                        var snapped = schMacroEditor.AdjustForGrid(delta);

                        CyErr err;
                        foreach(var pasteable in CPS)
                        { 
                            err = pasteable.PasteIntoTarget(targetModel, snapped, nameChangeMap, CyPasteType.External);
                            if(err.IsOk)
                            {
                                schMacroEditor.Parent.UndoStack.Push(CyUndoAction.Add, pasteable.UndoObj, targetModel.IsModified, schMacroEditor.UndoHelper);
                            }
                        }
                    }
                }
                schMacroEditor.Canvas.ResumeRendering();
            }
        }

        /// <summary>
        /// Handler for the design-wide webpage links built in GetSystemReferencePopupMenu, which
        /// carry the URL as their tag. If the browser cannot be opened, the URL and error text are
        /// passed to bse.CannotOpenWebpage together with the application's message manager.
        /// </summary>
        private void OpenDwUrlClicked(object sender, CyCommandClickedEventArgs e)
        {
            // This command is expected to be fired with tag = url path on browser
            String url = e.CommandLink.Tag as String;
            CyErr err = CyWinShell.OpenUrlInDefaultBrowser(url);
            if (err.IsNotOk)
            {
                bse.CannotOpenWebpage(CyApp.GetCurrentApp().MessageManager, url, err.Message);
            }
        }

        /// <summary>
        /// When the tag is not a CyCompDoc, both the path and the PDF argument passed on are null.
        /// </summary>
        private void OpenDwDatasheetClicked(object sender, CyCommandClickedEventArgs e)
        {
            // This command is expected to be fired with tag = CyCompDoc
            CyCompDoc compDoc = e.CommandLink.Tag as CyCompDoc;
            this.Framework.DocumentManager.OpenDataSheet(compDoc == null ? null : compDoc.Path, compDoc == null ? null : compDoc.PdfCommandLineArg);
        }

        /// <summary>
        /// Passes the schematic's file name and this editor's GenerateSymbol method as the callback
        /// that fills the symbol editor from this model.
        /// </summary>
        private void GenerateSymbolClicked(object sender, CyCommandClickedEventArgs e)
        {
            ValleRixSheetEditor.GenerateSymbol(Framework, Model.FileName, m_project as ICyComponentManager, GenerateSymbol);
        }

        /// <summary>
        /// Returns an instance only when exactly one shape is selected and that shape is a
        /// CyInstShape. For example, two selected instances, or one selected wire, give null.
        /// </summary>
        private CyInst GetSelectedInst()
        {
            if (Canvas.SelectedShapesCount != 1)
            {
                return null;
            }
            foreach (CyShape shape in Canvas.SelectedShapes)
            {
                CyInstShape instShape = shape as CyInstShape;
                if (instShape != null)
                {
                    return instShape.Instance;
                }
            }

            return null;
        }

        /// <summary>
        /// Toggles the selected instance's remove parameter using the parent document as supporter.
        /// IsValid enables this command only when ToggleRemoveParamValid accepts the current
        /// selection.
        /// </summary>
        private void ToggleInstEnabledStateClicked(object sender, EventArgs e)
        {
            IDrateZaupporter supporter = Parent;
            CyEditorInstBindContext context = new CyEditorInstBindContext(Model);
            var inst = GetSelectedInst();
            CyInst.ToggleRemoveParam(supporter, inst, context);
        }

        /// <summary>
        /// inst is null unless exactly one instance shape is selected; the tuner startup receives
        /// it as is.
        /// </summary>
        private void LaunchTunerClicked(object sender, EventArgs e)
        {
            var inst = GetSelectedInst();
            CyTunerStartup.StartTuner(inst);
        }

        /// <summary>
        /// Delegates to the shared CySchematicEditor helper with the single selected instance, or
        /// null.
        /// </summary>
        private void OpenExamplePrjClicked(object sender, EventArgs e)
        {
            var inst = GetSelectedInst();
            CySchematicEditor.OpenExamplePrjClicked(inst);
        }

        /// <summary>
        /// Opens the data sheet for an instance that's currently selected.
        /// </summary>
        private void OpenSelectedInstDatasheetClicked(object sender, EventArgs e)
        {
            var inst = GetSelectedInst();
            // A bind context on Model is built for the shared datasheet helper.
            CySchematicEditor.ViewDataSheetAnotherApp(Framework, inst, new CyEditorInstBindContext(Model));
        }

        /// <summary>
        /// IsValid enables this command only when the single selected instance has a shared master
        /// with a non-empty URL.
        /// </summary>
        private void OpenSelectedInstWebpageClicked(object sender, EventArgs e)
        {
            var inst = GetSelectedInst();
            CySchematicEditor.OpenWebpage(inst.SharedMaster.URL);
        }
        /// <summary>
        /// Creates the per-editor command IDs by appending EditorID to fixed names, then adds the
        /// palette links. The third argument of each AddDesignPaletteLink is an image index into
        /// the factory image set. The terminal ID fields are assigned here, so this must run before
        /// any terminal command is registered or hidden.
        /// </summary>
        private void FillDEPWithSchElements(WellaTo framework)
        {
            m_addDigitalInputTermId = CyCommandID.ObtainID("Schematic", "Add Digital Input Term" + EditorID.ToString());
            m_addDigitalOutputTermId = CyCommandID.ObtainID("Schematic", "Add Digital Output Term" + EditorID.ToString());
            m_addDigitalInOutTermId = CyCommandID.ObtainID("Schematic", "Add Digital Inout Term" + EditorID.ToString());
            m_addAnalogInOutTermId = CyCommandID.ObtainID("Schematic", "Add Analog Inout Term" + EditorID.ToString());
            m_addAnnotationInOutTermId = CyCommandID.ObtainID("Schematic", "Add External Inout Term" + EditorID.ToString());

            m_drawWireId = CyCommandID.ObtainID("Schematic", "Draw Wire" + EditorID);
            m_addSheetConnId = CyCommandID.ObtainID("Schematic", "Add Sheet Conn" + EditorID);

            AddDesignPaletteLink(framework, m_addSheetConnId, ValleRixResource.AddSheetConn, 12,
                CySchematicEditorFactory.ImageID, true, true);

            AddDesignPaletteLink(framework, m_drawWireId, ValleRixResource.DrawWire, 0,
                CySchematicEditorFactory.ImageID, true, true);

            AddDesignPaletteLink(framework, m_addDigitalInputTermId, ValleRixResource.AddDigitalInputTerm, 5,
                CySchematicEditorFactory.ImageID, false, true);

            AddDesignPaletteLink(framework, m_addDigitalOutputTermId, ValleRixResource.AddDigitalOutputTerm, 6,
                CySchematicEditorFactory.ImageID, false, true);

            AddDesignPaletteLink(framework, m_addDigitalInOutTermId, ValleRixResource.AddDigitalInOutTerm, 7,
                CySchematicEditorFactory.ImageID, false, true);

            AddDesignPaletteLink(framework, m_addAnalogInOutTermId, ValleRixResource.AddAnalogInOutTerm, 10,
                CySchematicEditorFactory.ImageID, false, true);

            AddDesignPaletteLink(framework, m_addAnnotationInOutTermId, ValleRixResource.AddAnnotationInOutTerm, 13,
                CySchematicEditorFactory.ImageID, false, true);

        }
        /// <summary>
        /// True only for a top schematic whose component has no symbol representation while the
        /// global EnableDEPTerminal setting is off. Any other schematic reports false, so its
        /// terminal commands depend only on the sheet being enabled.
        /// </summary>
        private bool TerminalsDisabled
        {
            get
            {
                bool disabled;
                if (Model.IsTopSchematic && !ContainsSymbolFile())
                {
                    disabled = !S3DbSettings.EnableDEPTerminal;
                }
                else
                {
                    disabled = false;
                }

                return disabled;
            }
        }
        /// <summary>
        /// Brings the five terminal palette links in line with TerminalsDisabled; the constructor
        /// calls it after creating them.
        /// </summary>
        private void RevisitDEPTerminals()
        {
            HandleDEPTerminals(!TerminalsDisabled);
        }

        /// <summary>
        /// Looks up the component master for this model's component name and selector in the exe
        /// project's library. It is true only when the master exists and has a SYMBOL
        /// representation. It is false for non-exe projects, for a missing library or model, and
        /// for an unknown master.
        /// </summary>
        private bool ContainsSymbolFile()
        {
            bool containsSymbolFile = false;
            CyPrjMgmtProjectPrivoNoExe exePrj = m_project as CyPrjMgmtProjectPrivoNoExe;
            if (exePrj != null && exePrj.Library != null && Model != null)
            {
                CyLibrary library = exePrj.Library;

                CyComponentMaster componentMaster = library.GetComponentMaster(Model.CompName, Model.ComponentSelector);
                if (componentMaster != null)
                {
                    if (componentMaster.HasRepresentation(CyComponentRepTypeEnums.SYMBOL))
                    {
                        containsSymbolFile = true;
                    }
                }
            }
            return containsSymbolFile;
        }

        /// <summary>
        /// Runs when the project's top component changes. Schematics with a symbol are left alone.
        /// A top schematic hides the terminal links only when the setting is off and never shows
        /// them here. A schematic that is not on top gets them enabled.
        /// </summary>
        private void PossibleDEPChanges(object sender, EventArgs e)
        {
            if (!ContainsSymbolFile())
            {
                if (Model.IsTopSchematic)
                {
                    if (!S3DbSettings.EnableDEPTerminal)
                    {
                        HandleDEPTerminals(false);
                    }
                }
                else
                {
                    HandleDEPTerminals(true);
                }
            }
        }

        /// <summary>
        /// Builds a map from each terminal command ID to its tooltip text and hands it to the base,
        /// which shows or hides those palette links. The map is rebuilt on every call, so it always
        /// uses the current ID fields.
        /// </summary>
        private void HandleDEPTerminals(bool enable)
        {
            CyDictionary<CyCommandID, string> hiddenLinksIdsToTooltips = new CyDictionary<CyCommandID, string>();
            hiddenLinksIdsToTooltips.Add(m_addDigitalInputTermId, ValleRixResource.AddDigitalInputTerm);
            hiddenLinksIdsToTooltips.Add(m_addDigitalOutputTermId, ValleRixResource.AddDigitalOutputTerm);
            hiddenLinksIdsToTooltips.Add(m_addDigitalInOutTermId, ValleRixResource.AddDigitalInOutTerm);
            hiddenLinksIdsToTooltips.Add(m_addAnalogInOutTermId, ValleRixResource.AddAnalogInOutTerm);
            hiddenLinksIdsToTooltips.Add(m_addAnnotationInOutTermId, ValleRixResource.AddAnnotationInOutTerm);

            if (enable)
            {
                EnableHiddenDesignPaletteLinks(Framework, hiddenLinksIdsToTooltips);
            }
            else
            {
                DisableHiddenDesignPaletteLinks(Framework, hiddenLinksIdsToTooltips);
            }

        }

        /// <summary>
        /// Gives the delegates cached in m_dispatchMap a named method to reach the base IsValid for
        /// the same command.
        /// </summary>
        private bool BaseIsValid(CyCommandID commandId)
        {
            return base.IsValid(commandId);
        }

        /// <summary>
        /// On the first query for a command ID, picks a dispatch and caches it. Valid means always
        /// enabled, Delegate runs a stored check, and Passthrough defers to the base. Later queries
        /// skip the lookup and only evaluate the cached dispatch.
        /// </summary>
        protected override bool IsValid(CyCommandID commandId)
        {
            CyIsValidDispatch dispatch;
            m_dispatchMap.TryGetValue(commandId, out dispatch);
            if (dispatch == null)
            {
                // A loop that runs once, so that break can leave the chain of checks at the first
                // match; an unmatched ID falls out with dispatch still null.
                for (int i = 0; i < 1; ++i)
                {
                    if (commandId == CySchematicEditorFactory.OpenDSId ||
                        commandId == CySchematicEditorFactory.FindExamplePrjId ||
                        commandId == CySchematicEditorFactory.LaunchTunerId ||
                        commandId == WellaTo.SystemRefId ||
                        commandId == CySchematicEditorFactory.OpenDwDatasheetId ||
                        commandId == CySchematicEditorFactory.OpenDwDatasheetUrlId ||
                        commandId == m_PrivoNo6HelpId)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Valid);
                        break;
                    }
                    if (commandId == CySchematicEditorFactory.GenerateSymbolId)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate, () => { return CompCreationSupported; });
                        break;
                    }
                    if (commandId == CySchematicEditorFactory.ChangeTemplateId ||
                        commandId == m_addSheetConnId ||
                        commandId == m_drawWireId)
                    {
                        // Template changes, sheet connectors and wire drawing are enabled only
                        // while the sheet is not disabled.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate, () => { return !Sheet.Disabled; });
                        break;
                    }
                    if (commandId == m_addDigitalInOutTermId ||
                        commandId == m_addDigitalInputTermId ||
                        commandId == m_addDigitalOutputTermId ||
                        commandId == m_addAnalogInOutTermId ||
                        commandId == m_addAnnotationInOutTermId)
                    {
                        // Terminal commands need both the terminal setting check and an enabled
                        // sheet.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate, () => { return !TerminalsDisabled && !Sheet.Disabled; });
                        break;
                    }
                    if (commandId == ValleRixPlugin.ShowInAnalogEditorMenuId ||
                        commandId == ValleRixPlugin.GotoInAnalogEditorId)
                    {
                        // Reads the flag set while the latest shape popup menu was built.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate, () => { return m_showInAnalogEditorValid; });
                        break;
                    }
                    if (commandId == CyCommandIDs.EditPaste)
                    {
                        // Paste is off on a disabled sheet. While drawing a wire, it is on as soon
                        // as the clipboard holds any supported format; otherwise the base decides.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate, () =>
                        {
                            if(Sheet.Disabled)
                            {
                                return false;
                            }
                            if (InteractionMode == CyInteractionMode.DrawWire)
                            {
                                foreach (string format in SupportedClipboardFormats)
                                {
                                    if (CyClipboard.ContainsData(format))
                                    {
                                        return true;
                                    }
                                }
                            }
                            return BaseIsValid(commandId);
                        });
                        break;
                    }
                    if (commandId == CyCommandIDs.EditDelete)
                    {
                        // Delete is off on a disabled sheet. In DrawWire mode it is on only when
                        // nothing is selected; for example, with two shapes selected it is off. In
                        // other modes the base decides.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate, () =>
                        {
                            return Sheet.Disabled ?
                                false :
                                InteractionMode == CyInteractionMode.DrawWire ? Canvas.SelectedShapesCount <= 0 : BaseIsValid(commandId);
                        });
                        break;
                    }
                    if (commandId == CyCommandIDs.EditSelectAll)
                    {
                        // Select All is on only in Ready, Select or DrawWire mode on an enabled
                        // sheet, and only when at least one canvas shape is selectable; an empty
                        // canvas gives false.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate, () =>
                        {
                            if (Sheet.Disabled)
                            {
                                return false;
                            }
                            if (InteractionMode == CyInteractionMode.Ready ||
                                InteractionMode == CyInteractionMode.Select ||
                                InteractionMode == CyInteractionMode.DrawWire)
                            {
                                foreach (CyShape shape in Canvas.Shapes)
                                {
                                    if (shape.Selectable)
                                    {
                                        return true;
                                    }
                                }
                            }
                            return false;
                        });
                        break;
                    }
                    if (commandId == CySchematicEditorFactory.GenerateMacroId)
                    {
                        // With a selection, Generate Macro follows CompCreationSupported; without
                        // one, the base decides.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate, () =>
                        {
                            return Canvas.SelectedShapes.Length > 0 ? CompCreationSupported : BaseIsValid(commandId);
                        });
                        break;
                    }
                    if (commandId == CySchematicEditorFactory.OpenComponentWebpageId)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate, () =>
                        {
                            // Enabled only when a single instance is selected whose shared master
                            // has a non-empty URL, matching what OpenSelectedInstWebpageClicked
                            // reads.
                            var sinst = GetSelectedInst();
                            if (sinst != null && sinst.SharedMaster != null && !String.IsNullOrEmpty(sinst.SharedMaster.URL))
                            {
                                return true;
                            }
                            return false;
                        });
                        break;
                    }
                    if (commandId == CySchematicEditorFactory.ToggleInstEnabledStateId)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate, () =>
                        {
                            var sinst = GetSelectedInst();
                            return CyInst.ToggleRemoveParamValid(sinst);
                        });
                        break;
                    }
                }
                if (dispatch == null)
                {
                    // Commands not listed above are cached as Passthrough, so they are answered by
                    // the base.
                    dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Passthrough);
                }

                m_dispatchMap.Add(commandId, dispatch);
            }
            bool isValid;
            switch (dispatch.Option)
            {
                case CyIsValidDispatch.CyDispatchOption.Valid:
                    isValid = true;
                    break;
                case CyIsValidDispatch.CyDispatchOption.Invalid:
                    isValid = false;
                    break;
                case CyIsValidDispatch.CyDispatchOption.Passthrough:
                    isValid = base.IsValid(commandId);   
                    break;
                case CyIsValidDispatch.CyDispatchOption.Delegate:
                    isValid = dispatch.Delegate();
                    break;
                default:
                    isValid = false;
                    break;
            }
            return isValid;
        }

        /// <summary>
        /// In DrawWire mode the wire tool gets every move, and a wire it reports as finished
        /// returns the editor to Ready. In AddingSheetConn mode the floating connector follows the
        /// mouse, snapped by ForceAdjustForGrid. Margin scrolling is on while either tool is
        /// active. Other modes use the base.
        /// </summary>
        protected override void OnCanvasMouseMoveHandler(NorleNoCanvas canvas, MouseEventArgs e)
        {
            if (InteractionMode == CyInteractionMode.DrawWire)
            {
                Canvas.ScrollWhenMouseInCanvasMargin = true;
                m_wireTool.MouseMove(e);
                if (m_wireTool.WireDrawingCompleted)
                {
                    ResetInteractionModeToReady(true);
                }
            }
            else if (InteractionMode == CyInteractionMode.AddingSheetConn && m_addingSheetConnShape != null)
            {
                Canvas.ScrollWhenMouseInCanvasMargin = true;
                PointF newWorldMousePos = m_addingSheetConnShape.Canvas.ClientToWorld(e.Location);
                newWorldMousePos = ValleRixSheetEditor.ForceAdjustForGrid(newWorldMousePos);
                m_addingSheetConnShape.EditMoveTo(newWorldMousePos.X, newWorldMousePos.Y);
            }
            else
            {
                base.OnCanvasMouseMoveHandler(canvas, e);
            }
        }

        /// <summary>
        /// In DrawWire mode the wire tool handles the press; a finished wire turns off margin
        /// scrolling and resets the mode. In sticky add mode a finished wire immediately gets a
        /// fresh wire tool. In AddingSheetConn mode only the left button commits the connector; any
        /// other button goes to the base handler.
        /// </summary>
        protected override void OnCanvasMouseDownHandler(CyCanvas canvas, MouseEventArgs e)
        {
            if (InteractionMode == CyInteractionMode.DrawWire)
            {
                m_wireTool.MouseDown(e);
                if (m_wireTool.WireDrawingCompleted)
                {
                    Canvas.ScrollWhenMouseInCanvasMargin = false;
                    ResetInteractionModeToReady(true);
                }

                if (DepAddMode == CyAddElementsMode.Sticky && m_wireTool.WireDrawingCompleted)
                {
                    Canvas.ScrollWhenMouseInCanvasMargin = false;
                    AddWireClicked();
                }
            }
            else if (InteractionMode == CyInteractionMode.AddingSheetConn && e.Button == MouseButtons.Left)
            {
                Canvas.ScrollWhenMouseInCanvasMargin = false;
                AddSheetConn();
            }
            else
            {
                base.OnCanvasMouseDownHandler(canvas, e);
            }
        }

        /// <summary>
        /// Double clicks go to the wire tool while drawing and are ignored while placing a
        /// connector. In Ready, Select or Move mode, double clicking an instance opens its
        /// parameter editor before the base handler runs.
        /// </summary>
        protected override void OnCanvasMouseDoubleClickHandler(CyCanvas canvas, MouseEventArgs e)
        {
            if (InteractionMode == CyInteractionMode.DrawWire)
            {
                m_wireTool.MouseDoubleClick(e);
                if (m_wireTool.WireDrawingCompleted)
                {
                    ResetInteractionModeToReady(true);
                }

                if (DepAddMode == CyAddElementsMode.Sticky && m_wireTool.WireDrawingCompleted)
                {
                    AddWireClicked();
                }
            }
            else if (InteractionMode == CyInteractionMode.AddingSheetConn)
            {
                // noop
            }
            else
            {
                if (InteractionMode == CyInteractionMode.Ready
                    || InteractionMode == CyInteractionMode.Select
                    || InteractionMode == CyInteractionMode.Move)
                {
                    CyShape shape = canvas.GetItemAt(e.Location);
                    if (shape is CyInstShape)
                    {
                        if (InteractionMode == CyInteractionMode.Ready
                            || InteractionMode == CyInteractionMode.Select
                            || InteractionMode == CyInteractionMode.Move)
                        {
                            Canvas.ScrollWhenMouseInCanvasMargin = false;
                            ((CyInstShape)shape).EditParams();
                        }
                    }
                }
                base.OnCanvasMouseDoubleClickHandler(canvas, e);
            }
        }

        /// <summary>
        /// Canvas dragging is suppressed while drawing a wire or placing a connector, so these
        /// tools see only move, press and double-click events.
        /// </summary>
        protected override void OnCanvasMouseDraggingHandler(NorleNoCanvas canvas, MouseEventArgs e)
        {
            if (InteractionMode == CyInteractionMode.DrawWire)
            {
                // noop
            }
            else if (InteractionMode == CyInteractionMode.AddingSheetConn)
            {
                // noop
            }
            else
            {
                base.OnCanvasMouseDraggingHandler(canvas, e);
            }
        }

        /// <summary>
        /// In AddingSheetConn mode, a change in scroll position since the last paint re-anchors the
        /// floating connector under the stationary mouse, snapped to the grid. The base paint
        /// handler is skipped in this mode and in DrawWire mode. m_scrollLocation is updated after
        /// every paint so the next comparison uses this paint's scroll position.
        /// </summary>
        protected override void OnCanvasPaintHandler(CyCanvas canvas, PaintEventArgs e)
        {
            Point scrollPosDelta = canvas.AutoScrollPosition;
            switch (InteractionMode)
            {
                case CyInteractionMode.AddingSheetConn:
                    {
                        if (scrollPosDelta != m_scrollLocation)
                        {
                            Point p = canvas.PointToClient(Control.MousePosition);
                            PointF seed = canvas.ClientToWorld(p);
                            seed = ValleRixSheetEditor.ForceAdjustForGrid(seed);
                            if (m_addingSheetConnShape != null && m_addingSheetConnShape.Editing)
                            {
                                m_addingSheetConnShape.EditMoveTo(seed.X, seed.Y);
                            }
                        }
                    }
                    break;
                case CyInteractionMode.DrawWire:
                    // noop
                    break;
                default:
                    base.OnCanvasPaintHandler(canvas, e);
                    break;
            }
            m_scrollLocation = scrollPosDelta;
        }

        /// <summary>
        /// Disposes any status bar message first, then ends the active tool. Wire drawing cancels
        /// the wire tool if one exists. Connector placement cancels the edit and removes the
        /// floating shape when it is on the canvas, and always clears the field. All other modes go
        /// to the base.
        /// </summary>
        protected override void CancelCurrentOperation()
        {
            if (StatusBarMessage != null)
            {
                StatusBarMessage.Dispose();
                StatusBarMessage = null;
            }

            switch (InteractionMode)
            {
                case CyInteractionMode.DrawWire:
                    Canvas.ScrollWhenMouseInCanvasMargin = false;
                    if (m_wireTool != null)
                    {
                        m_wireTool.CancelCurrentOpertion();
                    }
                    break;
                case CyInteractionMode.AddingSheetConn:
                    Canvas.ScrollWhenMouseInCanvasMargin = false;
                    if (m_addingSheetConnShape != null && m_addingSheetConnShape.IsOnCanvas)
                    {
                        m_addingSheetConnShape.EditCancel();
                        Canvas.Remove(m_addingSheetConnShape);
                    }
                    m_addingSheetConnShape = null;
                    break;
                case CyInteractionMode.AddingTerminal:
                    // This mode gets started from toolbar command. It will get cancelled when the mouse gets released 
                    // in the base class code and we do not have to cancel it explicitly here
                default:
                    //Let the base handle the rest of the other cases, including, the cancel of the "Add Terminal" command
                    base.CancelCurrentOperation();
                    break;
            }
        }

        private ICyWireRouter WireRouter
        {
            get
            {
                return m_wireRouter;
            }
        }

        #region Canvas drag drop stuff
        /// <summary>
        /// Accepts only catalog drag objects, always starting from Ready mode with no drop effect.
        /// For a component or a macro it first checks the drop; on failure it writes the reason and
        /// refuses. On success it sets Copy, turns on margin scrolling, records the gridded point
        /// and builds preview shapes, which DragOver moves and CancelDragDrop removes.
        /// </summary>
        private void Canvas_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            InteractionMode = CyInteractionMode.Ready;
            string format = typeof(CyCompCatalogDragDropObj).FullName;
            if (e.Data.GetDataPresent(format))
            {
                CyCompCatalogDragDropObj item = (CyCompCatalogDragDropObj)e.Data.GetData(format);
                if (!item.IsMacro)
                {
                    var dropResult = CanDropComponent(item.CanonicalName);
                    if (dropResult.IsNotOk)
                    {
                        CyApp.CurrentMsgMgr.Write("Unable to drop. " + dropResult.Message);
                        e.Effect = DragDropEffects.None;
                        return;
                    }
                    e.Effect = DragDropEffects.Copy;
                    Canvas.ScrollWhenMouseInCanvasMargin = true;
                    m_prevDragGriddedWorldPt = GetGriddedWorldPt(e.X, e.Y);
                    var shapes = CreateAndAddInstShapeToTempLayer(m_prevDragGriddedWorldPt, item);
                    m_dragDropShapes.Clear();
                    m_dragDropShapes.AddRange(shapes);
                }
                else
                {
                    var dropResult = CanDropMacro(item.CanonicalName);
                    if (dropResult.IsNotOk)
                    {
                        CyApp.CurrentMsgMgr.Write("Unable to drop. " + dropResult.Message);
                        e.Effect = DragDropEffects.None;
                        return;
                    }
                    e.Effect = DragDropEffects.Copy;
                    Canvas.ScrollWhenMouseInCanvasMargin = true;
                    m_prevDragGriddedWorldPt = GetGriddedWorldPt(e.X, e.Y);
                    var pastables = CreateAndAddMacroShapesToTempLayer(m_prevDragGriddedWorldPt, item);
                    m_dragDropShapes.Clear();
                    m_dragDropShapes.AddRange(pastables);
                }
            }
        }

        /// <summary>
        /// Moves every preview by the difference between the new and previous gridded points, then
        /// stores the new point. Example: from (100, 40) to (120, 40) each preview moves by (20,
        /// 0). Because both points are gridded, previews move in grid steps.
        /// </summary>
        private void Canvas_DragOver(object sender, DragEventArgs e)
        {
            string format = typeof(CyCompCatalogDragDropObj).FullName;
            if (e.Data.GetDataPresent(format))
            {
                PointF p = GetGriddedWorldPt(e.X, e.Y);
                var deltaX = p.X - m_prevDragGriddedWorldPt.X;
                var deltaY = p.Y - m_prevDragGriddedWorldPt.Y;

                foreach (CyShape shape in m_dragDropShapes)
                {
                    shape.EditMoveBy(deltaX, deltaY);
                }
                m_prevDragGriddedWorldPt = p;
            }
        }

        /// <summary>
        /// Leaving the canvas removes the previews without inserting anything.
        /// </summary>
        private void Canvas_DragLeave(object sender, EventArgs e)
        {
            CancelDragDrop();
        }

        /// <summary>
        /// On an enabled sheet the dropped component becomes an instance, or the dropped macro is
        /// pasted, at the drop's screen position. Errors are written to the message manager.
        /// CancelDragDrop runs in every case, so the previews are removed whether or not anything
        /// was added.
        /// </summary>
        private void Canvas_DragDrop(object sender, DragEventArgs e)
        {
            if (!Sheet.Disabled)
            {
                string format = typeof(CyCompCatalogDragDropObj).FullName;
                if (e.Data.GetDataPresent(format))
                {
                    CyCompCatalogDragDropObj item = (CyCompCatalogDragDropObj)e.Data.GetData(format);
                    if (!item.IsMacro)
                    {
                        var result = AddInst(item.CanonicalName, item.ComponentCatalogPlacement, e.X, e.Y);
                        if (result.IsNotOk)
                        {
                            CyApp.CurrentMsgMgr.WriteLine(string.Format("Error in drag-drop operation : {0}", result.Message));
                        }
                    }
                    else
                    {
                        var result = AddMacro(item.CanonicalName, e.X, e.Y);
                        if (result.IsNotOk)
                        {
                            CyApp.CurrentMsgMgr.WriteLine(string.Format("Error in drag-drop operation : {0}", result.Message));
                        }
                    }
                }
            }
            CancelDragDrop();
        }

        /// <summary>
        /// Passed to the shared drop and insert helpers. It is false here and can be overridden by
        /// derived editors.
        /// </summary>
        protected virtual bool CanDropSelf { get { return false; } }

        /// <summary>
        /// Returns the first failure found: the macro cannot be loaded, it has zero shapes, any
        /// instance's master fails the component drop check, or any item cannot be pasted into this
        /// model. It returns Ok only when all of these pass.
        /// </summary>
        private CyErr CanDropMacro(string macroCanonicalName)
        {
            var result = SchMacroCache.AcquireSharedModel(macroCanonicalName);
            if (result.IsNotOk)
            {
                return new CyErr("Unable to load file, '{0}'. " + result.Error.Message, macroCanonicalName);
            }
            
            CySchMacro model = result.Value;
            if (model.ShapeCount == 0)
            {
                return new CyErr("Macro has no shapes.");
            }
            
            foreach (CyInst inst in model.Insts)
            {
                var symbolsCanDrop = this.CanDropComponent(inst.SharedMaster);
                if (symbolsCanDrop.IsNotOk)
                {
                    return symbolsCanDrop;
                }
            }

            foreach (var pastable in model.Items)
            {
                if(!pastable.CanPasteIntoTarget(this.Model))
                {
                    return new CyErr("The macro contains items that cannot be added to this file.");
                }
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Loads the symbol by canonical name and returns the load error unchanged if that fails;
        /// otherwise it runs the symbol-level check.
        /// </summary>
        private CyErr CanDropComponent(string symbolCanonicalName)
        {
            var result = SymbolCache.AcquireSharedModel(symbolCanonicalName);
            if (result.IsNotOk)
            {
                return result.Error;
            }

            CySymbol symbol = result.Value;
            return CanDropComponent(symbol);
        }

        /// <summary>
        /// The shared check receives this model, the symbol and CanDropSelf.
        /// </summary>
        private CyErr CanDropComponent(CySymbol symbol)
        {
            return CySchematicEditor.CanDropComponent(Model, symbol, CanDropSelf);
        }

        /// <summary>
        /// Builds the single preview for a component drop. When the instance shape cannot be
        /// created, an error symbol shape showing the failure message is used in its place, so a
        /// preview still appears. All sub-shape styles are transparent except the third slot, which
        /// gets the editing style. The shape is placed on canvas layer 2 in edit mode.
        /// </summary>
        private IEnumerable<CyShape> CreateAndAddInstShapeToTempLayer(PointF griddedWorldPt, CyCompCatalogDragDropObj item)
        {
            CyErr result;
            var instShape = CyInst.CreateInstShape(item.ComponentName, new CyEditorInstBindContext(Model), item.ComponentCatalogPlacement, null, out result, false);
			CyShape soleShape = instShape ?? CyGfxMethods.GetErrorSymbolShape(result.Message);

            CyStyle pen = new CyStyle(Pens.Transparent, Brushes.Transparent);
            CyStyle[] subShapeStyle = CyShape.MakeStyleArray(pen, pen, ValleRixSheetEditor.EditingStlye, pen, pen);

            soleShape.MoveTo(griddedWorldPt.X, griddedWorldPt.Y);
            Canvas.Add(2, soleShape);
            soleShape.SetSubShapesAllStyles(subShapeStyle);
            soleShape.Editable = true;
            soleShape.EditStart(true);
            return new CyShape[1] { soleShape };
        }

        /// <summary>
        /// Builds one preview per macro item, from a paste copy so the cached macro model is
        /// unchanged. Each temporary shape keeps its offset within the macro: an item at (30, 10)
        /// dropped at (200, 100) is shown at (230, 110). If the macro cannot be loaded the list is
        /// empty.
        /// </summary>
        private IEnumerable<CyShape> CreateAndAddMacroShapesToTempLayer(PointF griddedWorldPt, CyCompCatalogDragDropObj item)
        {
            List<CyShape> shapes = new List<CyShape>();
            var result = SchMacroCache.AcquireSharedModel(item.CanonicalName);
            if (result.IsNotOk)
            {
                return shapes;
            }

            CySchMacro schMacroModel = result.Value;

            CyStyle pen = new CyStyle(Pens.Transparent, Brushes.Transparent);
            CyStyle[] subShapeStyle = CyShape.MakeStyleArray(pen, pen, ValleRixSheetEditor.EditingStlye, pen, pen);


            ICyPastable source;
            CyShape shape;
            foreach (ICyPastable item2 in schMacroModel.Items)
            {
                source = CySsModel.CopyForPaste<ICyPastable>(item2);
                shape = source.GetTemporaryShape(this.Model);
				shape.MoveTo(griddedWorldPt.X + shape.Location.X, griddedWorldPt.Y + shape.Location.Y);
                Canvas.Add(2, shape);
                shape.SetSubShapesAllStyles(subShapeStyle);
                shapes.Add(shape);
                shape.Editable = true;
                shape.EditStart(true);
            }

            return shapes;
        }

        /// <summary>
        /// Ends editing on each preview, removes it from the canvas, empties the list and turns off
        /// margin scrolling. With an empty list it only turns off margin scrolling.
        /// </summary>
        private void CancelDragDrop()
        {
            foreach (CyShape shape in m_dragDropShapes)
            {
                shape.EditCancel();
                Canvas.Remove(shape);
            }
            m_dragDropShapes.Clear();
            Canvas.ScrollWhenMouseInCanvasMargin = false;
        }

        /// <summary>
        /// Converts a screen point to client and then world coordinates and snaps it to the grid,
        /// so drag previews stay on grid positions.
        /// </summary>
        private PointF GetGriddedWorldPt(int screenX, int screenY)
        {
            Point client = Canvas.PointToClient(new Point(screenX, screenY));
            PointF pt = Canvas.ClientToWorld(client);
            var ret = AdjustForGrid(pt);
            return ret;
        }

        /// <summary>
        /// Converts the drop's screen coordinates to world coordinates. Grid snapping is left to
        /// the final AddMacro overload.
        /// </summary>
        private CyErr AddMacro(string canonicalName, int screenX, int screenY)
        {
            Point client = Canvas.PointToClient(new Point(screenX, screenY));
            PointF clientF = Canvas.ClientToWorld(client);
            return AddMacro(canonicalName, clientF);
        }

        private CyErr AddMacro(string canonicalName, PointF worldPt)
        {
            IEnumerable<CyInst> insts;
            return AddMacro(canonicalName, worldPt, out insts);
        }

        /// <summary>
        /// Checks the macro with CanDropMacro, then pastes each macro item's copy into the model at
        /// the grid-snapped point inside one undo session. Each successful paste pushes an Add
        /// entry, reports renames back to the source item and, for instances, is added to
        /// addedInsts. The first failure stops the loop. Rendering and scroll updates resume after
        /// the loop even when it stops early.
        /// </summary>
        internal CyErr AddMacro(string canonicalName, PointF worldPt, out IEnumerable<CyInst> addedInsts)
        {
            List<CyInst> insts = new List<CyInst>();
            CyErr result = CanDropMacro(canonicalName);
            if (result.IsNotOk)
            {
                addedInsts = insts;
                return result;
            }

            var result1 = SchMacroCache.AcquireSharedModel(canonicalName);
            if (result1.IsNotOk)
            {
                addedInsts = insts;
                return result1.Error;
            }

            bool pastedSomething = false;
            using (ValleRixSessionScope scope = ValleRixSessionScope.Create(Parent.UndoStack, UndoHelper))
            {
                CySchMacro schMacroModel = result1.Value;
                Canvas.SuspendRendering();
                Canvas.SuspendScrollUpdate = true;
                // The selection is cleared before pasting, so the selection afterwards reflects
                // only what the paste itself leaves.
                Canvas.ClearSelectedItems();

                PointF dropLocation = AdjustForGrid(worldPt);

                ICyPastable source;
                CyNameChangeMap nameChanges = new CyNameChangeMap();
                foreach (ICyPastable item in schMacroModel.Items)
                {
                    if (item.CanPasteIntoTarget(Model))
                    {
                        source = CySsModel.CopyForPaste<ICyPastable>(item);
                        result = source.PasteIntoTarget(Model, dropLocation, nameChanges, CyPasteType.External);
                        if (!result.IsOk)
                        {
                            break;
                        }
                        Parent.UndoStack.Push(CyUndoAction.Add, source.UndoObj, Model.IsModified, UndoHelper);
                        // The rename map is reported to the source macro item after its copy was
                        // pasted.
                        item.PastedItemsRenamed(nameChanges);
                        pastedSomething = true;
                        var inst = source as CyInst;
                        if (inst != null)
                        {
                            insts.Add(inst);
                        }
                    }
                    else
                    {
                        result = new CyErr("Macro Item cannot be pasted into target");
                        break;
                    }
                }

                Canvas.SuspendScrollUpdate = false;
                Canvas.ResumeRendering();
                Canvas.Focus();
            }

            // A failure after at least one successful paste cancels the undo session once the
            // scope has closed. addedInsts still lists the instances pasted before the failure.
            if (!result.IsOk && pastedSomething)
            {
                Parent.UndoStack.CancelSession();
            }

            addedInsts = insts;
            return result;
        }

        /// <summary>
        /// Screen-coordinate entry used by drag-drop; it converts to world coordinates and discards
        /// the created instance.
        /// </summary>
        private CyErr AddInst(string canonicalName, string compCatalogPlacement, int screenX, int screenY)
        {
            Point client = Canvas.PointToClient(new Point(screenX, screenY));
            PointF clientF = Canvas.ClientToWorld(client);
            return AddInst(canonicalName, compCatalogPlacement, clientF);
        }

        private CyErr AddInst(string canonicalName, string compCatalogPlacement, PointF worldPt)
        {
            CyInst inst;
            return AddInst(canonicalName, compCatalogPlacement, worldPt, out inst);
        }

        /// <summary>
        /// Loads the symbol, creates a CyInst from the symbol's component name and catalog
        /// placement, and passes it to the shared AddInst with SetLocationTo placement. inst is
        /// assigned before that call, so callers get the instance object even when placement
        /// returns an error.
        /// </summary>
        protected internal CyErr AddInst(string canonicalName, string compCatalogPlacement, PointF worldPt, out CyInst inst)
        {
            var result0 = SymbolCache.AcquireSharedModel(canonicalName);
            if (result0.IsNotOk)
            {
                inst = null;
                return result0.Error;
            }
            CySymbol symbol = result0.Value;
            inst = new CyInst(symbol.CompName, compCatalogPlacement);
            
            CyEditorInstBindContext context = new CyEditorInstBindContext(Model);

            var result = CySchematicEditor.AddInst(inst, Model, symbol, worldPt, CySchematicEditor.CyInstPlacementType.SetLocationTo, CanDropSelf, Parent, Canvas, context, Framework);
            return result;
        }
        #endregion

        /// <summary>
        /// W enters wire drawing and S enters connector placement, each only when its command is
        /// enabled, and then starts the tool. U removes the last preview wire segment while
        /// drawing. The base handler runs after every key, including these.
        /// </summary>
        protected override void OnCanvasKeyDownHandler(CyCanvas canvas, KeyEventArgs e)
        {
            switch (e.KeyData)
            {
                case Keys.W:
                    if (SetInteractionModeIfCmdIdEnabled(m_drawWireId, CyInteractionMode.DrawWire))
                    {
                        AddWireClicked();
                    }
                    break;
                case Keys.S:
                    if (SetInteractionModeIfCmdIdEnabled(m_addSheetConnId, CyInteractionMode.AddingSheetConn))
                    {
                        AddSheetConnClicked();
                    }
                    break;
                case Keys.U:
                    if (InteractionMode == CyInteractionMode.DrawWire)
                    {
                        m_wireTool.UndoLastPreviewSegment(canvas);
                    }
                    break;
                default:
                    break;
            }

            base.OnCanvasKeyDownHandler(canvas, e);
        }

        /// <summary>
        /// Model callback set in Shown. It obtains the instance's customizer provider and reports a
        /// failure through sdb.CustomizerBug with the component name and the stage "Loading".
        /// Otherwise it opens the editor with that provider's edit hook and lets the launcher
        /// manage the undo session.
        /// </summary>
        private void LaunchInstParamEditor(CyInst inst)
        {
            CyInstCustomizerProvider provider;
            CyEditorInstBindContext context = new CyEditorInstBindContext(Model);

            var err = inst.GetCustomizerProvider(context, out provider);
            if (err.IsNotOk)
            {
                sdb.CustomizerBug(CyApp.CurrentMsgMgr, inst.ComponentName, "Loading", err.Message);
                return;
            }
            var paramEditHook = provider.GetParamEditHook_v1();
            LaunchInstParamEditor(inst, true, paramEditHook);
        }

        /// <summary>
        /// Launches the instance customizer.        
        /// </summary>
        private void LaunchInstParamEditor(CyInst inst, bool handleUndoSession, ICyParamEditHook_v1 customizer)
        {
            CyEditorInstBindContext context = new CyEditorInstBindContext(Model);
            // Builds a fresh bind context on Model for the shared launcher.
            CySchematicEditor.LaunchInstParamEditor(inst, handleUndoSession, customizer, Parent, context, Framework);
        }

        /// <summary>
        /// Works only while rubber-banding is engaged. It starts a one-shot timer if none exists,
        /// which fires once after IdleTimeBeforeRoute because its period is infinite. It forwards a
        /// pending route request to the router thread, refreshes the error preview when a drop is
        /// not allowed and the cursor is not yet No, and runs a requested Manhattan mock-up. Each
        /// flag is cleared before its work, so each request is handled once.
        /// </summary>
        private void Framework_Idle(object sender, EventArgs e)
        {
            if (RbrEngaged)
            {
                if (m_rbrIdleTimeout == null)
                {
                    m_rbrIdleTimeout = new System.Threading.Timer(RbrIdleTimeout, true, m_rbrManager.IdleTimeBeforeRoute, Timeout.Infinite);
                }

                if (m_rbrWeNeedToRoute)
                {
                    m_rbrWeNeedToRoute = false;
                    RbrNudgeTheRouterThread();
                }

                if (m_rbrCannotDrop && Cursor.Current != Cursors.No)
                {
                    RbrUpdateErrorCondition();
                    RbrRemoveManhattanPreview();
                    RbrDrawRatsNest(Canvas);
                }

                if (m_rbrMockUpManhattanRoute == true)
                {
                    m_rbrMockUpManhattanRoute = false;
                    RbrMockUpManhattanRoute();
                }
            }
        }

        /// <summary>
        /// Any wire in progress is cancelled before the tool is replaced, so no half-drawn wire
        /// stays on the canvas. The new tool works on this canvas and model, pushes to the parent's
        /// undo stack and routes with WireRouter.
        /// </summary>
        private void AddWireClicked()
        {
            if (m_wireTool != null)
            {
                // Always cancel any current wire tool operation first
                m_wireTool.CancelCurrentOpertion();
            }
            m_wireTool = new CyWireTool(Canvas, Model, OverCursor, Parent.UndoStack, UndoHelper, WireRouter);

        }

        private void AddSheetConnClicked()
        {
            SetUpSheetConnShape();
        }

        /// <summary>
        /// Commits the floating connector. Inside one undo session it ends editing, takes the shape
        /// off the canvas, clears the selection and z-order, wraps the shape in a CySheetConn,
        /// inserts it into the model and pushes an Add entry. The field is then cleared. In sticky
        /// add mode, while still placing connectors, a new floating connector is created at once.
        /// </summary>
        private void AddSheetConn()
        {
            if (m_addingSheetConnShape == null)
            {
                // Well this should not happen but just in case
                CancelCurrentOperation();
                InteractionMode = CyInteractionMode.Ready;
                return;
            }

            using (ValleRixSessionScope scope = ValleRixSessionScope.Create(Parent.UndoStack, UndoHelper))
            {
                m_addingSheetConnShape.EditCommit();
                Canvas.Remove(m_addingSheetConnShape);
                Canvas.ClearSelectedItems();
                m_addingSheetConnShape.ClearZorder();
                CySheetConn sheetConn = new CySheetConn(m_addingSheetConnShape);
                Model.InsertSheetConn(sheetConn);
                Parent.UndoStack.Push(CyUndoAction.Add, sheetConn, Model.IsModified, UndoHelper);
            }
            m_addingSheetConnShape = null;
            if (DepAddMode == CyAddElementsMode.Sticky && InteractionMode == CyInteractionMode.AddingSheetConn)
            {
                Canvas.ClearSelectedItems();
                AddSheetConnClicked();
            }
        }

        /// <summary>
        /// Disabled palette commands are ignored. The wire and sheet-connector links set their mode
        /// before starting the tool, so the mouse handlers route the next events to it. Other links
        /// go to the base.
        /// </summary>
        protected override void HandleLinkMouseDown(BarCommand cmd, CyCommandID commandId)
        {
            if (cmd.Enabled)
            {
                if (commandId == m_drawWireId)
                {
                    InteractionMode = CyInteractionMode.DrawWire;
                    AddWireClicked();
                }
                else if (commandId == m_addSheetConnId)
                {
                    InteractionMode = CyInteractionMode.AddingSheetConn;
                    AddSheetConnClicked();

                }
                else
                {
                    // This is just to make sure DEP enters edit mode for for non-drag & drop interactions with palette
                    base.HandleLinkMouseDown(cmd, commandId);
                }
            }
        }

        /// <summary>
        /// For the wire command a fresh wire tool adds a default wire; other palette commands get
        /// their default shapes from the base.
        /// </summary>
        protected override void AddDefaultShapeForDep(CyCommandID commandID)
        {
            if (commandID == m_drawWireId)
            {
                m_wireTool = new CyWireTool(Canvas, Model, OverCursor, Parent.UndoStack, UndoHelper, WireRouter);
                m_wireTool.AddDefaultWire();
            }
            else
            {
                base.AddDefaultShapeForDep(commandID);
            }
        }
        #endregion

        #region ShowInAnalogEditor
        private void ShowInAnalogEditorClicked(object sender, CyCommandClickedEventArgs e)
        {
        }
        /// <summary>
        /// The tag is the CyDocLoc stored on the link by AddAnalogEditorDocLocs.
        /// </summary>
        private void GotoInAnalogEditorClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyDocLoc loc = e.CommandLink.Tag as CyDocLoc;
            Framework.DocLocMgr.GoTo(loc);
        }

        /// <summary>
        /// The analog-editor flag is reset every time a shape menu is built, and analog-editor
        /// entries are added only when exactly one instance shape is selected.
        /// </summary>
        protected override CyPopupMenu GetShapePopupMenu(WellaTo framework, CyShape[] selectedShapes, Point loc)
        {
            CyPopupMenu menu = base.GetShapePopupMenu(framework, selectedShapes, loc);
            m_showInAnalogEditorValid = false;
            if (selectedShapes.Length == 1)
            {
                CyInstShape shape = selectedShapes[0] as CyInstShape;
                if (shape != null)
                {
                    _getInstPopupMenu(framework, menu, shape);
                }
            }
            return menu;
        }

        /// <summary>
        /// Collects the instance's analog-editor locations across the current workspace and adds
        /// them to the menu.
        /// </summary>
        private void _getInstPopupMenu(WellaTo framework, CyPopupMenu menu, CyInstShape shape)
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            var allLocs = CreateAnalogEditorDocLocs(prjMgr.CurrentWrkspc, shape.Instance);

            AddAnalogEditorDocLocs(framework, menu, allLocs);
        }

        /// <summary>
        /// Makes one link per location, labelled "[project] location", with a group separator
        /// before the first link of each project. No links gives a single disabled "Show in analog
        /// editor" entry. One link is renamed to that text. Two or more become a submenu; for
        /// example, projects with 1 and 2 locations give three submenu links in two groups.
        /// Validity is refreshed after the flag is set.
        /// </summary>
        private void AddAnalogEditorDocLocs(WellaTo framework,
            CyPopupMenu menu, Dictionary<CyPrjMgmtProjectPrivoNoExe, List<CyDocLoc>> locs)
        {
            CyButtonCommand cmd = CyButtonCommand.Obtain(Framework, ValleRixPlugin.GotoInAnalogEditorId, "Goto in analog editor");
            cmd.CanCustomizeCreate = false;
            List<BarCommandLink> baseLinks = new List<BarCommandLink>();
            foreach (var prj in locs.Keys)
            {
                bool beginAGroup = true;
                foreach (var loc in locs[prj])
                {
                    BarCommandLink link = cmd.CreateCommandLink();
                    link.BeginAGroup = beginAGroup;
                    beginAGroup = false;
                    link.Tag = loc;
                    StringBuilder text = new StringBuilder("[");
                    text.Append(prj.DisplayName).Append("] ").Append(loc.HumanReadable);
                    link.Text = text.ToString();
                    baseLinks.Add(link);
                    m_showInAnalogEditorValid = true;
                }
            }

            if (baseLinks.Count == 0)
            {
                BarCommandLink link = cmd.CreateCommandLink();
                link.Text = "Show in analog editor";
                menu.CommandLinks.Add(link);
                framework.UpdateCommandValidity(cmd);
            }
            else if (baseLinks.Count == 1)
            {
                baseLinks[0].Text = "Show in analog editor";
                baseLinks[0].BeginAGroup = false;
                menu.CommandLinks.Add(baseLinks[0]);
                framework.UpdateCommandValidity(cmd);
            }
            else
            {
                CyPopupButtonCommand popupCommand = CyPopupButtonCommand.Obtain(Framework, ValleRixPlugin.ShowInAnalogEditorMenuId, "Show in analog editor");
                BarPopupButtonLink popupLink = new BarPopupButtonLink(popupCommand);
                popupLink.CommandLinks.AddRange(baseLinks.ToArray());
                menu.CommandLinks.Add(popupLink);
                framework.UpdateCommandValidity(popupCommand);
            }
        }

        /// <summary>
        /// Returns, for each exe project in the workspace that is the instance's host project or
        /// depends on it by virtual name, the analog-editor locations found for the instance's
        /// GUID. Projects without locations are left out, and a null workspace gives an empty map.
        /// The name suffix is empty for an instance on a top schematic and the component name
        /// otherwise.
        /// </summary>
        private Dictionary<CyPrjMgmtProjectPrivoNoExe, List<CyDocLoc>> CreateAnalogEditorDocLocs(CyPrjMgmtWrkspc wksp, CyInst inst)
        {
            Dictionary<CyPrjMgmtProjectPrivoNoExe, List<CyDocLoc>> ret = new Dictionary<CyPrjMgmtProjectPrivoNoExe, List<CyDocLoc>>();

            if (wksp == null)
            {
                return ret;
            }
            foreach (var prj0 in wksp.AllProjects)
            {
                CyPrjMgmtProjectPrivoNoExe prj = prj0 as CyPrjMgmtProjectPrivoNoExe;
                if (prj != null)
                {
                    if (prj == inst.Host.Project || prj.ContainsComponentDependency(inst.Host.Project.VirtualName))
                    {
                        CySchematic s = inst.Host as CySchematic;
                        string instNameSuffix = (s != null && s.IsTopSchematic) ? string.Empty : inst.ComponentName;
                        var locs = prj.DWRMgr.CreateAnalogEditorDocLocs(inst.InstGuid, instNameSuffix);
                        if (locs != null && locs.Count > 0)
                        {
                            ret.Add(prj, locs);
                        }
                    }
                }
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// Taken from the current application on each access, so registration and unregistration
        /// use the same manager.
        /// </summary>
        private CyRfrMgr RfrMgr
        {
            get
            {
                return CyApp.GetCurrentApp().RfrMgr;
            }
        }

        /// <summary>
        /// The first ticket's action selects the branch, so the list must not be empty.
        /// ProjectTreeChanged rechecks symbol-to-schematic terminal matching and publishes
        /// ModelChanged when this project needs a refresh. ComponentChanged uses the last ticket
        /// naming this component. For a top schematic, an active ticket enables terminals only when
        /// a symbol exists; an inactive one hides them when there is no symbol and the setting is
        /// off.
        /// </summary>
        void ICyRfrReceivingClient.ProcessTkt(List<ICyRfrTkt> rfrInfos)
        {
            var firstRfrInfo = rfrInfos[0];
            if (firstRfrInfo.RfrAction == CyRfrMgrAction.ProjectTreeChanged)
            {
                var marker = Model.Project.Project.GetAsMarker();
                if (RfrMgr.RefreshRequired(rfrInfos, marker, string.Empty))
                {
                    Model.CheckSymSchTermMatch();
                    Model.NoticeSet.Publish(CyStsMsgNoticeReasons.ModelChanged);
                }
            }
            else if (firstRfrInfo.RfrAction == CyRfrMgrAction.ComponentChanged)
            {
                var depProjMarker = ((CyPrjMgmtProject)Model.Project).GetAsMarker();
                if (RfrMgr.RefreshRequired(rfrInfos, depProjMarker, Model.CompName))
                {
                    CyRfrMgrSubTkt rfrMgrSubTkt = null;
                    foreach (var item in rfrInfos)
                    {
                        if(item.ComponentName == Model.CompName)
                        {
                            rfrMgrSubTkt = CyRfrMgrSubTkt.GetAsSubPrjTkt(item);
                        }
                    }

                    if (Model.IsTopSchematic)
                    {
                        if (rfrMgrSubTkt.IsActive)
                        {
                            if (!ContainsSymbolFile())
                            {
                                return;
                            }
                            HandleDEPTerminals(true);
                        }
                        else
                        {
                            if (!ContainsSymbolFile() && !S3DbSettings.EnableDEPTerminal)
                            {
                                HandleDEPTerminals(false);
                            }

                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Last gridded world point seen during a drag; DragOver measures preview movement from it.
        /// </summary>
        private PointF m_prevDragGriddedWorldPt;
        /// <summary>
        /// Preview shapes for the drag in progress, filled in DragEnter and emptied by
        /// CancelDragDrop.
        /// </summary>
        private List<CyShape> m_dragDropShapes = new List<CyShape>();
        #region Generate Symbol
        /// <summary>
        /// Callback for symbol generation: it updates the given symbol editor from this schematic's
        /// model and returns the builder's result.
        /// </summary>
        private CyErr GenerateSymbol(CySymbolEditor editor)
        {
            return CySymbolBuilder.UpdateSymbol(editor, Model);
        }
        #endregion
    }
}
