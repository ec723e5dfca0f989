/*
 * Connects the editor's sheets to tab pages and canvases, handles keyboard moves of the selected
 * shapes on a canvas, and runs the document's load, reload, save, close and copy steps. Load calls
 * LoadModel, which sets Model; it then calls AddAllGraphicalSheets, which calls AddGraphicalSheet
 * for each sheet to wrap it in a tab and attach the canvas_* handlers. PreviewKeyDown and KeyUp
 * share the fields m_arrowKeysDown, m_rbrToggleKeyPressed and m_globalHandles to track a move in
 * progress and to decide whether routing is on during it. Unregistering from the elaborator must
 * happen while Model and the old CanonicalName are still set: before a rename, on reload and on
 * close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using ActiproSoftware.UIStudio.TabStrip;
using ActiproSoftware.Shared;
using ActiproSoftware.Shared.Win32;

using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Framework;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Properties;
using NorleNo.Framework.CyContextMenuStrip;
using NorleNo.JalneMex;

namespace NorleNo.Gde.Common
{
    public partial class ValleRixEditor : CyDocumentWindow, IDrateZaupporter, ICyPasteHelperController, ICyZoomTarget
    {
        #region Gui Support

        /// <summary>
        /// Wraps one model sheet in a tab page and inserts it at the sheet's SheetIndex, so tab
        /// order follows sheet order. It then hosts the sheet's canvas on that page and attaches
        /// the editor's handlers. It ends by selecting the new tab and making the sheet active.
        /// When it is called in a loop, the last sheet added therefore becomes active unless the
        /// caller selects another tab afterwards.
        /// </summary>
        protected virtual void AddGraphicalSheet(CySheet sheet)
        {
            //instantiate and customize a default tab page
            TabStripPage newTab = new TabStripPage();
            newTab.Text = sheet.Name;
            // Keeps the tab text in step with later renames through sheet_NameChanged and
            // SheetNameChanged.
            sheet.NameChanged += new EventHandler(sheet_NameChanged);

            // The Tag is the only link from a tab back to its sheet; SheetNameChanged finds the
            // tab by comparing this reference.
            newTab.Tag = sheet;

            //add the new tab page to the tabstrip control
            m_pages.Pages.Insert(sheet.SheetIndex, newTab);

            //add the active view to the new tab page
            newTab.Controls.Add(sheet.Canvas);

            // ShapeAdded is only subscribed further down, so the page shape gets the same editor
            // and framework wiring here by a direct call.
            FinishShapeInit(sheet.PageShape);

            // add handlers.
            CyCanvas canvas = sheet.Canvas;
            // Each sheet gets its own paste helper, with this editor as its controller.
            sheet.PasteHelper = new CyPasteHelper(this, sheet);

            canvas.MouseDown += new MouseEventHandler(canvas_MouseDown);
            canvas.MouseUp += new MouseEventHandler(canvas_MouseUp);
            canvas.MouseMove += new MouseEventHandler(canvas_MouseMove);
            canvas.Paint += new PaintEventHandler(canvas_Paint);
            canvas.MouseDoubleClick += new MouseEventHandler(canvas_MouseDoubleClick);
            canvas.PreviewKeyDown += new PreviewKeyDownEventHandler(canvas_PreviewKeyDown);
            canvas.KeyUp += new KeyEventHandler(canvas_KeyUp);

            canvas.SelectedShapesChanged += new EventHandler(canvas_SelectedShapesChanged);
            canvas.ShapeInSelectionChanged += new EventHandler<CyShapeEventArgs>(canvas_ShapeInSelectionChanged);
            canvas.ShapeRemoved += new EventHandler<CyShapeEventArgs>(canvas_ShapeRemoved);
            canvas.ShapeAdded += new EventHandler<CyShapeEventArgs>(canvas_ShapeAdded);
            canvas.KeyDown += new KeyEventHandler(canvas_KeyDown);
            // Tooltip text is not stored on the canvas; the canvas asks UpdateShapeTooltip for it
            // each time a tooltip is needed.
            canvas.CalcToolTipOnTheFlyHandler = new CyCanvas.CyToolTipTextDel(UpdateShapeTooltip);

            //set the new tab to be our active selected tab
            m_pages.SelectedPage = newTab;
            Model.SheetMgr.ActiveSheet = sheet;
        }

        #region Multisheet helpers

        /// <summary>
        /// Because every AddGraphicalSheet call selects its own tab, the selection would end on the
        /// last sheet. The final step puts it back on the sheet that was active before. Example:
        /// three sheets with index 1 active: tabs 0, 1 and 2 are added, the selection ends on 2,
        /// then it is reset to 1. With a null argument the last sheet stays selected.
        /// </summary>
        private void AddAllGraphicalSheets(CySheet currentActiveSheet)
        {
            foreach (CySheet sheet in Model.SheetMgr.Sheets)
            {
                AddGraphicalSheet(sheet);
            }
            if (null != currentActiveSheet)
            {
                m_pages.SelectedIndex = currentActiveSheet.SheetIndex;
            }
        }
        #endregion

        private void sheet_NameChanged(object sender, EventArgs e)
        {
            // Senders that are not a CySheet are ignored.
            var sheet = sender as CySheet;
            if (null != sheet)
            {
                SheetNameChanged(sheet);
            }
        }

        /// <summary>
        /// Scans the tab pages in order and renames the first one whose Tag is this exact sheet
        /// object, compared by reference.
        /// </summary>
        protected virtual void SheetNameChanged(CySheet sheet)
        {
            if (null != sheet)
            {
                TabStripPage tabPage = null;
                //find the tabpage containing the renamed tabstrip
                foreach (TabStripPage page in Pages.Pages)
                {
                    if (page.Tag == sheet) //if this tab contains the renamed sheet
                    {
                        tabPage = page;
                        break;
                    }
                }

                //rename the tab
                tabPage.Text = sheet.Name;
            }
        }

        #endregion
        #region Preference Handling
        private void PreferencesChanged(object sender, EventArgs e)
        {
            PerformUpdateFromPerferences();
        }
        /// <summary>
        /// Updates run in a fixed order: first the model's shapes, then each sheet's page shape,
        /// then the toolbar font controls, which are refreshed last.
        /// </summary>
        protected void PerformUpdateFromPerferences()
        {
            Model.UpdateAllShapesFromPreferences();
            foreach (CySheet sheet in Model.SheetMgr.Sheets)
            {
                sheet.PageShape.UpdateFromPreferences();
            }
            UpdateToolbarFontControls();
        }

        #endregion
        #region Canvas input operation methods and Handlers

        void canvas_KeyDown(object sender, KeyEventArgs e)
        {
            // The sender is not used; the handler always gets the active sheet's canvas, or null
            // when no sheet is active.
            CyCanvas canvas = (null != ActiveSheet) ? ActiveSheet.Canvas : null;
            OnCanvasKeyDownHandler(canvas, e);
        }

        void canvas_ShapeAdded(object sender, CyShapeEventArgs e)
        {
            // Shapes that do not implement IValleRixShape are added without editor wiring.
            IValleRixShape gdeShape = e.Shape as IValleRixShape;
            if (null != gdeShape)
            {
                FinishShapeInit(gdeShape);
            }
        }

        /// <summary>
        /// Gives a shape back-references to this editor and to the framework, then applies the
        /// current preferences to it; canvas_ShapeRemoved clears the same two references.
        /// </summary>
        private void FinishShapeInit(IValleRixShape gdeShape)
        {
            gdeShape.EditorSupporter = this;
            gdeShape.Framework = Framework;
            gdeShape.Shape.UpdateFromPreferences();
        }

        void canvas_ShapeInSelectionChanged(object sender, CyShapeEventArgs e)
        {
            if ((null == m_globalHandles) ||
                !m_globalHandles.IsEditing) //If we aren't in a temporary edit state, 
            {
                // update global edit handle only if there is no move operation ongoing.
                // the CyConnected shape hasnt updated its location by the the time this gets called
                AddEditHandles(ActiveSheet.Canvas);
            }
        }

        void canvas_ShapeRemoved(object sender, CyShapeEventArgs e)
        {
            // Identity comparison, so only the editor's own handles instance causes the handles to
            // be added again.
            if (object.ReferenceEquals(e.Shape, m_globalHandles))
            {
                // if global edit handles goes away - add again.
                AddEditHandles(ActiveSheet.Canvas);
            }
            // Any removed shape other than the global edit handles is cast to IValleRixShape and
            // must implement it, or the next line dereferences null.
            if (!(e.Shape is CyGlobalEditHandles))
            {
                IValleRixShape gdeShape = e.Shape as IValleRixShape;
                gdeShape.EditorSupporter = null;
                gdeShape.Framework = null;
            }
        }

        /// <summary>
        /// m_propertiesToDisplay becomes false only when something is selected and all of the
        /// exports together yield no meta properties. An empty selection, or any exported property,
        /// sets it to true. Example: two selected shapes whose Export adds nothing give
        /// MetaPropCount 0, so the flag is false. Afterwards the toolbar font controls and edit
        /// handles are rebuilt for the new selection.
        /// </summary>
        void canvas_SelectedShapesChanged(object sender, EventArgs e)
        {
            if (ActiveSheet == null)
            {
                return;
            }
            CyCanvas canvas = ActiveSheet.Canvas;

            if (0 == canvas.SelectedShapes.Length)
            {
                m_propertiesToDisplay = true;
            }
            else
            {
                CyMetaPropBag metaBag = new CyMetaPropBag();
                foreach (CyShape shape in canvas.SelectedShapes)
                {
                    // This is a direct cast, so every selected shape must implement IValleRixShape.
                    IValleRixShape gdeShape = (IValleRixShape)shape;
                    metaBag.Add(gdeShape.Export());
                }
                if (metaBag.MetaPropCount > 0)
                {
                    m_propertiesToDisplay = true;
                }
                else
                {
                    m_propertiesToDisplay = false;
                }
            }
            UpdateToolbarFontControls();

            AddEditHandles(canvas);
        }

        void canvas_KeyUp(object sender, KeyEventArgs e)
        {
            // Releasing the RBR shortcut in Move mode returns routing to the user's default,
            // undoing the inversion that canvas_PreviewKeyDown made while the key was held.
            if (e.KeyCode == m_rbrToggleKeyCode)
            {
                m_rbrToggleKeyPressed = false; //RBR shortcut is lifted
                if (CyInteractionMode.Move == InteractionMode)
                {
                    if (m_rbrUseRbrByDefault)
                    {
                        RbrEngage(); //Turn RBR back on
                    }
                    else
                    {
                        RbrDisengage(); //Turn RBR off
                    }
                }
            }
            else
            {
                // Any key other than the RBR shortcut clears its value from the accumulated
                // m_arrowKeysDown. Example: pressing Left alone sets it to Keys.Left and releasing
                // Left brings it back to 0, which commits the move.
                m_arrowKeysDown &= ~e.KeyCode;
                if (InteractionMode == CyInteractionMode.Move && m_arrowKeysDown == 0)
                {
                    // commit arrow operations to avoid a brief glitch and allow undo
                    CancelOrCommitMoveOnSelectedShapes(ActiveSheet.Canvas);

                    // rbr idle time work
                    // we must do this regardless of arrow keys moving any shapes
                    // because if the shape only moved one unit (up for example)
                    // it would count as a full move

                    // move ready and engage routing if auto route on
                    ResetInteractionModeToReady(true);
                }
            }
            // Runs after both branches, so command enablement reflects the new interaction mode.
            Framework.UpdateCommandValidity();
        }
        /// <summary>
        /// Returns a one-step offset for an arrow key: one user base unit when gridded, otherwise
        /// 1. Left and Up are negative. Example: Right while gridded gives (UserBaseUnit, 0); Up
        /// while not gridded gives (0, -1). Any other key gives (0, 0).
        /// </summary>
        private PointF GetMove(Keys key)
        {
            PointF move = new PointF(0, 0);

            if (key == Keys.Left)
                move.X += (InGriddedMode) ? -CySsModel.UserBaseUnit : -1f;
            if (key == Keys.Right)
                move.X += (InGriddedMode) ? CySsModel.UserBaseUnit : 1f;
            if (key == Keys.Up)
                move.Y += (InGriddedMode) ? -CySsModel.UserBaseUnit : -1f;
            if (key == Keys.Down)
                move.Y += (InGriddedMode) ? CySsModel.UserBaseUnit : 1f;

            return move;
        }
        /// <summary>
        /// The RBR shortcut never moves shapes; it only inverts routing. An arrow key with a
        /// selection starts a move on its first press: it enters Move mode, starts editing each
        /// selected shape, and may engage routing. Every press, including auto-repeats, then shifts
        /// the shapes and the global handles by the same offset.
        /// </summary>
        void canvas_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            CyCanvas canvas = ActiveSheet.Canvas;

            // The m_rbrToggleKeyPressed check makes auto-repeat of a held shortcut flip routing
            // only once. The flag is set even outside Move mode, so the later arrow-key logic sees
            // the key as held.
            if (e.KeyCode == m_rbrToggleKeyCode)
            {
                //toggle rbr from current value
                if (InteractionMode == CyInteractionMode.Move && !m_rbrToggleKeyPressed)
                {
                    if (m_rbrUseRbrByDefault)
                    {
                        RbrDisengage(); //Rbr is currently on, turn it off
                    }
                    else
                    {
                        RbrEngage(); //Rbr is currently off, turn it on
                    }
                }
                m_rbrToggleKeyPressed = true; //shortcut is pressed
                return;
            }

            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right ||
                e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
            {
                if (canvas.SelectedShapesCount > 0)
                {
                    m_arrowKeysDown |= e.KeyCode;

                    PointF move = GetMove(e.KeyCode);

                    // if m_rbrUseRbrByDefault and m_rbrToggleKeyPressed are equal then the ultimate state of
                    // RBR should be off
                    bool useRbr = (m_rbrUseRbrByDefault == m_rbrToggleKeyPressed) ? false : true;

                    if (InteractionMode != CyInteractionMode.Move)
                    {
                        InteractionMode = CyInteractionMode.Move;
                        foreach (CyShape shape in canvas.SelectedShapes)
                        {
                            shape.EditStart(false);
                        }
                        if (useRbr)
                        {
                            RbrEngage();
                            m_rbrManager.AdjustIdleTime(RoutingManager.MoveType.ARROW_MOVE);
                        }
                        // tag global edit handles to have same location as selected shapes
                        m_globalHandles.Tag = m_globalHandles.Location;
                    }

                    foreach (CyShape shape in canvas.SelectedShapes)
                    {
                        shape.EditMoveBy(move.X, move.Y);
                    }
                    if (useRbr)
                    {
                        // Routing is updated with this press's offset only.
                        RbrUpdateCanvas(ActiveSheet.Canvas, move);
                    }
                    m_globalHandles.MoveBy(move.X, move.Y);
                }
            }
        }

        #endregion
        #region FileTypeHelper Related

        /// <summary>
        /// On an error it returns before assigning, so Model keeps whatever it held before. On
        /// success the new model is marked unmodified, becomes Model, and then goes through the
        /// preference-style hook, which is empty in this class.
        /// </summary>
        protected virtual void LoadModel(string canonicalName, out bool readOnly, out CyErr err)
        {
            byte[] digest;
            CySsModel model = CySsModel.Load(canonicalName, this, out digest, out readOnly, out err);
            if (err.IsNotOK)
            {
                return;
            }
            model.SetIsModifiedState(false);
            Model = model;
            SetPreferenceDrivenStyles();
        }

        protected virtual void ModelLoaded()
        {
            RegisterWithElaborator();
        }

        protected virtual void SetPreferenceDrivenStyles()
        {
        }

        /// <summary>
        /// Loads the backing store for the editor.
        /// </summary>
        protected bool Load(string canonicalName, out CyErr err)
        {
            bool readOnly;
            LoadModel(canonicalName, out readOnly, out err);

            // Runs before the error check, so restrictions are refreshed even when loading fails.
            RestrictionsUpdated(false);

            if (err.IsNotOK)
            {
                return false;
            }

            Model.SheetMgr.IsUseCanvas = true;
            // Read before the tabs are built, because each AddGraphicalSheet call replaces
            // ActiveSheet with the sheet it adds.
            CySheet currentActiveSheet = Model.SheetMgr.ActiveSheet;

            AddAllGraphicalSheets(currentActiveSheet);
            Model.SetupCanvas();
            Model.EvaluateAllAnnotations();
            UpdateAllEditableAnnsDisplayText();

            // Keeps only the final path segment; for example, a path ending in "dir\name.ext"
            // gives "name.ext".
            ShortName = Path.GetFileName(canonicalName);
            CanonicalName = canonicalName;
            // If the timestamp cannot be read, Load returns false after the tabs have already been
            // built, and PublishNotices is skipped.
            err = CyFile.GetLastWriteTime(canonicalName, out m_timeStamp);
            if (err.IsNotOK)
            {
                return false;
            }
            PublishNotices();
            return true;
        }

        public virtual void DoCleanup()
        {

        }

        #endregion
        #region CyDocument member overrides

        /// <summary>
        /// Navigating to a column and row does nothing for this document.
        /// </summary>
        public override void GoTo(int column, int row)
        {
        }

        // Return true if document has been modified since last save.
        public override bool IsModified
        {
            get
            {
                return Model.IsModified;
            }
        }

        // Return mode used by document
        public override string Mode
        {
            get
            {
                return m_mode;
            }
        }

        /// <summary>
        /// Runs after the rename, when the model already carries the new name, so both the
        /// translator cache and the elaborator registration use the new name.
        /// </summary>
        private void OnAfterFileNameChanged()
        {
            if (null != Model)
            {
                GarreTecFactory.GetAppPlugin().UpdateTranslatorCache(Model.FileName, Model);
                RegisterWithElaborator();
            }
        }

        /// <summary>
        /// Runs while the old name is still in place, so the cache entry and elaborator
        /// registration removed are the ones stored under the old name.
        /// </summary>
        private void OnBeforeFileNameChanged()
        {
            if (null != Model)
            {
                UnRegisterWithElaborator();
                GarreTecFactory.GetAppPlugin().RemoveTranslatorCache(Model.FileName);
            }            
        }

        protected override void OnBeforeCanonicalNameChanged(EventArgs e)
        {
            base.OnBeforeCanonicalNameChanged(e);
            OnBeforeFileNameChanged();
        }

        protected override void OnCanonicalNameChanged(EventArgs e)
        {
            base.OnCanonicalNameChanged(e);
            if (null != Model)
            {
                // The model's file name must be updated before OnAfterFileNameChanged, which looks
                // up the cache by Model.FileName.
                Model.pvt_SetFileName(CanonicalName);
                OnAfterFileNameChanged();
            }
        }

        // Used to reload document from disk if modified by external means...
        public override void ReloadFile()
        {
            UnRegisterWithElaborator();
            // The handler is detached while tabs are removed, so removing them does not call
            // m_pages_SelectionChanged; it is attached again before Load rebuilds the tabs.
            m_pages.SelectionChanged -= new TabStripPageEventHandler(m_pages_SelectionChanged);
            CySheet activeSheet = Model.SheetMgr.ActiveSheet;
            foreach (CySheet sheet in Model.SheetMgr.Sheets)
            {
                RemoveGraphicalSheet(sheet);
            }
            m_pages.SelectionChanged += new TabStripPageEventHandler(m_pages_SelectionChanged);

            CyErr err;
            // When LoadModel fails, Model is not reassigned, so the earlier model's sheets are
            // still there to be added back as tabs.
            if (!Load(base.CanonicalName, out err))
            {
                RegisterWithElaborator();
                gde.CannotLoadDocument(CyApp.CurrentMsgMgr, base.CanonicalName, err.Message);
                // re-add previous sheets
                AddAllGraphicalSheets(activeSheet);
            }
            // Zoom is reset and the zoom display synced on both the success and failure paths.
            ZoomToPage();
            m_zoomProxy.SetDisplayedZoom(ZoomScale);
        }

        // Save the document...
        public override void Save()
        {
            ResetInteractionModeToReady(false);
            CyDocRestrictions restrictions = Framework.DocumentManager.GetRestrictions(this, false);
            // Restrictions are checked in order: installed, then locked, then read-only. The first
            // flag found reports a message and stops the save; each test masks a single flag, so
            // combined flags also match.
            if ((restrictions & CyDocRestrictions.InstallFile) == CyDocRestrictions.InstallFile)
            {
                gde.UnableToSaveInstalledFile(CyApp.CurrentMsgMgr, ShortName);
                return;
            }
            if ((restrictions & CyDocRestrictions.EditorLockedFile) == CyDocRestrictions.EditorLockedFile)
            {
                gde.UnableToSaveLockedFile(CyApp.CurrentMsgMgr, ShortName);
                return;
            }
            if ((restrictions & CyDocRestrictions.ReadOnlyFile) == CyDocRestrictions.ReadOnlyFile)
            {
                gde.UnableToSaveReadOnlyFile(CyApp.CurrentMsgMgr, ShortName);
                return;
            }
            m_model.ShowFrozenMsg = true;
            if (this is Schematic.CySchematicEditor)
            {
                (Model as CySchematic).RunBatchDRC();
            }
            // An empty CanonicalName means the document has no file yet, so the user is sent to
            // SaveAs instead.
            if (!String.IsNullOrEmpty(CanonicalName))
            {
                CyErr err;
                if (Model.Save(CanonicalName, true, out err))
                {
                    // After a successful save, the stored timestamp and the undo stack's modified
                    // markers are brought up to date.
                    CyFile.GetLastWriteTime(CanonicalName, out m_timeStamp);
                    UndoStack.SetAllModified();
                }
                else
                    gde.SaveFailed(CyApp.GetCurrentApp().MessageManager, err.Message);
            }
            else
            {
                Framework.DocumentManager.SaveAs(this);
            }
            PublishNotices();
        }

        protected virtual string SaveAsInitialDirectory
        {
            get
            {
                // Nested Path.Combine calls add the "templates" and "sheets" folders under the
                // install location, using the platform's separator.
                return Path.Combine(CyApp.GetCurrentApp().InstallLocation,
                    Path.Combine("templates", "sheets"));
            }
        }

        // Create the SaveAs dialog lists for this app.
        public override CyAutoFwkSaveAsInfo GetSaveAsInfo()
        {
            ResetInteractionModeToReady(false);

            string extension = CySheetTemplate.Extension;
            // Builds a file dialog filter as description|pattern pairs: one entry for the sheet
            // template extension and one for all files.
            string filter = "Sheet Templates (*" + CySheetTemplate.Extension + ")|*" 
                + CySheetTemplate.Extension
                + "|All files (*.*)|*.*";
            return base.GetSaveAsInfo(extension, filter, SaveAsInitialDirectory);
        }

        #endregion
        #region ICyDocument Implementation

        public override DateTime TimeStamp
        {
            get
            {
                return m_timeStamp;
            }
        }

        public override bool ValidAsRecentFile()
        {
            // Every document of this editor can be listed as a recent file.
            return true;
        }
        #endregion

        #region Elaborator Registration
        /// <summary>
        /// Only schematic models are registered, under the current CanonicalName. A symbol passes
        /// the outer check but not the inner one, so nothing is registered for it; nothing is
        /// registered either when no elaborator plugin is available.
        /// </summary>
        private void RegisterWithElaborator()
        {
            CySchematic schematic = Model as CySchematic;
            CySymbol symbol = Model as CySymbol;
            if (schematic != null || symbol != null)
            {
                CyBGElaborator elaborator = CyBGElaborator.GetAppPlugin();

                if (elaborator != null && schematic != null)
                {
                    elaborator.ElabSchMgr.RegisterSchematic(
                        CanonicalName, schematic);
                }
            }
        }

        /// <summary>
        /// Must run while CanonicalName still has the value used at registration, which is why it
        /// comes before renames, reloads and closing.
        /// </summary>
        private void UnRegisterWithElaborator()
        {
            CySchematic schematic = Model as CySchematic;
            CySymbol symbol = Model as CySymbol;
            if (schematic != null || symbol != null)
            {
                CyBGElaborator elaborator = CyBGElaborator.GetAppPlugin();

                if (elaborator != null && schematic != null)
                {
                    elaborator.ElabSchMgr.UnRegisterSchematic(
                        CanonicalName, schematic);
                }
            }
        }
        #endregion
        #region Cleanup
        public override void CloseDoc()
        {
            // Runs first, because unregistering reads Model and CanonicalName, and Model is
            // cleared two lines below.
            UnRegisterWithElaborator();
            CleanupAfterEditor();
            Model = null;
            base.CloseDoc();
        }

        /// <summary>
        /// This function calls things that touch things outside the ValleRixEditor inheritance hierarchy.
        /// </summary>
        protected virtual void CleanupAfterEditor()
        {
            // Removing a new delegate instance works because delegate removal matches on target
            // and method. The removal order does not matter.
            Framework.Idle -= new EventHandler(m_framework_Idle);
            Framework.UnregisterAllCommandHandlers(this);
            Framework.WindowFocusChange -= new EventHandler<CyWindowFocusChangeEventArgs>(m_framework_windowFocusChange);
            Framework.ClipboardContentsChanged -= new EventHandler(m_framework_ClipboardContentsChanged);
            Framework.SelectedDocumentChanged -= new EventHandler<CyDocumentChangedEventArgs>(m_framework_SelectedDocumentChanged);
            Framework.DocumentManager.DocumentsSaved -= new EventHandler(DocumentManager_DocumentsSaved);

            S3DbSettings.PropertyChanged -= new PropertyChangedEventHandler(Default_PropertyChanged);

            m_pages.SelectionChanged -= new TabStripPageEventHandler(m_pages_SelectionChanged);
            m_pages.TabStripPageTabMoved -= new TabStripPageEventHandler(m_pages_TabStripPageTabMoved);
            // Disposing and nulling the status bar message means a second cleanup call skips it.
            if (null != StatusBarMessage)
            {
                StatusBarMessage.Dispose();
                StatusBarMessage = null;
            }
        }
        #endregion

        #region Copy/Paste

        #region Copy
        /// <summary>
        /// Writes, in order: the upper-left point, the location of the union of edit bounds, the
        /// pastable count, and then each pastable. The caller owns the returned MemoryStream.
        /// </summary>
        protected virtual void GetShapeDataForClipboard(CyShape[] shapes, out MemoryStream ms, out string format)
        {
            format = GdeClipboardFormat;
            ms = new MemoryStream();
            CyArchiver archiver = new CyArchiver(ms);
            archiver.BeginSession();
            // find upper left corner of the shapes...
            float minY = float.NaN;
            float minX = float.NaN;
            // X and Y minimums are taken separately and may come from different shapes. Example:
            // shapes at (10,40) and (30,20) give (10,20). With an empty array both values stay
            // NaN.
            foreach (CyShape shape in shapes)
            {
                if ((float.IsNaN(minX)) || (minX > shape.Location.X))
                {
                    minX = shape.Location.X;
                }
                if ((float.IsNaN(minY)) || (minY > shape.Location.Y))
                {
                    minY = shape.Location.Y;
                }
            }
            CyPointF pt = new CyPointF(minX, minY);
            archiver.Serialize(pt);
            //an offset of the item from the mouse coords when the user right clicked
            CyPointF ptOffset = new CyPointF(CyShape.UnionEditBounds(shapes).Location);
            archiver.Serialize(ptOffset);

            // Only shapes whose Tag is a CyCarton with a non-null Pastable are written. The count
            // written is the number of pastables, which can be smaller than the number of shapes.
            List<ICyPastable> pastables = new List<ICyPastable>();
            foreach (CyShape shape in shapes)
            {
                CyCarton carton = shape.Tag as CyCarton;
                if (null != carton)
                {
                    ICyPastable pastable = carton.Pastable;
                    if (null != pastable)
                    {
                        pastables.Add(pastable);
                    }
                }
            }
            archiver.Serialize(pastables.Count);
            foreach (ICyPastable pastable in pastables)
            {
                pastable.SerializeForPaste(archiver);
            }
            archiver.EndSession();
        }

        /// <summary>
        /// Copies the selected shapes whose CanCutCopyDelete allows it. The copy is bracketed by
        /// Starting and Finished log entries. If no shape qualifies, an empty array is still passed
        /// to CopyShapesToClipBoard.
        /// </summary>
        private void CopySelectedShapes()
        {
            CyLogMgr logMgr = CyApp.GetCurrentApp().LogMgr;
            CyCanvas canvas = ActiveSheet.Canvas;

            logMgr.Starting(CyLogAction.Copy);

            CyVector<CyShape> validShapes = new CyVector<CyShape>();
            foreach (CyShape shape in canvas.SelectedShapes)
            {
                if (shape.CanCutCopyDelete)
                {
                    validShapes.Add(shape);
                }
            }
            CyShape[] shapes = validShapes.ToArray();

            CopyShapesToClipBoard(shapes);

            logMgr.Finished(CyLogAction.Copy);
        }
        #endregion Copy

        #endregion
    }
}
