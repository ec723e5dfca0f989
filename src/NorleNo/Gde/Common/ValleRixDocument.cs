/*
 * Hosts a model of type T as a tabbed document window in which each sheet of the model's sheet
 * manager gets one tab page holding an editor that the subclass creates, and a page collection
 * maps sheets, editors and tab pages to one another. Initialize must run first: it builds the tab
 * strip, print helper and status panel, then SetModel attaches the model, builds a page for every
 * sheet and subscribes to sheet events so that later adds, removes and moves keep the tabs in
 * step. Edits come back through the IDrateZaupporter members, which push entries onto one undo
 * stack tagged with the global undo helper or the active editor's. Every SetActive overload ends
 * in the one that keeps the selected tab, the model's active sheet and the collection's active
 * page in agreement, and m_programaticallySettingSelectedPage stops its own tab changes from
 * re-entering it. Reload and disposal go through RemoveModel, which takes down what SetModel set
 * up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using ActiproSoftware.UIStudio;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.TabStrip;
using StatusBarPanel = ActiproSoftware.UIStudio.Bar.StatusBarPanel;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Properties;
using NorleNo.Common.GdeGfxlib;
using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Framework.FindReplace;
using NorleNo.Gde.Common.Properties;
using NorleNo.Gde.Schematic;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// Generic over the model type T, which must derive from CySsModel. Subclasses supply the sheet
    /// editors, the factory, the save-as directory and the special tab location, and they react to
    /// file-name changes, renames and post-save notice pruning through the abstract hooks below.
    /// </summary>
    public abstract class ValleRixDocument<T> : CyDocumentWindow, IDrateZaupporter, ICyFindReplaceDoc, ICyLocDocument, IValleRixDocument, ICyDataSheetProvider
    where T : CySsModel 
    {
        /// <summary>
        /// Its page order is kept equal to the sheets' indices. Tabs are inserted at their sheet's
        /// index, and SheetMgr_SheetMoved moves them whenever the two orders differ.
        /// </summary>
        private CyTabStrip m_pages;
        private T m_model;
        /// <summary>
        /// Replaced by each SetModel and by ClearUndoStack, and set to null by RemoveModel until
        /// the next SetModel.
        /// </summary>
        private CyUndoStack<ValleRixUndoHelper> m_undoStack;
        /// <summary>
        /// Resolves a sheet, an editor or a tab page to the ValleRixPage that ties the three
        /// together. It also holds the active page that ActiveGdePage, ActiveSheet and ActiveEditor
        /// read.
        /// </summary>
        private ValleRixPageCollection m_gdePages;
        private readonly string m_mode;
        private readonly string m_defaultSaveAsExt;
        private readonly string m_saveAsFilters;
        /// <summary>
        /// UTC last write time of the file. It is read when a model is attached and after each
        /// successful save, and it falls back to the current time when the file's time can't be
        /// read.
        /// </summary>
        private DateTime m_timeStamp;
        private CyPrintDocumentHelper m_printHelper;
        /// <summary>
        /// Set by the page setup command and never cleared in this class. After that,
        /// InitPrintDocFromModel no longer resets orientation, margins and paper size from the
        /// sheet template.
        /// </summary>
        private bool m_pageSetUp;
        /// <summary>
        /// The only status bar panel StatusPanels yields. SetStatusBarCoordinates writes its text
        /// and ClearStatusBarCoordinates empties it.
        /// </summary>
        private StatusBarLabelPanel m_coordinatesPanel;
        private readonly ICyShapePreferences m_pref;

        /// <summary>
        /// Stores only the mode, save-as settings and shape preferences. The tab strip, model, undo
        /// stack and print helper stay null until Initialize runs.
        /// </summary>
        protected ValleRixDocument
        (
            [NotNull] WellaTo framework,
            [NotNull] String mode,
            [NotNull] String defaultSaveAsExt,
            [NotNull] String saveAsFilters,
            [NotNull] ICyShapePreferences pref)
            : base(framework)
        {
            m_mode = mode;
            m_defaultSaveAsExt = defaultSaveAsExt;
            m_saveAsFilters = saveAsFilters;
            m_pref = pref;

            // ReloadFile is the override that acts on this flag: it swaps in a freshly loaded
            // model from the same file.
            IsReloadable = true;
        }

        /// <summary>
        /// Call this once, straight after construction and before any other member, because nearly
        /// every member reads m_pages, m_model or m_printHelper, which are first assigned here. It
        /// is virtual and is meant to be called from outside the constructor, hence the suppressed
        /// warning.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public virtual void Initialize(
            [NotNull] T model,
            [CanBeNull] string fileName,
            [CanBeNull] string canonicalName,
            Boolean singleTabVisible)
        {
            // Help is attached only when a current application object exists.
            CyApp app = CyApp.GetCurrentApp();
            if (null != app)
                base.AddHelp(String.Empty);

            // AutoInternalDragDrop lets the user drag tabs to reorder them, and each such move
            // ends in m_pages_TabStripPageTabMoved.
            m_pages = new CyTabStrip();
            m_pages.TabAlignment = TabStripTabAlignment.Bottom;
            m_pages.Dock = DockStyle.Fill;
            m_pages.AutoSelectTabOnDragOver = true;
            m_pages.SingleTabVisible = singleTabVisible;
            m_pages.AutoInternalDragDrop = true;
            Controls.Add(m_pages);

            m_coordinatesPanel = new StatusBarLabelPanel();
            m_coordinatesPanel.AutoSize = StatusBarPanelAutoSize.Contents;
            
            m_gdePages = new ValleRixPageCollection();

            CySheet sheet = model.SheetMgr.ActiveSheet;
            // PrintDocument is handed over as the per-page callback. The starting page is the
            // active sheet's index, or 1 when the model has no active sheet.
            m_printHelper = new CyPrintDocumentHelper(
                new CyPrintDocumentHelper.CyPrintPage(PrintDocument), // pass the member method
                null,
                model.SheetMgr.SheetCount,
                (null == sheet) ? 1 : sheet.SheetIndex);

            // init model
            SetModel(model);

            // Both names may be null for a document that hasn't been saved yet. The print commands
            // then fall back from CanonicalName to ShortName, and Save falls back to Save As.
            ShortName = fileName;
            CanonicalName = canonicalName;

            // event
            Framework.RegisterCommandHandler(CyCommandIDs.FilePrint, this, PrintFileClicked, true);
            Framework.RegisterCommandHandler(CyCommandIDs.FilePrintPreview, this, PrintPreviewClicked, true);
            Framework.RegisterCommandHandler(CyCommandIDs.PrintPageSetup, this, PrintPageSetupClicked, true);
            Framework.RegisterCommandHandler(CyCommandIDs.EditUndo, this, UndoClicked, true);
            Framework.RegisterCommandHandler(CyCommandIDs.EditRedo, this, RedoClicked, true);
            Framework.RegisterCommandHandler(ValleRixDocumentFactory<T>.AddPageId, this, AddPageClicked, true);
            Framework.RegisterCommandHandler(ValleRixDocumentFactory<T>.DeletePageId, this, DeletePageClicked, true);
            Framework.RegisterCommandHandler(ValleRixDocumentFactory<T>.RenamePageId, this, RenamePageClicked, true);
            Framework.RegisterCommandHandler(CySchematicEditorFactory.DisablePageId, this, DisablePageClicked);
            Framework.RegisterCommandHandler(CySchematicEditorFactory.EnablePageId, this, EnablePageClicked);

            // These tab strip and framework subscriptions, and the three settings subscriptions
            // below, are removed again in Dispose.
            m_pages.SelectionChanged += m_pages_SelectionChanged;
            m_pages.TabStripPageTabMoved += m_pages_TabStripPageTabMoved;
            m_pages.MouseClick += m_pages_MouseClick;
            Framework.SelectedDocumentChanged += m_framework_SelectedDocumentChanged;

            // Both settings objects are fetched through CyApp.AquireSettings on each access. A
            // change to DisplayUnevaluatedExpression refreshes annotation text, and a preferences
            // change refreshes every shape.
            S3DbSettings.PropertyChanged += Default_PropertyChanged;
            GdeSettings.PreferencesChangedEvent += PreferencesChanged;
            S3DbSettings.PreferencesChangedEvent += PreferencesChanged;
        }

        /// <summary>
        /// Attaches a model and builds its pages. Initialize calls it once, and ReloadFile calls it
        /// again after RemoveModel, so it must leave the document in the same state both times: the
        /// timestamp read, the editor supporter set, pages built, events hooked and a new undo
        /// stack.
        /// </summary>
        protected virtual void SetModel(T model)
        {
            m_model = model;
            // A model with no readable file, such as one not yet saved, gets the current time
            // instead.
            if (CyFile.GetLastWriteTimeUtc(m_model.FileName, out m_timeStamp).IsNotOk)
                m_timeStamp = DateTime.UtcNow;

            // The model calls back into this document through IDrateZaupporter, for example when
            // it starts an undoable change or publishes notices.
            m_model.EditorSupporter = this;
            m_model.SheetMgr.IsUseCanvas = true;

            // The canvas is set up before annotations are evaluated and shapes are refreshed.
            // SuspendRendering and ResumeRendering skip any sheet that has no canvas.
            m_model.SetupCanvas();
            m_model.EvaluateAllAnnotations();
            PerformUpdateFromPerferences();
            UpdateAllEditableAnnsDisplayText();

            // The active sheet is read before the pages are built. Each AddGraphicalSheet
            // activates its own new page, so this value is what lets AddAllGraphicalSheets put the
            // original sheet back afterwards.
            AddAllGraphicalSheets(m_model.SheetMgr.ActiveSheet);

            m_model.DocPropSetSwapped += Model_DocPropSetSwapped;
            m_model.SheetMgr.SheetAdded += SheetMgr_SheetAdded;
            m_model.SheetMgr.SheetRemoved += SheetMgr_SheetRemoved;
            m_model.SheetMgr.SheetMoved += SheetMgr_SheetMoved;

            // A new model always gets a fresh undo stack, so undo history never carries over from
            // a reloaded model.
            m_undoStack = new CyUndoStack<ValleRixUndoHelper>(m_model, true);

            // The translator cache is keyed by file name, so a model without one is not cached.
            // RemoveModel and the canonical-name hooks apply the same null check.
            if (null != m_model.FileName)
            {
                GarreTecFactory.GetAppPlugin().UpdateTranslatorCache(m_model.FileName, m_model);
            }
            // PublishNotices is an explicit interface member, so it can only be called through an
            // IDrateZaupporter reference.
            IDrateZaupporter esp = this;
            esp.PublishNotices();
        }

        /// <summary>
        /// Undoes SetModel in reverse: it removes every tab page and destroys its editor, drops the
        /// translator cache entry, unhooks the model events, clears the post-save notices and
        /// disposes the model. With no model attached it returns at once, so a second call does
        /// nothing.
        /// </summary>
        protected virtual void RemoveModel()
        {
            if (null == m_model)
                return;

            foreach (CySheet sheet in m_model.SheetMgr.Sheets)
            {
                sheet.TabNameChanged -= sheet_TabNameChanged;
                ValleRixPage page = GetGdePage(sheet);
                // The flag is raised around the removal so that any SelectionChanged event the tab
                // strip raises is ignored instead of running SetActive on a page that is being
                // taken down.
                m_programaticallySettingSelectedPage = true;
                m_pages.Pages.Remove(page.Page);
                m_programaticallySettingSelectedPage = false;
                m_gdePages.RemoveGdePage(page);
                DestroySheetEditor(page.Editor);
            }

            if (null != m_model.FileName)
                GarreTecFactory.GetAppPlugin().RemoveTranslatorCache(m_model.FileName);

            m_undoStack = null;

            m_model.DocPropSetSwapped -= Model_DocPropSetSwapped;
            m_model.SheetMgr.SheetAdded -= SheetMgr_SheetAdded;
            m_model.SheetMgr.SheetRemoved -= SheetMgr_SheetRemoved;
            m_model.SheetMgr.SheetMoved -= SheetMgr_SheetMoved;

            // The notices are retracted first, so the Display call that follows shows the
            // now-empty set.
            m_model.NoticeSet.Retract(CyStsMsgNoticeReasons.POST_SAVE);
            // clears notices shown. This make sure notice window is cleared.
            m_model.NoticeSet.NoticeMgr.Display(CyStsMsgNoticeReasons.POST_SAVE, false);

            // The supporter is cleared before Dispose, so the model no longer holds a reference
            // back to this window.
            m_model.EditorSupporter = null;
            // This is to clean up the timers used by the canvas for updating. The document holding the model 
            // has bee disposed (closed), but the model object itself may may live because it is being referenced
            // elsewhere. 
            m_model.Dispose();
            m_model = null;
        }

        /// <summary>
        /// Command handlers and event subscriptions are removed first. RemoveModel runs before the
        /// tab strip is disposed, because it still removes pages from m_pages.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Framework.UnregisterAllCommandHandlers(this);
                m_pages.SelectionChanged -= m_pages_SelectionChanged;
                m_pages.TabStripPageTabMoved -= m_pages_TabStripPageTabMoved;
                m_pages.MouseClick -= m_pages_MouseClick;
                Framework.SelectedDocumentChanged -= m_framework_SelectedDocumentChanged;

                S3DbSettings.PropertyChanged -= Default_PropertyChanged;
                GdeSettings.PreferencesChangedEvent -= PreferencesChanged;
                S3DbSettings.PreferencesChangedEvent -= PreferencesChanged;
                m_printHelper.Dispose();

                RemoveModel();
                m_pages.Dispose();
                m_coordinatesPanel.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Copies the DisplayUnevaluatedExpression setting to every annotation whose layer key
        /// isn't 0. This happens between suspending and resuming the canvas of every sheet.
        /// </summary>
        private void UpdateAllEditableAnnsDisplayText()
        {
            SuspendRendering();
            foreach (CyCrate c in Model.Crates)
            {
                CyAnnotation ann = c.GdeShape as CyAnnotation;
                if ((null != ann) && (0 != ann.Layer.LayerKey))
                {
                    ann.DisplayUnevaluatedExpression = S3DbSettings.DisplayUnevaluatedExpression;
                }
            }
            ResumeRendering();
        }

        /// <summary>
        /// Must be paired with ResumeRendering. Sheets that have no canvas are skipped by both.
        /// </summary>
        private void SuspendRendering()
        {
            foreach (CySheet sheet in Model.SheetMgr.Sheets)
            {
                if (null != sheet.Canvas)
                {
                    sheet.Canvas.SuspendRendering();
                }
            }
        }
        private void ResumeRendering()
        {
            foreach (CySheet sheet in Model.SheetMgr.Sheets)
            {
                if (null != sheet.Canvas)
                {
                    sheet.Canvas.ResumeRendering();
                }
            }
        }

        /// <summary>
        /// Returns false here, and subclasses may override it to allow hyperlink editing.
        /// </summary>
        public virtual bool AllowHyperLinkEditing
        {
            get
            {
                return false;
            }
        }

        protected bool SingleTabVisible
        {
            get
            {
                return m_pages.SingleTabVisible;
            }
            set
            {
                m_pages.SingleTabVisible = value;
            }
        }

        public void SetActiveSheet(CySheet sheet)
        {
            this.SetActive(sheet);
        }

        /// <summary>
        /// True when this document is the selected document and the given editor is on the active
        /// page.
        /// </summary>
        public bool IsEditorActive(IValleRixSheetEditor editor)
        {
            return object.ReferenceEquals(Framework.SelectedDocument, this) && object.ReferenceEquals(ActiveEditor, editor);
        }

        /// <summary>
        /// Adds one condition to IsEditorActive: no tool window may be selected. IsCommandValid
        /// relies on this stricter test.
        /// </summary>
        public bool IsEditorSelected(IValleRixSheetEditor editor)
        {
            return (null == Framework.SelectedToolWindow) && object.ReferenceEquals(Framework.SelectedDocument, this) 
                && object.ReferenceEquals(ActiveEditor, editor);
        }

        public override bool IsReloadable { get; protected set; }

        public override bool ValidAsRecentFile()
        {
            return true;
        }

        /// <summary>
        /// Writes the model to its file. Installed, locked and read-only files are refused with a
        /// message; a document without a file name is saved through Save As. The timestamp and
        /// the undo entries' modified state change only when the write succeeds.
        /// </summary>
        public override void Save()
        {
            // The restriction flags are tested in this order, so a file that is both installed and
            // read-only gets the installed-file message.
            CyDocRestrictions restrictions = Framework.DocumentManager.GetRestrictions(this, false);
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
            // Set just before the save call, and never reset in this class.
            m_model.ShowFrozenMsg = true;
            if (!String.IsNullOrEmpty(CanonicalName))
            {
                CyErr err;
                if (m_model.Save(CanonicalName, true, out err))
                {
                    // The timestamp is read back from disk, so it matches the file that was just
                    // written rather than the current time.
                    CyFile.GetLastWriteTimeUtc(CanonicalName, out m_timeStamp);
                    m_undoStack.SetAllModified();
                    PrugePostSaveNotices(m_model);
                }
                else
                {
                    gde.SaveFailed(CyApp.GetCurrentApp().MessageManager, err.Message);
                }
            }
            else
            {
                // A document with no canonical name goes through the framework's Save As flow.
                Framework.DocumentManager.SaveAs(this);
            }
            ((IDrateZaupporter)this).PublishNotices();
        }

        public override string Mode
        {
            get
            {
                return m_mode;
            }
        }

        /// <summary>
        /// The replacement model is loaded first, and the current one is removed only if loading
        /// succeeded. A failed load shows a message and leaves the document unchanged.
        /// </summary>
        public override void ReloadFile()
        {
            ValleRixDocumentFactory<T> factory = GetFactory();

            CyRsltOrErr<T> res = factory.LoadExistingModel(CanonicalName);
            if (res.IsNotOk)
            {
                gde.CannotLoadDocument(CyApp.CurrentMsgMgr, CanonicalName, res.Error.Message);
                return;
            }

            RemoveModel();
            SetModel(res.Value);
        }

        public override DateTime TimeStamp
        {
            get
            {
                return m_timeStamp;
            }
        }

        public override bool IsModified
        {
            get
            {
                return m_model.IsModified;
            }
        }

        /// <summary>
        /// CreateSheetEditor may return null, in which case AddGraphicalSheet gives that sheet no
        /// tab. DestroySheetEditor is called whenever a page is removed.
        /// </summary>
        protected abstract IValleRixSheetEditor CreateSheetEditor([NotNull] CySheet sheet, [NotNull] T model);
        protected abstract void DestroySheetEditor([NotNull] IValleRixSheetEditor editor);
        protected abstract string SaveAsInitialDirectory { get; }
        protected abstract void OnBeforeFileNameChanged([NotNull] T model);
        protected abstract void OnAfterFileNameChanged([NotNull] T model);
        protected abstract void PrugePostSaveNotices([NotNull] T model);
        protected abstract bool CanAddSheet { get; }
        protected abstract void DocumentRenamed([NotNull] T model, [NotNull] string oldCompName);
        protected abstract ValleRixDocumentFactory<T> GetFactory();

        /// <summary>
        /// The cache entry stored under the old file name is dropped before the name changes.
        /// OnCanonicalNameChanged adds it back under the new name.
        /// </summary>
        protected override void OnBeforeCanonicalNameChanged(EventArgs e)
        {
            base.OnBeforeCanonicalNameChanged(e);
            OnBeforeFileNameChanged(m_model);
            GarreTecFactory.GetAppPlugin().RemoveTranslatorCache(m_model.FileName);
        }

        protected override void OnCanonicalNameChanged(EventArgs e)
        {
            base.OnCanonicalNameChanged(e);

            // The model's file name is updated before the cache is refreshed, so the new cache
            // entry is keyed by the new name.
            m_model.pvt_SetFileName(CanonicalName);
            GarreTecFactory.GetAppPlugin().UpdateTranslatorCache(m_model.FileName, m_model);
            OnAfterFileNameChanged(m_model);
        }

        /// <summary>
        /// Supplies the default extension and filters given to the constructor, and the subclass's
        /// initial directory.
        /// </summary>
        public override CyAutoFwkSaveAsInfo GetSaveAsInfo()
        {
            return GetSaveAsInfo(m_defaultSaveAsExt, m_saveAsFilters, SaveAsInitialDirectory);
        }

        /// <summary>
        /// This overload ignores the stored extension and filters. It fills in only the given file
        /// name and Encoding.Default.
        /// </summary>
        public override CyAutoFwkSaveAsInfo GetSaveAsInfo(String canonicalName)
        {
            var saveAsInfo = new CyAutoFwkSaveAsInfo
            {
                FileName = canonicalName, 
                FileEncoding = System.Text.Encoding.Default
            };
            return saveAsInfo;
        }

        /// <summary>
        /// The component name is captured before the base rename, so DocumentRenamed receives both
        /// the old name and the model with its updated document properties.
        /// </summary>
        public override void RenameDoc ( string newName, bool canonical )
        {
            var oldCompName = m_model.CompName;
            base.RenameDoc ( newName, canonical );
            m_model.UpdateDocPropsAfterRename(m_model.FileName);
            DocumentRenamed(m_model, oldCompName);
        }
        
        public override IEnumerable<StatusBarPanel> StatusPanels
        {
            get
            {
                yield return m_coordinatesPanel;
            }
        }

        public void SetStatusBarCoordinates(Point pt)
        {
            // The trailing spaces widen the panel, whose width follows its contents, beyond the
            // width of the point text.
            m_coordinatesPanel.Text = pt.ToString() + "             ";
        }

        public void ClearStatusBarCoordinates()
        {
            m_coordinatesPanel.Text = string.Empty;
        }

        #region IDrateZaupporter

        /// <summary>
        /// When set, this helper replaces the active editor's undo helper for every entry pushed
        /// through the IDrateZaupporter members and for every session they create.
        /// </summary>
        internal ValleRixUndoHelper GlobalUndoHelper { get; set; }

        /// <summary>
        /// Takes the undo object from the CyCarton held in the shape's Tag and passes it to the
        /// ICyUndoObj overload.
        /// </summary>
        void IDrateZaupporter.StartingUndoableModify(CyShape shape)
        {
            CyCarton item = shape.Tag as CyCarton;
            ICyUndoObj undoObj = item.UndoObj;
            ((IDrateZaupporter)this).StartingUndoableModify(undoObj);
        }

        void IDrateZaupporter.StartingUndoableModify(ICyUndoObj undoObj)
        {
            // The entry is recorded when the change starts, so FinishedUndoableModify has nothing
            // left to push.
            m_undoStack.PushModify(undoObj, GlobalUndoHelper ?? ActiveEditor.UndoHelper);
        }

        void IDrateZaupporter.FinishedUndoableModify()
        {
            
        }

        /// <summary>
        /// The returned scope wraps the undo stack in a session for as long as the caller holds it.
        /// It uses the same helper choice as the push methods.
        /// </summary>
        IDisposable IDrateZaupporter.CreateUndoSessionScope()
        {
            ValleRixUndoHelper helper = GlobalUndoHelper ?? ActiveEditor.UndoHelper;
            ValleRixSessionScope scope = ValleRixSessionScope.Create(m_undoStack, helper);

            return scope;
        }

        bool IDrateZaupporter.IsInSession
        {
            get
            {
                return m_undoStack.IsInSession;
            }
        }

        void IDrateZaupporter.PushRemove(ICyUndoObj undoObj)
        {
            // The model's modified flag at the moment of the push is stored with the entry.
            // PushInsert does the same.
            m_undoStack.Push(CyUndoAction.Remove, undoObj, IsModified, GlobalUndoHelper ?? ActiveEditor.UndoHelper);
        }

        void IDrateZaupporter.PushInsert(ICyUndoObj undoObj)
        {
            m_undoStack.Push(CyUndoAction.Insert, undoObj, IsModified, GlobalUndoHelper ?? ActiveEditor.UndoHelper);
        }


        /// <summary>
        /// Shapes whose Tag isn't a CyCarton are ignored. Otherwise the annotation is handed to the
        /// editor of the carton's sheet.
        /// </summary>
        void IDrateZaupporter.PutAnnotationInEditMode(CyAnnotation annotation)
        {
            var carton = annotation.Tag as CyCarton;
            if (carton != null)
            {
                var page = GetGdePage(carton.Sheet);
                page.Editor.PutAnnotationInEditMode(annotation);
            }
        }

        /// <summary>
        /// The assert only runs in debug builds, so a release build returns null when no model is
        /// attached.
        /// </summary>
        public T Model
        {
            get
            {
                System.Diagnostics.Debug.Assert(null != m_model);
                return m_model;
            }
        }

        CySsModel IDrateZaupporter.Model
        {
            get
            {
                return Model;
            }
        }

        /// <summary>
        /// Returns false unless the shape sits on a sheet whose editor is selected, meaning this
        /// document is selected and no tool window is. In that case the editor itself decides.
        /// </summary>
        bool IDrateZaupporter.IsCommandValid(IValleRixShape shape)
        {
            var carton = shape.Shape.Tag as CyCarton;
            if(carton != null && carton.Sheet != null)
            {
                var page = GetGdePage(carton.Sheet);
                if(IsEditorSelected(page.Editor))
                    return page.Editor.IsCommandValid(shape);
            }
            return false;
        }

        /// <summary>
        /// Publishes the post-save notices and then shows them. Save, page add, rename and delete,
        /// and SetModel all end by calling this.
        /// </summary>
        void IDrateZaupporter.PublishNotices()
        {
            Model.NoticeSet.Publish(CyStsMsgNoticeReasons.POST_SAVE);
            Model.NoticeSet.NoticeMgr.Display(CyStsMsgNoticeReasons.POST_SAVE, false);
        }

        CyDocRestrictions IDrateZaupporter.GetRestrictions()
        {
            return base.Framework.DocumentManager.GetRestrictions(this, false);
        }

        WellaTo IDrateZaupporter.DesignerFramework
        {
            get
            {
                return base.Framework;
            }
        }

        public ICyShapePreferences ShapePreference
        {
            get
            {
                return m_pref;
            }
        }

        ICyShapePreferences IDrateZaupporter.ShapePreference
        {
            get
            {
                return ShapePreference;
            }
        }

        /// <summary>
        /// Raised through OnSelectionInfoChanged, which subclasses call.
        /// </summary>
        public event EventHandler SelectionInfoChanged;

        protected virtual void OnSelectionInfoChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(SelectionInfoChanged, this, e);
        }
        #endregion

        #region ICyFindReplaceDoc Members

        /// <summary>
        /// Search results are reported under the canonical name. Replace is not supported, so the
        /// Replace member below always returns an error.
        /// </summary>
        string ICyFindReplaceDoc.Name
        {
            get { return CanonicalName; }
        }

        bool ICyFindReplaceDoc.IsFile
        {
            get { return true; }
        }

        bool ICyFindReplaceDoc.IsReplaceSupported
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the active editor's selection, so a search over the selection only covers the
        /// active sheet's editor.
        /// </summary>
        bool ICyFindReplaceDoc.HasAreaSelected
        {
            get
            {
                return !ActiveEditor.SelectionIsEmpty;
            }
        }

        /// <summary>
        /// The active sheet index is passed together with RestoreActiveSheet, so the search can
        /// return to that sheet once enumeration ends.
        /// </summary>
        IEnumerable<CyFindReplaceBlock> ICyFindReplaceDoc.GetBlocksToSearch(bool includeHidden, bool reverse, bool justSelection)
        {
            return _GetBlocksToSearch(Model, ActiveEditor.GetSelectedShapeIds(), includeHidden, reverse, justSelection,
                                      ActiveSheet.SheetIndex, RestoreActiveSheet);
        }

        /// <summary>
        /// Runs after a search has been fully enumerated. If the active sheet changed during the
        /// search, it reactivates the sheet that was active at the start and clears that editor's
        /// selection.
        /// </summary>
        private void RestoreActiveSheet(int sheetIndex)
        {
            if (ActiveSheet.SheetIndex != sheetIndex)
            {
                SetActive(Model.SheetMgr[sheetIndex]);
                ActiveEditor.ClearSelection();
            }
        }

        CyErr ICyFindReplaceDoc.Replace(IDictionary<object, IList<CyFindReplaceLocation>> locations, string replacement)
        {
            return new CyErr("Replace not supported for file: " + CanonicalName);
        }

        /// <summary>
        /// Unwraps the block's ID into document locations and turns any error from _getDocLoc into
        /// an error result.
        /// </summary>
        CyRsltOrErr<IList<CyDocLoc>> ICyFindReplaceDoc.GetDocLoc(CyFindReplaceBlock block, int startOffset, int len)
        {
            CyErr err;
            var loc = _getDocLoc(block.ID, out err);
            if (!err.IsOk)
                return new CyRsltOrErr<IList<CyDocLoc>>(err);

            return new CyRsltOrErr<IList<CyDocLoc>>(loc);
        }

        /// <summary>
        /// GoToLocs may switch to another sheet first, so the bounds returned belong to the
        /// selection on whichever sheet is active afterwards.
        /// </summary>
        Rectangle ICyFindReplaceDoc.DisplayResults(IList<CyDocLoc> docLocs)
        {
            ICyLocDocument doc = this;
            doc.GoToLocs(docLocs);
            return ActiveEditor.SelectionScreenBounds;
        }

        /// <summary>
        /// This is an iterator, so none of its body runs until enumeration begins, and the callback
        /// only runs if the caller enumerates to the end. The search starts at the active sheet and
        /// wraps around: with sheets 0 to 3 and sheet 2 active, the order is the objects of sheets
        /// 2 and 3, then those of sheets 0 and 1.
        /// </summary>
        internal static IEnumerable<CyFindReplaceBlock> _GetBlocksToSearch(CySsModel model, List<string> selectedIds,
                                                                           bool includeHidden, bool reverse, 
                                                                           bool justSelection, int activeSheetIndex,
                                                                           Action<int> setActiveSheetCallback)
        {
            // The sorted list is keyed by sheet index in ascending order, so objects are grouped
            // sheet by sheet in sheet order.
            SortedList<int, List<CySsModel.CyFindObj>> sheetToObjs = 
                model.GetFindObjs(includeHidden, justSelection, selectedIds);

            var db = new List<CySsModel.CyFindObj>();
            var active = new List<CySsModel.CyFindObj>();
            foreach (var kvp in sheetToObjs)
            {
                int sheet = kvp.Key;
                List<CySsModel.CyFindObj> objs = kvp.Value;
                // Sheets before the active one are collected separately and appended after the
                // active sheet and those following it.
                if (sheet < activeSheetIndex)
                {
                    db.AddRange(objs);
                }
                else
                {
                    active.AddRange(objs);
                }
            }

            // we always start with objects in active sheet now because the find/replace control
            // menu is now embedded in the tabbed view. but not the sheet itself.
            active.AddRange(db);

            // In reverse mode the combined list is walked from its end. In the example above this
            // gives sheets 1, 0, 3, 2.
            var enumerator = new ValleRixFindReplaceBlockEnumerator(active, reverse);
            foreach (var block in enumerator)
            {
                yield return block;
            }

            // When called off the UI thread, the callback is posted with BeginInvoke and runs
            // later on the UI thread. Otherwise it runs at once.
            if(null != setActiveSheetCallback)
            {
                if(CyApp.Current.InvokeRequired)
                {
                    CyApp.Current.BeginInvoke(setActiveSheetCallback, activeSheetIndex);
                }
                else
                {
                    setActiveSheetCallback(activeSheetIndex);
                }
            }
        }

        /// <summary>
        /// Creates one block per find object when it is constructed. It serves as both the sequence
        /// and its cursor: GetEnumerator returns a new instance that shares the block list, so each
        /// foreach starts from a reset position.
        /// </summary>
        private class ValleRixFindReplaceBlockEnumerator : IEnumerator<CyFindReplaceBlock>, 
            IEnumerable<CyFindReplaceBlock>
        {
            private List<CyFindReplaceBlock> m_blocks;
            private readonly bool m_reverse;
            /// <summary>
            /// Starts one step outside the list, at -1 going forward or at Count going in reverse,
            /// so that the first MoveNext lands on the first block to return.
            /// </summary>
            private int m_currentIndex;

            public ValleRixFindReplaceBlockEnumerator(IEnumerable<CySsModel.CyFindObj> objs, bool reverse)
            {
                m_blocks = new List<CyFindReplaceBlock>();
                foreach(CySsModel.CyFindObj obj in objs)
                {
                    m_blocks.Add(obj.CreateFindReplaceBlock(reverse));
                }
                m_reverse = reverse;
                Reset();
            }

            private ValleRixFindReplaceBlockEnumerator(ValleRixFindReplaceBlockEnumerator src)
            {
                m_blocks = src.m_blocks;
                m_reverse = src.m_reverse;

                Reset();
            }

            /// <summary>
            /// Returns null before the first MoveNext and after the last one.
            /// </summary>
            public CyFindReplaceBlock Current
            {
                get
                {
                    if(m_currentIndex < 0 || m_currentIndex >= m_blocks.Count)
                    {
                        return null;
                    }
                    return m_blocks[m_currentIndex];
                }
            }

            public void Dispose()
            {}

            object System.Collections.IEnumerator.Current
            {
                get { return Current; }
            }

            /// <summary>
            /// With three blocks, going forward visits 0, 1, 2 and going in reverse visits 2, 1, 0;
            /// the next call then returns false. An empty list returns false at once in either
            /// direction.
            /// </summary>
            public bool MoveNext()
            {
                if (m_reverse)
                {
                    if(m_currentIndex > 0)
                    {
                        --m_currentIndex;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    if (m_currentIndex < m_blocks.Count - 1)
                    {
                        ++m_currentIndex;
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }

            public void Reset()
            {
                m_currentIndex = m_reverse ? m_blocks.Count : -1;
            }
            
            public IEnumerator<CyFindReplaceBlock> GetEnumerator()
            {
                return new ValleRixFindReplaceBlockEnumerator(this);
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// An ID that isn't a CyFindObj gives an error and an empty list. A find object with no
        /// locations gives an error but still returns its empty list.
        /// </summary>
        internal static IList<CyDocLoc> _getDocLoc(object id, out CyErr err)
        {
            var obj = id as CySsModel.CyFindObj;
            if (null == obj)
            {
                err = new CyErr("Invalid id.");
                return new List<CyDocLoc>();
            }

            var locs = new List<CyDocLoc>(obj.DocLocs);

            err = (0 == locs.Count) ? new CyErr("Invalid document location.") : CyErr.Ok;
            return locs;
        }

        #endregion

        #region Model Events

        /// <summary>
        /// Acts only when this document is selected and the model has both a current and a previous
        /// non-null property set. Each read-only property is copied by name from the previous set
        /// into the new one.
        /// </summary>
        private void Model_DocPropSetSwapped(object sender, EventArgs e)
        {
            if (null != Model.DocProps && object.ReferenceEquals(Framework.SelectedDocument, this))
            {
                if (null != Model.PreviousNonNullDocPropSet)
                {
                    foreach (ICyDocProp docProp in Model.PreviousNonNullDocPropSet)
                    {
                        if (docProp.ReadOnly)
                        {
                            // If this is a read only doc property, the value is no longer valid because
                            // the file/project has changed.  It need to be updated here.
                            var docProp2 = Model.DocProps.Lookup(docProp.Name);
                            docProp2.Value = docProp.Value;
                        }
                    }
                }
            }
        }

        #endregion Model Events

        #region Printing

        // pass the member method to the print helper
        private bool PrintDocument(int numPrintedPages, PrintPageEventArgs e)
        {
            // The helper's page count is used as the sheet index, so call n prints sheet n. With
            // three sheets, calls 0 and 1 return true and call 2 returns false, which ends the
            // job.
            var sheet = m_model.SheetMgr[numPrintedPages];
            // The page that was active is captured first, so it can be restored after the printed
            // sheet is activated to draw it.
            var currentPage = ActiveGdePage;
            var page = GetGdePage(sheet);

            // A sheet whose editor doesn't support printing draws nothing, but it still uses up
            // one call.
            if (page.Editor.SupportsPrinting)
            {
                // move the current selected tab to the
                // sheet that is being printed and print it
                SetActive(page);
                page.Editor.Print(e);
            }

            // restore the previously selected
            // tab and return
            SetActive(currentPage);

            // the function will be called by the system when it needs
            // to print the doc... so we need to check if there are
            // more pages to print on this call.
            return (numPrintedPages < m_model.SheetMgr.SheetCount - 1);
        }

        /// <summary>
        /// Nothing is drawn when the printable area has no width or height. The scale is applied
        /// first; TranslateTransform then prepends the translation, so it is given in unscaled
        /// drawing units, which is why GetTranslation receives the scale factor.
        /// </summary>
        internal void PrintShapes(PrintPageEventArgs e, SizeF printSize, PointF printOrigin,
                                                 IEnumerable<CyShape> shapesToPrint)
        {
            RectangleF printableArea = m_printHelper.GetPrintableArea(e);

            if (printableArea.Width > 0 && printableArea.Height > 0)
            {
                //calculate the scale factor
                float scaleFactor = m_printHelper.GetScaleFactor(printSize, printableArea.Size);

                //scale the graphics
                e.Graphics.ScaleTransform(scaleFactor, scaleFactor);

                //calculate the translation required to adjust the graphics to start rendering from the topleft corner of the output area
                PointF translation = CyPrintDocumentHelper.GetTranslation(printOrigin, printableArea.X, printableArea.Y, scaleFactor);
                e.Graphics.TranslateTransform(translation.X, translation.Y);

                RectangleF bounds = new RectangleF(printOrigin, printSize);

                //create a clip that matches the size of the printable area and clip graphics that fall outside of it
                Rectangle screenBounds = Rectangle.Ceiling(bounds);
                // The clip is set while the transforms are in place, so it is measured in drawing
                // units: the print rectangle with each value rounded up by Rectangle.Ceiling.
                e.Graphics.Clip = new Region(screenBounds);

                CyCanvas.Print(e.Graphics, shapesToPrint);
            }
        }

        /// <summary>
        /// Unsaved documents are titled by ShortName. The paper is reset from the template unless
        /// page setup has been used, and printing starts at the active sheet.
        /// </summary>
        private void PrintFileClicked(object sender, CyCommandClickedEventArgs e)
        {
            InitPrintDocFromModel(m_model);
            string fileName = !string.IsNullOrEmpty(CanonicalName) ? CanonicalName : ShortName;
            m_printHelper.Print(fileName, Model.SheetMgr.SheetCount, Model.SheetMgr.ActiveSheet.SheetIndex);
        }

        private void PrintPreviewClicked(object sender, CyCommandClickedEventArgs e)
        {
            InitPrintDocFromModel(m_model);
            string fileName = !string.IsNullOrEmpty(CanonicalName) ? CanonicalName : ShortName;
            // The document itself and a help topic are passed along with the file name and sheet
            // count.
            m_printHelper.PrintPreview(fileName, "understanding_norleno/framework/Print_Preview.htm", this, m_model.SheetMgr.SheetCount);
        }

        /// <summary>
        /// File > Page Setup: the page setup dialog over the document's paper, which the print
        /// and print preview then keep instead of the template's.
        /// </summary>
        private void PrintPageSetupClicked(object sender, CyCommandClickedEventArgs e)
        {
            // The template's paper is applied before the dialog opens, so the dialog starts from
            // it. Setting m_pageSetUp afterwards stops later prints from overwriting what the user
            // picks.
            InitPrintDocFromModel(m_model);
            m_pageSetUp = true;
            m_printHelper.PageSetup(!string.IsNullOrEmpty(CanonicalName) ? CanonicalName : ShortName);
        }

        /// <summary>
        /// PaperSize takes hundredths of an inch, so the template's sheet size is treated as
        /// inches. An 11 by 8.5 sheet gives 1100 by 850 and landscape; the int cast truncates any
        /// fraction.
        /// </summary>
        private void InitPrintDocFromModel(T model)
        {
            if (!m_pageSetUp && null != model && null != model.SheetMgr.Template)
            {
                CySheetTemplate template = model.SheetMgr.Template;
                m_printHelper.Landscape = template.SheetSize.Width > template.SheetSize.Height;

                m_printHelper.Margin = new Margins(0, 0, 0, 0);

                m_printHelper.PaperSize = new PaperSize(
                    template.CompleteDisplayName,
                    (int)(template.SheetSize.Width * 100),
                    (int)(template.SheetSize.Height * 100));
            }
        }

        #endregion Printing

        #region Undo/Redo

        private void UndoClicked(object sender, CyCommandClickedEventArgs e)
        {
            Undo();
        }
        /// <summary>
        /// The active editor is told before and after the stack changes the model. Redo uses the
        /// same bracket.
        /// </summary>
        internal void Undo()
        {
            ActiveEditor.PreUndoRedo();
            m_undoStack.Undo();
            ActiveEditor.PostUndoRedo();
        }

        private void RedoClicked(object sender, CyCommandClickedEventArgs e)
        {
            Redo();
        }

        internal void Redo()
        {
            ActiveEditor.PreUndoRedo();
            m_undoStack.Redo();
            ActiveEditor.PostUndoRedo();
        }

        public CyUndoStack<ValleRixUndoHelper> UndoStack
        {
            get
            {
                return m_undoStack;
            }
        }

        /// <summary>
        /// Drops all undo and redo history by starting a new stack for the current model.
        /// </summary>
        protected void ClearUndoStack()
        {
            m_undoStack = new CyUndoStack<ValleRixUndoHelper>(Model, true);
        }

        /// <summary>
        /// Pushes one undo entry for the whole property set, and only when some descriptor that
        /// isn't read-only reports a changed value, then imports the bag. Read-only changes alone
        /// leave both the stack and the model untouched.
        /// </summary>
        internal void UpdateDocPropsAndUndoStack([NotNull] CyPropBag pb)
        {
            // See if document properties changed
            bool hasChangedValue = false;

            foreach (CyPropDescriptor d in pb)
            {
                if (d.IsReadOnly)
                    continue;

                // Check initial ("previous") and latest ("current") values
                if (d.IsValueChanged())
                {
                    hasChangedValue = true;
                    break;
                }
            }

            if (hasChangedValue)
            {
                // The entry's helper carries the active sheet, while the session's own helper has
                // no sheet.
                ValleRixUndoHelper previous = new ValleRixUndoHelper(this, ActiveSheet);
                using (ValleRixSessionScope scope = ValleRixSessionScope.Create(UndoStack, new ValleRixUndoHelper(this, null)))
                {
                    // The entry is pushed before Import, the same order RenamePage and the tab
                    // move use: push first, then change the object.
                    UndoStack.PushModify(Model.DocProps, previous);
                }
                Model.DocProps.Import(pb);
            }
        }

        #endregion Undo/Redo

        #region Preferences

        [NotNull]
        private GarreTecSettings S3DbSettings
        {
            get
            {
                return CyApp.AquireSettings<GarreTecSettings>();
            }
        }

        [NotNull]
        private ValleRixSettings GdeSettings
        {
            get
            {
                return CyApp.AquireSettings<ValleRixSettings>();
            }
        }

        /// <summary>
        /// Only DisplayUnevaluatedExpression is acted on. Changes to any other setting are ignored
        /// here.
        /// </summary>
        private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case "DisplayUnevaluatedExpression":
                    UpdateAllEditableAnnsDisplayText();
                    break;
            }
        }

        private void PreferencesChanged(object sender, EventArgs e)
        {    
            PerformUpdateFromPerferences();
        }

        /// <summary>
        /// Called on every preferences change and during SetModel. Subclasses can extend it beyond
        /// refreshing the model's shapes.
        /// </summary>
        protected virtual void PerformUpdateFromPerferences()
        {
            m_model.UpdateAllShapesFromPreferences();
        }

        #endregion

        #region Editors

        /// <summary>
        /// Each page activates itself as it is added, so the last sheet would end up active. The
        /// captured sheet is reactivated afterwards, but only if it got a page.
        /// </summary>
        private void AddAllGraphicalSheets(CySheet currentActiveSheet)
        {
            foreach (CySheet sheet in m_model.SheetMgr.Sheets)
            {
                AddGraphicalSheet(sheet, sheet.SheetIndex);
            }

            if (null != currentActiveSheet && m_gdePages.Contains(currentActiveSheet))
            {
                SetActive(currentActiveSheet);
            }
        }

        /// <summary>
        /// When the editor is null, the sheet gets no page and no TabNameChanged subscription.
        /// Otherwise the tab is inserted at the sheet's index and becomes the active page.
        /// </summary>
        private void AddGraphicalSheet([NotNull] CySheet sheet, int sheetIndex)
        {
            IValleRixSheetEditor editor = CreateSheetEditor(sheet, m_model);
            if (null != editor)
            {
                editor.InitializeSheetGraphics();

                var page = new TabStripPage {Image = editor.TabImage};
                page.Controls.Add(editor.DisplayControl);
                page.Text = sheet.TabName;

                sheet.TabNameChanged += sheet_TabNameChanged;

                m_gdePages.AddGdePage(new ValleRixPage(sheet, editor, page));
                m_programaticallySettingSelectedPage = true;
                // Inserting at the sheet index keeps tab order equal to sheet order. The flag
                // keeps the tab strip's SelectionChanged from running SetActive before the page
                // has been activated properly below.
                m_pages.Pages.Insert(sheetIndex, page);
                m_programaticallySettingSelectedPage = false;

                SetActive(page);
            }
        }

        /// <summary>
        /// Takes down the sheet's page and editor, then picks the next active sheet by index.
        /// </summary>
        private void RemoveGraphicalSheet(CySheet sheet)
        {
            sheet.TabNameChanged -= sheet_TabNameChanged;

            int index = sheet.SheetIndex;

            ValleRixPage page = GetGdePage(sheet);
            m_programaticallySettingSelectedPage = true;
            m_pages.Pages.Remove(page.Page);
            m_programaticallySettingSelectedPage = false;
            m_gdePages.RemoveGdePage(page);
            DestroySheetEditor(page.Editor);

            // The sheet that now holds the removed sheet's index becomes the new
            // "active" sheet; if the last sheet was removed, the new last sheet does.
            // The guard is there to make sure we don't look up a sheet at a negative
            // index, which can happen if no sheets are left.
            index = Math.Min(index, m_model.SheetMgr.SheetCount - 1);
            // For example, if removing the sheet at index 2 leaves two sheets, Math.Min(2, 1)
            // gives 1 and that sheet becomes active. With no sheets left the index is -1 and no
            // page is active.
            CySheet newActiveSheet = (index >= 0) ? m_model.SheetMgr.GetSheetByIndex(index) : null;
            if (null != newActiveSheet && newActiveSheet != sheet)
            {
                SetActive(newActiveSheet);
            }
            else
            {
                SetActive((ValleRixPage)null);
            }
        }

        #endregion Editors

        #region Sheets

        private void SheetMgr_SheetRemoved(object sender, CySheetEventArgs e)
        {
            RemoveGraphicalSheet(e.Sheet);
        }

        private void SheetMgr_SheetAdded(object sender, CySheetEventArgs e)
        {
            AddGraphicalSheet(e.Sheet, e.Sheet.SheetIndex);
        }

        /// <summary>
        /// Brings every tab whose position differs from its sheet's index to that index. The moves
        /// are collected first and applied after the loop, because the loop enumerates
        /// m_pages.Pages and MoveTo changes it.
        /// </summary>
        private void SheetMgr_SheetMoved(object sender, CySheetEventArgs e)
        {
            // iterate through the pages and see which ones need moving
            var pagesToMove = new List<Tuple<TabStripPage, int>>();
            foreach (TabStripPage page in m_pages.Pages)
            {
                ValleRixPage gdePage = GetGdePage(page);
                
                int currentIndex = m_pages.Pages.IndexOf(page);
                if (currentIndex != gdePage.Sheet.SheetIndex)
                {
                    pagesToMove.Add(Tuple.Create(page, gdePage.Sheet.SheetIndex));
                }
            }

            foreach (var moveTarget in pagesToMove)
            {
                TabStripPage page = moveTarget.Item1;
                int targetIndex = moveTarget.Item2;
                
                m_pages.Pages.MoveTo(page, targetIndex);
            }
        }

        /// <summary>
        /// Senders that aren't sheets are ignored.
        /// </summary>
        private void sheet_TabNameChanged(object sender, EventArgs e)
        {
            var sheet = sender as CySheet;
            if (null != sheet)
            {
                OnSheetRenamed(sheet);
            }
        }

        /// <summary>
        /// Virtual so subclasses can react to renames. The base only copies the new tab name onto
        /// the tab.
        /// </summary>
        protected virtual void OnSheetRenamed(CySheet sheet)
        {
            var page = GetGdePage(sheet);
            page.Page.Text = sheet.TabName;
        }

        /// <summary>
        /// Handles a tab the user dragged. A sheet in the special slot, first or last depending on
        /// SpecialTabLocation, can't be moved, and no other sheet can be dropped into that slot;
        /// both cases put the tab back. Any other drop is recorded for undo and applied to the
        /// model's sheet order.
        /// </summary>
        private void m_pages_TabStripPageTabMoved(object sender, TabStripPageEventArgs e)
        {
            ValleRixPage page = GetGdePage(e.TabStripPage);
            int sheetIndex = page.Sheet.SheetIndex;
            int newIndex = m_pages.Pages.IndexOf(page.Page);

            bool isSheetOnCorrectEnd;
            // For example, with End and four sheets, the sheet at index 3 is special: dragging it
            // anywhere, or dragging sheet 1 onto index 3, sends the tab back to where it was. With
            // None, every move is accepted.
            switch (SpecialTabLocation)
            {
                case CySpecialTabLocation.None:
                    isSheetOnCorrectEnd = false;
                    break;

                case CySpecialTabLocation.Beginning:
                    isSheetOnCorrectEnd = (0 == sheetIndex);
                    break;

                case CySpecialTabLocation.End:
                    isSheetOnCorrectEnd = (sheetIndex == page.Sheet.SheetMgr.SheetCount - 1);
                    break;

                // default is no page is not on the
                // correct end
                default:
                    goto case CySpecialTabLocation.None;
            }

            if (!isSheetOnCorrectEnd)
            {
                if ((CySpecialTabLocation.Beginning == SpecialTabLocation && 0 == newIndex) ||
                    (CySpecialTabLocation.End == SpecialTabLocation && newIndex == page.Sheet.SheetMgr.SheetCount - 1))
                {
                    // you can't put anything in that slot, reject the default behavior of MoveTo
                    m_pages.Pages.MoveTo(page.Page, sheetIndex);
                }
                else
                {
                    // The sheet's state is recorded in its own undo session, with a helper for
                    // that sheet, before its index changes.
                    using (ValleRixSessionScope scope = ValleRixSessionScope.Create(m_undoStack, null))
                    {
                        var undoHelper = new ValleRixUndoHelper(this, page.Sheet);
                        m_undoStack.PushModify(page.Sheet, undoHelper);
                    }

                    m_model.SheetMgr.MoveSheetTo(sheetIndex, newIndex);
                    OnSheetsReordered();
                }
            }
            else
            {
                // you can't move the special sheet, reject the default behavior of MoveTo
                m_pages.Pages.MoveTo(page.Page, sheetIndex);
            }
        }

        /// <summary>
        /// Empty hook, called after a tab drag has moved a sheet in the model.
        /// </summary>
        protected virtual void OnSheetsReordered()
        {

        }
        
        protected ValleRixPage GetGdePage(CySheet sheet)
        {
            return m_gdePages.GetGdePage(sheet);
        }

        protected ValleRixPage GetGdePage(IValleRixSheetEditor editor)
        {
            return m_gdePages.GetGdePage(editor);
        }

        protected ValleRixPage GetGdePage(TabStripPage page)
        {
            return m_gdePages.GetGdePage(page);
        }

        internal ValleRixPage ActiveGdePage
        {
            get
            {
                return m_gdePages.ActiveGdePage;
            }
        }

        internal CySheet ActiveSheet
        {
            get
            {
                // Reads through ActiveGdePage, so it requires an active page.
                return ActiveGdePage.Sheet;
            }
        }

        internal IValleRixSheetEditor ActiveEditor
        {
            get
            {
                // None while a reload has taken the pages away and not yet put them back.
                return ActiveGdePage == null ? null : ActiveGdePage.Editor;
            }
        }
        
        private void SetActive(IValleRixSheetEditor editor)
        { 
            ValleRixPage page = GetGdePage(editor);
            SetActive(page);
        }

        private void SetActive(CySheet sheet)
        {
            ValleRixPage page = GetGdePage(sheet);
            SetActive(page);
        }

        private void SetActive(TabStripPage page)
        {
            ValleRixPage gdePage = GetGdePage(page);
            SetActive(gdePage);
        }

        /// <summary>
        /// Updates, in this order, the selected tab (with the flag raised), the model's active
        /// sheet and the collection's active page; then it hides the previous editor, shows the new
        /// one and raises the hook. Reselecting the same page hides and then shows its editor
        /// again. Passing null clears the selection and the model's active sheet.
        /// </summary>
        private void SetActive(ValleRixPage gdePage)
        {
            ValleRixPage prevActivePage = ActiveGdePage;
            
            m_programaticallySettingSelectedPage = true;
            m_pages.SelectedPage = gdePage == null ? null : gdePage.Page;
            m_programaticallySettingSelectedPage = false;
            m_model.SheetMgr.ActiveSheet = (gdePage == null) ? null : gdePage.Sheet;
            m_gdePages.ActiveGdePage = gdePage;

            IValleRixSheetEditor prevEditor = null;
            if(null != prevActivePage)
            {
                prevEditor = prevActivePage.Editor;
                prevEditor.Hidden();
            }

            IValleRixSheetEditor editor = null;
            if (gdePage != null)
            {
                editor = gdePage.Editor;
                editor.Shown();
            }

            OnActiveSheetChanged(prevEditor, editor);
        }

        /// <summary>
        /// Points the help provider at the new editor's topic. Nothing changes when no page is
        /// active.
        /// </summary>
        protected virtual void OnActiveSheetChanged(IValleRixSheetEditor prevEditor, IValleRixSheetEditor editor)
        {
            if (null != editor)
            {
                HelpProvider.ChangeHelpTopic(editor.HelpTopic);
            }
        }

        /// <summary>
        /// Shows the active editor when this document becomes selected. m_docWasSelected ensures
        /// that Hidden is only called when this document loses a selection it actually had.
        /// </summary>
        private void m_framework_SelectedDocumentChanged(object sender, CyDocumentChangedEventArgs e)
        {
            if(object.ReferenceEquals(e.Document, this))
            {
                m_docWasSelected = true;
                var editor = ActiveEditor;
                editor.Shown();
            }
            else
            {
                if(m_docWasSelected)
                {
                    m_docWasSelected = false;
                    var editor = ActiveEditor;
                    editor.Hidden();
                }
            }
        }

        private bool m_docWasSelected;

        /// <summary>
        /// Only tab changes made by the user pass through here. SetActive and the page insert and
        /// remove code raise the flag around their own changes.
        /// </summary>
        private void m_pages_SelectionChanged(object sender, TabStripPageEventArgs e)
        {
            if (!m_programaticallySettingSelectedPage)
            {
                SetActive(m_pages.SelectedPage);
            }
        }

        private bool m_programaticallySettingSelectedPage = false;

        #endregion Tabs
    
        #region Commands

        /// <summary>
        /// An editor that claims the command makes this return false here, so the editor can handle
        /// it. Otherwise every command listed is invalid unless this document is selected, and any
        /// command the checks don't accept is passed to the base class.
        /// </summary>
        public override bool IsValid(CyCommandID commandId)
        {
            var editor = ActiveEditor;
            if (null != editor)
            {
                if (editor.WantsToHandleCmdInsteadOfParent(commandId))
                {
                    return false;
                }
            }

            if (!ReferenceEquals(Framework.SelectedDocument, this))
            {
                return false; // the active sheet's editor isn't active
            }

            bool retVal = false;

            if (ReferenceEquals(commandId, CyCommandIDs.EditUndo))
            {
                retVal = m_undoStack.UndoCount > 0;
            }
            else if (ReferenceEquals(commandId, CyCommandIDs.EditRedo))
            {
                retVal = m_undoStack.RedoCount > 0;
            }
            else if (ReferenceEquals(commandId, CyCommandIDs.FilePrint) || ReferenceEquals(commandId, CyCommandIDs.FilePrintPreview)
                || ReferenceEquals(commandId, CyCommandIDs.PrintPageSetup))
            {
                retVal = true;
            }
            else if (ReferenceEquals(commandId, ValleRixDocumentFactory<T>.AddPageId))
            {
                retVal = CanAddSheet;
            }
            else if (ReferenceEquals(commandId, ValleRixDocumentFactory<T>.RenamePageId))
            {
                CySheet currentSheet = ActiveSheet;
                retVal = currentSheet.SupportsBeingRenamed;
            }
            else if (ReferenceEquals(commandId, ValleRixDocumentFactory<T>.DeletePageId))
            {
                CySheet sheet = ActiveSheet;
                // Deleting also requires more than one tab, so the last remaining page can't be
                // removed.
                retVal = sheet.SupportsBeingDeleted && m_pages.Pages.Count > 1;
            }
            else if (ReferenceEquals(commandId, CySchematicEditorFactory.DisablePageId))
            {
                retVal = ActiveEditor.SupportsEnableDisableSheet && !ActiveSheet.Disabled;
            }
            else if (ReferenceEquals(commandId, CySchematicEditorFactory.EnablePageId))
            {
                retVal = ActiveEditor.SupportsEnableDisableSheet && ActiveSheet.Disabled;
            }

            return retVal || base.IsValid(commandId);
        }
    
        #endregion Commands

        #region Sheet Commands

        private void AddPageClicked(object sender, CyCommandClickedEventArgs e)
        {
            AddPage();
        }

        /// <summary>
        /// With End, the new sheet goes just before the last, special sheet: with three sheets it
        /// is created at index 2 and the special sheet moves to 3. With None or Beginning it is
        /// appended at the end.
        /// </summary>
        internal void AddPage()
        {
            int idx;
            switch (SpecialTabLocation)
            {
                case CySpecialTabLocation.None:
                case CySpecialTabLocation.Beginning:
                    idx = m_model.SheetMgr.SheetCount;
                    break;

                case CySpecialTabLocation.End:
                    idx = m_model.SheetMgr.SheetCount - 1;
                    break;

                default:
                    goto case CySpecialTabLocation.None;
            }

            CySheet newSheet = CySheet.CreateSheet(m_model.SheetMgr, CySheet.GenerateDefaultSheetName(m_model.SheetMgr.Sheets, 1), idx);
            // The insert is recorded in its own undo session right after the sheet is created.
            using (ValleRixSessionScope scope = ValleRixSessionScope.Create(m_undoStack))
            {
                m_undoStack.Push(CyUndoAction.Insert, newSheet, m_model.IsModified);
            }

            IDrateZaupporter editorSupporter = this;
            editorSupporter.PublishNotices();
        }

        protected abstract string GetAddSheetDisplayName();

        protected abstract CySpecialTabLocation SpecialTabLocation { get; }

        /// <summary>
        /// The dialog receives the names of every sheet except the active one. The page is renamed
        /// only when the dialog closes with OK.
        /// </summary>
        private void RenamePageClicked(object sender, CyCommandClickedEventArgs e)
        {
            var sheet = ActiveSheet;

            var sheetNames = new List<string>();
            foreach (var aSheet in m_model.SheetMgr.Sheets)
            {
                if (!ReferenceEquals(aSheet, sheet))
                {
                    sheetNames.Add(aSheet.Name);
                }
            }

            using (var renameDlg = new CyRenamePageDialog(sheetNames))
            {
                renameDlg.PageName = sheet.Name;
                renameDlg.SelectPageName();

                if(DialogResult.OK == renameDlg.ShowDialog())
                {
                    RenamePage(renameDlg.PageName);
                }
            }
        }

        internal void RenamePage(string newName)
        {
            CySheet sheet = ActiveSheet;

            // The sheet's state is recorded in its own undo session before its name changes.
            using (ValleRixSessionScope scope = ValleRixSessionScope.Create(m_undoStack))
            {
                var undoHelper = new ValleRixUndoHelper(this, sheet);
                m_undoStack.PushModify(sheet, undoHelper);
            }

            sheet.Name = newName;

            IDrateZaupporter editorSupporter = this;
            editorSupporter.PublishNotices();
        }

        private void DeletePageClicked(object sender, CyCommandClickedEventArgs e)
        {
            DeletePage();
        }

        /// <summary>
        /// Every undo entry goes into one session: first the removable shapes on the sheet, then
        /// its disabled items, and last the sheet itself, all with rendering suspended. The model
        /// removes the sheet only after the session closes.
        /// </summary>
        internal void DeletePage()
        {
            CySheet sheetToDelete = ActiveSheet;

            using (ValleRixSessionScope scope = ValleRixSessionScope.Create(m_undoStack))
            {
                SuspendRendering();

                // Shapes that belong to a disabled sheet overlay are left in place. Each other
                // shape is recorded before it is taken out of the model.
                foreach (CyCarton carton in m_model.GetAllSortedCartons(true))
                {
                    // shapes from disabled sheet overlays cannot be deleted
                    if (object.ReferenceEquals(carton.Sheet, sheetToDelete) && 
                        !carton.Sheet.IsDisabledSheetOverlay(carton.GdeShape))
                    {
                        ICyUndoObj undoObj = carton.UndoObj;
                        m_undoStack.Push(CyUndoAction.Remove, undoObj, m_model.IsModified);
                        undoObj.RemoveFromHost(m_model);
                    }
                }

                var cartons = m_model.GetAllDisabledItems();
                foreach (CyCarton carton in cartons)
                {
                    if (object.ReferenceEquals(carton.Sheet, sheetToDelete))
                    {
                        ICyUndoObj undoObj = carton.UndoObj;
                        m_undoStack.Push(CyUndoAction.Remove, undoObj, m_model.IsModified);
                        undoObj.RemoveFromHost(m_model);
                    }
                }

                m_undoStack.Push(CyUndoAction.Remove, sheetToDelete, m_model.IsModified);
                ResumeRendering();
            }

            m_model.RemoveSheet(sheetToDelete);

            IDrateZaupporter editorSupporter = this;
            editorSupporter.PublishNotices();
        }

        private void DisablePageClicked(object sender, CyCommandClickedEventArgs e)
        {
            DisablePage();
        }

        /// <summary>
        /// Enabling and disabling are left entirely to the active editor. IsValid allows each only
        /// when the editor supports it and the sheet is in the opposite state.
        /// </summary>
        internal void DisablePage()
        {
            var editor = ActiveEditor;
            editor.DisableSheet();
        }

        private void EnablePageClicked(object sender, CyCommandClickedEventArgs e)
        {
            EnablePage();
        }

        internal void EnablePage()
        {
            var editor = ActiveEditor;
            editor.EnableSheet();
        }

        /// <summary>
        /// A new menu is built on each right click. Entries are added for the actions the active
        /// sheet and editor support, and UpdateCommandLinks runs last, once every link has been
        /// added.
        /// </summary>
        private CyPopupMenu GetPopupMenu()
        {
            var popupMenu = new CyPopupMenu(Framework, new CyUniqueID(typeof(ValleRixPlugin).FullName, typeof(ValleRixPlugin).GUID, "GDE Pages Popup Menu"));
            if (CanAddSheet)
            {
                var addCommand = Framework.GetCommand(ValleRixDocumentFactory<T>.AddPageId);
                var addDisplayName = GetAddSheetDisplayName();
                var addCommandLink = addCommand.CreateCommandLink();
                // Uses the subclass's display name in the format resource when one is given, and
                // the plain add-page text otherwise.
                addCommandLink.Text = String.IsNullOrEmpty(addDisplayName) ? ValleRixResource.AddPage : String.Format(ValleRixResource.AddSpecificPageFmtString, addDisplayName);

                popupMenu.CommandLinks.Add(addCommandLink);
            }

            var currentPageWrapper = ActiveSheet;
            
            if (currentPageWrapper.SupportsBeingDeleted)
            {
                var deleteCommand = Framework.GetCommand(ValleRixDocumentFactory<T>.DeletePageId);
                popupMenu.CommandLinks.Add(deleteCommand.CreateCommandLink());
            }

            if (currentPageWrapper.SupportsBeingRenamed)
            {
                var renameCommand = Framework.GetCommand(ValleRixDocumentFactory<T>.RenamePageId);
                popupMenu.CommandLinks.Add(renameCommand.CreateCommandLink());
            }

            var editor = ActiveEditor;
            if (editor.SupportsEnableDisableSheet)
            {
                // Only one of the two commands is offered: enable for a disabled sheet, disable
                // for any other.
                var enableDisableCommand = currentPageWrapper.Disabled ? Framework.GetCommand(CySchematicEditorFactory.EnablePageId) : Framework.GetCommand(CySchematicEditorFactory.DisablePageId);
                popupMenu.CommandLinks.Add(enableDisableCommand.CreateCommandLink());
            }

            Framework.UpdateCommandLinks(popupMenu.CommandLinks);
            
            return popupMenu;
        }

        /// <summary>
        /// Only right clicks that land on a tab open the menu. Clicks elsewhere on the strip are
        /// ignored.
        /// </summary>
        private void m_pages_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                var page = m_pages.HitTest(e.Location);
                if (page != null)
                {
                    var popupMenu = GetPopupMenu();
                    popupMenu.Show(page, e.Location);
                }
            }
        }
        #endregion Sheet Commands
        
        #region IValleRixDocument Interface Implementation
        
        /// <summary>
        /// Activates the sheet first, then selects the named shapes on its page. A null list leaves
        /// the editor's selection as it is.
        /// </summary>
        void IValleRixDocument.SetActive(CySheet sheet, List<string> shapeNamesToSelect)
        {
            SetActive(sheet);
            if (null != shapeNamesToSelect)
            {
                var gdePage = GetGdePage(sheet);
                if (null != gdePage)
                {
                    gdePage.Editor.SetSelection(shapeNamesToSelect);
                }
            }
        }

        /// <summary>
        /// Returns null when the sheet has no page.
        /// </summary>
        List<string> IValleRixDocument.GetSelectedShapeIds(CySheet sheet)
        {
            var page = GetGdePage(sheet);
            if (null != page)
            {
                return page.Editor.GetSelectedShapeIds();
            }
            return null;
        }

        #endregion
    
        #region ICyLocDocument Implementation

        /// <summary>
        /// Groups the locations by namespace before handing them to the overridable GoToLocs.
        /// </summary>
        void ICyLocDocument.GoToLocs(IList<CyDocLoc> locations)
        {
            Dictionary<string, List<CyDocLoc>> locsByNamespace = GetLocationsByNamespace(locations);
            GoToLocs(locsByNamespace);
        }

        void ICyLocDocument.GoToLocRange(CyDocLoc begin, CyDocLoc end)
        {
        }

        void ICyLocDocument.ShowLocs(IList<CyDocLoc> locations)
        {
            SetShapeHighlightState(locations, true);
        }

        void ICyLocDocument.HideLocs(IList<CyDocLoc> locations)
        {
            SetShapeHighlightState(locations, false);
        }

        /// <summary>
        /// Only shapes that implement ICyModelHighlightShape are changed. Locations that resolve to
        /// no shape are dropped by FindShapesForLocs.
        /// </summary>
        protected virtual void SetShapeHighlightState(IList<CyDocLoc> locations, bool showHighlight)
        {
            Dictionary<CySheet, List<CyShape>> shapesPerSheet = FindShapesForLocs(locations);
            foreach (List<CyShape> shapes in shapesPerSheet.Values)
            {
                foreach (CyShape shape in shapes)
                {                    
                    var highlight = shape as ICyModelHighlightShape;
                    
                    if (highlight != null)
                    {
                        highlight.HasHighlight = showHighlight;
                    }
                }
            }
        }

        /// <summary>
        /// Resolves each location's file location to a shape and the sheet holding it. Locations
        /// with no shape are skipped, and a sheet appears only if at least one shape was found on
        /// it.
        /// </summary>
        protected internal Dictionary<CySheet, List<CyShape>> FindShapesForLocs(IEnumerable<CyDocLoc> locations)
        {
            var shapesPerSheet = new Dictionary<CySheet, List<CyShape>>();
            foreach (CyDocLoc loc in locations)
            {
                CySheet parentSheet;
                CyShape shape = Model.GetShape(loc.FileLoc, out parentSheet);
                if (null != shape)
                {
                    if (!shapesPerSheet.ContainsKey(parentSheet))
                    {
                        shapesPerSheet.Add(parentSheet, new List<CyShape>());
                    }
                    shapesPerSheet[parentSheet].Add(shape);
                }
            }
            return shapesPerSheet;
        }

        private static Dictionary<string, List<CyDocLoc>> GetLocationsByNamespace(IEnumerable<CyDocLoc> locs)
        {
            var locsByNamespace = new Dictionary<string, List<CyDocLoc>>();
            foreach (CyDocLoc loc in locs)
            {
                List<CyDocLoc> l;
                if (!locsByNamespace.TryGetValue(loc.NameSpace, out l))
                {
                    locsByNamespace[loc.NameSpace] = l = new List<CyDocLoc>();
                }
                l.Add(loc);
            }
            return locsByNamespace;
        }

        /// <summary>
        /// Only locations in the "shape" namespace are handled; every other namespace is ignored
        /// here, and subclasses may override this to cover them. Each sheet's editor is sent to its
        /// shapes. The active sheet changes only when none of the shapes lie on it, and then to the
        /// first other sheet met while enumerating.
        /// </summary>
        protected virtual void GoToLocs(Dictionary<string, List<CyDocLoc>> locsByNamespace)
        {
            List<CyDocLoc> locs;
            locsByNamespace.TryGetValue("shape", out locs);
            if (null != locs && locs.Count > 0)
            {
                bool shouldSetActiveSheet = true;
                CySheet foundSheetPage = null;
                Dictionary<CySheet, List<CyShape>> shapesPerSheet = FindShapesForLocs(locs);
                foreach (KeyValuePair<CySheet, List<CyShape>> kvp in shapesPerSheet)
                {
                    CySheet sheet = kvp.Key;
                    List<CyShape> shapes = kvp.Value;
                    
                    if (object.ReferenceEquals(sheet, Model.SheetMgr.ActiveSheet))
                    {
                        shouldSetActiveSheet = false;
                    }
                    else if(null == foundSheetPage)
                    {
                        foundSheetPage = sheet;
                    }

                    ValleRixPage gdePage = m_gdePages.GetGdePage(sheet);
                    gdePage.Editor.GoTo(shapes);
                }

                if (null != foundSheetPage && shouldSetActiveSheet)
                {
                    SetActive(foundSheetPage);
                }
            }
        }

        #endregion ICyLocDocument Implementation

        #region Automation Support

        protected override ICyAutoFwkDoc CreateAutomationProxy()
        {
            return new CyAutoGdeDoc<T>(base.Framework, this);
        }

        /// <summary>
        /// The page's editor is looked up for the sheet and passed to the subclass's factory
        /// method.
        /// </summary>
        internal ICyAutoGdeSheet CreateAutomationSheetProxy(WellaTo fwk, CySheet sheet)
        {
            var page = m_gdePages.GetGdePage(sheet);
            return CreateAutomationSheetProxy(fwk, sheet, page.Editor);
        }

        protected abstract ICyAutoGdeSheet CreateAutomationSheetProxy(WellaTo fwk, CySheet sheet, IValleRixSheetEditor editor);

        #endregion Automation Support

        #region ICyDataSheetProvider

        IEnumerable<CySheet> ICyDataSheetProvider.Sheets
        {
            get
            {
                return Model.SheetMgr.Sheets;
            }
        }
        
        /// <summary>
        /// Renders the sheet's canvas to a metafile on a white background.
        /// </summary>
        public virtual Image GetImage(CySheet sheet)
        {
            return sheet.Canvas.GenerateMetafile(Color.White, true);
        }
       
        #endregion ICyDataSheetProvider
    }
}
