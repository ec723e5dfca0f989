/*
 * Provides a location field made of a validating text box and a folder-browse button, and keeps
 * the button's starting folder at the deepest existing directory of whatever has been typed. The
 * text box's events are forwarded as this control's own, and the button is enabled only while the
 * text box is editable. Picking a folder in the dialog writes the path back into the text box and
 * marks it as entered by the user. Validation, workspace-action updates and the OK-click update
 * are passed through to the text box.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base;
using System.Drawing.Design;
using NorleNo.Common.Base.Controls;
using System.ComponentModel;
using NorleNo.Common.ProjMgmt.Model;
using System.IO;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyLocationEntry : UserControl
    {
        /// <summary>
        /// Backing delegate for TextChangedAndIsValid; the explicit add/remove accessors and the
        /// raise all use m_lock.
        /// </summary>
        private event EventHandler m_textChangedAndIsValid;
        private readonly object m_lock = new object();

        public CyLocationEntry()
        {
            InitializeComponent();

            // Runs once before any handler is attached, so the browse button starts from the
            // folder implied by the initial text.
            SyncBrowseDialogWithText();

            m_locationTextBox.ReadOnlyChanged += new EventHandler(m_locationTextBox_ReadOnlyChanged);
            m_locationTextBox.TextChanged += new EventHandler(m_locationTextBox_TextChanged);
            m_locationTextBox.TextChangedAndIsValid += new EventHandler(m_locationTextBox_TextChangedAndIsValid);
            m_ellipsisFolderBrowseButton.Selected += new EventHandler<NorleNo.Common.Base.Controls.CySelectedEventArgs>(m_ellipsisFolderBrowseButton_PathSelected);            
        }

        public event EventHandler TextChangedAndIsValid
        {
            add
            {
                lock(m_lock)
                {
                    m_textChangedAndIsValid += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_textChangedAndIsValid -= value;
                }
            }
        }

        protected virtual void OnTextChangedAndIsValid(EventArgs e)
        {
            // Passes the same lock object that guards add and remove.
            CyBasic.RaiseEvent(m_textChangedAndIsValid, this, e, m_lock);
        }

        private void m_locationTextBox_TextChangedAndIsValid(object sender, EventArgs e)
        {
            // Re-syncs the button before notifying, so listeners already see the dialog pointing
            // at the new folder.
            SyncBrowseDialogWithText();
            OnTextChangedAndIsValid(EventArgs.Empty);
        }

        private void SyncBrowseDialogWithText()
        {
            string locationText = m_locationTextBox.Text;
            // Walks up until a folder exists: with only C:\Proj on disk, "C:\Proj\New\Sub" becomes
            // "C:\Proj\New" and then "C:\Proj". If no ancestor exists, the loop ends on null or an
            // empty string, and the button receives that.
            while (!String.IsNullOrEmpty(locationText) && !Directory.Exists(locationText))
                locationText = Path.GetDirectoryName(locationText); 
            m_ellipsisFolderBrowseButton.SelectedPath = locationText;
        }

        private void m_locationTextBox_TextChanged(object sender, EventArgs e)
        {
            // Re-raises the inner box's edit as this control's own TextChanged, so callers can
            // subscribe on the UserControl.
            OnTextChanged(EventArgs.Empty);
        }

        private void m_locationTextBox_ReadOnlyChanged(object sender, EventArgs e)
        {
            // The browse button is disabled while the text is read-only, so the dialog cannot
            // bypass read-only mode.
            m_ellipsisFolderBrowseButton.Enabled = !m_locationTextBox.ReadOnly;
        }

        private void m_ellipsisFolderBrowseButton_PathSelected(object sender, NorleNo.Common.Base.Controls.CySelectedEventArgs e)
        {
            m_locationTextBox.Text = e.Selected;
            // Flagged after assigning the text, so a dialog pick counts as user input just like
            // typing.
            m_locationTextBox.SetUserEnteredText(true);
        }

        /// <summary>
        /// Runs the same check as SilentIsValidLocation, but also reports a failure through the
        /// current message manager; both return the error object either way.
        /// </summary>
        public static NorleNo.Common.Base.CyErr IsValidLocation(string location)
        {
            CyErr err = CyLocationTextBox.IsTextValid(location);
            if (err.IsNotOK)
            {
                prj.InvalidName(CyApp.CurrentMsgMgr, location, err.Message);
            }

            return err;
        }

        public static NorleNo.Common.Base.CyErr SilentIsValidLocation(string location)
        {
            CyErr err = CyLocationTextBox.IsTextValid(location);
            return err;
        }

        public bool UserEnteredText { get { return this.m_locationTextBox.UserEnteredText; } }

        public void ActionChangedUpdate(CyWkspAction action, CyPrjMgmtWrkspc currentWksp)
        {
            m_locationTextBox.ActionChangedUpdate(action, currentWksp);
        }

        public void OkClickedUpdate()
        {
            m_locationTextBox.OkClickedUpdate();
        }

        #region Overrides
        /// <summary>
        /// Text on the UserControl proxies the inner text box in both directions.
        /// </summary>
        public override string Text
        {
            get
            {
                return m_locationTextBox.Text;
            }
            set
            {
                m_locationTextBox.Text = value;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return m_locationTextBox.ReadOnly;
            }
            set
            {
                m_locationTextBox.ReadOnly = value;
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing a newly created delegate works because delegate equality compares the
                // target and the method, not the instance.
                m_locationTextBox.ReadOnlyChanged -= new EventHandler(m_locationTextBox_ReadOnlyChanged);
                m_locationTextBox.TextChanged -= new EventHandler(m_locationTextBox_TextChanged);
                m_locationTextBox.TextChangedAndIsValid -= new EventHandler(m_locationTextBox_TextChangedAndIsValid);
                m_ellipsisFolderBrowseButton.Selected -= new EventHandler<NorleNo.Common.Base.Controls.CySelectedEventArgs>(m_ellipsisFolderBrowseButton_PathSelected);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private CyLocationTextBox m_locationTextBox;
        private CyEllipsisFolderBrowseButton m_ellipsisFolderBrowseButton;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode",
        Justification = "Called by the designer")]
        private void InitializeComponent()
        {
            this.m_locationTextBox = new CyLocationTextBox();
            this.m_ellipsisFolderBrowseButton = new CyEllipsisFolderBrowseButton();
            this.SuspendLayout();
            // 
            // m_locationTextBox
            // 
            this.m_locationTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_locationTextBox.Location = new System.Drawing.Point(0, 3);
            this.m_locationTextBox.Name = "m_locationTextBox";
            this.m_locationTextBox.Size = new System.Drawing.Size(213, 22);
            this.m_locationTextBox.TabIndex = 0;
            // 
            // m_ellipsisFolderBrowseButton
            // 
            this.m_ellipsisFolderBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ellipsisFolderBrowseButton.AutoSize = true;
            this.m_ellipsisFolderBrowseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_ellipsisFolderBrowseButton.Location = new System.Drawing.Point(230, 0);
            this.m_ellipsisFolderBrowseButton.Name = "m_ellipsisFolderBrowseButton";
            this.m_ellipsisFolderBrowseButton.SelectedPath = "";
            this.m_ellipsisFolderBrowseButton.Size = new System.Drawing.Size(34, 28);
            this.m_ellipsisFolderBrowseButton.TabIndex = 1;
            this.m_ellipsisFolderBrowseButton.Text = "...";
            this.m_ellipsisFolderBrowseButton.UseVisualStyleBackColor = true;
            // 
            // CyLocationEntry
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.Controls.Add(this.m_ellipsisFolderBrowseButton);
            this.Controls.Add(this.m_locationTextBox);
            this.MinimumSize = new System.Drawing.Size(28, 28);
            this.Name = "CyLocationEntry";
            this.Size = new System.Drawing.Size(265, 28);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
