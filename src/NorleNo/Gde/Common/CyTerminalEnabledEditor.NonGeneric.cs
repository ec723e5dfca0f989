using System;
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;
using NorleNo.Common.Db.GarreTec;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.GarreTec.Properties;
using System.Windows.Forms;
using NorleNo.Gde.Symbol;
using NorleNo.Common.ProjMgmt;

namespace NorleNo.Gde.Common
{
    //! Common base interaction with terminal support
    /*!
    This is a class defines common interaction supporting terminals.
    derived from ValleRixEditor
    \sa ValleRixEditor
    */
    public abstract class CyTerminalEnabledEditor : ValleRixEditor, ICyCommandTarget
    {
        #region private fields

        private CyTermShape m_addingTermShape;//!< the terminal shape currently being added to an editor
        private CyTerminalInfo m_addingTermInfo;//!< the currently selected terminal info
        #endregion

        #region protected fields

        protected CyCommandID m_addDigitalInputTermId; //!< cmd id of the add digital input command
        protected CyCommandID m_addDigitalOutputTermId; //!< cmd id of the add digital output command
        protected CyCommandID m_addDigitalInOutTermId; //!< cmd id of the add digital inout command
        protected CyCommandID m_addAnalogInOutTermId; //!< cmd id of the add analog inout command
        protected CyCommandID m_addAnnotationInOutTermId; //!< cmd id of the add annotation inout command

        protected Point m_scrollLocation; //!< scroll location of the editor's canvas

        #endregion

        #region abstract methods

        //! Creates the terminal object for the given terminal info and name.
        protected abstract CyTerminal GetTerminal(CyTerminalInfo info, string termName);

        //! Creates the terminal shape for the given terminal info, annotation and location.
        protected abstract CyTermShape GetTermShape(CyTerminalInfo info, CyAttachedAnnotation ann, float x, float y);

        //! Gets the command id of the add terminal split button.
        protected abstract CyCommandID GetAddTermialId();

        #endregion

        #region Constructor

        protected CyTerminalEnabledEditor(WellaTo framework, string mode, CyPrjMgmtProject project, string shortName, string canonicalName)
            : base(framework, mode, shortName, canonicalName)
        {
        }
        #endregion

        #region Cyprus methods overridden

        //! Called by the add terminal command when it's clicked.
        private void AddTerminalClicked()
        {
            SetUpTermShape(m_addingTermInfo);
        }

        private void SetUpTermShape(CyTerminalInfo info)
        {
            // placing term ...
            CyCanvas canvas = ActiveSheet.Canvas;
            // Rendering is held while the shape is added and moved, so it is drawn once at the
            // cursor rather than first at the origin.
            canvas.SuspendRendering();
            m_addingTermShape = CreateTermShape(info, Model.GetAvailableTerminalName());
            canvas.Add(canvas.ForegroundLayer, m_addingTermShape);
            m_addingTermShape.EditStart(true);
            // The start position is the current mouse position in world units, rounded to whole
            // units. Grid snapping only happens on the next mouse move.
            Point pt = Point.Round(canvas.ClientToWorld(canvas.PointToClient(MousePosition)));
            m_addingTermShape.EditMoveTo(pt.X, pt.Y);
            canvas.ResumeRendering();
        }

        //! Called when the current operation is cancelled.
        /*!
            Cancels the interaction between the mouse and the canvas.
        */
        protected override void CancelCurrentOperation()
        {
            if (StatusBarMessage != null)
            {
                StatusBarMessage.Dispose();
                StatusBarMessage = null;
            }

            switch (InteractionMode)
            {
                case CyInteractionMode.AddingTerminal:
                    // Turned back off here and on mouse down; it is only enabled while the shape
                    // follows the mouse.
                    if (ActiveSheet != null)
                    {
                        ActiveSheet.Canvas.ScrollWhenMouseInCanvasMargin = false;
                    }
                    // The shape is cancelled and removed only if it is actually on the canvas, but
                    // the field is cleared in every case so no stale shape survives.
                    if (m_addingTermShape != null && m_addingTermShape.IsOnCanvas)
                    {
                        m_addingTermShape.EditCancel();
                        if (ActiveSheet != null)
                        {
                            ActiveSheet.Canvas.Remove(m_addingTermShape);
                        }
                    }
                    m_addingTermShape = null;
                    break;
                default:
                    base.CancelCurrentOperation();
                    break;
            }
        }

