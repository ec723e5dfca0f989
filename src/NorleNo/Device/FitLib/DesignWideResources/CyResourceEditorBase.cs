/*
 * Ties a design-wide resource editor to its model. The constructor looks the model up in the
 * editor manager by resource type. When that model is a T, the constructor hooks its change and
 * notice events to UpdateDataFromModel and UpdateErrorsFromModel, which subclasses override. By
 * default the ICyResourceEditor members describe an editor that neither prints nor shows a
 * control, toolbar or status panels, and allows undo and redo unless there are uncommitted
 * changes. Dispose unhooks both events and drops the model, and its work runs only once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources
{
    /// <summary>Creates a design-wide resource editor for a manager.</summary>
    public delegate ICyResourceEditor CyDwrEditorCreator(ICyResourceEditorMgr dwrMgr, WellaTo framework);

    /// <summary>
    /// Base of the design-wide resource editors: finds its model in the manager by resource type
    /// and refreshes its display when the model's data or notices change.
    /// </summary>
    public abstract class CyResourceEditor<T> : ICyResourceEditor where T : class, ICyResourceModel
    {
        private readonly ICyResourceEditorMgr m_dwrMgr;
        private readonly CyResourceType m_resourceType;
        /// <summary>
        /// Null when the manager has no model of this type or the model is not a T, and cleared by
        /// Dispose; subclasses must check ResModel for null.
        /// </summary>
        private T m_model;
        /// <summary>
        /// Only stored and returned here; nothing in this class acts on it.
        /// </summary>
        private bool m_locked;
        private bool m_disposed;

        protected CyResourceEditor(ICyResourceEditorMgr dwrMgr, CyResourceType type)
        {
            m_dwrMgr = dwrMgr;
            m_resourceType = type;
            // The as cast leaves m_model null instead of throwing when the registered model has
            // another type; no events are hooked in that case.
            m_model = dwrMgr.GetResourceModel(type) as T;
            if (m_model != null)
            {
                // Through these subscriptions the model keeps the editor reachable until Dispose
                // removes them.
                m_model.ModelChanged += Model_ModelChanged;
                m_model.ErrorsChanged += Model_ErrorsChanged;
            }
        }

        /// <summary>The model this editor shows.</summary>
        protected T ResModel
        {
            get { return m_model; }
        }

        protected ICyResourceEditorMgr DWRMgr
        {
            get { return m_dwrMgr; }
        }

        protected CyResourceType ResourceType
        {
            get { return m_resourceType; }
        }

        private void Model_ModelChanged(object sender, EventArgs e)
        {
            UpdateDataFromModel();
        }

        private void Model_ErrorsChanged(object sender, EventArgs e)
        {
            UpdateErrorsFromModel();
        }

        /// <summary>Shows the model's data again.</summary>
        protected virtual void UpdateDataFromModel()
        {
        }

        /// <summary>Shows the model's notices again.</summary>
        protected virtual void UpdateErrorsFromModel()
        {
        }

        /// <summary>True when this is the editor the parent has selected.</summary>
        protected bool IsSelectedEditor()
        {
            // Gives false while no parent has been assigned.
            return Parent != null && Parent.IsSelectedEditor(this);
        }

        /// <summary>True when this editor is shown: selected, and its document is the one in front.</summary>
        protected bool IsFocusedEditor()
        {
            return Parent != null && Parent.IsFocusedEditor(this);
        }

        #region ICyResourceEditor

        public virtual bool CanPrint
        {
            get { return false; }
        }

        public virtual void PageSetup(string printDocName)
        {
        }

        public virtual void PrintPreview(string printDocName)
        {
        }

        public virtual void Print(string printDocName)
        {
        }

        public virtual IEnumerable<ActiproSoftware.UIStudio.Bar.StatusBarPanel> StatusPanels
        {
            // Returns a new empty array on each call.
            get { return new ActiproSoftware.UIStudio.Bar.StatusBarPanel[0]; }
        }

        public virtual Control DisplayControl
        {
            get { return null; }
        }

        public virtual string ResourceName
        {
            // Falls back to the resource type's enum name when there is no model, for example
            // after Dispose.
            get { return m_model != null ? m_model.ResourceLocalizedName : m_resourceType.ToString(); }
        }

        public virtual Image ResourceImage
        {
            get { return null; }
        }

        public virtual string HelpTopic
        {
            get { return string.Empty; }
        }

        public virtual void GoToLocs(IList<CyDocLoc> locations)
        {
        }

        public virtual void GoToLocRange(CyDocLoc begin, CyDocLoc end)
        {
        }

        public virtual void ShowLocs(IList<CyDocLoc> locations)
        {
        }

        public virtual void HideLocs(IList<CyDocLoc> locations)
        {
        }

        public virtual IEnumerable<BarCommandLink> ToolbarLinks
        {
            get { return new BarCommandLink[0]; }
        }

        public virtual int ToolbarLinksCount
        {
            get { return 0; }
        }

        public virtual void Shown()
        {
        }

        public virtual void Hidden()
        {
        }

        public virtual void ParentEnter()
        {
        }

        public virtual void ParentLeave()
        {
        }

        public ICyResouceEditorParent Parent { get; set; }

        public virtual void CommitChanges()
        {
        }

        public virtual bool ContainsUncommitedChanges
        {
            // Defaults to false, so IsUndoRedoValid stays true unless a subclass reports pending
            // edits.
            get { return false; }
        }

        public virtual bool Locked
        {
            get { return m_locked; }
            set { m_locked = value; }
        }

        /// <summary>Edit > Undo / Redo take no document step while an edit is not yet committed.</summary>
        public virtual bool IsUndoRedoValid
        {
            get { return !ContainsUncommitedChanges; }
        }

        public object UndoHelperObj { get; set; }

        #endregion

        public void Dispose()
        {
            Dispose(true);
            // Suppresses finalization in case a subclass declares a finalizer that calls
            // Dispose(false).
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool wasUser)
        {
            // A second call returns at once, so the events are never unsubscribed twice.
            if (m_disposed)
            {
                return;
            }
            m_disposed = true;
            // With wasUser false, as from a finalizer, the model is not touched, since it may
            // already have been finalized.
            if (wasUser && m_model != null)
            {
                m_model.ModelChanged -= Model_ModelChanged;
                m_model.ErrorsChanged -= Model_ErrorsChanged;
                m_model = null;
            }
        }
    }
}
