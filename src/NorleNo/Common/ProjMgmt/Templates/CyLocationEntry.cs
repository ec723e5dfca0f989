/*
 * Pairs a location text box with a folder-browse button and keeps the two in step. When the inner
 * box reports a valid text change, the browse button's starting folder moves to the deepest
 * existing directory of the typed path, and the change is re-raised as this control's
 * TextChangedAndIsValid. Picking a folder writes it back into the box and marks it as
 * user-entered. The box's read-only state switches the button on or off. Text, ReadOnly and the
 * update methods pass straight through to the inner box, and the handlers attached in the
 * constructor are removed again in Dispose.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Templates
{
    public class CyLocationEntry : UserControl
    {
        /// <summary>
        /// Guards adding and removing handlers on m_textChangedAndIsValid, and is handed to
        /// CyBasic.RaiseEvent along with the delegate.
        /// </summary>
        private readonly object m_lock = new object();

        public CyLocationEntry()
        {
            InitializeComponent();

            // Runs before any handler is attached, so the browse button's SelectedPath starts from
            // whatever text the box holds after InitializeComponent.
            SyncBrowseDialogWithText();

            m_locationTextBox.ReadOnlyChanged += m_locationTextBox_ReadOnlyChanged;
            m_locationTextBox.TextChanged += m_locationTextBox_TextChanged;
            m_locationTextBox.TextChangedAndIsValid += m_locationTextBox_TextChangedAndIsValid;
            m_ellipsisFolderBrowseButton.Selected += m_ellipsisFolderBrowseButton_PathSelected;

            // this is always the same
            m_ellipsisFolderBrowseButton.Description = CyPrjMgmtResource.NewPrjLocationBrowseDesc;
        }

        /// <summary>
        /// Backing delegate for TextChangedAndIsValid; the add and remove accessors take m_lock so
        /// that concurrent subscriptions cannot lose a handler.
        /// </summary>
        private event System.EventHandler m_textChangedAndIsValid;
        public event System.EventHandler TextChangedAndIsValid
        {
            add
            {
                lock (m_lock)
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

        protected virtual void OnTextChangedAndIsValid(System.EventArgs e)
        {
            CyBasic.RaiseEvent(m_textChangedAndIsValid, this, e, m_lock);
        }

        /// <summary>
        /// Only text that the inner box reports as valid moves the browse folder; a plain
        /// TextChanged is forwarded but leaves SelectedPath alone.
        /// </summary>
        private void m_locationTextBox_TextChangedAndIsValid(object sender, EventArgs e)
        {
            SyncBrowseDialogWithText();

            OnTextChangedAndIsValid(EventArgs.Empty);
        }

        public void ResetState()
        {
            m_locationTextBox.ResetState();
            SyncBrowseDialogWithText();
        }

        /// <summary>
        /// Walks up the typed path until it names an existing directory. For example,
        /// "C:\Work\NewProj\Sub", where only C:\Work exists, yields C:\Work after two
        /// GetDirectoryName steps.
        /// </summary>
        private void SyncBrowseDialogWithText()
        {
            string path = m_locationTextBox.Text;
            while (!String.IsNullOrEmpty(path) && !Directory.Exists(path))
            {
                path = Path.GetDirectoryName(path);
            }

            // GetDirectoryName returns null for a root such as "C:\", so a path with no existing
            // ancestor can end here as null; it is turned into an empty SelectedPath.
            if (null == path)
            {
                path = String.Empty;
            }

            m_ellipsisFolderBrowseButton.SelectedPath = path;
        }

        /// <summary>
        /// Forwards every raw text change, valid or not, as this control's own TextChanged.
        /// </summary>
        private void m_locationTextBox_TextChanged(object sender, EventArgs e)
        {
            OnTextChanged(System.EventArgs.Empty);
        }
        private void m_locationTextBox_ReadOnlyChanged(object sender, EventArgs e)
        {
            m_ellipsisFolderBrowseButton.Enabled = !m_locationTextBox.ReadOnly;
        }
        /// <summary>
        /// Sets the flag after the text is assigned, so UserEnteredText reports true for a browsed
        /// folder just as for typed input.
        /// </summary>
        private void m_ellipsisFolderBrowseButton_PathSelected(object sender, CySelectedEventArgs e)
        {
            m_locationTextBox.Text = e.Selected;

            m_locationTextBox.SetUserEnteredText(true);
        }

        /// <summary>
        /// Runs the same check as SilentIsValidLocation, but also posts a failure to the
        /// application's current message manager, together with the location and the error message.
        /// </summary>
        public static CyErr IsValidLocation(string location)
        {
            CyErr err = CyLocationTextBox.IsTextValid(location);
            if (err.IsNotOK)
            {
                CyPrjMgmtStatusMsgMgr.InvalidName(CyApp.CurrentMsgMgr, location, err.Message);
            }

            return err;
        }

        public static CyErr SilentIsValidLocation(string location)
        {
            CyErr err = CyLocationTextBox.IsTextValid(location);
            return err;
        }

        public bool UserEnteredText
        {
            get
            {
                return m_locationTextBox.UserEnteredText;
            }
        }

        public void ActionChangedUpdate(CyWkspAction action, CyPrjMgmtWrkspc currentWksp)
        {
            m_locationTextBox.ActionChangedUpdate(action, currentWksp);
        }

        public void OkClickedUpdate()
        {
            m_locationTextBox.OkClickedUpdate();
        }

        /// <summary>
        /// Reads and writes the inner box directly, so a set goes through the box's own change
        /// handling and whatever events it raises.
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

        /// <summary>
        /// The four handlers from the constructor are detached only on the disposing path, before
        /// the components container and the base class are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_locationTextBox.ReadOnlyChanged -= m_locationTextBox_ReadOnlyChanged;
                m_locationTextBox.TextChanged -= m_locationTextBox_TextChanged;
                m_locationTextBox.TextChangedAndIsValid -= m_locationTextBox_TextChangedAndIsValid;
                m_ellipsisFolderBrowseButton.Selected -= m_ellipsisFolderBrowseButton_PathSelected;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_locationTextBox = new CyLocationTextBox();
            this.m_ellipsisFolderBrowseButton = new NorleNo.Common.Base.Controls.CyEllipsisFolderBrowseButton();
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
        private System.ComponentModel.IContainer components;
        private CyLocationTextBox m_locationTextBox;
        private CyEllipsisFolderBrowseButton m_ellipsisFolderBrowseButton;
    }
}