        //! Called to set the cursor.
        /*!
            Updates the command bar commands to reflect the current mode. Also takes the current
            mode into consideration when setting the cursor icon.
        */
        protected override void SetCommandIconAndCursor()
        {
            switch (InteractionMode)
            {
                case CyInteractionMode.AddingTerminal:
                    {
                        StatusBarMessage = new CyStatusBarMessageSection(Framework, ValleRixResource.CreatingTerminalStatusMsg);
                        // GetCmdFromTerminalInfo yields null for a type and direction it does not
                        // map.
                        BarCommand cmd = Framework.GetCommand(GetCmdFromTerminalInfo(m_addingTermInfo));
                        // The matching toolbar button is raised only when it is not already
                        // checked, so the command is not raised a second time.
                        if (!((CyButtonCommand)cmd).Checked)
                        {
                            Framework.RaiseCommand(cmd);
                        }
                        ChangeCursor(Cursors.Default);
                        break;
                    }
                default:
                    base.SetCommandIconAndCursor();
                    break;
            }
        }

        //! Canvas mouse down handler.
        /*!
            \param canvas CyCanvas that the event originates from
            \param e Mouse Event
        */
        protected override void OnCanvasMouseDownHandler(CyCanvas canvas, MouseEventArgs e)
        {
            // A left click while placing drops the terminal at the shape's current position. Any
            // other button, or any other mode, is handled by the base.
            if (e.Button == MouseButtons.Left && InteractionMode == CyInteractionMode.AddingTerminal)
            {
                ActiveSheet.Canvas.ScrollWhenMouseInCanvasMargin = false;
                AddTerminal(m_addingTermShape, m_addingTermInfo);
            }
            else
            {
                base.OnCanvasMouseDownHandler(canvas, e);
            }
        }

        //! Canvas mouse move handler.
        /*!
            \param canvas CyCanvas that the event originates from
            \param e Mouse Event
        */
        protected override void OnCanvasMouseMoveHandler(NorleNoCanvas canvas, MouseEventArgs e)
        {
            if (InteractionMode == CyInteractionMode.AddingTerminal && m_addingTermShape != null)
            {
                // Scrolling at the canvas margin is enabled only while a shape is being dragged
                // into place.
                ActiveSheet.Canvas.ScrollWhenMouseInCanvasMargin = true;
                PointF ptf = m_addingTermShape.Canvas.ClientToWorld(e.Location);
                // The shape follows the mouse snapped to the grid, so placed terminals land on
                // grid points.
                ptf = ForceAdjustForGrid(ptf);
                m_addingTermShape.EditMoveTo(ptf.X, ptf.Y);
            }
            else
            {
                base.OnCanvasMouseMoveHandler(canvas, e);
            }
        }

        protected override void OnCanvasMouseDoubleClickHandler(CyCanvas canvas, MouseEventArgs e)
        {
            switch (InteractionMode)
            {
                // Double clicks are swallowed while placing, so the base handling does not act on
                // the shape being placed.
                case CyInteractionMode.AddingTerminal:
                    // don't do anything here
                    return;
                default:
                    base.OnCanvasMouseDoubleClickHandler(canvas, e);
                    break;
            }
        }
        
        protected override void OnCanvasMouseDraggingHandler(NorleNoCanvas canvas, MouseEventArgs e)
        {
            switch (InteractionMode)
            {
                // Dragging is ignored while placing, because the shape already follows plain mouse
                // moves.
                case CyInteractionMode.AddingTerminal:
                    // don't do anything here
                    return;
                default:
                    base.OnCanvasMouseDraggingHandler(canvas, e);
                    break;
            }
        }

