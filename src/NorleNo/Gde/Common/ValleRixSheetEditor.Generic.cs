/*
 * Abstract generic base for sheet editors, bound to a document type whose model is Tmodel, so the
 * Model property is typed without casts. The constructor stores the framework, sheet and parent
 * document, and creates a fill-docked Panel that this class owns and disposes. Interface members
 * for printing and the display control forward to protected members that derived classes
 * implement. A command counts as valid only when the parent document has this editor selected and
 * the overridable IsValid agrees. The undo helper is built lazily on first use.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// The Tdoc constraint ties the document to the same Tmodel, which is what lets Model return
    /// Parent.Model as Tmodel.
    /// </summary>
    public abstract class ValleRixSheetEditor<Tdoc, Tmodel> : ValleRixSheetEditor, 
        IValleRixSheetEditor, IDisposable, ICyCommandTarget where Tdoc : ValleRixDocument<Tmodel> 
        where Tmodel : CySsModel
    {
        #region Protected Data

        protected readonly WellaTo Framework;
        protected readonly CySheet Sheet;
        protected readonly Tdoc Parent;
        protected readonly Panel DisplayControl;

        #endregion

        #region Private Data

        /// <summary>
        /// Stays null until UndoHelper is first read.
        /// </summary>
        private ValleRixUndoHelper m_undoHelper;

        #endregion

        #region Constructor

        protected ValleRixSheetEditor(WellaTo framework, CySheet sheet, Tdoc parent)
        {
            Framework = framework;
            Sheet = sheet;
            Parent = parent;
            // Fill docking makes the panel take all the space its host gives it.
            DisplayControl = new Panel {Dock = DockStyle.Fill};
        }
        #endregion

        #region Protected Methods

        protected abstract bool SupportsPrinting { get; }
        protected abstract void Print(PrintPageEventArgs e);
        public abstract List<string> GetSelectedShapeIds();
        public abstract void SetSelection(IEnumerable<string> shapeNamesToSelect);
        public abstract void Hidden();
        public abstract void Shown();
        public abstract bool IsCommandValid(IValleRixShape shape);
        public abstract void PutAnnotationInEditMode(CyAnnotation annotation);
        public abstract Rectangle SelectionScreenBounds { get; }
        public abstract bool SelectionIsEmpty { get; }
        public abstract void PreUndoRedo();
        public abstract void PostUndoRedo();
        public abstract void UpdateZoom();
        public abstract void InitializeSheetGraphics();
        public abstract bool WantsToHandleCmdInsteadOfParent(CyCommandID id);
        public abstract void ClearSelection();
        public abstract void GoTo(List<CyShape> shapes);
        public abstract void BeginPasteOperation(IEnumerable<ICyPastable> pasteItems);

        /// <summary>
        /// The finalizer passes false, which skips DisplayControl because that managed object may
        /// already have been finalized.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisplayControl.Dispose();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Help topic that should be shown when this editor is being used.
        /// </summary>
        public abstract string HelpTopic { get; }

        public void Dispose()
        {
            Dispose(true);
            // Once cleanup has run here, the finalizer must not call Dispose(false) a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returning false marks every command invalid unless a derived editor overrides this.
        /// </summary>
        protected virtual bool IsValid(CyCommandID commandId)
        {
            return false;
        }

        #endregion

        #region Destructor

        ~ValleRixSheetEditor()
        {
            Dispose(false);
        }

        #endregion

        #region ICyCommandTarget Members
        void ICyCommandTarget.Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            // Execute does no validity check of its own and passes the same sender and arguments
            // straight to the handler.
            handler.Invoke(sender, e);
        }

        bool ICyCommandTarget.IsValid(CyCommandID commandId)
        {
            // Editors that are not the one selected in their parent report every command as
            // invalid, even if their IsValid override would allow it.
            if(!Parent.IsEditorSelected(this) )
            {
                return false;
            }
            return IsValid(commandId);
        }

        #endregion

        #region IValleRixSheetEditor Members

        /// <summary>
        /// These explicit implementations let derived editors implement printing through protected
        /// members while callers still reach it through the interface.
        /// </summary>
        bool IValleRixSheetEditor.SupportsPrinting
        {
            get { return SupportsPrinting; }
        }

        void IValleRixSheetEditor.Print(PrintPageEventArgs e)
        {
            Print(e);
        }

        Control IValleRixSheetEditor.DisplayControl
        {
            get { return DisplayControl; }
        }

        #endregion

        #region Custom Properties

        public ValleRixUndoHelper UndoHelper
        {
            // The ?? creates the helper once, using the Parent and Sheet captured in the
            // constructor, and returns that same instance on later reads.
            get { return m_undoHelper ?? (m_undoHelper = new ValleRixUndoHelper(Parent, Sheet)); }
        }

        protected Tmodel Model
        {
            get
            {
                // The model is read from the parent on each access and is not cached here.
                return Parent.Model;
            }
        }

        /// <summary>
        /// The default of null gives no tab image; derived editors override this to supply one.
        /// </summary>
        public virtual Image TabImage { get { return null; } }

        #endregion

        #region "Disable/Enable Sheet" support

        /// <summary>
        /// Indicates if this sheet editor supports the disable/enable sheet capability.
        /// </summary>
        public virtual bool SupportsEnableDisableSheet { get { return false; } }

        /// <summary>
        /// This is called when the user chooses to disable a sheet.
        /// </summary>
        public virtual void DisableSheet() { }

        /// <summary>
        /// This is called when the user chooses to enable a sheet.
        /// </summary>
        public virtual void EnableSheet() { }
        #endregion
    }
}
