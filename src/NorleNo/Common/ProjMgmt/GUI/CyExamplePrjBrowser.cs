/*
 * A dialog that hosts an example-project browser control and updates its create button to match
 * the control's selection. The constructor builds the designer layout, sizes the dialog, and then
 * calls Initialize, which creates the control and subscribes to its change and redirect events.
 * Selection changes flow through ExamplePrjControlUpdated, which sets the button's text and
 * enabled state. UpdateBrowser swaps in a control built from new component names. Create clicks
 * are delegated to the control, while cancel and the redirect event close the dialog.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyExamplePrjBrowser : CyBigDialog
    {
        private CyExamplePrjBrowserControl m_examplePrjControl;
        private readonly CyExamplePrjMgr m_controller;
        private string[] m_componentNames;

        public CyExamplePrjBrowser(CyExamplePrjMgr controller, string[] compNames)
            : base("GDE/Example_Browser.htm")
        {
            m_controller = controller;
            m_componentNames = compNames;
            InitializeComponent();
            // This runs after InitializeComponent, so it replaces the designer's ClientSize of
            // 663x455.
            Size = GetMaxDefaultSize();
            
            Initialize();
            SetNullOwnerOnShow = false;
            m_createNewButton.Click += CreateNewClicked;
            m_cancelButton.Click += CancelClicked;
        }

        /// <summary>
        /// This can run more than once. It detaches both handlers from any previous control and
        /// disposes that control before building a new one, so a stale control can no longer raise
        /// events into this dialog.
        /// </summary>
        private void Initialize()
        {
            if (m_examplePrjControl != null)
            {
                m_examplePrjControl.ExamplePrjChanged -= m_examplePrjBrowser_ExamplePrjChanged;
                m_examplePrjControl.DirectToNewPrjWiz -= m_examplePrjBrowser_DirectToNewPrjWiz;
                m_examplePrjControl.Dispose();
            }
            m_examplePrjControl = new CyExamplePrjBrowserControl(m_controller, m_componentNames);
            m_examplePrjControl.ExamplePrjChanged += m_examplePrjBrowser_ExamplePrjChanged;
            m_examplePrjControl.DirectToNewPrjWiz += m_examplePrjBrowser_DirectToNewPrjWiz;
            m_examplePrjControl.Dock = DockStyle.Fill;
            m_layoutPanel.Controls.Add(m_examplePrjControl);
        }

        private void PerformDispose()
        {
            m_examplePrjControl.ExamplePrjChanged -= m_examplePrjBrowser_ExamplePrjChanged;
            m_createNewButton.Click -= CreateNewClicked;
            m_cancelButton.Click -= CancelClicked;
        }

        private void m_examplePrjBrowser_DirectToNewPrjWiz(object sender, System.EventArgs e)
        {
            Close();
        }

        private void m_examplePrjBrowser_ExamplePrjChanged(object sender, System.EventArgs e)
        {
            ExamplePrjControlUpdated();
        }

        private void ExamplePrjControlUpdated()
        {
            // A compatible selected project makes this true, and so does any selected workspace or
            // parcel. A selected project with Compatible false, and nothing else selected, gives
            // false.
            bool isCreatable = (m_examplePrjControl.SelectedProj != null && m_examplePrjControl.SelectedProj.Compatible) || m_examplePrjControl.SelectedWrkspc != null || m_examplePrjControl.SelectedParcel != null;
            
            // A workspace stays creatable only if every project listed for it in WorkspaceDict is
            // compatible. A workspace that has no entry in the dictionary keeps the value computed
            // above.
            if (m_examplePrjControl.SelectedWrkspc != null)
            {
                var prjItemList = new List<CyExamplePrjItem>();
                if (m_controller.WorkspaceDict.TryGetValue(m_examplePrjControl.SelectedWrkspc, out prjItemList))
                {
                    foreach (var prjItem in prjItemList)
                    {
                        if (!prjItem.Compatible)
                        {
                            isCreatable = false;
                            break;
                        }
                    }
                }


            }
            m_createNewButton.Text = m_examplePrjControl.SelectedWrkspc != null ? "Create Workspace" : "Create Project";
            m_createNewButton.Enabled = isCreatable;
        }
        /// <summary>
        /// Centers this dialog over the parent and returns this, so a call can be chained. For
        /// example, a parent at X 100 with width 800 and this dialog at width 663 gives X = 100 +
        /// 137/2 = 168, using integer division.
        /// </summary>
        internal Form CenterForm(Form parent)
        {
            Location = new System.Drawing.Point(
                parent.Location.X + (parent.Width - Width) / 2,
                parent.Location.Y + (parent.Height - Height) / 2);
            return this;
        }

        /// <summary>
        /// The control is removed from the panel before Initialize disposes it and adds a new one.
        /// The button is then refreshed from the new control's selection.
        /// </summary>
        internal void UpdateBrowser(string[] compNames)
        {
            m_layoutPanel.Controls.Remove(m_examplePrjControl);
            m_componentNames = compNames;
            Initialize();
            ExamplePrjControlUpdated();
        }

        private void CreateNewClicked(object sender, System.EventArgs e)
        {
            m_examplePrjControl.CreateNewClicked();
        }

        private void CancelClicked(object sender, System.EventArgs e)
        {
            Close();
        }
        #region Initialize

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// PerformDispose detaches the event handlers before the components and the base form are
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PerformDispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            m_createNewButton = new System.Windows.Forms.Button();
            m_cancelButton = new CyCancelButton();
            m_layoutPanel = new System.Windows.Forms.Panel();
            SuspendLayout();
            // 
            // m_createNewButton
            // 
            m_createNewButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            m_createNewButton.AutoSize = true;
            m_createNewButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            m_createNewButton.Enabled = false;
            m_createNewButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            m_createNewButton.Location = new System.Drawing.Point(375, 415);
            m_createNewButton.MinimumSize = new System.Drawing.Size(0, 28);
            m_createNewButton.Name = "m_createNewButton";
            m_createNewButton.Size = new System.Drawing.Size(170, 28);
            m_createNewButton.TabIndex = 2;
            m_createNewButton.Text = "Create Project";
            m_createNewButton.UseVisualStyleBackColor = true;
            // 
            // m_cancelButton
            // 
            m_cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            m_cancelButton.AutoSize = true;
            m_cancelButton.CausesValidation = false;
            m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            m_cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            m_cancelButton.Location = new System.Drawing.Point(551, 415);
            m_cancelButton.MinimumSize = new System.Drawing.Size(0, 28);
            m_cancelButton.Name = "m_cancelButton";
            m_cancelButton.Size = new System.Drawing.Size(100, 28);
            m_cancelButton.TabIndex = 3;
            m_cancelButton.Text = "Cancel";
            m_cancelButton.UseVisualStyleBackColor = true;
            // 
            // m_layoutPanel
            //             
            m_layoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            m_layoutPanel.Location = new System.Drawing.Point(12, 12);
            m_layoutPanel.Name = "m_layoutPanel";
            m_layoutPanel.Size = new System.Drawing.Size(639, 397);
            m_layoutPanel.TabIndex = 0;
            // 
            // CyExamplePrjBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            // No scrolling: under Mono an auto-scrolling form keeps its first height for the
            // anchors, so the shrunk browser hid its buttons below the list.
            this.AutoScroll = false;
            this.ClientSize = new System.Drawing.Size(663, 455);
            this.Controls.Add(m_layoutPanel);
            this.Controls.Add(m_createNewButton);
            this.Controls.Add(m_cancelButton);
            this.MaximizeBox = true;
            this.MinimizeBox = true;
            this.MinimumSize = new System.Drawing.Size(510, 210);
            this.Name = "CyExamplePrjBrowser";
            this.ShowF1HelpWhenHelpButtonClicked = false;
            this.ShowInTaskbar = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Find Code Example";
            ResumeLayout(false);
            PerformLayout();
        }
        private System.Windows.Forms.Button m_createNewButton;
        private CyCancelButton m_cancelButton;
        private System.Windows.Forms.Panel m_layoutPanel;
        #endregion Initialize       
    }
}