        //! Canvas paint handler.
        /*!
            \param canvas CyCanvas that the event originates from
            \param e Paint Event
        */
        protected override void OnCanvasPaintHandler(CyCanvas canvas, PaintEventArgs e)
        {
            Point autoScrollPosition = canvas.AutoScrollPosition;
            switch (InteractionMode)
            {
                case CyInteractionMode.AddingTerminal:
                    {
                        // The shape is only moved when the canvas has scrolled since the last
                        // paint. The cursor stays still on screen, so its world position shifts
                        // with the scroll and the shape is snapped back under it.
                        if (autoScrollPosition != m_scrollLocation)
                        {
                            Point cursorPosition = canvas.PointToClient(Cursor.Position);
                            PointF modelPt = canvas.ClientToWorld(cursorPosition);
                            modelPt = ForceAdjustForGrid(modelPt);
                            if (m_addingTermShape != null && m_addingTermShape.Editing)
                            {
                                m_addingTermShape.EditMoveTo(modelPt.X, modelPt.Y);
                            }
                        }
                        break;
                    }
                default:
                    {
                        base.OnCanvasPaintHandler(canvas, e);
                        break;
                    }
            }
            // This is stored on every paint, in every mode. Scroll changes made outside terminal
            // placement are therefore not treated as new when placement starts.
            m_scrollLocation = autoScrollPosition;
        }

        //! Creates a term shape with a given direction and type.
        public CyTermShape CreateTermShape(CyTerminalInfo info, string termName)
        {
            CyStyle style;
            CyAttachedAnnotation peon = CyTermShape.CreateAnnotation(termName, out style);

            SetupShape(peon, style.Outline, style.Fill, true);

            peon.Evaluate(Model);

            CyTermShape termShape = GetTermShape(info, peon, 0, 0);
            termShape.SetupStyles();

            SetupShapeOther(termShape);

            // The styling source can only be assigned once the terminal shape exists, so
            // preferences are applied last.
            peon.FashionConsultant = termShape;
            peon.UpdateFromPreferences();

            return termShape;
        }

        //! Called to add a terminal to the canvas.
        /*!
            \param shape the shape of the terminal being added
            \param info the info of the terminal being added
        */
        private void AddTerminal(CyTermShape shape, CyTerminalInfo info)
        {
            // The order matters here: the edit is committed and the temporary shape taken off the
            // canvas and out of its z-order before it becomes the terminal's shape. Otherwise the
            // same shape would stay on the foreground layer as well as being placed on the sheet.
            CyCanvas canvas = ActiveSheet.Canvas;

            m_addingTermShape.EditCommit();
            canvas.Remove(m_addingTermShape);   // Remove the temporary copy
            canvas.ClearSelectedItems();
            m_addingTermShape.ClearZorder();

            CyTerminal newTerminal = GetTerminal(info, m_addingTermShape.Peon.DisplayText);
            newTerminal.TermShape = m_addingTermShape;

            // The new terminal is recorded for undo inside a session so that the placement counts
            // as one undo step.
            UndoStack.StartSession();
            UndoStack.Push(CyUndoAction.NoAction, newTerminal, Model.IsModified, new ValleRixUndoHelper(this, ActiveSheet));
            // The field is cleared before any follow-up action. A later cancel must not remove the
            // shape that has just been placed.
            m_addingTermShape = null;
            // In normal mode one terminal is placed per command, and its name can then be edited
            // if the setting allows it. In any other add mode a fresh shape is started at once, so
            // the user can keep placing terminals of the same kind.
            if (DepAddMode == CyAddElementsMode.Normal)
            {
                if (NorleNo.Common.Base.CyApp.AquireSettings<GarreTecSettings>().EnableTermNameDialog)
                {
                    CyAnnotationEditingTool.Instance.CustomEdited = true;
                    PutAnnotationInEditMode(newTerminal.TermShape.Annotation);
                }
            }
            else if (InteractionMode == CyInteractionMode.AddingTerminal)
            {
                ActiveSheet.Canvas.ClearSelectedItems();
                AddTerminalClicked();
            }

            // The session is stopped only if it is still open, because the steps above may already
            // have ended it.
            if (UndoStack.IsInSession)
            {
                UndoStack.StopSession();
            }
        }

        //! Updates the link buttons.
        /*!
            Updates the command bar commands to reflect the current mode. Also takes the
            current mode into consideration.
                    
            \param id The command id of the command to update
            \param info Contains the shape type and type which make up the info for a terminal
        */
        private void UpdateTerminalLink(CyCommandID id, CyTerminalInfo info)
        {
            BarCommand c;

            c = this.Framework.GetCommand(id);
            // The split button takes the text and image of the chosen link, so it shows the last
            // terminal kind selected.
            CyTerminalSplitButtonCommand splitCmd = (CyTerminalSplitButtonCommand)Framework.GetCommand(GetAddTermialId());
            splitCmd.SetTerminal(info, c.Text, c.ImageIndex);
            Framework.RaiseCommand(GetAddTermialId());
        }

