/*
 * Implements the pin assignment editor: a split view with a chip drawing canvas in the first panel
 * and a signal table in the second, both driven by the pin resource model. A signal segment is
 * assigned by typing or picking in the table's Port or Pin cells, or by dragging a table row or an
 * assigned canvas pin onto a canvas pin. It is unassigned by dragging from the canvas onto the
 * table, or through the context-menu commands. Each edit is passed to the model, and
 * UpdateDataFromModel rebuilds the table rows and the canvas pin bindings from model state. During
 * a drag, every canvas pin is shaded by the guidance state of its pads, while a status-bar message
 * and a tooltip describe the hovered pin; m_sourceControl records where the drag began so each
 * drop target can decide whether to accept it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.DWR;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources.Pins
{
    public class CyPinEditor : CyZoomingResourceEditor<CyPinModel>, ICyCommandTarget
    {
        #region Static

        #region Command Identifiers

        /// <summary>
        /// Each ID pairs the "Pins" group with a command name. The constructor binds every ID to a
        /// handler, CreatePopupMenu builds menu entries from them, and IsValid compares incoming
        /// IDs against these same fields.
        /// </summary>
        private static readonly CyCommandID UnlockAllId = CyCommandID.ObtainID("Pins", "Unlock All");
        private static readonly CyCommandID UnlockId = CyCommandID.ObtainID("Pins", "Unlock");
        private static readonly CyCommandID LockAllId = CyCommandID.ObtainID("Pins", "Lock All");
        private static readonly CyCommandID LockId = CyCommandID.ObtainID("Pins", "Lock");
        private static readonly CyCommandID UnassignAllId = CyCommandID.ObtainID("Pins", "Unassign All");
        private static readonly CyCommandID UnassignId = CyCommandID.ObtainID("Pins", "Unassign");

        #endregion

        #region Colors

        /// <summary>
        /// Used for all five style slots of the text shape that follows the cursor during a drag
        /// over the canvas (see AddCursorLabel).
        /// </summary>
        private static readonly CyStyle CursorLabelStyle = new CyStyle(null, Brushes.Black);
        /// <summary>
        /// Row and pin background colors: GetIdInfo and GetBackColor pick locked or unlocked when a
        /// segment is assigned, and white when nothing is assigned.
        /// </summary>
        public static readonly Color LockedPinColor = Color.FromArgb(111, 173, 238);
        public static readonly Color UnlockedPinColor = Color.FromArgb(182, 225, 253);
        public static readonly Color UnassignedPinColor = Color.White;

        #endregion

        #region static properties

        /// <summary>
        /// Fetched from the application on every access. Its PinEditorDrawingAreaPercent holds the
        /// canvas share of the editor width, which Shown reads and SaveSplitterPositions writes.
        /// </summary>
        private static CyDWRSettings DWRSettings
        {
            get { return CyApp.AquireSettings<CyDWRSettings>(); }
        }

        #endregion

        #region general static operations needed for calculating SetupInfo

        /// <summary>
        /// Turns the value of an edited Port or Pin cell into a pad collection. A null result with
        /// Ok tells the caller to unassign, a non-null result with Ok to assign, and any error to
        /// reapply the segment's current assignment. A null cell value is neither a collection nor
        /// a string, so it ends in the "Unknown error." branch.
        /// </summary>
        private CyPadCollection _getCollectionFromDGVValue(CyContiguousLogicalSegment info, bool portPin, object assignment, out CyErr err)
        {
            err = CyErr.Ok;
            CyPadCollection coll = assignment as CyPadCollection; // no cast when clicking on drop down

            if (coll != null)
            {
                // An empty collection picked from the drop-down counts as a request to unassign,
                // so it becomes null while err stays Ok.
                if (coll.Count == 0)
                {
                    coll = null;
                }
            }
            else if (assignment is string)
            {
                var id = (string)assignment;
                
                // Trimming lets "  " in the Pin column count as empty (unassign) and keeps stray
                // spaces from breaking a pin id lookup.
                if (id != null) id = id.Trim();
                
                if (portPin)
                {
                    // Port column: the whole trimmed text goes to the port-pin parser, and its err
                    // is passed back unchanged whatever collection it returns.
                    coll = CyPadCollection.CreateFromPortPinString(ResModel, id, out err);
                }
                else
                {
                    if (string.IsNullOrEmpty(id))
                    {
                        coll = null;
                    }
                    else
                    {
                        var selectedPin = ResModel.PinPackage.GetPinFromId(id);

                        if (selectedPin == null)
                        {
                            // Unknown pin id: the caller sees the error and reapplies the old
                            // assignment, so the cell goes back to its prior value.
                            err = GenerateInvalidPinIdMsg(ResModel.PinPackage, id);
                            coll = null;
                        }
                        else
                        {
                            // Builds a collection wide enough for the segment, starting at the
                            // chosen pin.
                            coll = CyPadCollection.CreateAssignmentFromStartingPin(info, ResModel, selectedPin);

                            if (coll == null)
                            {
                                // this is the selection dialog -- NOT an error from CreateAssignmentFromStartingPin
                                err = new CyErr("User canceled assignment selection operation.");
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached for any value that is neither a CyPadCollection nor a string, including
                // null.
                err = new CyErr("Unknown error.");
            }

            return coll;
        }

        /// <summary>
        /// Builds the invalid-id message from the typed id and an example id. The example is the ID
        /// of the first pin in package order that has a port-pin pad; it stays an empty string when
        /// no pin has one.
        /// </summary>
        internal static CyErr GenerateInvalidPinIdMsg(CyPinPackage pkg, string userEnteredPinId)
        {
            string flexPinName = string.Empty;

            foreach (CyPin pin in pkg.Pins)
            {
                if (pin.Pads.Any(pad => pad.IsPortPin))
                {
                    flexPinName = pin.ID;
                    break;
                }
            }

            return new CyErr(string.Format(ralrilor.InvalidPinIdAssignment_InvalidFormat, userEnteredPinId, flexPinName));
        }

        #endregion

        #region DBGen operations on CyPinModel, needed for SetupInfo

        /// <summary>
        /// Registration tuple of display name, image and factory delegate. The constructor is
        /// private, so the delegate here is how an editor instance is built from a manager and
        /// framework.
        /// </summary>
        public static Tuple<string, Image, CyDwrEditorCreator> SetupInfo
        {
            get
            {
                return new Tuple<string, Image, CyDwrEditorCreator>
                    (
                       ralrilor.PinEditor,
                       ralrilor.PinEditorImage,
                       (dwrMgr, fwk) =>
                       {
                           return new CyPinEditor(dwrMgr, fwk);
                       }
                    );
            }
        }

        #endregion

        #endregion

        #region Member Variables

        /// <summary>
        /// Excluded from serialization by the attribute. UpdateGuidanceStatus writes its text and
        /// StatusPanels exposes it.
        /// </summary>
        [CyNonSerializable]
        private StatusBarLabelPanel m_guidancePanel;
        /// <summary>
        /// Set to m_dgv in m_dgv_RowDragStarted and to the canvas in m_pinEdCanvas_MouseMove, and
        /// kept until the next drag starts. The canvas accepts drags from either source; the table
        /// accepts only drags from the canvas.
        /// </summary>
        private System.Windows.Forms.Control m_sourceControl; // used in Logic for receiving drags
        private readonly CyPinEditorDGV m_dgv;
        /// <summary>
        /// Created the first time a hovered pin yields status text and updated on later drag
        /// passes. It is disposed when the text is empty, when the drag ends and when the editor is
        /// disposed.
        /// </summary>
        private CyStatusBarMessageSection m_statusMsg;
        private readonly SplitContainer m_displayedPanel;
        private NorleNoCanvas m_pinEdCanvas;
        
        /// <summary>
        /// Either the grid or the perimeter drawing, chosen once by package type in
        /// CreateDWRChipPkg. It owns the drawn pins that the drag, highlight and diagram code
        /// iterate over.
        /// </summary>
        private readonly CyDWRPkChipPkg m_chip;

        // members for adapting the old yuck dgv events to a common-control-like event
        private CyContiguousLogicalSegment m_selPin; // for the unassign as we cannot store in context menu
        /// <summary>
        /// Set by a left mouse-down on an assigned canvas pin. m_pinEdCanvas_MouseMove starts a
        /// drag with it, and it is cleared after DoDragDrop returns, on mouse-up and when the
        /// canvas loses focus.
        /// </summary>
        private CyContiguousLogicalSegment m_draggingSignal; // source of drag
        /// <summary>
        /// The segment last pushed to the table selection from a canvas click.
        /// m_pinEdCanvasHighlighted compares against it to skip repeated selections.
        /// </summary>
        private CyContiguousLogicalSegment m_draggingSignalHighlighted;
        private CyTableContextMenuDisplayer m_contextMenuHelper;

        /// <summary>
        /// Rectangle.Empty means no drag is armed; MouseMove tests for that value before anything
        /// else.
        /// </summary>
        private RectangleF m_rowDragRect = Rectangle.Empty; // need to offset mousedown to detect a drag start, else a single click will be a drag start;
        
        // highlighted drag rectangle
        private RectangleF m_rowDragRectHighlighted = Rectangle.Empty;

        /// <summary>
        /// Owns the canvas tooltip used during drags. It re-shows only when the text or position
        /// changes, which keeps repeated DragOver calls from making it flicker.
        /// </summary>
        private readonly CyIllegalAssignmentToolTip m_toolTipHelper;

        #endregion

        #region Constructor / dispose

        /// <summary>
        /// The order of steps matters: m_chip must exist before InitializeData, because UpdateData
        /// draws into it, and m_guidancePanel must exist before the final UpdateGuidanceStatus
        /// call. The canvas goes in Panel1 and the table in Panel2.
        /// </summary>
        private CyPinEditor(ICyResourceEditorMgr dwrMgr, WellaTo framework)
            : base(dwrMgr, CyResourceType.Pin, framework)
        {
            m_displayedPanel = new SplitContainer();
            m_displayedPanel.Dock = DockStyle.Fill;
            m_displayedPanel.Panel1.AutoScroll = true;
            m_displayedPanel.Panel2.AutoScroll = true;

            // member stuff
            m_contextMenuHelper = new CyTableContextMenuDisplayer(this);

            // members of control
            m_dgv = new CyPinEditorDGV(ResModel, m_contextMenuHelper);
            // Columns must exist before rows are filled, because m_dgv_CellValueChanged finds the
            // "Locked", "Port" and "Pin" columns by name.
            m_dgv.SetupColumns();

            m_pinEdCanvas = new NorleNoCanvas(framework);
            m_pinEdCanvas.Dock = DockStyle.Fill; 
            m_pinEdCanvas.AutoScroll = true;
            m_pinEdCanvas.BorderStyle = BorderStyle.None;
            m_pinEdCanvas.BackColor = Color.FromArgb(236, 233, 216);
            // Gives the canvas the ZoomToRect callback, which clamps the zoom to the editor's
            // limits and keeps the base ZoomScale in step.
            m_pinEdCanvas.EnableZoomToRect(ZoomToRect);

            // tooltip stuff
            m_toolTipHelper = new CyIllegalAssignmentToolTip(m_pinEdCanvas);

            // initialization
            m_chip = CreateDWRChipPkg(ResModel, m_pinEdCanvas); // per-pin to support both kinds of packages
            // Fills the table rows and binds the canvas pins to the model's current assignments.
            InitializeData(); // populate as needed
            
            // event registration
            m_pinEdCanvas.AllowDrop = true;
            // DragEnter and DragOver check drop legality and shade the pins, DragDrop performs the
            // assignment, and DragLeave clears the drag visuals.
            m_pinEdCanvas.DragEnter += m_pinEdCanvas_DragEnter;
            m_pinEdCanvas.DragDrop += m_pinEdCanvas_DragDrop;
            m_pinEdCanvas.DragOver += m_pinEdCanvas_DragOver;
            m_pinEdCanvas.DragLeave += m_pinEdCanvas_DragLeave;
            m_pinEdCanvas.SizeChanged += m_pinEdCanvas_SizeChanged;
            
            m_pinEdCanvas.MouseMove += m_pinEdCanvas_MouseMove;
            m_pinEdCanvas.MouseDown += m_pinEdCanvas_MouseDown;
            m_pinEdCanvas.MouseUp += m_pinEdCanvas_MouseUp;
            m_pinEdCanvas.Leave += m_pinEdCanvas_Leave;

            m_pinEdCanvas.MouseDoubleClick += m_pinEdCanvas_MouseDoubleClick;

            // The table accepts drops (only from canvas drags, see m_dgv_DragEnter), and a drop
            // there unassigns the dragged segment.
            m_dgv.AllowDrop = true;
            m_dgv.DragEnter += m_dgv_DragEnter;
            m_dgv.DragDrop += m_dgv_DragDrop;
            m_dgv.RowDragStarted += m_dgv_RowDragStarted;
            m_dgv.CellValueChanged += m_dgv_CellValueChanged;


            
            m_dgv.RowDoubleClicked += m_dgv_RowDoubleClicked;

            // While this stays null, IsValid disables Lock, Unlock and Unassign; it is set
            // whenever a popup menu is built.
            m_selPin = null;


            // command registration
            Framework.RegisterCommandHandler(UnlockAllId, this, UnlockAllClicked);
            // Execute calls each handler directly when the framework dispatches the matching
            // command.
            Framework.RegisterCommandHandler(UnlockId, this, UnlockClicked);
            Framework.RegisterCommandHandler(LockAllId, this, LockAllClicked);
            Framework.RegisterCommandHandler(LockId, this, LockClicked);
            Framework.RegisterCommandHandler(UnassignAllId, this, UnassignAllClicked);
            Framework.RegisterCommandHandler(UnassignId, this, UnassignClicked);

            // initialize the splitter properties
            m_displayedPanel.BorderStyle = BorderStyle.FixedSingle;
            m_displayedPanel.Panel1.Controls.Clear();
            m_displayedPanel.Panel1.Controls.Add(m_pinEdCanvas);
            m_displayedPanel.Panel2.Controls.Add(m_dgv);

            // The split container itself is skipped in tab order, so focus moves from the canvas
            // to the table.
            m_displayedPanel.TabStop = false;
            m_pinEdCanvas.TabIndex = 0;
            m_dgv.TabIndex = 1;

            // create the status bar label
            m_guidancePanel = new StatusBarLabelPanel();
            m_guidancePanel.AutoSize = StatusBarPanelAutoSize.Contents;

            // Sets the initial guidance text from the model's phase; the panel was created just
            // above.
            UpdateGuidanceStatus(ResModel.CurrentPhase);
        }

        /// <summary>
        /// Looks up the device in the application catalog by the model's part number. Flip-chip
        /// packages are drawn as a grid and every other package type as a perimeter. The method is
        /// static so PopulatePinCanvas can reuse it without an editor.
        /// </summary>
        private static CyDWRPkChipPkg CreateDWRChipPkg(CyPinModel model, CyCanvas canvas)
        {
            CyDcPlugin plugin = CyDcPlugin.GetAppPlugin();
            ICyDcDevice dev = plugin.DeviceCatalog.GetDevice(model.DevicePartNumber);

            if (CyPackageType.FLIP_CHIP == dev.PinPackage.PackageType)
            {
                return new CyDWRGridChipPkg(model, canvas);
            }

            return new CyDWRPerimChipPkg(model, canvas);
        }

        /// <summary>
        /// Rows are built with table updates suspended so they are applied as one batch. No removal
        /// check is needed on the first fill. UpdateErrorsFromModel is an empty override in this
        /// class.
        /// </summary>
        private void InitializeData()
        {
            m_dgv.SuspendUpdates();
            UpdateData(false);
            m_dgv.ResumeUpdates();

            UpdateErrorsFromModel();
        }

        /// <summary>
        /// When disposing by the user, it unhooks every event the constructor hooked and drops the
        /// command handlers. The splitter fraction is saved before the child controls are disposed,
        /// while the panel still has its width.
        /// </summary>
        protected override void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                DisposeStatusMsg();

                // command unregistration
                Framework.UnregisterAllCommandHandlers(this);

                // drag/drop
                m_pinEdCanvas.DragEnter -= m_pinEdCanvas_DragEnter;
                m_pinEdCanvas.DragDrop -= m_pinEdCanvas_DragDrop;
                m_pinEdCanvas.DragOver -= m_pinEdCanvas_DragOver;
                m_pinEdCanvas.DragLeave -= m_pinEdCanvas_DragLeave;
                m_pinEdCanvas.SizeChanged -= m_pinEdCanvas_SizeChanged;
            
                // drag/drop between canvas and gridview
                m_pinEdCanvas.MouseDown -= m_pinEdCanvas_MouseDown;
                m_pinEdCanvas.MouseUp -= m_pinEdCanvas_MouseUp;
                m_pinEdCanvas.Leave -= m_pinEdCanvas_Leave;
                m_pinEdCanvas.MouseMove -= m_pinEdCanvas_MouseMove;

                m_pinEdCanvas.MouseDoubleClick -= m_pinEdCanvas_MouseDoubleClick;
            
                // drag/drop from gridview to canvas
                m_dgv.DragEnter -= m_dgv_DragEnter;
                m_dgv.DragDrop -= m_dgv_DragDrop;
                m_dgv.RowDragStarted -= m_dgv_RowDragStarted;
                m_dgv.CellValueChanged -= m_dgv_CellValueChanged;
                
                m_dgv.RowDoubleClicked -= m_dgv_RowDoubleClicked;

                SaveSplitterPositions();
                
                m_pinEdCanvas.Dispose();
                m_pinEdCanvas = null;
                
                m_toolTipHelper.Dispose();

                m_guidancePanel.Dispose();
            }

            base.Dispose(wasUser);
        }

        /// <summary>
        /// A left double-click on a canvas pin that holds a logical pin finds the owning instance
        /// from the segment ID's instance GUID path, moves to it in the schematic and raises that
        /// instance's Configure command.
        /// </summary>
        private void m_pinEdCanvas_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                var pin = m_pinEdCanvas.GetItemAt(e.Location) as ICyDWRPin;

                // only double-click pin assignment path if port name was not clicked...
                if (pin != null && pin.LogicalPin != null)
                {
                    GoToInstInSchematic(ResModel.GetInstance(pin.LogicalPin.Segment.ID.InstGuidPath));
                    Framework.RaiseCommand(NorleNo.Common.Db.GarreTec.CyInstShape.ConfigureId);
                }
            }
        }

        /// <summary>
        /// Double-clicking an editable cell edits it. Only clicks elsewhere on the row navigate to
        /// the instance and raise Configure.
        /// </summary>
        private void m_dgv_RowDoubleClicked(object sender, CyDWRTVEventArgs e)
        {
            if (!e.EditableCellClicked)
            {
                GoToInstInSchematic(ResModel.GetInstance(e.Id));
                Framework.RaiseCommand(NorleNo.Common.Db.GarreTec.CyInstShape.ConfigureId);
            }
        }

        /// <summary>
        /// A null instance (an id that does not resolve) does nothing; otherwise the instance's
        /// document location is passed to the manager for navigation.
        /// </summary>
        protected void GoToInstInSchematic(NorleNo.Common.Db.GarreTec.CyInst inst)
        {
            if (inst != null)
            {
                CyDocLoc loc = inst.CreateDocLoc();
                DWRMgr.GoToDocLoc(loc);
            }
        }

        #endregion

        #region event handling

        #region dgv

        /// <summary>
        /// Changes the table makes itself (UpdatingInternally) are ignored. The handler detaches
        /// while it runs, so cell writes caused by CancelEdit or by the model refresh after an
        /// assignment do not re-enter it; it reattaches afterwards.
        /// </summary>
        private void m_dgv_CellValueChanged(object sender, CyTableViewCellEventArgs e)
        {
            if (!m_dgv.UpdatingInternally)
            {
                m_dgv.CellValueChanged -= m_dgv_CellValueChanged;

                if (e.Cell.ColumnIndex == m_dgv.Columns["Locked"].Index)
                {
                    _handleLockedChangedInDGV(e);
                }
                else if (e.Cell.ColumnIndex == m_dgv.Columns["Port"].Index)
                {
                    _handlePortPinAssignmentChangedInDGV(true, e);
                }
                else if (e.Cell.ColumnIndex == m_dgv.Columns["Pin"].Index)
                {
                    _handlePortPinAssignmentChangedInDGV(false, e);
                }

                m_dgv.CellValueChanged += m_dgv_CellValueChanged;
            }
        }

        /// <summary>
        /// CancelEdit drops the typed text so the cell is redrawn from the model. Outcomes: Ok with
        /// null unassigns, Ok with a collection assigns it, and any error reassigns the current
        /// assignment. For example, typing an unknown pin id makes the row fall back to its
        /// previous pin.
        /// </summary>
        private void _handlePortPinAssignmentChangedInDGV(bool portPin, CyTableViewCellEventArgs e)
        {
            m_dgv.CancelEdit();
            var info = e.Cell.OwningRow.Tag as CyContiguousLogicalSegment;
            CyErr err;
            CyPadCollection coll = _getCollectionFromDGVValue(info, portPin, e.Cell.Value, out err);

            if (err.IsOk)
            {
                if (coll == null)
                {
                    UnAssign(info);
                }
                else
                {
                    MakeAssignment(info, coll);
                }
            }
            else
            {
                MakeAssignment(info, info.Assignment);
            }
        }

        /// <summary>
        /// The checkbox value is cast to bool: true locks the row's segment and false unlocks it.
        /// </summary>
        private void _handleLockedChangedInDGV(CyTableViewCellEventArgs e)
        {
            var info = e.Cell.OwningRow.Tag as CyContiguousLogicalSegment;
            bool lck = (bool) e.Cell.Value;

            if (lck)
            {
                ResModel.Lock(info);
            }
            else
            {
                ResModel.UnLock(info);
            }
        }

        #endregion

        #region canvas

        #region on resize

        /// <summary>
        /// Refits the drawing after a resize, but only in zoom-to-page mode and while this editor
        /// is selected.
        /// </summary>
        private void m_pinEdCanvas_SizeChanged(object sender, EventArgs e)
        {
            if (ZoomToPageMode && IsSelectedEditor())
            {
                ZoomToPage();
            }
        }
        #endregion

        #region drag/drop from dgv

        /// <summary>
        /// Turns on edge auto-scroll for the drag (CleanupAfterCanvasDrag turns it off), then runs
        /// the same legality check as DragOver.
        /// </summary>
        private void m_pinEdCanvas_DragEnter(object sender, DragEventArgs e)
        {
            m_pinEdCanvas.ScrollWhenMouseInCanvasMargin = true;
            CheckPinEdCanvasDragLegal(e);
        }

        private void m_pinEdCanvas_DragOver(object sender, DragEventArgs e)
        {
            CheckPinEdCanvasDragLegal(e);
        }

        /// <summary>
        /// Runs on every DragEnter and DragOver pass. It recomputes every pin's shading from
        /// scratch, decides the drop effect from the hovered pin only, and refreshes the status
        /// message and tooltip for that pin.
        /// </summary>
        private void CheckPinEdCanvasDragLegal(DragEventArgs e)
        {
            e.Effect = DragDropEffects.None; // start out as default rejection

            // deselect all pins in UI
            foreach (ICyDWRPin pin in m_chip.DWRPins)
            {
                // Clearing every pin first means no shading from the previous cursor position
                // survives this pass.
                pin.DropTargetState = CyDropTargetState.Unset;
                pin.IsBeingUnassigned = false;
            }

            // Only drags that this editor started, from a table row or a canvas pin, and that
            // carry a segment are considered; any other drag keeps the None effect.
            if ((m_sourceControl == m_dgv || m_sourceControl == m_pinEdCanvas) &&
                e.Data.GetDataPresent(typeof(CyContiguousLogicalSegment).ToString(), true))
            {
                CyContiguousLogicalSegment info = (CyContiguousLogicalSegment)e.Data.GetData(typeof(CyContiguousLogicalSegment));

                // Redraws the segment name beside the cursor; its world bounds are kept to
                // position the tooltip.
                RectangleF env = AddCursorLabel(info.DisplayName);


                Point clientCoords = m_pinEdCanvas.PointToClient(new Point(e.X, e.Y));

                // Null when the cursor is over empty canvas; legalPads then stays empty and the
                // drop is rejected.
                var pin = m_pinEdCanvas.GetItemAt(clientCoords) as ICyDWRPin;

                // confirm that there is room for this signal and determine if any of the destination pins are illegal
                if (e.Data.GetDataPresent(typeof(CyContiguousLogicalSegment).ToString(), true))
                {
                    // Ends up holding the shading of the hovered pin, which alone decides the drop
                    // effect.
                    CyDropTargetState overallTargetState = CyDropTargetState.Unset;
                    // track legal pins given the pin the cursor was hovered over
                    var legalPads
                        = new List<Tuple<CyPad, CyGuidedPinData>>();

                    // check all pins to see if the current assigned guidance result is valid
                    foreach (ICyDWRPin dwrPin in m_chip.DWRPins)
                    {
                        // Each pad is tried as the start of a collection as wide as the dragged
                        // segment; pads with no guidance data for that collection add nothing to
                        // the set.
                        var dropTargetStates = new HashSet<CyDropTargetState>();

                        foreach (CyPad pad in dwrPin.PhysicalPin.Pads)
                        {
                            CyPadCollection coll
                                = CyGuidedPinData.GetCollection(info.Width, pad, ResModel.PinPackage);

                            var guidedPinData = info.GetGuidanceFor(coll);

                            if (guidedPinData != null)
                            {
                                // Convert maps guidance states one to one. The set is then reduced
                                // by priority Valid > NotPreferred > DesignContrained >
                                // SiliconContrained > Unset; for example, pads giving
                                // {SiliconContrained, NotPreferred} shade the pin NotPreferred.
                                dropTargetStates.Add(Convert(guidedPinData.State));

                                // Only the hovered pin's pads are recorded, paired with their
                                // data, for the status text and tooltip.
                                if (pin != null && pin.PinId == dwrPin.PinId)
                                {
                                    legalPads.Add(new Tuple<CyPad, CyGuidedPinData>(pad, guidedPinData));
                                }
                            }
                        }
    
                        // calculate the overall component pin state based on the pin states
                        if (dropTargetStates.Contains(CyDropTargetState.Valid))
                        {
                            dwrPin.DropTargetState = CyDropTargetState.Valid;
                        }
                        else if (dropTargetStates.Contains(CyDropTargetState.NotPreferred))
                        {
                            dwrPin.DropTargetState = CyDropTargetState.NotPreferred;
                        }
                        else if (dropTargetStates.Contains(CyDropTargetState.DesignContrained))
                        {
                            dwrPin.DropTargetState = CyDropTargetState.DesignContrained;
                        }
                        else if (dropTargetStates.Contains(CyDropTargetState.SiliconContrained))
                        {
                            dwrPin.DropTargetState = CyDropTargetState.SiliconContrained;
                        }
                        else
                        {
                            dwrPin.DropTargetState = CyDropTargetState.Unset;
                        }

                        if (pin != null && pin.PinId == dwrPin.PinId)
                        {
                            overallTargetState = dwrPin.DropTargetState;
                        }
                    }

                    // if any of the pins that would be assigned are legal we'll allow the drop
                    if (legalPads.Count > 0)
                    {
                        // legalPads holds every hovered pad that has guidance data, whatever its
                        // state, so pin is non-null here. The segments already on the hovered pin
                        // are flagged as being unassigned across every drawn pin their pads map
                        // to, showing what a drop would displace.
                        int pinId = pin.PhysicalPin.Number;
                        var toBeUnassigned = ResModel.GetSegmentsAssignedTo(pinId);

                        foreach (CyContiguousLogicalSegment info2 in toBeUnassigned)
                        {
                            foreach (CyPad pad in info2.Assignment.Pads)
                            {
                                var underlyingPins = ResModel.PinPackage.GetPins(pad);

                                if (underlyingPins != null)
                                {
                                    foreach (CyPin underlyingPin in underlyingPins)
                                    {
                                        var dwrPin = m_chip.GetDWRPin(underlyingPin.Number);
                                        dwrPin.IsBeingUnassigned = true;
                                    }
                                }
                            }
                        }

                        // Only Valid or NotPreferred accept the drop. Both DoDragDrop calls offer
                        // only Move, so AllowedEffect is Move.
                        switch (overallTargetState)
                        {
                            case CyDropTargetState.Valid:
                            case CyDropTargetState.NotPreferred:
                            {
                                e.Effect = e.AllowedEffect;
                                break;
                            }
                            case CyDropTargetState.Unset:
                            case CyDropTargetState.SiliconContrained:
                            case CyDropTargetState.DesignContrained:
                            {
                                e.Effect = DragDropEffects.None;
                                break;
                            }
                            default:
                            {
                                e.Effect = DragDropEffects.None;
                                break;
                            }
                        }

                        // reset the status based on the pin we are hovering over
                        string text = CreateStatusBarText(pin.PhysicalPin, legalPads);

                        // An empty text removes the message. Otherwise the message is created once
                        // and only its text changes on later passes.
                        if (string.IsNullOrEmpty(text))
                        {
                            DisposeStatusMsg();
                        }
                        else
                        {
                            if (m_statusMsg == null)
                            {
                                m_statusMsg = new CyStatusBarMessageSection(Framework, text);
                            }
                            else
                            {
                                m_statusMsg.Text = text;
                            }
                        }

                        // again potentially reset with the pin we are currently ovr
                        string toolTipText = GenerateTooltipText(pin.PhysicalPin, legalPads, ResModel.PinPackage.Device);

                        // The tooltip is anchored at the bottom-left of the cursor label,
                        // converted from world to client coordinates.
                        if (string.IsNullOrEmpty(toolTipText))
                        {
                            m_toolTipHelper.Hide();
                        }
                        else
                        {
                            RectangleF screenLoc = m_pinEdCanvas.WorldToClient(env);
                            Rectangle screenRect = Rectangle.Round(screenLoc);

                            m_toolTipHelper.Show(toolTipText, screenRect.X, screenRect.Bottom);
                        }

                        // Returning here keeps the message and tooltip while the cursor stays over
                        // a pin that has guidance data.
                        return;
                    }
                }

                // Reached when the cursor is not over a pin with any guidance data for this
                // segment.
                DisposeStatusMsg();
                m_toolTipHelper.Hide();
            }
        }

        /// <summary>
        /// Null-checked, so repeated calls from cleanup, drag passes and Dispose are harmless.
        /// </summary>
        private void DisposeStatusMsg()
        {
            if (m_statusMsg != null)
            {
                m_statusMsg.Dispose();
                m_statusMsg = null;
            }
        }

        /// <summary>
        /// Three cases: one entry, or identical entries on a pin without port pads, gives that
        /// entry's DisplayDetails; several differing entries give the generic PinGuidanceStatus
        /// text; no entries gives null. The Count &gt; 0 guard matters because the identical-data
        /// test can be true with an empty list.
        /// </summary>
        private static string CreateStatusBarText(CyPin pin, List<Tuple<CyPad, CyGuidedPinData>> pinData)
        {
            bool nonPortPinsWithIdenticalData = AllNonPortPinsWithIdenticalData(pin, pinData);

            string statusBarText;

            if ((nonPortPinsWithIdenticalData && pinData.Count > 0) || pinData.Count == 1)
            {
                // All non-port pins with identical data or only one pin result
                statusBarText = pinData[0].Item2.DisplayDetails;
            }
            else
            {
                if (pinData.Count > 1)
                {
                    // Different pin data available (e.g. flex pins)
                    statusBarText = ralrilor.PinGuidanceStatus;
                }
                else
                {
                    // No pin data available
                    statusBarText = null;
                }
            }

            return statusBarText;
        }

        /// <summary>
        /// True only if the pin has no port-pin pad and each neighbouring pair of entries is Equal.
        /// The loop stops at the first mismatch; for data A, A, B it compares A with A, then A with
        /// B, and returns false. With zero or one entry only the pad test counts.
        /// </summary>
        private static bool AllNonPortPinsWithIdenticalData(CyPin pin, IList<Tuple<CyPad, CyGuidedPinData>> pinData)
        {
            bool allPinsExceptPortPin = pin.Pads.All(pad => !pad.IsPortPin);

            for (int i = 0; i < pinData.Count - 1 && allPinsExceptPortPin != false; i++)
            {
                allPinsExceptPortPin &= pinData[i].Item2.Equals(pinData[i + 1].Item2);
            }

            return allPinsExceptPortPin;
        }

        // basically the same as what is in the drag/drop status bar, but with detail
        // and suffixed with the display features
        internal static string GenerateTooltipText(CyPin pin, List<Tuple<CyPad, CyGuidedPinData>> pinData, ICyDcDevice dev)
        {
            // Identical data gives a single "PinName: details" line. Otherwise each pad gets
            // "PadName: details", then its display feature lines, then a blank separator line. An
            // empty list on a pin with port pads yields an empty string, and the caller then hides
            // the tooltip.
            bool nonPortPinsWithIdenticalData = AllNonPortPinsWithIdenticalData(pin, pinData);

            var sb = new StringBuilder();

            if (nonPortPinsWithIdenticalData && pinData.Count > 0)
            {
                sb.Append(pin.Name).Append(": ");
                sb.AppendLine(pinData[0].Item2.DisplayDetails);
            }
            else
            {
                // Different pin data available (e.g. flex pins)
                foreach (Tuple<CyPad, CyGuidedPinData> tup in pinData)
                {
                    var pad = tup.Item1;
                    var data = tup.Item2;

                    sb.Append(pad.Name).Append(": ");
                    sb.AppendLine(data.DisplayDetails);

                    string[] features = pad.GetDisplayFeatures(true, dev);

                    if (features != null && features.Length > 0)
                    {
                        sb.AppendLine(string.Join(Environment.NewLine, features));
                    }

                    sb.AppendLine();
                }
            }

            // Trim removes the trailing blank separator and newline left by the last block.
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Describes a pin from its bound logical pin and its pads. The logical pin's text comes
        /// first, with an error line when its segment has an error, then one block per pad: a
        /// "Name:" heading with feature lines, a bare heading for a port-pin pad without features,
        /// and a blank line in every case.
        /// </summary>
        internal static string GenerateTooltipText(CyPin physicalPin, CyLogicalPin logicalPin, ICyDcDevice dev)
        {
            StringBuilder sb = new StringBuilder();

            if (logicalPin != null)
            {
                sb.AppendLine(logicalPin.ToString());

                if (logicalPin.Segment.Err.IsNotOk)
                {
                    sb.Append(ralrilor.ErrorLabel).Append(" ").AppendLine(logicalPin.Segment.Err.Message);
                }

                sb.AppendLine();
            }

            foreach (CyPad pad in physicalPin.Pads)
            {
                string[] features = pad.GetDisplayFeatures(true, dev);

                if (features != null && features.Length > 0)
                {
                    sb.Append(pad.Name).AppendLine(":");
                    sb.AppendLine(string.Join(Environment.NewLine, features));
                }
                else if (pad.IsPortPin)
                {
                    sb.Append(pad.Name).AppendLine(":");
                }

                sb.AppendLine();
            }

            return sb.ToString().Trim();
        }

        /// <summary>
        /// Clearing the foreground layer keeps one label at a time. The label starts 10 pixels
        /// right of the screen cursor, converted from screen to client to world coordinates.
        /// Dividing 12 by the zoom keeps its on-screen size steady; at zoom 2 the world font size
        /// is 6.
        /// </summary>
        private RectangleF AddCursorLabel(string label)
        {
            m_pinEdCanvas.ClearLayer(m_pinEdCanvas.ForegroundLayer);

            Point clientPos = new Point(Control.MousePosition.X + 10, Control.MousePosition.Y);
            Point pCoord = m_pinEdCanvas.PointToClient(clientPos);
            PointF worldCoord = m_pinEdCanvas.ClientToWorld(pCoord);
            float fontSize = 12 / m_pinEdCanvas.ZoomScale;
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Near;
            format.LineAlignment = StringAlignment.Center;

            CyTextShape draggingShape = new CyTextShape(label, worldCoord, fontSize,
                FontFamily.GenericSansSerif, FontStyle.Regular, format);

            draggingShape.SetAllStyles(new[] { CursorLabelStyle, CursorLabelStyle, CursorLabelStyle, CursorLabelStyle,
                CursorLabelStyle });

            m_pinEdCanvas.Add(m_pinEdCanvas.ForegroundLayer, draggingShape);

            return draggingShape.MaxDisplayBounds;
        }

        #endregion

        #region drag and drop to dgv

        /// <summary>
        /// A drag leaving the canvas drops all highlighting, the label, the message and the
        /// tooltip.
        /// </summary>
        private void m_pinEdCanvas_DragLeave(object sender, EventArgs e)
        {
            CleanupAfterCanvasDrag();
        }

        /// <summary>
        /// Cleanup runs first so the highlighting is gone before any dialog appears. The legality
        /// check accepts a drop only over a pin whose state is Valid or NotPreferred, so pin is set
        /// here. Each pad whose collection is Valid or NotRecommended becomes one option: two or
        /// more open a sorted selector, one is assigned directly, and none leaves the model
        /// untouched.
        /// </summary>
        private void m_pinEdCanvas_DragDrop(object sender, DragEventArgs e)
        {
            CleanupAfterCanvasDrag();

            // found the name being dragged
            Point clientCoords = m_pinEdCanvas.PointToClient(new Point(e.X, e.Y));

            var pin = m_pinEdCanvas.GetItemAt(clientCoords) as ICyDWRPin;

            CyContiguousLogicalSegment info = (CyContiguousLogicalSegment)e.Data.GetData(typeof(CyContiguousLogicalSegment));

            // non-flex pins
            List<CyPadCollection> coll = new List<CyPadCollection>();

            foreach (CyPad physPin in pin.PhysicalPin.Pads)
            {
                var pinCollection = CyGuidedPinData.GetCollection(info.Width, physPin, ResModel.PinPackage);
                var data = info.GetGuidanceFor(pinCollection);

                //send it to pin editor
                if (data != null)
                {
                    if (data.State == CyGuidedPinState.Valid ||
                        data.State == CyGuidedPinState.NotRecommended)
                    {
                        coll.Add(pinCollection);
                    }
                }
            }

            if (coll.Count > 1)
            {
                // show pin selector dialog
                using (CyPadSelector selector = new CyPadSelector())
                {
                    coll.Sort();
                    selector.Options = coll;

                    // Nothing is assigned unless the user confirms a choice with OK.
                    if (selector.ShowDialog(Framework.Form) == DialogResult.OK)
                    {
                        MakeAssignment(info, selector.SelectedItem);
                    }
                }
            }
            else if (coll.Count == 1)
            {
                MakeAssignment(info, coll[0]);
            }
        }

        /// <summary>
        /// Undoes everything a drag set up: edge scrolling, drop shading, unassign flags, the
        /// cursor label, the dragging-source dimming set in MouseMove, the status message and the
        /// tooltip.
        /// </summary>
        private void CleanupAfterCanvasDrag()
        {
            m_pinEdCanvas.ScrollWhenMouseInCanvasMargin = false;

            // deselect all pins in UI
            foreach (ICyDWRPin pin in m_chip.DWRPins)
            {
                pin.DropTargetState = CyDropTargetState.Unset;
                pin.IsBeingUnassigned = false;
            }

            m_pinEdCanvas.ClearLayer(m_pinEdCanvas.ForegroundLayer);

            // query for dimmed/no
            foreach (ICyDWRPin pin in m_chip.DWRPins)
            {
                pin.IsDraggingSource = false;
            }

            DisposeStatusMsg();
            m_toolTipHelper.Hide();
        }

        #endregion

        #endregion

        #region connected canvas / grid view

        #region context menu

        /// <summary>
        /// Used by canvas right-clicks and by the table's context-menu helper. The segment is
        /// stored in m_selPin because the command handlers receive no segment. With a segment, the
        /// menu starts with Lock or Unlock (by its current lock state) and Unassign, both showing
        /// its name; then Lock All, Unlock All, Unassign All, Undo and Redo follow.
        /// </summary>
        internal CyPopupMenu CreatePopupMenu(CyContiguousLogicalSegment segment)
        {
            // The menu ID is built from the pin model type's name and GUID plus a fixed label.
            CyPopupMenu popup = new CyPopupMenu(this.Framework, new CyUniqueID(typeof(CyPinModel).FullName, typeof(CyPinModel).GUID, "Pin Editor Popup Menu"));

            m_selPin = segment;

            if (m_selPin != null)
            {
                if (m_selPin.AssignmentIsLocked)
                {
                    var cmd = CyButtonCommand.Obtain(Framework, UnlockId, ralrilor.UnlockFmtString);
                    cmd.Text = string.Format(ralrilor.UnlockFmtString, m_selPin.DisplayName);
                    cmd.CanCustomizeCreate = false;
                    popup.CommandLinks.Add(cmd.CreateCommandLink());
                }
                else
                {
                    var cmd = CyButtonCommand.Obtain(Framework, LockId, ralrilor.LockFmtString);
                    cmd.Text = string.Format(ralrilor.LockFmtString, m_selPin.DisplayName);
                    cmd.CanCustomizeCreate = false;
                    popup.CommandLinks.Add(cmd.CreateCommandLink());
                }

                var unassignCmd = CyButtonCommand.Obtain(Framework, UnassignId, ralrilor.UnassignFmtString);
                unassignCmd.Text = string.Format(ralrilor.UnassignFmtString, m_selPin.DisplayName);
                unassignCmd.CanCustomizeCreate = false;
                popup.CommandLinks.Add(unassignCmd.CreateCommandLink());
            }

            CyButtonCommand lockAll = CyButtonCommand.Obtain(Framework, LockAllId, ralrilor.LockAll);
            lockAll.CanCustomizeCreate = false;
            popup.CommandLinks.Add(lockAll.CreateCommandLink(true));

            CyButtonCommand unlockAll = CyButtonCommand.Obtain(Framework, UnlockAllId, ralrilor.UnlockAll);
            unlockAll.CanCustomizeCreate = false;
            popup.CommandLinks.Add(unlockAll.CreateCommandLink());

            CyButtonCommand unassignAll = CyButtonCommand.Obtain(Framework, UnassignAllId, ralrilor.UnassignAll);
            unassignAll.CanCustomizeCreate = false;
            popup.CommandLinks.Add(unassignAll.CreateCommandLink(true));

            CyButtonCommand undo = (CyButtonCommand)Framework.GetCommand(CyCommandIDs.EditUndo);
            popup.CommandLinks.Add(undo.CreateCommandLink(true));

            CyButtonCommand redo = (CyButtonCommand)Framework.GetCommand(CyCommandIDs.EditRedo);
            popup.CommandLinks.Add(redo.CreateCommandLink());

            Framework.UpdateCommandLinks(popup.CommandLinks);

            return popup;
        }

        #endregion

        #region mouse gestures

        /// <summary>
        /// Ignored while locked. A left press on an assigned pin arms a drag by storing its segment
        /// and a system drag-size box at the press point. A right press with no modifier keys opens
        /// the popup, for the pin's segment or with null for model-wide commands only.
        /// </summary>
        private void m_pinEdCanvas_MouseDown(object sender, MouseEventArgs e)
        {
            if (Locked)
            {
                return;
            }

            if (e.Button == MouseButtons.Left)
            {
                var pin = m_pinEdCanvas.GetItemAt(e.Location) as ICyDWRPin;

                if (pin != null && pin.LogicalPin != null)
                {
                    m_draggingSignal = (pin.LogicalPin != null) ? pin.LogicalPin.Segment : null;
                    m_rowDragRect = new CyRectangleF(e.Location, SystemInformation.DragSize.Width, SystemInformation.DragSize.Height).RectangleF;
                }
            }
            else if (Control.ModifierKeys == Keys.None)
            {
                if (e.Button == MouseButtons.Right)
                {
                    Point clientCoords = new Point(e.X, e.Y);

                    var pin = m_pinEdCanvas.GetItemAt(clientCoords) as ICyDWRPin;
                    var segment = (pin != null && pin.LogicalPin != null) ? pin.LogicalPin.Segment : null;
                    CyPopupMenu popup = CreatePopupMenu(segment);
                    popup.Show(m_pinEdCanvas, e.Location, true);
                }
            }
        }

        /// <summary>
        /// Acts only while a drag is armed. Once the cursor leaves the drag box, the segment's pins
        /// are dimmed as the source, the canvas is recorded as the source, and a Move drag runs.
        /// DoDragDrop blocks until the drop or cancel, so the drop handlers run before the segment
        /// is cleared.
        /// </summary>
        private void m_pinEdCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (Locked)
            {
                return;
            }

            if (m_rowDragRect != Rectangle.Empty)
            {
                // if they've moved off the mouse down photospot, then start the drag
                if (!m_rowDragRect.Contains(e.Location))
                {
                    // Each index of the segment has one assigned pad, which may map to several
                    // physical pins; each matching drawn pin is marked.
                    foreach (int i in m_draggingSignal.Indexes)
                    {
                        var pad = m_draggingSignal.GetAssignment(i);
                        var pins = ResModel.PinPackage.GetPins(pad);

                        if (pins != null)
                        {
                            foreach (CyPin pin in pins)
                            {
                                var dwrPin = (pin != null) ? m_chip.GetDWRPin(pin.Number) : null;

                                if (dwrPin != null)
                                {
                                    dwrPin.IsDraggingSource = true;
                                }
                            }
                        }
                    }

                    m_sourceControl = m_pinEdCanvas;
                    // Disarming before DoDragDrop keeps later mouse moves from starting a second
                    // drag.
                    m_rowDragRect = Rectangle.Empty;

                    m_pinEdCanvas.DoDragDrop(m_draggingSignal, DragDropEffects.Move);

                    m_draggingSignal = null;
                }
            }
        }

        /// <summary>
        /// Losing focus disarms a pending drag so the next press starts fresh.
        /// </summary>
        private void m_pinEdCanvas_Leave(object sender, EventArgs e)
        {
            m_rowDragRect = Rectangle.Empty;
            m_draggingSignal = null; // clear ready for the next drag
        }

        /// <summary>
        /// A press and release without leaving the drag box still has m_draggingSignal set here, so
        /// the click selects that segment's row. After a real drag, the field is already null.
        /// </summary>
        private void m_pinEdCanvas_MouseUp(object sender, MouseEventArgs e)
        {
            // rubber band selection is not supported in the diagram, so when the mouse is
            //  released from a down, fire the highlight event on the DGV
            m_pinEdCanvasHighlighted(e, m_draggingSignal, m_rowDragRect);
            m_rowDragRect = Rectangle.Empty;
            m_draggingSignal = null; // clear ready for the next drag
        }

        /// <summary>
        /// Left button only. Nothing happens when the segment is the one already highlighted, by
        /// reference (including null and null) or by equal ID. Otherwise edit mode is cancelled and
        /// the segment is looked up again by ID in the model's current list before its row is
        /// selected; a click on empty canvas only resets the tracking.
        /// </summary>
        private void m_pinEdCanvasHighlighted(MouseEventArgs e, CyContiguousLogicalSegment draggingSignal, RectangleF rowDragRect)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            if (draggingSignal == m_draggingSignalHighlighted ||
                (draggingSignal != null &&
                 m_draggingSignalHighlighted != null &&
                 draggingSignal.ID.Equals(m_draggingSignalHighlighted.ID)))
            {
                // if it's the same, then we don't need to update (caused infinite loop)
                // the dragging signal highlighted is just a tracking property and shouldn't trigger the event
                // the second case is to dupe events xplat
                return;
            }

            m_draggingSignalHighlighted = draggingSignal;
            m_rowDragRectHighlighted = rowDragRect;

            m_dgv.CancelEdit(); // break out of edit mode

            var info = (draggingSignal != null) ? CyContiguousLogicalSegment.Find(draggingSignal.ID, ResModel.ContiguousLogicalSegments) : null;

            if (info != null)
            {
                m_dgv.ReplaceSelectedItem(info);
            }

        }

        #endregion

        #region drag/drop operations on the grid view

        private void m_dgv_DragEnter(object sender, DragEventArgs e)
        {
            if (Locked)
            {
                return;
            }

            // Accepts only segment data, and only from a drag that started on the canvas. The
            // drop handler then unassigns that segment.
            if (e.Data.GetDataPresent(typeof(CyContiguousLogicalSegment).ToString(), true))
            {
                e.Effect = (m_sourceControl == m_pinEdCanvas) ? e.AllowedEffect : DragDropEffects.None;
                return;
            }

            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Ignored while locked; otherwise the dragged segment is unassigned. DragEnter admits only
        /// canvas drags, so this is the drag-back-to-table gesture.
        /// </summary>
        private void m_dgv_DragDrop(object sender, DragEventArgs e)
        {
            if (Locked)
            {
                return;
            }

            CyContiguousLogicalSegment info = (CyContiguousLogicalSegment)e.Data.GetData(typeof(CyContiguousLogicalSegment));
            UnAssign(info);
        }

        /// <summary>
        /// Recording the table as the source lets the canvas accept the drag and makes the table's
        /// own DragEnter reject it.
        /// </summary>
        private void m_dgv_RowDragStarted(object sender, CyTableViewRowEventArgs e)
        {
            if (Locked)
            {
                return;
            }

            m_sourceControl = m_dgv;

            var info = e.Row.Tag as CyContiguousLogicalSegment;

            m_dgv.DoDragDrop(info, DragDropEffects.Move);
        }

        #endregion

        #endregion

        #endregion

        #region methods

        #region splitter/shown/hidden

        /// <summary>
        /// The splitter is placed at the saved fraction of the current width, rounded; width 1000
        /// with fraction 0.6 gives 600.
        /// </summary>
        public override void Shown()
        {
            m_displayedPanel.SplitterDistance = (int) Math.Round(DisplayControl.Width*DWRSettings.PinEditorDrawingAreaPercent);
            base.Shown();
        }

        public override void Hidden()
        {
            SaveSplitterPositions();
            base.Hidden();
        }

        /// <summary>
        /// The fraction is distance / width, with 1.0 forcing floating-point division so the result
        /// is not truncated to 0; for example 450 / 900 stores 0.5. A zero width stores 1 rather
        /// than an infinite or NaN value.
        /// </summary>
        private void SaveSplitterPositions()
        {
            if (DisplayControl.Width == 0)
            {
                DWRSettings.PinEditorDrawingAreaPercent = 1;
                return;
            }

            DWRSettings.PinEditorDrawingAreaPercent = m_displayedPanel.SplitterDistance/(1.0*DisplayControl.Width);
        }
        
        #endregion

        #region assignments

        /// <summary>
        /// The AutoScrollPosition getter returns negated offsets while the setter expects positive
        /// ones, hence the sign flip. Scroll updates are suspended while the model assigns, and the
        /// old position is restored afterwards. The drawing is refit whenever zoom-to-page is on.
        /// </summary>
        private void MakeAssignment(CyContiguousLogicalSegment logicalPort, CyPadCollection assigment)
        {
            Point pt = m_pinEdCanvas.AutoScrollPosition;
            pt = new Point(-1*pt.X, -1*pt.Y);
            m_pinEdCanvas.SuspendScrollUpdate = true;
            ResModel.Assign(logicalPort, assigment);
            m_pinEdCanvas.AutoScrollPosition = pt;
            m_pinEdCanvas.SuspendScrollUpdate = false;

            if (ZoomToPageMode)
                ZoomToPage();
        }

        /// <summary>
        /// Unassigns the segment and refits only when this editor is selected and in zoom-to-page
        /// mode.
        /// </summary>
        private void UnAssign(CyContiguousLogicalSegment logicalInfo)
        {
            ResModel.UnAssign(logicalInfo);

            if (IsSelectedEditor() && ZoomToPageMode)
                ZoomToPage();
        }

        /// <summary>
        /// Unassigns the segment that owns the given logical pin, with the same refit rule.
        /// </summary>
        private void UnAssign(CyLogicalPin logicalInfo)
        {
            ResModel.UnAssign(logicalInfo.Segment);

            if (IsSelectedEditor() && ZoomToPageMode)
                ZoomToPage();
        }
        #endregion

        #region data update operations

        /// <summary>
        /// With checkForDataRemoval set, rows for segments no longer in the model are dropped
        /// first; the first fill skips that step. Each segment then gets its row dictionary built
        /// and its row added or updated, after which the canvas pin bindings are rebuilt.
        /// </summary>
        protected void UpdateData(bool checkForDataRemoval)
        {
            if (checkForDataRemoval)
            {
                m_dgv.RemoveSignalsNotSpecified(ResModel.ContiguousLogicalSegments);
            }

            foreach (var id in ResModel.ContiguousLogicalSegments)
            {
                var info = new Dictionary<string, object>();
                GetIdInfo(id, info);
                m_dgv.UpdateOrAddRowInfo(id, info);
                info.Clear();
            }

            UpdateDiagram(ResModel, DWRMgr, m_chip);
            
            if (ZoomToPageMode && IsSelectedEditor())
                ZoomToPage();
        }

        // public static due to needs for DRC check
        public static CyCanvas PopulatePinCanvas(CyDWRMgr dwrMgr)
        {
            // Builds a standalone canvas with no editor, events or table. It returns null when the
            // manager's pin model is not a CyPinModel or no chip drawing results, and otherwise
            // binds the pins and refreshes the canvas.
            var model =
                dwrMgr.GetResourceModel<ICyPinModel>(CyResourceType.Pin) as CyPinModel;
            
            if (model == null) return null;

            var canvas = new CyCanvas();
            canvas.BorderStyle = BorderStyle.None;

            CyDWRPkChipPkg chip = CreateDWRChipPkg(model, canvas);

            if (chip == null) return null;

            UpdateDiagram(model, dwrMgr, chip);
            canvas.Refresh();

            return canvas;
        }

        /// <summary>
        /// First pass: clears every drawn pin, then binds each logical pin to the drawn pins under
        /// its assigned pad, skipping pads or pins the package no longer has; if two segments share
        /// a pin, the later one wins. Second pass: resets the reserved text, then applies system
        /// and then clock reservations per pad, so a clock reservation overrides a system one and a
        /// later pad overrides an earlier pad.
        /// </summary>
        private static void UpdateDiagram(CyPinModel pinModel, ICyResourceEditorMgr dwrMgr, CyDWRPkChipPkg pkg)
        {
            // first setup all the logical pins appropriately
            foreach (ICyDWRPin pin in pkg.DWRPins)
            {
                pin.LogicalPin = null;
            }

            foreach (CyContiguousLogicalSegment segment in pinModel.ContiguousLogicalSegments)
            {
                foreach (CyLogicalPin pin in segment.LogicalPins)
                {
                    var asg = segment.GetAssignment(pin.Index);
                    var pins = pinModel.PinPackage.GetPins(asg);

                    if (pins != null)
                    {
                        foreach (CyPin phyPin in pins)
                        {
                            // package swaps could invalidate the assignment
                            if (phyPin != null)
                            {
                                ICyDWRPin dwrPin = pkg.GetDWRPin(phyPin.Number);

                                if (dwrPin != null)
                                {
                                    dwrPin.LogicalPin = pin;
                                }
                            }
                        }
                    }
                }
            }

            ICySystemModel systemRes = dwrMgr.GetResourceModel<ICySystemModel>(CyResourceType.System);
            ICyClockModel clockRes = dwrMgr.GetResourceModel<ICyClockModel>(CyResourceType.Clock);
            string reserve;

            // then update dwr's logical pin for reserved information
            foreach (ICyDWRPin dwrPin in pkg.DWRPins)
            {
                dwrPin.ReservedText = string.Empty;

                foreach (CyPad pad in dwrPin.PhysicalPin.Pads)
                {
                    if (systemRes != null && systemRes.IsReservedForSystem(pad, out reserve))
                    {
                        dwrPin.ReservedText = reserve;
                    }

                    if (clockRes != null && clockRes.ReservedForClockUse(pad, out reserve))
                    {
                        dwrPin.ReservedText = reserve;
                    }
                }
            }
        }

        #endregion

        #region DGV serialization

        /// <summary>
        /// Fills the row dictionary keyed by column name. The Port and Pin option lists are
        /// filtered and sorted by GetFilterSortedOptions, each with an empty "Unassigned"
        /// collection at index 0. Details shows the error message when there is one. The Signal
        /// text appends aliases, so name A with aliases B shows "A (B)". Port and Pin both receive
        /// the same assignment.
        /// </summary>
        protected void GetIdInfo(CyContiguousLogicalSegment id, Dictionary<string, object> info)
        {
            CyPadCollection a = id.Assignment;

            List<CyPadCollection> validPortOptions
                = GetFilterSortedOptions(id, id.PhysicalPinCollectionsSortedByPort);

            // add the "Unassigned" option
            validPortOptions.Insert(0, new CyPadCollection(ResModel.PinPackage));

            // must set in details even if no valid ports
            info.Add("Legal Pins By Port", validPortOptions);

            List<CyPadCollection> validPinOptions
                = GetFilterSortedOptions(id, id.PhysicalPinCollectionsSortedByPin);

            // add the "Unassigned" option
            validPinOptions.Insert(0, new CyPadCollection(ResModel.PinPackage));

            // must set in details even if no valid pins
            info.Add("Legal Pins By Pin", validPinOptions);

            // An error message takes precedence over the guidance details.
            string details = (id.Err.IsNotOk) ? id.Err.Message : id.AssignmentGuidanceDetails;

            info.Add("Details", details);

            // setup pin state
            info.Add("State", GetImage(id));

            string displayName = (string.IsNullOrEmpty(id.Aliases))
                ? id.DisplayName
                : string.Format("{0} ({1})", id.DisplayName, id.Aliases);

            info.Add("Signal", displayName);
            info.Add("Port", a);
            info.Add("Pin", a); // pin
            info.Add("Locked", id.AssignmentIsLocked);

            Color color;

            // A null assignment gives white. Otherwise the color follows the lock flag.
            if (a == null)
            {
                color = UnassignedPinColor;
            }
            else
            {
                // check whether locked (is not flex)
                color = id.AssignmentIsLocked ? LockedPinColor : UnlockedPinColor;
            }

            info.Add("Color", color);
        }

        /// <summary>
        /// Keeps the input order. Options that are Valid, NotRecommended or DesignContrained are
        /// listed; SiliconContrained options, other states and options without guidance data are
        /// left out. DesignContrained options appear here even though a canvas drop onto such a pin
        /// is rejected.
        /// </summary>
        private static List<CyPadCollection> GetFilterSortedOptions(CyContiguousLogicalSegment id,
            IEnumerable<CyPadCollection> sortedOptions)
        {
            var portRows
                = new List<CyPadCollection>();

            foreach (CyPadCollection option in sortedOptions)
            {
                var guidanceFor = id.GetGuidanceFor(option);

                if (guidanceFor != null)
                {
                    switch (guidanceFor.State)
                    {
                        case CyGuidedPinState.Valid: // fall through
                        case CyGuidedPinState.NotRecommended: // fall through
                        case CyGuidedPinState.DesignContrained:
                        {
                            portRows.Add(option);
                            break;
                        }
                        case CyGuidedPinState.SiliconContrained:
                        {
                            // do-not-add
                            break;
                        }
                        default:
                        {
                            // do-not-add
                            break;
                        }
                    }
                }
            }
            return portRows;
        }

        /// <summary>
        /// An error image takes precedence; an unassigned segment shows no image; otherwise the
        /// image follows the guidance state of the current assignment.
        /// </summary>
        private Image GetImage(CyContiguousLogicalSegment id)
        {
            if (id.Err.IsNotOk)
            {
                return CyCmBaseResources.ErrorImage;
            }

            if (id.Assignment == null)
            {
                return null;
            }

            var data = id.GetGuidanceFor(id.Assignment);

            return GetImage(data);
        }
    
        /// <summary>
        /// Valid and NotRecommended each have their own image, both constrained states share the
        /// invalid image, and any other state gets the fallback image.
        /// </summary>
        public static Image GetImage(CyGuidedPinData data)
        {
            // data is NULL if ... the user unassigned
            if (data == null)
            {
                return null;
            }

            switch (data.State)
            {
                case CyGuidedPinState.Valid:
                {
                    return ralrilor.PinGuidanceValidImage;
                }
                case CyGuidedPinState.NotRecommended:
                {
                    return ralrilor.PinGuidanceNotPreferredImage;
                }
                case CyGuidedPinState.DesignContrained: // fall-through
                case CyGuidedPinState.SiliconContrained:
                {
                    return ralrilor.PinGuidanceInvalidImage;
                }
                default:
                {
                    return ralrilor.PinGuidanceFallbackImage;
                }
            }
        }

        #endregion

        #endregion

        #region ICyResourceEditor

        /// <summary>
        /// The split container is what the host shows; its width also drives the splitter fraction.
        /// </summary>
        public override Control DisplayControl
        {
            get { return m_displayedPanel; }
        }

        public override Image ResourceImage
        {
            get { return ralrilor.PinEditorImage; }
        }

        public override string HelpTopic
        {
            get { return "GDE/Pin_Editor.htm"; }
        }

        /// <summary>
        /// Uncommitted state belongs to the table's current cell only; the canvas never holds
        /// pending edits.
        /// </summary>
        public override void CommitChanges()
        {
            m_dgv.CommitEdit();
        }

        public override bool ContainsUncommitedChanges
        {
            get { return m_dgv.IsCurrentCellDirty; }
        }

        /// <summary>
        /// The table's flag is the stored value. The setter also blocks canvas drops and context
        /// menus, and the mouse and table drag handlers check the getter to block drags.
        /// </summary>
        public override bool Locked
        {
            get
            {
                return m_dgv.Locked;
            }
            set
            {
                m_dgv.Locked = value;

                // disable drops
                m_pinEdCanvas.AllowDrop = !value;

                // disable right click popup menu (unassign action)
                m_contextMenuHelper.Locked = value;
            }
        }

        #region edit with respect to model

        /// <summary>
        /// Empty in this class. Segment errors instead reach the rows through GetIdInfo and
        /// GetImage.
        /// </summary>
        protected override void UpdateErrorsFromModel()
        {
        }

        /// <summary>
        /// When called off the UI thread, the work is queued with BeginInvoke and EndInvoke waits
        /// for it, so the caller returns only after the table and canvas are updated.
        /// </summary>
        protected override void UpdateDataFromModel()
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app.InvokeRequired)
            {
                IAsyncResult result = app.BeginInvoke(new MethodInvoker(_updateDataFromModel));
                app.EndInvoke(result);
                return;
            }

            _updateDataFromModel();
        }

        /// <summary>
        /// The guidance status is updated first, then rows are rebuilt with stale rows removed,
        /// with table updates suspended.
        /// </summary>
        private void _updateDataFromModel()
        {
            UpdateGuidanceStatus(ResModel.CurrentPhase);
            
            m_dgv.SuspendUpdates();
            UpdateData(true);
            m_dgv.ResumeUpdates();
        }

        #endregion

        #region go to

        /// <summary>
        /// Only the last location is used, and its FileLoc is treated as a segment id. The Port
        /// cell of that row is made current and then put into edit mode; an empty id does nothing.
        /// </summary>
        public override void GoToLocs(IList<CyDocLoc> locations)
        {
            CyDocLoc lastLoc = locations[locations.Count - 1];
            string id = lastLoc.FileLoc;

            if (!string.IsNullOrEmpty(id))
            {
                m_dgv.GoTo(id, "Port");
                PutResourceInEditMode(id);
            }
        }

        public override void GoToLocRange(CyDocLoc begin, CyDocLoc end)
        {
        }

        #endregion

        #region show/hide

        /// <summary>
        /// Selects the row for the last location's id, without entering edit mode.
        /// </summary>
        public override void ShowLocs(IList<CyDocLoc> locations)
        {
            CyDocLoc lastLoc = locations[locations.Count - 1];
            string id = lastLoc.FileLoc;
            m_dgv.SetSelectedId(id);
        }

        public override void HideLocs(IList<CyDocLoc> locations)
        {
            // pin editor doesn't do anything currently when hiding pins
        }

        #endregion

        #region put resource in edit mode

        /// <summary>
        /// Begins editing whatever cell is current, which GoToLocs has just set.
        /// </summary>
        protected virtual void PutResourceInEditMode(string id)
        {
            m_dgv.BeginEdit(true);
        }

        #endregion

        #endregion

        #region ICyCommandTarget

        #region execute

        /// <summary>
        /// Unassigns everything only after the user answers YES in the confirmation dialog, then
        /// refits in zoom-to-page mode.
        /// </summary>
        private void UnassignAllClicked(object sender, CyCommandClickedEventArgs e)
        {
            NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult res = fit.ConfirmUnassignAllPins(CyApp.GetCurrentApp().MessageManager);

            if (res == NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult.YES)
            {
                ResModel.UnAssignAll();

                if (ZoomToPageMode)
                    ZoomToPage();
            }
        }

        /// <summary>
        /// Acts on the segment stored by the last CreatePopupMenu call; IsValid keeps this disabled
        /// while that is null or unassigned.
        /// </summary>
        private void UnassignClicked(object sender, CyCommandClickedEventArgs e)
        {
            UnAssign(m_selPin);
        }

        /// <summary>
        /// Needs a YES confirmation, whereas LockAllClicked below asks for none.
        /// </summary>
        private void UnlockAllClicked(object sender, CyCommandClickedEventArgs e)
        {
            NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult res = fit.ConfirmUnlockAllPins(CyApp.GetCurrentApp().MessageManager);

            if (res == NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult.YES)
            {
                ResModel.UnLockAll();
            }
        }

        private void UnlockClicked(object sender, CyCommandClickedEventArgs e)
        {
            ResModel.UnLock(m_selPin);
        }

        private void LockAllClicked(object sender, CyCommandClickedEventArgs e)
        {
            ResModel.LockAll();
        }

        private void LockClicked(object sender, CyCommandClickedEventArgs e)
        {
            ResModel.Lock(m_selPin);
        }

        /// <summary>
        /// The framework hands the registered handler back to this target, which runs it at once on
        /// the calling thread.
        /// </summary>
        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            handler(sender, e);
        }

        #endregion

        #region is valid

        /// <summary>
        /// Every command is disabled unless this editor is selected. The "all" commands are then
        /// always enabled. Unlock needs a locked selected segment; Lock needs an assigned, unlocked
        /// one; Unassign needs an assigned one. Any other ID returns false.
        /// </summary>
        public bool IsValid(CyCommandID commandId)
        {
            if (IsSelectedEditor())
            {
                if (commandId == UnlockAllId)
                {
                    // Enable the "Unlock all" command
                    return true;
                }

                if (commandId == UnlockId)
                {
                    // yeah, this can be null if we've just unassigned the pin, but, this could be called in that weird time (GUI async)
                    return m_selPin != null && m_selPin.AssignmentIsLocked;
                }

                if (commandId == LockAllId)
                {
                    return true;
                }

                if (commandId == LockId)
                {
                    return m_selPin != null && m_selPin.Assignment != null && !m_selPin.AssignmentIsLocked;
                }

                if (commandId == UnassignId)
                {
                    return m_selPin != null && m_selPin.Assignment != null;
                }

                if (commandId == UnassignAllId)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #endregion

        #region Zoom to page

        /// <summary>
        /// Zooms the canvas to the rectangle within the editor's limits, copies the resulting scale
        /// into the base ZoomScale and refreshes the zoom display.
        /// </summary>
        private void ZoomToRect(RectangleF clientRect)
        {
            m_pinEdCanvas.ZoomTo(clientRect, MinZoomPercent, MaxZoomPercent);
            ZoomScale = m_pinEdCanvas.ZoomScale;
            UpdateZoomDisplay();
        }

        protected override void _zoomToPage()
        {
            m_pinEdCanvas.ZoomToFit(MinZoomPercent, MaxZoomPercent);
            UpdateZoomDisplay();
        }

        /// <summary>
        /// The canvas holds the zoom scale, so the base class reads and writes it there.
        /// </summary>
        protected override float _zoomScale
        {
            get { return m_pinEdCanvas.ZoomScale; }
            set { m_pinEdCanvas.ZoomScale = value; }
        }

        #endregion

        #region Guidance Status Label

        public override IEnumerable<ActiproSoftware.UIStudio.Bar.StatusBarPanel> StatusPanels
        {
            get
            {
                yield return m_guidancePanel;
            }
        }

        /// <summary>
        /// UPDATING and FAILED show fixed texts. UPDATED, and any other phase, clears the panel.
        /// </summary>
        private void UpdateGuidanceStatus(CyGuidedPinPhase phase)
        {
            switch (phase)
            {
                case CyGuidedPinPhase.UPDATING:
                {
                    m_guidancePanel.Text = "Pin guidance: Updating...";
                    break;
                }
                case CyGuidedPinPhase.FAILED:
                {
                    m_guidancePanel.Text = "Pin guidance: Unavailable";
                    break;
                }
                case CyGuidedPinPhase.UPDATED: // fall-through
                default:
                {
                    m_guidancePanel.Text = string.Empty;
                    break;
                }
            }
        }

        #endregion

        #region helpers

        // context menu popup delegate
        private class CyTableContextMenuDisplayer : CyTableViewContextMenuDisplayer
        {
            private CyPinEditor m_editor;

            /// <summary>
            /// Set by the editor's Locked setter. While it is true, no menu is shown.
            /// </summary>
            public bool Locked { get; set; }

            public CyTableContextMenuDisplayer(CyPinEditor editor)
            {
                m_editor = editor;
            }

            /// <summary>
            /// Right-click on an empty area gives a null row, so the menu offers only model-wide
            /// commands. The editor's popup is shown directly over the table, and null is returned
            /// so no strip is handed back.
            /// </summary>
            protected override ContextMenuStrip GetContextMenu(CyTableViewMouseEventArgs e)
            {
                if (Locked)
                {
                    return null;
                }

                var info = (e.Info.Row != null) ? e.Info.Row.Tag as CyContiguousLogicalSegment : null;

                CyPopupMenu popup = m_editor.CreatePopupMenu(info);
                popup.Show(TableView, e.Location, true);

                return null;
            }
        }

        // tooltip helper (grabbing mopre detailed info from device/pkg than is in pin model)
        private class CyIllegalAssignmentToolTip : IDisposable
        {
            /// <summary>
            /// The last text and location shown, compared in Show to skip identical calls.
            /// </summary>
            private string m_text;
            private Point m_location;
            
            private readonly ToolTip m_tooltip;
            private readonly Control m_window;

            public CyIllegalAssignmentToolTip(Control window)
            {
                if (window == null)
                {
                    throw new ArgumentNullException("window");
                }

                m_window = window;
                m_tooltip = new ToolTip();
            }

            /// <summary>
            /// Re-shows only when the tooltip is inactive or the text or location changed, because
            /// DragOver calls this many times at the same spot.
            /// </summary>
            public void Show(string text, int x, int y)
            {
                Point loc = new Point(x, y);

                if (!m_tooltip.Active ||
                    !text.Equals(m_text) ||
                    !loc.Equals(m_location) )
                {
                    // putting 50000ms is also to avoid flashes from .Hide() caused elsewhere
                    m_tooltip.Show(text, m_window, loc, 50000);
                    m_text = text;
                    m_location = loc;
                }
            }

            public void Hide()
            {
                // always safe to call
                m_tooltip.Hide(m_window);
            }

            #region IDisposable implementation

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Only the managed ToolTip needs disposing. The finalizer path passes false and
            /// releases nothing.
            /// </summary>
            public virtual void Dispose(bool isDisposing)
            {
                if (isDisposing)
                {
                    m_tooltip.Dispose();
                }
            }

            ~CyIllegalAssignmentToolTip()
            {
                Dispose(false);
            }
            #endregion
        }

        /// <summary>
        /// Walks pads, then their physical pins, then the segments assigned to each pin. Any
        /// segment found marks the pads as assigned, and the lock flag comes from the last segment
        /// visited, so a locked segment followed by an unlocked one gives the unlocked color. No
        /// pads or no segments gives white.
        /// </summary>
        public static Color GetBackColor(CyPinModel model, IEnumerable<CyPad> pads)
        {
            bool assigned = false;
            bool locked = false;

            foreach (CyPad pad in pads)
            {
                var pins = model.PinPackage.GetPins(pad);

                if (pins != null)
                {
                    foreach (CyPin pin in pins)
                    {
                        var segments = model.GetSegmentsAssignedTo(pin.Number);
        
                        foreach (var segment in segments)
                        {
                            assigned = true;
                            locked = segment.AssignmentIsLocked;
                        }
                    }
                }
            }

            return (assigned)
                ? ((locked) ? LockedPinColor : UnlockedPinColor)
                : UnassignedPinColor;
        }

        /// <summary>
        /// Maps the four guidance states one to one; any other value becomes Unset.
        /// </summary>
        public static CyDropTargetState Convert(CyGuidedPinState state)
        {
            switch (state)
            {
                case CyGuidedPinState.Valid:
                {
                    return CyDropTargetState.Valid;
                }
                case CyGuidedPinState.NotRecommended:
                {
                    return CyDropTargetState.NotPreferred;
                }
                case CyGuidedPinState.SiliconContrained:
                {
                    return CyDropTargetState.SiliconContrained;
                }
                case CyGuidedPinState.DesignContrained:
                {
                    return CyDropTargetState.DesignContrained;
                }
            }

            return CyDropTargetState.Unset;
        }
        #endregion
    }
}
