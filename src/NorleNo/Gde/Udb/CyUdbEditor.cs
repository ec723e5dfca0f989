/*
 * Provides the editing surface for a UDB document: a design palette for placing datapaths,
 * registers, count7 blocks and FSM states, popup menu commands, and modal dialogs that edit each
 * placed element. Command ids are built per editor in Init and then checked in HandleLinkMouseDown
 * and IsValid. Each dialog edit runs only after the user presses OK, and the change is applied
 * through PushModify on the parent's undo stack inside a session scope. Moving FSM states drags
 * their unselected transitions along, and FSM connectivity is recomputed around moves and state
 * edits. Every model update reruns the error check, and Dispose removes that subscription and all
 * command handlers.
 */
namespace NorleNo.Gde.Udb
{
    #region Using Clauses

    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    using ActiproSoftware.SyntaxEditor;
    using ActiproSoftware.UIStudio.Bar;
    using ActiproSoftware.UIStudio.Dock;

    using NorleNo.Common.Base;
    using NorleNo.Common.Db.GarreTec;
    using NorleNo.Common.Db.GarreTec.Udb;
    using NorleNo.Common.GdeGfxlib;
    using NorleNo.Gde.Common;
    using NorleNo.Framework;
    using NorleNo.Gde.Schematic;
    using NorleNo.Gde.Symbol;

    #endregion

    /// <summary>
    /// Editor for one UDB document; it also serves as the ICyUdbShapeEditor that configurable
    /// shapes call back into when they open their dialogs.
    /// </summary>
    public class CyUdbEditor : ValleRixEditor<CyUdbDocument, CyUdbModel>, ICyUdbShapeEditor
    {
        #region Constructor


        /// <summary>
        /// Both handlers are registered before Init, so Configure and Change Template work as soon
        /// as the editor exists. Init must follow because it needs EditorID to build this editor's
        /// palette command ids. The ModelUpdated subscription is removed again in Dispose.
        /// </summary>
        public CyUdbEditor(WellaTo framework, CySheet sheet, CyUdbDocument parent)
            : base(framework, sheet, parent, false, "GDE/UDB_Editor.htm")
        {
            framework.RegisterCommandHandler(CyUdbEditorFactory.ChangeTemplateId, this, ChangeTemplateClicked);
            framework.RegisterCommandHandler(CyInstShape.ConfigureId, this, ConfigureClicked);

            Init(framework);

            Model.ModelUpdated += UdbModel_ModelUpdated;
        }
                
        /// <summary>
        /// Runs on every model update, so notices always reflect the latest model state.
        /// </summary>
        void UdbModel_ModelUpdated(object sender, EventArgs e)
        {
            UpdateNotices();
        }

        #endregion

        #region Fields
        #region DEP fields
        /// <summary>
        /// Palette command ids, one set per editor instance, because the name passed to ObtainID
        /// has EditorID appended. They stay unset until Init runs.
        /// </summary>
        CyCommandID m_addDatapathCmdId;
        CyCommandID m_addControlRegCmdId;
        CyCommandID m_addStatusRegCmdId;
        CyCommandID m_addStatusIntRegCmdId;
        CyCommandID m_addCount7CmdId;
        CyCommandID m_addFsmStateCmdId;
        #endregion
        #endregion

        #region Private Methods
        /// <summary>
        /// The ids must be obtained before FillDEPWithUdbElements, which registers handlers and
        /// palette links for them.
        /// </summary>
        private void Init(WellaTo fmk)
        {
            m_addDatapathCmdId = CyCommandID.ObtainID("Udb", "Add Datapath" + EditorID);
            m_addControlRegCmdId = CyCommandID.ObtainID("Udb", "Add Control Register" + EditorID);
            m_addStatusRegCmdId = CyCommandID.ObtainID("Udb", "Add Status Register" + EditorID);
            m_addStatusIntRegCmdId = CyCommandID.ObtainID("Udb", "Add StatusInt Register" + EditorID);
            m_addCount7CmdId = CyCommandID.ObtainID("Udb", "Add Count7" + EditorID);
            m_addFsmStateCmdId = CyCommandID.ObtainID("Udb", "Add State" + EditorID);
                                    
            // Palette entries are filled before the Generate Symbol handler is registered; the two
            // steps do not depend on each other.
            FillDEPWithUdbElements(fmk);            
            fmk.RegisterCommandHandler(CySchematicEditorFactory.GenerateSymbolId, this, GenerateSymbolClicked);
        }
        #endregion
        #region Base Class Method Overrides

