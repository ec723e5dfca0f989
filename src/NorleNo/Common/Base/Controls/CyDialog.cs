/*
 * Base form for the application's dialogs. InitializeComponent sets a common look: 120 DPI
 * scaling, a help button, no minimize or maximize box, and centering on the parent. OnLoad
 * enforces 120 DPI and a 640x480 cap only in the designer, and OnShown gives an ownerless dialog
 * the application's main form as owner. Help comes from a CyApp help provider that AddHelp
 * creates. By default the title-bar help button sends a synthesized WM_HELP to the form's own
 * WndProc. Escape cancels without running validation unless DisableValidationDuringCancel is
 * turned off.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Base.Controls
{
    public class CyDialog : Form
    {
        /// <summary>
        /// Maximum size applied in the designer through MaxDesignSize; InitializeComponent repeats
        /// the same 640x480 literal.
        /// </summary>
        private static readonly Size m_maxDesignSize = new Size(640,480);
        /// <summary>
        /// Managed mirror of the Win32 HELPINFO structure that WM_HELP carries in lParam;
        /// ShowF1Help marshals it, so field order and types must match the native layout.
        /// </summary>
        private struct HELPINFO
        {
            public uint cbSize;
            public int iContextType;
            public int iCtrlId;
            public IntPtr hItemHandle;
            public uint dwContextId;
            public POINT MousePos;
        }

        private struct POINT 
        {
            public int x;
            public int y;
        }

        private const int WM_HELP = 0x53;
        private const int HELPINFO_WINDOW = 0x1;
        private const int HELPINFO_MENUITEM = 0x2;

        protected const string NAME_CTRL_PROP_ENABLED = "Enabled";
        protected const string NAME_CTRL_PROP_CHECKED = "Checked";

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Null unless AddHelp or a caller assigns it; with no provider, the help handlers report
        /// nothing handled.
        /// </summary>
        public CyApp.CyHelpProvider HelpProvider { get; set; }

        protected void AddHelp(string helpTopic)
        {
            HelpProvider = CyApp.CreateHelpProvider(this, helpTopic, HelpRequested_handler);
        }

        /// <summary>
        /// When true, OnShown gives an ownerless dialog the application's main form as owner.
        /// </summary>
        protected bool SetNullOwnerOnShow = true;
        private bool m_showF1HelpWhenHelpButtonClicked = true;

        /// <summary>
        /// Chains to the parameterless constructor first, so InitializeComponent has finished
        /// before AddHelp wires help for helpTopic.
        /// </summary>
        protected CyDialog(string helpTopic): this() 
        {
            AddHelp(helpTopic);
        }

        protected CyDialog()
        {
            InitializeComponent();
            
            DisableValidationDuringCancel = true; 
        }

        protected virtual Size MaxDesignSize
        {
            get { return m_maxDesignSize; }
        }

        /// <summary>
        /// In the designer, refuses to load unless the screen is at 120 DPI, matching
        /// AutoScaleDimensions, and caps the size at MaxDesignSize. At run time MaximumSize is
        /// cleared.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            if (DesignMode)
            {
                using (Graphics g = CreateGraphics())
                {
                    if (g.DpiX != 120f || g.DpiY != 120f) // 120==GUI component DPI, should not be < 120
                    {
                        throw new Exception(
                            "GUI components must be developed in 120 DPI. Please undo checkout on this file and switch to 120 DPI to continue development");
                    }
                }
            }

            MaximumSize = DesignMode ? MaxDesignSize : Size.Empty;

            base.OnLoad(e);
        }
        

        protected override void OnShown(EventArgs e)
        {
            if (SetNullOwnerOnShow)
            {
                if (Owner == null)
                {
                    CyApp cyapp = CyApp.GetCurrentApp();
                    // The main form is taken only when it exists, is not disposed and belongs to
                    // the current thread (InvokeRequired is false).
                    if (cyapp != null && cyapp.AppForm != null && !cyapp.AppForm.IsDisposed && !cyapp.AppForm.InvokeRequired)
                    {
                        Owner = cyapp.AppForm;
                    }
                }
            }

            base.OnShown(e);
        }


        
        private void HelpRequested_handler(object sender, HelpEventArgs hevent)
        {
            bool bHandled = false;

           
            // F1Help only if not already been handled
            if (!hevent.Handled && HelpProvider != null)
            {
                bHandled = HandleHelpRequest();
            }

            // Handled is set to true when this handler showed help; earlier handling is kept.
            hevent.Handled = hevent.Handled || bHandled;
        }

        /// <summary>
        /// Returns the provider's ShowHelp result, or false when there is no provider.
        /// </summary>
        protected bool HandleHelpRequest()
        {
            if(HelpProvider == null) return false;

            return HelpProvider.ShowHelp();
        }

        public bool ShowF1HelpWhenHelpButtonClicked
        {
            get { return m_showF1HelpWhenHelpButtonClicked; }
            set
            {
                m_showF1HelpWhenHelpButtonClicked = value;
            }
        }

        /// <summary>
        /// By default the title-bar help button acts like F1. Cancelling the event stops the base
        /// form from entering its help-cursor mode.
        /// </summary>
        protected override void OnHelpButtonClicked(CancelEventArgs e)
        {
            if (ShowF1HelpWhenHelpButtonClicked)
            {
                ShowF1Help();
                e.Cancel = true;
            }
            else
            {
                base.OnHelpButtonClicked(e);
            }
        }

        protected void ShowF1Help()
        {
            // Fills HELPINFO as a window-level help request for the dialog itself, with its handle
            // in both iCtrlId and hItemHandle and the current mouse position.
            HELPINFO hi;
            hi.cbSize = (uint)Marshal.SizeOf(typeof(HELPINFO));
            hi.iContextType = HELPINFO_WINDOW;
            hi.iCtrlId = Handle.ToInt32();
            hi.hItemHandle = Handle;
            hi.dwContextId = 0;
            hi.MousePos.x = Control.MousePosition.X;
            hi.MousePos.y = Control.MousePosition.Y;

            int sz = Marshal.SizeOf(hi);
            // lParam must point to a native HELPINFO, so the structure is copied to unmanaged
            // memory. The block is freed only after WndProc returns, because the message is
            // handled synchronously, not posted.
            IntPtr lParam = Marshal.AllocHGlobal(sz);

            Marshal.StructureToPtr(hi, lParam, true);

            Message msg = Message.Create(Handle, WM_HELP, IntPtr.Zero, lParam);
            WndProc(ref msg);

            Marshal.FreeHGlobal(lParam);
        }

        /// <summary>
        /// Clears the maximum first so the new size is not clamped, then takes the size of a fresh
        /// CyDialog.
        /// </summary>
        public virtual void SizeToMaxDefault() // Needed for other languages
        {
            MaximumSize = Size.Empty;
            Size = GetMaxDefaultSize();
        }

        /// <summary>The size a fresh CyDialog gets from InitializeComponent.</summary>
        protected Size GetMaxDefaultSize()
        {
            // Create dialog and take its size
            using (CyDialog window = new CyDialog())
            {
                // A fresh dialog's size is its ClientSize of 622x435 plus the window frame.
                return window.Size;
            }
        }

        /// <summary>
        /// Toggles whether to validate when escape is pressed.
        /// This on by default
        /// </summary>
        public bool DisableValidationDuringCancel { get; set; }

        /// <summary>
        /// For Escape without Ctrl or Alt, AutoValidate is switched off while the base class
        /// handles the key, so a control holding invalid input cannot block cancelling. The
        /// previous mode is restored afterwards. Shift is not tested, so Shift+Escape also
        /// qualifies.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            bool bResult;
            if (DisableValidationDuringCancel && ((keyData & (Keys.Control | Keys.Alt)) == 0) && ((keyData&Keys.KeyCode) == Keys.Escape))
            {
                AutoValidate saveAutoValidate = AutoValidate;
                AutoValidate = AutoValidate.Disable;
                bResult = base.ProcessDialogKey(keyData);
                AutoValidate = saveAutoValidate;
            }
            else
            {
                bResult = base.ProcessDialogKey(keyData);
            }

            return bResult;
        }

        /// <summary>
        /// Also disposes the help provider, which ties the provider's lifetime to the dialog.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if(disposing && HelpProvider != null)
            {
                HelpProvider.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            
            AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(622, 435);
            DoubleBuffered = true;
            HelpButton = true;
            MaximizeBox = false;
            // The cap is for the designer only (see OnLoad): at run time it would clip the client
            // size a derived dialog's designer code sets after this.
            MaximumSize = LicenseManager.UsageMode == LicenseUsageMode.Designtime ? new Size(640,480) : Size.Empty;
            MinimizeBox = false;
            Name = "CyDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Show;
            StartPosition = FormStartPosition.CenterParent;
            Text = "cydialog";
            ResumeLayout(false);
        }
        #endregion
    }
}