        //! Gets whether a command is valid.
        /*!
            \param commandId a command id
            \return true if a command is valid.
        */
        public override bool IsValid(CyCommandID commandId)
        {
            // Save-as is always refused for these editors, matching SupportsSaveAs.
            if (commandId == CyCommandIDs.FileSaveAs)
            {
                return false;
            }
            else if (commandId == CyCommandIDs.EditCopy || commandId == CyCommandIDs.EditCut)
            {
                if (ActiveSheet == null)
                {
                    return false;
                }

                // A copy or cut is refused only when no selected shape allows it. For example,
                // with three shapes selected where only the third allows it, the loop breaks at
                // that shape. With nothing selected the loop never runs and the decision passes to
                // the base.
                for (int i = 0; i < ActiveSheet.Canvas.SelectedShapesCount; ++i)
                {
                    if (ActiveSheet.Canvas.SelectedShapes[i].CanCutCopyDelete)
                    {
                        break;
                    }

                    if (i == ActiveSheet.Canvas.SelectedShapesCount - 1)
                    {
                        return false;
                    }
                }
            }
            else if (commandId == CyCommandIDs.EditDelete)
            {
                if (ActiveSheet == null)
                {
                    return false;
                }

                // For delete, an empty selection leaves this flag true, so delete is refused. An
                // attached annotation marked for special wire deletion also makes delete allowed.
                bool disable = true;
                for (int i = 0; i < ActiveSheet.Canvas.SelectedShapesCount; ++i)
                {
                    if(ActiveSheet.Canvas.SelectedShapes[i].CanCutCopyDelete)
                    {
                        disable = false;
                        break;
                    }
                    CyAttachedAnnotation attachedAnnotation = ActiveSheet.Canvas.SelectedShapes[i] as CyAttachedAnnotation;
                    if (attachedAnnotation != null
                        && attachedAnnotation.WireAnnotationDeleteSpecial)
                    {
                        disable = false;
                        break;
                    }
                }
                
                if (disable)
                {
                    return false;
                }
            }
            return base.IsValid(commandId);
        }

        protected override void OnCanvasKeyDownHandler(CyCanvas canvas, KeyEventArgs e)
        {
            Keys keyData = e.KeyData;
            // Each shortcut only works on the exact key with no modifier, since the full key data
            // is compared. The key is passed on to the base in every case, including after a
            // terminal has been started.
            switch (keyData)
            {
                // A: analog inout, B: digital inout, I: digital input, O: digital output, X:
                // annotation inout.
                case Keys.A:
                    m_addingTermInfo = new CyTerminalInfo(CyTermDir.CY_TERM_DIR_INOUT, CyTermType.CY_TERM_TYPE_ANALOG);
                    InteractionMode = CyInteractionMode.AddingTerminal;
                    AddTerminalClicked();
                    break;
                case Keys.B:
                    m_addingTermInfo = new CyTerminalInfo(CyTermDir.CY_TERM_DIR_INOUT, CyTermType.CY_TERM_TYPE_DIGITAL);
                    InteractionMode = CyInteractionMode.AddingTerminal;
                    AddTerminalClicked();
                    break;
                case Keys.I:
                    m_addingTermInfo = new CyTerminalInfo(CyTermDir.CY_TERM_DIR_INPUT, CyTermType.CY_TERM_TYPE_DIGITAL);
                    InteractionMode = CyInteractionMode.AddingTerminal;
                    AddTerminalClicked();
                    break;
                case Keys.O:
                    m_addingTermInfo = new CyTerminalInfo(CyTermDir.CY_TERM_DIR_OUTPUT, CyTermType.CY_TERM_TYPE_DIGITAL);
                    InteractionMode = CyInteractionMode.AddingTerminal;
                    AddTerminalClicked();
                    break;
                case Keys.X:
                    m_addingTermInfo = new CyTerminalInfo(CyTermDir.CY_TERM_DIR_INOUT, CyTermType.CY_TERM_TYPE_ANNOTATION);
                    InteractionMode = CyInteractionMode.AddingTerminal;
                    AddTerminalClicked();
                    break;
            }
            base.OnCanvasKeyDownHandler(canvas, e);
        }
        #endregion

        #region SaveAs methodsub