        /// <summary>
        /// Generate Symbol is obtained from the framework each time the menu is built. Change
        /// Template is fetched with GetCommand instead, which relies on the UDB editor factory
        /// having already created it as a button command; otherwise the cast fails.
        /// </summary>
        protected override void GetEditorSpecifiedPopupMenu(ref CyPopupMenu popupMenu)
        {
            var genSymbolCmd = CyButtonCommand.Obtain(this.Framework,
                                                      CySchematicEditorFactory.GenerateSymbolId,
                                                      ValleRixResource.GenerateSymbol,
                                                      1,
                                                      CySchematicEditorFactory.ImageID,
                                                      true,
                                                      true,
                                                      false,
                                                      ValleRixPlugin.InteractionModeGroup);
            var changeTemplateCommand = (CyButtonCommand)Framework.GetCommand(CyUdbEditorFactory.ChangeTemplateId);
            popupMenu.CommandLinks.AddRange(new[] {genSymbolCmd.CreateCommandLink(true), changeTemplateCommand.CreateCommandLink()});
        }

        /// <summary>
        /// Editor-level items come first, then the base class adds its shape-specific items after
        /// them.
        /// </summary>
        protected override void GetShapeEditorSpecifiedPopupMenu(ref CyPopupMenu popupMenu)
        {
            GetEditorSpecifiedPopupMenu(ref popupMenu);
            base.GetShapeEditorSpecifiedPopupMenu(ref popupMenu);
        }

        /// <summary>
        /// The order of images here defines the index numbers used by GetMemberListItems: 0 digital
        /// input, 1 digital output, 2 variable, 3 green variable, 4 purple variable, 5 symbol
        /// parameter. Reordering this list changes every member list icon.
        /// </summary>
        internal static ImageList CreateMemberListImages()
        {
            return new ImageList
                       {
                           Images =
                               {
                                   ValleRixResource.DigitalInputImage,
                                   ValleRixResource.DigitalOutputImage,
                                   ValleRixResource.VariableImage,
                                   ValleRixResource.VariableGreenImage,
                                   ValleRixResource.VariablePurpleImage,
                                   ValleRixResource.SymbolParamImage
                               }
                       };
        }

        /// <summary>
        /// Builds the IntelliPrompt completion list for expression fields in the register, count7
        /// and FSM dialogs by visiting every HDL name in the model.
        /// </summary>
        internal static IntelliPromptMemberListItem[] GetMemberListItems(CyUdbModel model)
        {
            var items = new List<IntelliPromptMemberListItem>();
            // The visitor always returns kContinue, so all names are visited, and the state
            // argument passed to it is null.
            model.ProcessAllHdlNames(new Func<object, GarreTecName, CyUdbNameSrc, CyProcessHdlNameAction>((object o, GarreTecName name, CyUdbNameSrc src) =>
            {
                // Names whose source has no case here are left out of the list. Input and
                // intermediate wires share image 4.
                switch (src)
                {
                    case CyUdbNameSrc.kDigInput:
                        items.Add(new IntelliPromptMemberListItem(name.BaseName, 0));
                        break;
                    case CyUdbNameSrc.kDigOutput:
                        items.Add(new IntelliPromptMemberListItem(name.BaseName, 1));
                        break;
                    case CyUdbNameSrc.kGivenWire:
                        items.Add(new IntelliPromptMemberListItem(name.BaseName, 2));
                        break;
                    case CyUdbNameSrc.kOutputWire:
                        items.Add(new IntelliPromptMemberListItem(name.BaseName, 3));
                        break;
                    case CyUdbNameSrc.kInputWire:
                    case CyUdbNameSrc.kIntermediateWire:
                        items.Add(new IntelliPromptMemberListItem(name.BaseName, 4));
                        break;
                    case CyUdbNameSrc.kParam:
                        // Parameters are inserted as a backtick-quoted `=$` expression built from
                        // the whole name object's string form, not from BaseName, so choosing one
                        // inserts the parameter reference syntax.
                        items.Add(new IntelliPromptMemberListItem("`=$" + name + "`", 5));
                        break;
                }
                
                return CyProcessHdlNameAction.kContinue;
            }), null);

            return items.ToArray();
        }
        
        /// <summary>
        /// DoErrorCheck is handed in as a callback, so UpdateNoticeSet decides when to run it
        /// against this model.
        /// </summary>
        void UpdateNotices()
        {
            CyUdbModel.UpdateNoticeSet(Model, (model) => model.DoErrorCheck());
        }

