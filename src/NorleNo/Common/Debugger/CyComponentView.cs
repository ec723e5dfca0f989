/*
 * Builds the control shown for one component instance. The constructor adds a memory view if the
 * instance has memories and a registers view if it has registers, then lays them side by side in
 * equal-width percentage columns of the table panel. A button asks the debug API to open a
 * component window. It is hidden when the instance has no children. RunStateChanged disables the
 * whole control while the target runs, first moving itself onto the backend's thread manager when
 * called from another thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Cache;
using NorleNo.Common.Debugger.Extensions.Components;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Debugger 
{
    public class CyComponentView : NorleNo.Common.Base.Controls.CyUserControl
    {
        /// <summary>
        /// Has the same signature as RunStateChanged, so that method can queue itself through
        /// AsyncInvoke.
        /// </summary>
        private delegate void StateChangeDelegate(bool running);

        private CyBackendWrapper m_backendWrapper;
        private ICyComponentDebugAPI m_api;
        private CyComponentInst m_inst;

        private System.ComponentModel.IContainer components;
        private NorleNo.Common.Base.Controls.CyResizeTableLayoutPanel m_splitPanel;
        private System.Windows.Forms.Button m_btnShowSubComponents;

        internal CyComponentView(CyBackendWrapper backendWrapper, ICyComponentDebugAPI api, CyComponentInst inst, CyStsMsgMgr msgMgr)
        {
            this.m_backendWrapper = backendWrapper;
            this.m_api = api;
            this.m_inst = inst;

            // InitializeComponent has to run first because it creates m_splitPanel and the button
            // that the rest of the constructor changes.
            this.InitializeComponent();
            CreateControl();

            CyMemoryView memoryView = null;
            CyRegistersView regView = null;
            int numPanels = 0;

            if ((inst.Memories.Length > 0))
            {
                memoryView = new CyMemoryView(this.m_backendWrapper, new CyComponentMemoryProvider(inst, api));
                memoryView.Dock = DockStyle.Fill;
                numPanels++;
            }

            if (inst.Registers.Length > 0)
            {
                regView = new CyRegistersView(this.m_backendWrapper, new CyComponentRegisterProvider(inst, api), msgMgr);
                regView.Dock = DockStyle.Fill;
                numPanels++;
            }

            // With no children the button is hidden and the panel's height becomes the control's
            // height minus 5, so the panel takes over the space the button would use.
            if (inst.Children.Length == 0)
            {
                m_btnShowSubComponents.Visible = false;
                m_splitPanel.Height = this.Height - 5;
            }
            else
            {
                m_btnShowSubComponents.Text = zalroviomsg.component_window_subcomponents;
            }

            // The designer's single 415-pixel absolute column is replaced by one percentage column
            // per view. Two views get 50 each and one view gets 100. With zero views the designer
            // column is kept.
            if (numPanels > 0)
            {
                m_splitPanel.ColumnStyles.Clear();
                m_splitPanel.ColumnCount = numPanels;

                float width = 100.0f / numPanels;

                for (int index = 0; index < numPanels; index++)
                {
                    m_splitPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, width));
                }
            }

            m_splitPanel.RowCount = 1;
            m_splitPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

            // colCount puts the memory view first. If there is no memory view, the registers view
            // takes column 0.
            int colCount = 0;

            if (memoryView != null)
            {
                m_splitPanel.Controls.Add(memoryView, colCount++, 0);
            }

            if (regView != null)
            {
                m_splitPanel.Controls.Add(regView, colCount++, 0);
            }

            CyApp app = CyApp.GetCurrentApp();
            string helpPath = "Debugger/Component_Tool_Windows.htm";

            // Help links are attached only when a current app exists.
            if (app != null)
            {
                this.AddHelp(helpPath);

                if (memoryView != null)
                {
                    memoryView.ChangeHelp(helpPath);
                }

                if (regView != null)
                {
                    regView.ChangeHelp(helpPath);
                }
            }
        }

        void m_btnShowSubComponents_Click(object sender, EventArgs e)
        {
            // Passes this view's own instance, not one of its children.
            this.m_api.OpenComponentWindow(this.m_inst);
        }

        public void RunStateChanged(bool running)
        {
            // Off the thread manager's thread, the call queues itself asynchronously with the same
            // flag and returns. The Enabled change then happens in that queued call.
            if (this.m_backendWrapper.ThreadManager.InvokeRequired)
            {
                this.m_backendWrapper.ThreadManager.AsyncInvoke(new StateChangeDelegate(this.RunStateChanged), new object[] { running });
                return;
            }

            this.Enabled = !running;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooks the click handler wired in InitializeComponent before the designer
                // container is disposed.
                this.m_btnShowSubComponents.Click -= new System.EventHandler(this.m_btnShowSubComponents_Click);
                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_splitPanel = new NorleNo.Common.Base.Controls.CyResizeTableLayoutPanel();
            this.m_btnShowSubComponents = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_splitPanel
            // 
            this.m_splitPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_splitPanel.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Inset;
            this.m_splitPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 415F));
            this.m_splitPanel.Location = new System.Drawing.Point(4, 2);
            this.m_splitPanel.Margin = new System.Windows.Forms.Padding(0);
            this.m_splitPanel.Name = "m_splitPanel";
            this.m_splitPanel.Size = new System.Drawing.Size(416, 163);
            this.m_splitPanel.TabIndex = 1;
            // 
            // m_btnShowSubComponents
            // 
            this.m_btnShowSubComponents.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_btnShowSubComponents.Location = new System.Drawing.Point(4, 168);
            this.m_btnShowSubComponents.Name = "m_btnShowSubComponents";
            this.m_btnShowSubComponents.Size = new System.Drawing.Size(258, 23);
            this.m_btnShowSubComponents.TabIndex = 2;
            this.m_btnShowSubComponents.Text = "Select Sub Component Instances...";
            this.m_btnShowSubComponents.UseVisualStyleBackColor = true;
            this.m_btnShowSubComponents.Click += new System.EventHandler(this.m_btnShowSubComponents_Click);
            // 
            // CyComponentView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_btnShowSubComponents);
            this.Controls.Add(this.m_splitPanel);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "CyComponentView";
            this.Size = new System.Drawing.Size(420, 194);
            this.ResumeLayout(false);

        }
    }
}