        /// <summary>
        /// Determines whether editor support the SaveAs method.
        /// Returns false by default since we don't have a schematic editor open.
        /// </summary>
        public override bool SupportsSaveAs
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null because we don't currently support save as.
        /// </summary>
        /// <returns></returns>
        public override NorleNo.JalneMex.CyAutoFwkSaveAsInfo GetSaveAsInfo()
        {
            return null;
        }

        /// <summary>
        /// Returns an error becasue we don't currently support save as
        /// </summary>
        /// <param name="info">The possibly non-null info for the SaveAs</param>
        /// <returns>A CyAutoErr because we don't currently support SaveAs for this type of document </returns>
        public override NorleNo.JalneMex.CyAutoErr SaveAs(NorleNo.JalneMex.CyAutoFwkSaveAsInfo info)
        {
            // The user is told the action is not implemented, and an error is returned to the
            // automation caller.
            CyApp.GetCurrentApp().MessageManager.NotImplemented("SaveAs");

            return new NorleNo.JalneMex.CyAutoErr("SaveAs unsupported by symbols and schematics");
        }

        /// <summary>
        /// Returns an empty string becasue we don't currently support save as
        /// and hence, have no support for initial directory
        /// </summary>
        protected override string SaveAsInitialDirectory
        {
            get { return String.Empty; }
        }
        #endregion
        #region Content link methods

        protected override void HandleLinkMouseDown(BarCommand cmd, CyCommandID commandID)
        {
            // A click on a disabled link does nothing at all, not even base handling.
            if (cmd.Enabled)
            {
                if (commandID == m_addDigitalInputTermId ||
                    commandID == m_addDigitalOutputTermId ||
                    commandID == m_addDigitalInOutTermId ||
                    commandID == m_addAnalogInOutTermId ||
                    commandID == m_addAnnotationInOutTermId)
                {
                    m_addingTermInfo = GetTerminalInfoFromCmd(commandID);
                    InteractionMode = CyInteractionMode.AddingTerminal;
                    AddTerminalClicked();
                }
                else
                {
                    base.HandleLinkMouseDown(cmd, commandID);
                }
            }
        }

        private CyTerminalInfo GetTerminalInfoFromCmd(CyCommandID commandID)
        {
            if (commandID == m_addDigitalInputTermId)
            {
                return new CyTerminalInfo(CyTermDir.CY_TERM_DIR_INPUT, CyTermType.CY_TERM_TYPE_DIGITAL);
            }
            if (commandID == m_addDigitalOutputTermId)
            {
                return new CyTerminalInfo(CyTermDir.CY_TERM_DIR_OUTPUT, CyTermType.CY_TERM_TYPE_DIGITAL);
            }
            if (commandID == m_addDigitalInOutTermId)
            {
                return new CyTerminalInfo(CyTermDir.CY_TERM_DIR_INOUT, CyTermType.CY_TERM_TYPE_DIGITAL);
            }
            if (commandID == m_addAnalogInOutTermId)
            {
                return new CyTerminalInfo(CyTermDir.CY_TERM_DIR_INOUT, CyTermType.CY_TERM_TYPE_ANALOG);
            }
            if (commandID == m_addAnnotationInOutTermId)
            {
                return new CyTerminalInfo(CyTermDir.CY_TERM_DIR_INOUT, CyTermType.CY_TERM_TYPE_ANNOTATION);
            }
            // An unknown command falls back to a default-constructed terminal info.
            return new CyTerminalInfo();
        }

        private CyCommandID GetCmdFromTerminalInfo(CyTerminalInfo info)
        {
            switch (info.Type)
            {
                case CyTermType.CY_TERM_TYPE_ANALOG:
                    return m_addAnalogInOutTermId;
                case CyTermType.CY_TERM_TYPE_DIGITAL:
                    switch(info.Direction)
                    {
                        case CyTermDir.CY_TERM_DIR_INPUT:
                            return m_addDigitalInputTermId;
                        case CyTermDir.CY_TERM_DIR_OUTPUT:
                            return m_addDigitalOutputTermId;
                        case CyTermDir.CY_TERM_DIR_INOUT:
                            return m_addDigitalInOutTermId;
                        default:
                            // Digital terminals map by direction. Any direction other than input,
                            // output or inout has no command.
                            return null;   
                    }
                case CyTermType.CY_TERM_TYPE_ANNOTATION:
                    return m_addAnnotationInOutTermId;
                default:
                    return null;
            }
        }
        #endregion
    }
}