        /// <summary>
        /// Registering Parent with the shared UDB property window makes that window follow this
        /// document while it is visible.
        /// </summary>
        public override void Shown()
        {
            DesignPalette.Visible = true;
            ValleRixPlugin plugin = ValleRixPlugin.GetAppPlugin();
            plugin.UdbFactory.PropWindow.RegisterEditor(Parent);
            plugin.UdbFactory.PropWindow.Activate(false);
            base.Shown();
        }

        /// <summary>
        /// The shared property window is closed only if it is still registered to this document. If
        /// another UDB document has taken it over, the window stays open.
        /// </summary>
        public override void Hidden()
        {
            DesignPalette.Visible = false;
            ValleRixPlugin plugin = ValleRixPlugin.GetAppPlugin();
            if (plugin.UdbFactory.PropWindow.Editor == Parent)
            {
                plugin.UdbFactory.PropWindow.Close();
            }
            base.Hidden();
        }
        /// <summary>
        /// Does nothing unless exactly one shape is selected and that shape is configurable. The
        /// shape then calls back into one of the Edit methods below.
        /// </summary>
        void ConfigureClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (Canvas.SelectedShapes.Length == 1)
            {
                var c = Canvas.SelectedShapes[0] as IValleRixConfigableShape<ICyUdbShapeEditor>;
                if (c != null)
                {
                    c.Configure(this);
                }
            }
        }
        /// <summary>
        /// The picker opens with the current template preselected, and the dialog title shows the
        /// model's file name.
        /// </summary>
        void ChangeTemplateClicked(object sender, CyCommandClickedEventArgs e)
        {
            using (var dlg = new CySheetTemplatePicker(String.Empty))
            {
                dlg.DefaultTemplate = Model.SheetMgr.Template;
                dlg.Text = string.Format(ValleRixResource.ChangeTemplateDialogText, Path.GetFileName(Model.FileName));

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // Removing the old template and inserting the new one share a single session,
                    // so one undo restores the previous template. Each undo record is pushed
                    // before the matching model change.
                    using (ValleRixSessionScope.Create(Parent.UndoStack, UndoHelper))
                    {
                        Parent.UndoStack.Push(CyUndoAction.kDelete, Model.SheetMgr.TemplateUndoProxy);
                        Model.RemoveSheetTemplate(Model.SheetMgr.TemplateUndoProxy);
                        var tmplProxy = new CySheetTemplateUndoProxy(dlg.SheetTemplate);
                        Parent.UndoStack.Push(CyUndoAction.kInsert, tmplProxy);
                        Model.InsertSheetTemplate(tmplProxy);
                    }

                    // Runs after the session has closed, so zoom is refreshed for the new
                    // template.
                    UpdateZoom();
                }
            }
        }

        /// <summary>
        /// Adds the six palette entries under a new group at the top, in this order: FSM state,
        /// count7, statusint register, status register, control register, datapath. The handlers
        /// are registered with a null callback because clicks on these links are routed through
        /// HandleLinkMouseDown.
        /// </summary>
        void FillDEPWithUdbElements(WellaTo framework)
        {
            BeginGroupAtTop();

            // Each image id uses the type's Guid, so the ContainsKey check finds an existing
            // entry and the images are added only once.
            var id = new CyUniqueID(typeof(CyUdbEditor).Name, typeof(CyUdbEditor).GUID, "State");

            if (!framework.ImageStrips.ContainsKey(id))
            {
                framework.ImageStrips.Add(id, ValleRixResource.AddFsmStateImage);
            }

            framework.RegisterCommandHandler(m_addFsmStateCmdId, this, null);
            AddDesignPaletteLink(framework, m_addFsmStateCmdId, "Add FSM state", 0, id, true, true, false);

            id = new CyUniqueID(typeof(CyUdbEditor).Name, typeof(CyUdbEditor).GUID, "Count7");

            if (!framework.ImageStrips.ContainsKey(id))
            {
                framework.ImageStrips.Add(id, ValleRixResource.AddCount7Image);
            }

            framework.RegisterCommandHandler(m_addCount7CmdId, this, null);
            AddDesignPaletteLink(framework, m_addCount7CmdId, "Add count7", 0, id, true, true, false);

            id = new CyUniqueID(typeof(CyUdbEditor).Name, typeof(CyUdbEditor).GUID, "StatusIntRegister");

            if (!framework.ImageStrips.ContainsKey(id))
            {
                framework.ImageStrips.Add(id, ValleRixResource.AddStatusIRegImage);
            }

            framework.RegisterCommandHandler(m_addStatusIntRegCmdId, this, null);
            AddDesignPaletteLink(framework, m_addStatusIntRegCmdId, "Add statusint register", 0, id, true, true, false);

            id = new CyUniqueID(typeof(CyUdbEditor).Name, typeof(CyUdbEditor).GUID, "StatusRegister");

            if (!framework.ImageStrips.ContainsKey(id))
            {
                framework.ImageStrips.Add(id, ValleRixResource.AddStatusRegImage);
            }

            framework.RegisterCommandHandler(m_addStatusRegCmdId, this, null);
            AddDesignPaletteLink(framework, m_addStatusRegCmdId, "Add status register", 0, id, true, true, false);

            id = new CyUniqueID(typeof(CyUdbEditor).Name, typeof(CyUdbEditor).GUID, "ControlRegister");

            if (!framework.ImageStrips.ContainsKey(id))
            {
                framework.ImageStrips.Add(id, ValleRixResource.AddControlRegImage);
            }

            framework.RegisterCommandHandler(m_addControlRegCmdId, this, null);
            AddDesignPaletteLink(framework, m_addControlRegCmdId, "Add control register", 0, id, true, true, false);

            id = new CyUniqueID(typeof(CyUdbEditor).Name, typeof(CyUdbEditor).GUID, "Datapath");

            if (!framework.ImageStrips.ContainsKey(id))
            {
                framework.ImageStrips.Add(id, ValleRixResource.AddDatapathImage);
            }

            framework.RegisterCommandHandler(m_addDatapathCmdId, this, null);
            AddDesignPaletteLink(framework, m_addDatapathCmdId, "Add datapath", 0, id, true, true, false);
        }

        /// <summary>
        /// Maps a palette link press to the matching Add method. Ids that belong to no palette
        /// entry go to the base class.
        /// </summary>
        protected override void HandleLinkMouseDown(BarCommand cmd, CyCommandID commandId)
        {
            if (commandId == m_addDatapathCmdId)
            {
                AddDatapathClicked();
            }
            else if (commandId == m_addControlRegCmdId)
            {
                AddControlRegClicked();
            }
            else if (commandId == m_addStatusRegCmdId)
            {
                AddStatusRegClicked();
            }
            else if (commandId == m_addStatusIntRegCmdId)
            {
                AddStatusIntRegClicked();
            }
            else if (commandId == m_addCount7CmdId)
            {
                AddCount7Clicked();
            }
            else if (commandId == m_addFsmStateCmdId)
            {
                AddFsmStateClicked();
            }
            else
            {
                base.HandleLinkMouseDown(cmd, commandId);
            }
        }

        /// <summary>
        /// Each Add method gets an unused HDL name from the given prefix, creates the shape, builds
        /// the model element around it and then starts a paste operation, so the user places the
        /// new element. For the datapath, the shape refreshes its own data instead of receiving
        /// PushConfig.
        /// </summary>
        private void AddDatapathClicked()
        {
            string hdlName = Model.GetAvailableHdlName("Datapath_");
            var shape = new CyUdbDatapathShape(8, 6);
            var dp = new CyUdbDatapath(Model, hdlName, shape);
            shape.RefreshData();
            BeginPasteOperation(dp);
        }
        /// <summary>
        /// PushConfig copies the new register's settings into its shape before the paste begins, so
        /// the shape is drawn with the element's initial configuration.
        /// </summary>
        private void AddControlRegClicked()
        {
            string hdlName = Model.GetAvailableHdlName("CtrlReg_");
            var shape = new CyUdbControlRegShape(8);
            var cr = new CyUdbControlReg(Model, hdlName, shape);
            cr.PushConfig(shape);
            BeginPasteOperation(cr);
        }
        private void AddStatusRegClicked()
        {
            CyUdbModel model = Model;
            string hdlName = model.GetAvailableHdlName("StatusReg_");
            var shape = new CyUdbStatusRegShape(8);
            var sr = new CyUdbStatusReg(model, hdlName, shape);
            sr.PushConfig(shape);
            BeginPasteOperation(sr);
        }
        private void AddStatusIntRegClicked()
        {
            CyUdbModel model = Model;
            string hdlName = model.GetAvailableHdlName("StatusIntReg_");
            var shape = new CyUdbStatusIntRegShape(7);
            var sir = new CyUdbStatusIntReg(model, hdlName, shape);
            sir.PushConfig(shape);
            BeginPasteOperation(sir);
        }
        private void AddCount7Clicked()
        {
            CyUdbModel model = Model;
            string hdlName = model.GetAvailableHdlName("Count7_");
            var shape = new CyUdbCount7Shape();
            var count7 = new CyUdbCount7(model, hdlName, shape);
            count7.PushConfig(shape);
            BeginPasteOperation(count7);
        }

        /// <summary>
        /// The state shape starts at Point.Empty; its final location comes from the paste
        /// operation.
        /// </summary>
        private void AddFsmStateClicked()
        {
            CyUdbModel model = Model;
            string hdlName = model.GetAvailableHdlName("State_", 0);
            var shape = new CyUdbFsmStateShape(Point.Empty);
            var state = new CyUdbFsmState(Model, hdlName, false, shape);
            state.PushConfig(shape);
            BeginPasteOperation(state);
        }

        /// <summary>
        /// Connectivity is recomputed before any shape moves, so the inbound and outbound
        /// transition lists used in OnShapeMoved are current.
        /// </summary>
        protected override void OnBeforeShapesMoved()
        {
            Model.CalcFsmConnectivity();

            base.OnBeforeShapesMoved();
        }

        /// <summary>
        /// Moving a transition can change which states it connects, so connectivity is recalculated
        /// after it moves.
        /// </summary>
        protected override void OnShapeMoved(CyShape shape, PointF originalLoc, PointF newLoc)
        {
            var fsmTransShape = shape as CyUdbFsmTransitionShape;
            if (fsmTransShape != null)
            {
                // moving the transition means it has potentially changed connectivity
                Model.CalcFsmConnectivity();
            }

            var fsmStateShape = shape as CyUdbFsmStateShape;
            if (fsmStateShape != null)
            {
                // if we're moving a state, we have to move its transitions, because they're not selected
                // and therefore aren't being moved.
                var stateTransitions = fsmStateShape.State.OutboundTransitions;

                // outbound, move the start point
                foreach (var udbFsmTransition in stateTransitions)
                {
                    // skip over this one if it's selected, we're scheduled to move it anyway
                    if (udbFsmTransition.Shape.Selected)
                    {
                        continue;
                    }

                    // Each unselected transition is recorded for undo before its points change.
                    // Outbound transitions get their start point shifted by the full move and
                    // their middle point by half of it, while the end point stays put. Example: a
                    // state moving from (10,10) to (30,50) has a delta of (20,40), so a start at
                    // (5,5) becomes (25,45) and a middle at (100,100) becomes (110,120).
                    Parent.UndoStack.PushModify(udbFsmTransition);
                    PointF start = udbFsmTransition.Shape.StartPoint;
                    var newStart = new PointF(start.X + (newLoc.X - originalLoc.X),
                                              udbFsmTransition.Shape.StartPoint.Y + (newLoc.Y - originalLoc.Y));
                    PointF mid = udbFsmTransition.Shape.MiddlePoint;
                    var newMid = new PointF(mid.X + (newLoc.X - originalLoc.X) / 2,
                                            udbFsmTransition.Shape.MiddlePoint.Y + (newLoc.Y - originalLoc.Y) / 2);
                    PointF end = udbFsmTransition.Shape.EndPoint;
                    udbFsmTransition.Shape.RubberBandMoveEndPoints(newStart, newMid, end);
                }

                var stateInboundTransitions = fsmStateShape.State.InboundTransitions;

                // inbound, move the end point
                foreach (var udbFsmTransition in stateInboundTransitions)
                {
                    // Selected transitions are skipped because the canvas moves them itself;
                    // shifting them here as well would apply the move twice.
                    if (udbFsmTransition.Shape.Selected)
                    {
                        continue;
                    }
                    // Inbound transitions mirror the outbound case: the end point takes the full
                    // delta, the middle point takes half, and the start point is unchanged.
                    Parent.UndoStack.PushModify(udbFsmTransition);
                    PointF start = udbFsmTransition.Shape.StartPoint;
                    PointF end = udbFsmTransition.Shape.EndPoint;
                    var newEnd = new PointF(end.X + (newLoc.X - originalLoc.X),
                                            udbFsmTransition.Shape.EndPoint.Y + (newLoc.Y - originalLoc.Y));
                    PointF mid = udbFsmTransition.Shape.MiddlePoint;
                    var newMid = new PointF(mid.X + (newLoc.X - originalLoc.X) / 2,
                                            udbFsmTransition.Shape.MiddlePoint.Y + (newLoc.Y - originalLoc.Y) / 2);
                    udbFsmTransition.Shape.RubberBandMoveEndPoints(start, newMid, newEnd);
                }
                // Recomputed after the dragged transitions have been updated, so the model matches
                // their new geometry.
                Model.CalcFsmConnectivity();
            }

            base.OnShapeMoved(shape, originalLoc, newLoc);
        }

        /// <summary>
        /// Delete, cut and copy are disabled while any attached annotation is selected. Otherwise
        /// they fall through to the later checks and end in the base class.
        /// </summary>
        protected override bool IsValid(CyCommandID commandId)
        {
            if (commandId == CyCommandIDs.EditDelete || commandId == CyCommandIDs.EditCut || commandId == CyCommandIDs.EditCopy)
            {
                bool hasAnnotation = false;
                foreach (var shape in Canvas.SelectedShapes)
                {
                    if (shape is CyAttachedAnnotation)
                    {
                        hasAnnotation = true;
                        break;
                    }
                }

                if (hasAnnotation)
                {
                    return false;
                }
            }
            // Configure is valid only when exactly one configurable shape is in the selection; a
            // second one returns false at once. With none, the check falls through to the base
            // class.
            if (commandId == CyInstShape.ConfigureId)
            {
                bool instPresent = false;
                foreach (var shape in Canvas.SelectedShapes)
                {
                    if (shape is IValleRixConfigableShape<ICyUdbShapeEditor>)
                    {
                        if (instPresent)
                        {
                            return false;
                        }
                        instPresent = true;
                    }
                }

                if (instPresent)
                {
                    return true;
                }
            }
            // Generate Symbol, Change Template and the six palette commands are always enabled in
            // this editor.
            if (commandId == CySchematicEditorFactory.GenerateSymbolId || commandId == CyUdbEditorFactory.ChangeTemplateId ||
                commandId == m_addDatapathCmdId || commandId == m_addControlRegCmdId || commandId == m_addStatusRegCmdId ||
                commandId == m_addStatusIntRegCmdId || commandId == m_addCount7CmdId || commandId == m_addFsmStateCmdId)
            {
                return true;
            }

            return base.IsValid(commandId);
        }

        /// <summary>
        /// The base handler runs first, then a left-button double-click on a configurable shape
        /// opens its configuration, the same as the Configure command.
        /// </summary>
        protected override void OnCanvasMouseDoubleClickHandler(CyCanvas canvas, MouseEventArgs e)
        {
            base.OnCanvasMouseDoubleClickHandler(canvas, e);

            if (e.Button == MouseButtons.Left)
            {
                CyShape shape = canvas.GetItemAt(e.Location);
                var configurableInstShape = shape as IValleRixConfigableShape<ICyUdbShapeEditor>;

                if (configurableInstShape != null)
                {
                    configurableInstShape.Configure(this);
                }
            }
        }

        /// <summary>
        /// The UDB property window is registered to this document again after an undo or redo, so
        /// it reflects the restored model.
        /// </summary>
        public override void PostUndoRedo()
        {
            ValleRixPlugin plugin = ValleRixPlugin.GetAppPlugin();
            CyUdbPropWindow propWin = plugin.UdbFactory.PropWindow;
            propWin.RegisterEditor(Parent);

            base.PostUndoRedo();
        }

        /// <summary>
        /// The datapath property grid shows a datapath only when the selection is exactly one
        /// datapath shape; any other selection clears it.
        /// </summary>
        protected override void OnSelectedShapesChanged()
        {
            ValleRixPlugin plugin = ValleRixPlugin.GetAppPlugin();
            CyDatapathPropertyGrid propGrid = plugin.UdbFactory.PropWindow.DatapathPropGrid;
            if (Canvas.SelectedShapesCount == 1)
            {
                var dpShape = Canvas.SelectedShapes[0] as CyUdbDatapathShape;
                propGrid.Datapath = (dpShape != null) ? dpShape.Datapath : null;
            }
            else
            {
                propGrid.Datapath = null;
            }
            
            base.OnSelectedShapesChanged();
        }

        /// <summary>
        /// The callback passed in builds the symbol contents from this model once the symbol editor
        /// is available.
        /// </summary>
        void GenerateSymbolClicked(object sender, CyCommandClickedEventArgs e)
        {
            ValleRixSheetEditor.GenerateSymbol(Framework, Model.FileName, Model.Project, (CySymbolEditor editor) => CySymbolBuilder.UpdateSymbol(editor, Model));
        }
        /// <summary>
        /// Shows the datapath register dialog. Only on OK is the change applied through PushModify
        /// on the parent's undo stack inside a session, so it can be undone as one step.
        /// </summary>
        public void EditDatapathReg(CyUdbDatapath dp)
        {
            using (var dialog = new CyUdbDpRegisterDialog(dp))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    using (ValleRixSessionScope.Create(Parent.UndoStack, UndoHelper))
                    {
                        Parent.UndoStack.PushModify(dp, null, () => UpdateDpRegisters(dialog, dp));
                    }
                }
            }
        }

        /// <summary>
        /// Each of A0, A1, D0 and D1 is interpolated against the model and checked as a Verilog
        /// literal. Only values that pass are stored, so an entry that fails leaves that register's
        /// previous expression unchanged while the others still update.
        /// </summary>
        static void UpdateDpRegisters(CyUdbDpRegisterDialog dialog, CyUdbDatapath dp)
        {
            var interp = CyUdbExpr.Interpolate(dialog.A0InitVal, dp.UdbModel);
            if (CyVerilogInt.CreateFromVlogLiteral(interp).IsOk)
            {
                dp.A0InitValueExpr = dialog.A0InitVal;
            }

            interp = CyUdbExpr.Interpolate(dialog.A1InitVal, dp.UdbModel);
            if (CyVerilogInt.CreateFromVlogLiteral(interp).IsOk)
            {
                dp.A1InitValueExpr = dialog.A1InitVal;
            }

            interp = CyUdbExpr.Interpolate(dialog.D0InitVal, dp.UdbModel);
            if (CyVerilogInt.CreateFromVlogLiteral(interp).IsOk)
            {
                dp.D0InitValueExpr = dialog.D0InitVal;
            }

            interp = CyUdbExpr.Interpolate(dialog.D1InitVal, dp.UdbModel);
            if (CyVerilogInt.CreateFromVlogLiteral(interp).IsOk)
            {
                dp.D1InitValueExpr = dialog.D1InitVal;
            }
        }

        public void EditDatapathCond(CyUdbDatapath dp)
        {
            using (var dialog = new CyUdbDpOutputDialog(Model, dp))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    using (ValleRixSessionScope.Create(Parent.UndoStack, UndoHelper))
                    {
                        Parent.UndoStack.PushModify(dp, null, () => UpdateDpOutputs(dialog, dp));
                    }
                }
            }
        }

        /// <summary>
        /// Pairs dialog items with datapath outputs by position: the nth item sets the nth output's
        /// output selection and condition name. All outputs are then pushed together after every
        /// index has been assigned.
        /// </summary>
        void UpdateDpOutputs(CyUdbDpOutputDialog dialog, CyUdbDatapath dp)
        {
            int i = 0;

            foreach (CyPair<CyUdbDpOutputItem, string> nameAndOutput in dialog.OutputItems)
            {
                CyUdbDpOutput output = dp.GetDpOutput(i);
                output.DpOutput = nameAndOutput.First;
                output.SetCondName(nameAndOutput.Second);
                ++i;
            }

            dp.PushAllOutputs();
        }

        public void EditDatapathInputs(CyUdbDatapath dp)
        {
            using (var dialog = new CyUdbDpInputDialog(Model, dp))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    using (ValleRixSessionScope.Create(Parent.UndoStack, UndoHelper))
                    {
                        Parent.UndoStack.PushModify(dp, null, () => UpdateDpInputs(dialog, dp));
                    }
                }
            }
        }

        /// <summary>
        /// Inputs are paired with dialog items by position. Each expression is rebuilt from the
        /// dialog text with the kDpInput source, then both inputs and registers are pushed.
        /// </summary>
        void UpdateDpInputs(CyUdbDpInputDialog dialog, CyUdbDatapath dp)
        {
            int i = 0;
        
            foreach (CyPair<CyUdbDpInputItem, string> nameAndInput in dialog.InputItems)
            {
                CyUdbDpInput input = dp.GetDpInput(i);
                input.DpInput = nameAndInput.First;
                input.Expression = new CyUdbExpr(dp, nameAndInput.Second, CyUdbNameSrc.kDpInput);

                ++i;
            }

            dp.PushAllInputs();
            dp.PushAllRegisters();
        }

        /// <summary>
        /// The instruction's current settings are loaded into the dialog before it is shown. On OK
        /// the change is recorded against the datapath, not the instruction, and the instruction
        /// pulls the dialog values.
        /// </summary>
        public void EditDatapathInstr(CyUdbDatapath dp, CyUdbInstruction instr)
        {
            using (var dialog = new CyUdbInstructionConfigDialog(Model, dp))
            {
                instr.PushConfig(dialog);
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    using (ValleRixSessionScope.Create(Parent.UndoStack, UndoHelper))
                    {
                        Parent.UndoStack.PushModify(dp, null, () => instr.PullConfig(dialog));
                    }
                }
            }
        }

        /// <summary>
        /// The control register dialog is shown over the canvas and starts with the register's
        /// current settings; those settings are replaced only on OK.
        /// </summary>
        public void EditControlReg(CyUdbControlReg cr)
        {
            using (var dialog = new CyUdbControlRegDialog(Model))
            {
                cr.PushConfig(dialog);
                if (dialog.ShowDialog(this.Canvas) == DialogResult.OK)
                {
                    using (ValleRixSessionScope.Create(Parent.UndoStack, UndoHelper))
                    {
                        Parent.UndoStack.PushModify(cr, null, () => cr.PullConfig(dialog));
                    }
                }
            }
        }

        /// <summary>
        /// Fills the completion list and its icons so expression fields can offer the model's HDL
        /// names. The register's current settings are loaded before the dialog opens.
        /// </summary>
        public void EditStatusReg(CyUdbStatusReg sr)
        {
            using (var dialog = new CyUdbStatusRegDialog(Model))
            {
                dialog.SetMemberListItems(GetMemberListItems(Model));
                dialog.SetMemberListImages(CreateMemberListImages());

                sr.PushConfig(dialog);
                if (dialog.ShowDialog(this.Canvas) == DialogResult.OK)
                {
                    using (ValleRixSessionScope.Create(Parent.UndoStack, UndoHelper))
                    {
                        Parent.UndoStack.PushModify(sr, null, () => sr.PullConfig(dialog));
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same pattern as the status register, with the completion list set up after the
        /// current settings are loaded.
        /// </summary>
        public void EditStatusIntReg(CyUdbStatusIntReg si)
        {
            using (var dialog = new CyUdbStatusIntRegDialog(Model))
            {
                si.PushConfig(dialog);
                dialog.SetMemberListItems(GetMemberListItems(Model));
                dialog.SetMemberListImages(CreateMemberListImages());

                if (dialog.ShowDialog(Canvas) == DialogResult.OK)
                {
                    using (ValleRixSessionScope.Create(Parent.UndoStack, UndoHelper))
                    {
                        Parent.UndoStack.PushModify(si, null, () => si.PullConfig(dialog));
                    }
                }
            }
        }

        /// <summary>
        /// The count7 dialog gets the completion list too; its settings are taken back only on OK.
        /// </summary>
        public void EditCount7(CyUdbCount7 c7)
        {
            using (var dialog = new CyUdbCount7Dialog(Model))
            {
                c7.PushConfig(dialog);
                dialog.SetMemberListItems(GetMemberListItems(Model));
                dialog.SetMemberListImages(CreateMemberListImages());

                if (dialog.ShowDialog(Canvas) == DialogResult.OK)
                {
                    using (ValleRixSessionScope.Create(Parent.UndoStack, UndoHelper))
                    {
                        Parent.UndoStack.PushModify(c7, null, () => c7.PullConfig(dialog));
                    }
                }
            }
        }

        /// <summary>
        /// Connectivity is recomputed after the session closes, because a state edit can change how
        /// transitions link to states. It runs only on OK.
        /// </summary>
        public void EditFsmState(CyUdbFsmState state)
        {
            using (var dialog = new CyUdbFsmStateDialog(Model))
            {
                state.PushConfig(dialog);
                dialog.SetMemberListItems(GetMemberListItems(Model));
                dialog.SetMemberListImages(CreateMemberListImages());

                if (dialog.ShowDialog(Canvas) == DialogResult.OK)
                {
                    using (ValleRixSessionScope.Create(Parent.UndoStack, UndoHelper))
                    {
                        Parent.UndoStack.PushModify(state, null, () => state.PullConfig(dialog));
                    }

                    Model.CalcFsmConnectivity();
                }
            }
        }

        /// <summary>
        /// If the undo stack is already inside a session, the modification joins it directly. A new
        /// session scope is opened only when none is active, so the transition edit can belong to a
        /// larger undoable operation.
        /// </summary>
        public void EditFsmTransition(CyUdbFsmTransition transition)
        {
            using (var dialog = new CyUdbFsmTransDialog(Model))
            {
                transition.PushConfig(dialog);
                dialog.SetMemberListItems(GetMemberListItems(Model));
                dialog.SetMemberListImages(CreateMemberListImages());

                if (dialog.ShowDialog(Canvas) == DialogResult.OK)
                {
                    if (!Parent.UndoStack.IsInSession)
                    {
                        using (ValleRixSessionScope.Create(Parent.UndoStack, UndoHelper))
                        {
                            Parent.UndoStack.PushModify(transition, null, () => transition.PullConfig(dialog));
                        }
                    }
                    else
                    {
                        Parent.UndoStack.PushModify(transition, null, () => transition.PullConfig(dialog));
                    }
                }
            }
        }
     
        /// <summary>
        /// Detaching from ModelUpdated stops the model from calling into a disposed editor, and
        /// unregistering removes every handler this editor registered in the constructor and in
        /// Init.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Model.ModelUpdated -= UdbModel_ModelUpdated;
                Framework.UnregisterAllCommandHandlers(this);
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
