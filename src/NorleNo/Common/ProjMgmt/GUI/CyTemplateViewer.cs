using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using NorleNo.Common;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using ActiproSoftware.UIStudio.Dock;
using ActiproSoftware.UIStudio.TabStrip;
using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt.GUI {
    /// <summary>
    /// Acts as its own comparer: every page's list view sorts by TemplateSortingPriority, lower
    /// values first, so templates in one tab keep a stable priority order.
    /// </summary>
    public class CyTemplateViewer : UserControl, IComparer<ICyPrjListViewItem>, IComparer {
        /// <summary>
        /// One tab per distinct TabName; the page owns exactly one list view filling its whole
        /// area.
        /// </summary>
        protected class CyListViewPage : TabStripPage {
            private CyTemplateTableView<ICyPrjListViewItem> m_listView;
            
            /// <summary>
            /// Returns the list view corresponding to this page.
            /// </summary>
            public CyTemplateTableView<ICyPrjListViewItem> ListView {
                get { return (m_listView); }
            }

            /// <summary>
            /// Initializes a new instance of this class.
            /// </summary>
            public CyListViewPage(string text, IComparer<ICyPrjListViewItem> comparer)
                : base(Guid.NewGuid().ToString(), text, -1) {
                // Create list view
                m_listView = new CyTemplateTableView<ICyPrjListViewItem>(comparer);
                m_listView.Dock = DockStyle.Fill;
                this.Controls.Add(m_listView);
                m_listView.Name = text;
            }

            /// <summary>
            /// Suspends bounds updates.
            /// </summary>
            public void SuspendBoundsUpdates() {
                m_listView.SuspendBoundsUpdates();
            }

            /// <summary>
            /// Resumes bounds updates.
            /// </summary>
            public void ResumeBoundsUpdates() {
                m_listView.ResumeBoundsUpdates();
            }
        }

        // Eventing.
        public event EventHandler<CySelectedTemplateChangedEventArgs> SelectedTemplateChanged {
            // Subscriptions go through m_lock so that adding and removing handlers from other
            // threads cannot lose a delegate.
            add {
                lock (m_lock) {
                    m_selectedTemplateChanged += value;
                }
            }
            remove {
                lock (m_lock) {
                    m_selectedTemplateChanged -= value;
                }
            }
        }
        private event EventHandler<CySelectedTemplateChangedEventArgs> m_selectedTemplateChanged;
        private readonly object m_lock = new object();
        private bool m_batchAddRemoveBegun;

        /// <summary>
        /// Gets the selected template.
        /// </summary>
        public ICyPrjListViewItem SelectedTemplate {
            get {
                // Every page this control adds is a CyListViewPage, so the cast only yields null
                // if a foreign page type gets into the tab strip.
                if (this.m_tabStrip.SelectedPage != null) {
                    CyListViewPage page = this.m_tabStrip.SelectedPage as CyListViewPage;
                    if (page.ListView.SelectedTemplate != null) {
                        ICyPrjListViewItem item = page.ListView.SelectedTemplate;
                        return (item);
                    }
                }
                return (null);
            }
        }

        /// <summary>
        /// Iterates through all of the templates managed by this widget control.
        /// </summary>
        public IEnumerable<ICyPrjListViewItem> Templates {
            get {
                // Yields pages in tab order and, within each page, in the list view's own order;
                // the sequence is lazy, so adding or removing templates while iterating changes
                // the underlying collection.
                foreach (CyListViewPage page in m_tabStrip.Pages) {
                    foreach (ICyPrjListViewItem item in page.ListView.Templates) {
                        yield return (item);
                    }
                }
            }
        }

        /// <summary>
        /// Basic initialization.
        /// </summary>
        public CyTemplateViewer() {
            this.InitializeComponent();
            this.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            // Set again here after InitializeComponent so the setting holds even if the designer
            // code is regenerated.
            this.m_tabStrip.PageValidationEnabled = true;
            this.m_tabStrip.SelectionChanged += new TabStripPageEventHandler(this.m_tabStrip_SelectionChanged);
        }
        
        /// <summary>
        /// Handler for what to do when the selected tab changes.
        /// </summary>
        private void m_tabStrip_SelectionChanged(object sender, TabStripPageEventArgs e) {
            CyListViewPage page = e.TabStripPage as CyListViewPage;
            // Switching to a tab with nothing chosen picks its first displayed template, so a
            // non-empty tab never reports a null selection.
            if (page.ListView.SelectedTemplate == null) {
                page.ListView.SelectFirstDisplayedTemplate();
            }
            // Raised even when the selection did not change, because the active page, and
            // therefore SelectedTemplate, did.
            OnSelectedTemplateChanged(new CySelectedTemplateChangedEventArgs(this.SelectedTemplate));
        }

        /// <summary>
        /// Collapses all groups but the first one in each list view contained in this control.
        /// </summary>
        public void CollapseAllGroupsExceptFirst() {
            foreach (CyListViewPage page in m_tabStrip.Pages) {
                page.ListView.CollapseAllGroupsExceptFirst();
            }
        }

        /// <summary>
        /// Removes the given template from the page corresponding to it.
        /// </summary>
        public void RemoveTemplate(ICyPrjListViewItem template) {
            // Empty pages are gathered first and removed afterwards, since removing from
            // m_tabStrip.Pages while enumerating it would invalidate the enumerator.
            CyVector<CyListViewPage> pagesToRemove = new CyVector<CyListViewPage>();
            foreach (CyListViewPage page in m_tabStrip.Pages) {
                // The template is removed from every page, not just the one matching its TabName;
                // pages that never held it are left unchanged.
                page.ListView.RemoveTemplate(template);
                // A tab disappears as soon as its last template is removed; AddTemplate recreates
                // it on demand.
                if (page.ListView.TemplateCount == 0) {
                    pagesToRemove.Add(page);
                }
            }
            // Remove any empty pages.
            foreach (CyListViewPage page in pagesToRemove) {
                m_tabStrip.Pages.Remove(page);
            }
        }

        /// <summary>
        /// Add the given template to the page corresponding to it.
        /// </summary>
        public void AddTemplate(ICyPrjListViewItem template) {

            CyListViewPage template_containing_page = null;
            foreach (CyListViewPage page in m_tabStrip.Pages) {
                // Tabs match on TabName via StringEqual, so a template whose TabName differs from
                // every existing tab's text opens a new tab.
                if (page.Text.StringEqual(template.TabName)) {
                    template_containing_page = page;
                    break;
                }
            }
            if (template_containing_page == null) {
                // Passing this as the comparer keeps sorting by TemplateSortingPriority on every
                // page.
                template_containing_page = new CyListViewPage(template.TabName, this);

                // Pages created mid-batch must be suspended too, otherwise EndBatchAddRemove would
                // resume a page that was never suspended.
                if (m_batchAddRemoveBegun) {
                    // This can really improve performance when a lot of pages are being added.
                    template_containing_page.SuspendBoundsUpdates();
                }

                // Pass through events.
                template_containing_page.ListView.SelectedTemplateChanged += new EventHandler(ListView_SelectedTemplateChanged);

                // The page is added to the tab strip before its first template, so the template is
                // added to a page that is already shown.
                m_tabStrip.Pages.Add(template_containing_page);
            }
            template_containing_page.ListView.AddTemplate(template);
        }

        /// <summary>
        /// Prepares the control for maximum performance when adding and removing templates.
        /// </summary>
        public void BeginBatchAddRemove() {
            // Any new pages need to be notified, so keep track.
            m_batchAddRemoveBegun = true;
            foreach (TabStripPage page in m_tabStrip.Pages) {
                CyListViewPage listViewPage = page as CyListViewPage;
                if (page != null) {
                    listViewPage.SuspendBoundsUpdates();
                }
            }
        }
        /// <summary>
        /// Called when batch adding / removing of templates is done, in order to update the UI.
        /// </summary>
        /// IMPORTANT: Must be called after @c BeginBatchAddRemove().  Note that this method is currently not protected against
        /// multiple calls to it and may not function properly if called in such a way.
        public void EndBatchAddRemove() {

            // This will cause each list view page to recompute various bounds and offsets stuff.
            m_batchAddRemoveBegun = false;
            foreach (TabStripPage page in m_tabStrip.Pages) {
                CyListViewPage listViewPage = page as CyListViewPage;
                if (page != null) {
                    listViewPage.ResumeBoundsUpdates();
                }
            }
            
        }
        
        /// <summary>
        /// Responds to when a template is selected in a list view.
        /// </summary>
        private void ListView_SelectedTemplateChanged(object sender, EventArgs e) {
            // Reports the overall selection from the active tab, not the list view that raised the
            // event, so a change on a hidden tab is reported with the visible tab's selection.
            CySelectedTemplateChangedEventArgs args = new CySelectedTemplateChangedEventArgs(this.SelectedTemplate);
            OnSelectedTemplateChanged(args);
        }


        protected override void OnLoad(EventArgs e) {
            // Subscribers get an initial notification at load: the active tab's selection, or null
            // when there are no tabs.
            if (m_tabStrip.SelectedPage != null) {
                this.m_tabStrip_SelectionChanged(this, new TabStripPageEventArgs(m_tabStrip.SelectedPage));
            } else {
                OnSelectedTemplateChanged(new CySelectedTemplateChangedEventArgs(null));
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// Provides a shortcut to raise the @c SelectedTemplateChanged event.
        /// </summary>
        protected virtual void OnSelectedTemplateChanged(CySelectedTemplateChangedEventArgs e) {
            CyBasic.RaiseEvent(m_selectedTemplateChanged, this, e);
        }

        /// <summary>
        /// Compares both items, comparing on their template sorting priorities.
        /// </summary>
        public int Compare(ICyPrjListViewItem x, ICyPrjListViewItem y) {
            // Explicit three-way comparison instead of subtracting priorities, so large priority
            // values cannot overflow into the wrong sign.
            if (x.TemplateSortingPriority < y.TemplateSortingPriority) {
                return (-1);
            } else if (x.TemplateSortingPriority == y.TemplateSortingPriority) {
                return (0);
            } else {
                return (1);
            }
        }

        /// <summary>
        /// Compares both items, comparing on their template sorting priorities.  Simply casts to the appropriate types and compares.
        /// </summary>
        int IComparer.Compare(Object x, Object y) {
            // The non-generic comparer is handed ListViewItems whose Tag holds the template; any
            // other item or tag type throws InvalidCastException.
            ICyPrjListViewItem itemX = (ICyPrjListViewItem)(((ListViewItem)(x)).Tag);
            ICyPrjListViewItem itemY = (ICyPrjListViewItem)(((ListViewItem)(y)).Tag);
            return (this.Compare(itemX, itemY));
        }

        protected override void Dispose(bool disposing) { 
            if (disposing) {
                // Unsubscribes from each page so the list views no longer hold references back to
                // this control.
                foreach (CyListViewPage page in m_tabStrip.Pages) {
                    page.ListView.SelectedTemplateChanged -= new EventHandler(ListView_SelectedTemplateChanged);
                }
                m_tabStrip.SelectionChanged -= new TabStripPageEventHandler(m_tabStrip_SelectionChanged);
                m_tabStrip.Dispose();
            }
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ActiproSoftware.UIStudio.TabStrip.VisualStudio2005DocumentWindowTabStripRenderer visualStudio2005DocumentWindowTabStripRenderer1 = new ActiproSoftware.UIStudio.TabStrip.VisualStudio2005DocumentWindowTabStripRenderer();
            ActiproSoftware.Drawing.MultiColorLinearGradient multiColorLinearGradient1 = new ActiproSoftware.Drawing.MultiColorLinearGradient();
            ActiproSoftware.Drawing.MultiColorLinearGradient multiColorLinearGradient2 = new ActiproSoftware.Drawing.MultiColorLinearGradient();
            this.m_tabStrip = new NorleNo.Common.Base.Controls.CyTabStrip();
            ((System.ComponentModel.ISupportInitialize)(this.m_tabStrip)).BeginInit();
            this.SuspendLayout();
            // 
            // m_tabStrip
            // 
            this.m_tabStrip.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tabStrip.Location = new System.Drawing.Point(0, 0);
            this.m_tabStrip.Name = "m_tabStrip";
            this.m_tabStrip.PageValidationEnabled = true;
            multiColorLinearGradient1.Angle = 90F;
            multiColorLinearGradient1.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(203)))), ((int)(((byte)(136)))));
            multiColorLinearGradient1.IntermediateColors = new ActiproSoftware.Drawing.LinearGradientColorPosition[] {
        new ActiproSoftware.Drawing.LinearGradientColorPosition(System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(225)))), ((int)(((byte)(172))))), 0.5F)};
            multiColorLinearGradient1.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(222)))));
            visualStudio2005DocumentWindowTabStripRenderer1.TabStripButtonHotBackgroundFill = multiColorLinearGradient1;
            multiColorLinearGradient2.Angle = 90F;
            multiColorLinearGradient2.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(223)))), ((int)(((byte)(154)))));
            multiColorLinearGradient2.IntermediateColors = new ActiproSoftware.Drawing.LinearGradientColorPosition[] {
        new ActiproSoftware.Drawing.LinearGradientColorPosition(System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(177)))), ((int)(((byte)(109))))), 0.5F)};
            multiColorLinearGradient2.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(254)))), ((int)(((byte)(128)))), ((int)(((byte)(62)))));
            visualStudio2005DocumentWindowTabStripRenderer1.TabStripButtonHotPressedBackgroundFill = multiColorLinearGradient2;
            this.m_tabStrip.Renderer = visualStudio2005DocumentWindowTabStripRenderer1;
            this.m_tabStrip.Size = new System.Drawing.Size(213, 136);
            this.m_tabStrip.TabIndex = 3;
            this.m_tabStrip.TabOverflowStyle = ActiproSoftware.UIStudio.TabStrip.TabStripTabOverflowStyle.Menu;
            this.m_tabStrip.Text = "cyTabStrip1";
            // 
            // CyTemplateViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_tabStrip);
            this.Name = "CyTemplateViewer";
            this.Size = new System.Drawing.Size(213, 136);
            ((System.ComponentModel.ISupportInitialize)(this.m_tabStrip)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private NorleNo.Common.Base.Controls.CyTabStrip m_tabStrip;
    }

    /// <summary>
    /// Event args that get passed around when the selected template changes.
    /// </summary>
    public class CySelectedTemplateChangedEventArgs : EventArgs {
        /// <summary>
        /// Null when no tab exists or the active tab has nothing selected.
        /// </summary>
        private ICyPrjListViewItem m_item;

        public ICyPrjListViewItem SelectedTemplate {
            get { return (m_item); }
        }

        public CySelectedTemplateChangedEventArgs(ICyPrjListViewItem item) {
            m_item = item;
        }
    }
}
