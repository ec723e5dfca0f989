using System;
using System.Windows.Forms;
using System.Drawing;

using ActiproSoftware.UIStudio.Dock;

using NorleNo.Framework;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Dockable tool window that hosts one control of type T, keeps it sized to the window and
    /// passes focus to it.
    /// </summary>
    public class ZalroVioToolWindow<T> : CyToolWindow, ICyCommandTarget where T : UserControl
    {
        private T m_ctrl;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Uses the same text for the title bar and the tab.
        /// </summary>
        public ZalroVioToolWindow(T ctrl, WellaTo framework,
            CyUniqueID key, String text, CyDefaultDockInfo dock, String helpTopic) :
            this(ctrl, framework, key, text, text, dock, helpTopic)
        {
        }

        public ZalroVioToolWindow(T ctrl, WellaTo framework,
            CyUniqueID key, String titleText, String tabText, CyDefaultDockInfo dock, String helpTopic) :
            base(framework, key, tabText)
        {
            InitializeComponent();   
            AddHelp(helpTopic);

            TitleBarText = titleText;
            Resize += new EventHandler(Resized);
			
			// Stored before being added so that Resized and OnGotFocus, which use m_ctrl, have it.
			m_ctrl = ctrl;
			Controls.Add(ctrl);
            GlobalDefaultDockInfo = dock;
        }

        public T CoreControl
        {
            get
            {
                return m_ctrl;
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Moves keyboard focus into the hosted control, so input reaches it rather than the
            // window.
            m_ctrl.Focus();
        }
		
		public void Resized(Object sender, EventArgs args)
		{
			// Keeps the hosted control matching the window size.
			m_ctrl.Size = Size;
		}

        /// <summary>
        /// This is only called once in the current incarnation of the framework - dont rely on
        /// it being called more than once. Sets the default dock location for the window
        /// </summary>
        public new void InitializeDefaultGlobalDock()
        {
            // The original call is ignored if the dock state is to be floatable
            // after being created - so we assign it to a document
            // this causes the original state to be ignored and the window is moved back
            // to the original dock state
            bool isFloating = false;
            // A floating default is turned into an ordinary Dock operation before the base call,
            // and floating is set again afterwards.
            if (GlobalDefaultDockInfo.DockOperationType == DockOperationType.InitialDockReference)
            {
                if (GlobalDefaultDockInfo.DockObject is DocumentWindow ||
                   (GlobalDefaultDockInfo.DockObject is ToolWindow &&
                    ((ToolWindow)GlobalDefaultDockInfo.DockObject).State == ToolWindowState.Floating))
                {
                    isFloating = true;
                    // This changes the shared dock info, so a later call would no longer see
                    // InitialDockReference and would not restore floating.
                    GlobalDefaultDockInfo.DockOperationType = DockOperationType.Dock;
                }
            }
            base.InitializeDefaultGlobalDock();
            if (isFloating)
            {
                // Must come after the base call, because docking would reset the state.
                State = ToolWindowState.Floating;
            }
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ZalroVioToolWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Name = "CyBreakpointMgrToolWindow";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
