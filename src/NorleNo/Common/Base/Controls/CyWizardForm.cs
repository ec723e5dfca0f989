/*
 * Shows wizard pages one at a time inside a dialog with Back, Next, Finish and Cancel buttons.
 * OnControlAdded collects each page as it is added, hides it and sizes it above the separator, and
 * OnLoad then shows the first page. Back and Next ask the current page where to go: an empty
 * string means the adjacent page, null means stay, and any other string names a page.
 * ActivateWizardPage lets both the old and the new page refuse the switch. m_pageIndex is the
 * shared state and stays -1 until a page exists; pages must be added after the base constructor,
 * because sizing reads the separator.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Dialog that shows its CyWizardPage children one at a time. Pages join in the order they are
    /// added as controls.
    /// </summary>
    public class CyWizardForm : CyDialog
    {
        /// <summary>
        /// A page's back or next handler returns this to move to the adjacent page.
        /// </summary>
        public const string NextPage = "";
        /// <summary>
        /// A handler returns this to stay on the current page. Any other string is taken as the
        /// Name of the page to show.
        /// </summary>
        public const string NoPageChange = null;

        public CyWizardForm()
        {
            // The list must exist before InitializeComponent adds controls, since each added
            // control passes through OnControlAdded.
            m_pages = new List<CyWizardPage>();
            // -1 means no page has been added yet.
            m_pageIndex = -1;

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// These setters are write-only; each one only enables or disables its button.
        /// </summary>
        public bool ButtonBack
        {
            set { m_backButton.Enabled = value; }
        }

        public bool ButtonNext
        {
            set { m_nextButton.Enabled = value; }
        }

        public bool ButtonFinish
        {
            set { m_finishButton.Enabled = value; }
        }

        public bool ButtonCancel
        {
            set { m_cancelButton.Enabled = value; }
        }

        public string FormTitle
        {
            set
            {
                Text = value;
            }
        }

        /// <summary>
        /// Either page can veto the switch: the current one through OnKillActive, the new one
        /// through OnSetActive. The index and visibility change only after both agree.
        /// </summary>
        private void ActivateWizardPage(int newPageIndex)
        {
            CyWizardPage currentPage = null;
            if (m_pageIndex != -1)
            {
                currentPage = m_pages[m_pageIndex];
                // If the new page then refuses in OnSetActive, the current page has already run
                // OnKillActive but stays shown.
                if (!currentPage.OnKillActive())
                {
                    return;
                }
            }

            CyWizardPage newPage = m_pages[newPageIndex];
            if (!newPage.OnSetActive())
            {
                return;
            }

            m_pageIndex = newPageIndex;
            if (currentPage != null)
            {
                currentPage.Visible = false;
            }
            newPage.Visible = true;
            newPage.Focus();
        }

        private void OnClickBack(object sender, EventArgs e)
        {
            if (m_pageIndex != -1)
            {
                string newPageName = m_pages[m_pageIndex].OnWizardBack();
                // A switch on a string matches a null value against case null, so a null return
                // lands on NoPageChange rather than on default.
                switch (newPageName)
                {
                    case NextPage:
                        // On the first page, NextPage leaves everything unchanged.
                        if (m_pageIndex - 1 >= 0)
                        {
                            ActivateWizardPage(m_pageIndex - 1);
                        }
                        break;
                    case NoPageChange:
                        {
                            break;
                        }
                    default:
                        // A name that matches no page leaves the current page shown.
                        foreach (CyWizardPage pageItem in m_pages)
                        {
                            // Names are compared with ==, which is case-sensitive. If two pages
                            // share a name, each one is activated in turn, so the last one that
                            // accepts ends up shown.
                            if (pageItem.Name == newPageName)
                            {
                                ActivateWizardPage(m_pages.IndexOf(pageItem));
                            }
                        }
                        break;
                }
            }
        }

        private void OnClickCancel(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void OnClickFinish(object sender, EventArgs e)
        {
            // With no page added, Finish does nothing.
            if (m_pageIndex != -1)
            {
                CyWizardPage currentPage = m_pages[m_pageIndex];
                // OnKillActive runs only if OnWizardFinish approved. The dialog closes with OK
                // only if both approve.
                if (currentPage.OnWizardFinish() && currentPage.OnKillActive())
                    DialogResult = DialogResult.OK;
            }
        }

        private void OnClickNext(object sender, EventArgs e)
        {
            if (m_pageIndex != -1)
            {
                string newPageName = m_pages[m_pageIndex].OnWizardNext();
                switch (newPageName)
                {
                    case NextPage:
                        // On the last page, NextPage leaves everything unchanged.
                        if (m_pageIndex + 1 < m_pages.Count)
                        {
                            ActivateWizardPage(m_pageIndex + 1);
                        }
                        break;
                    case NoPageChange:
                        {
                            break;
                        }
                    default:
                        foreach (CyWizardPage pageItem in m_pages)
                        {
                            if (pageItem.Name == newPageName)
                            {
                                ActivateWizardPage(m_pages.IndexOf(pageItem));
                            }
                        }
                        break;
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // With no pages, m_pageIndex stays -1, and Back, Next and Finish then do nothing.
            if (m_pages.Count > 0)
            {
                // No page has been shown yet, so there is no page to leave.
                m_pageIndex = -1;
                // Without this reset, the 0 stored by OnControlAdded would make ActivateWizardPage
                // ask page 0 to leave before it had ever been shown.
                ActivateWizardPage(0);
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);

            CyWizardPage page = e.Control as CyWizardPage;
            if (page != null)
            {
                // A page stays hidden until ActivateWizardPage shows it.
                page.Visible = false;
                page.Location = new Point(0, 0);
                // Pages fill the full width and the height above the separator, so they stay clear
                // of the buttons. With the separator at Y 372, a page is 372 high.
                page.Size = new Size(this.Width, m_seperator.Location.Y);
                m_pages.Add(page);
                // The first page added becomes current, and OnLoad then activates it.
                if (m_pageIndex == -1)
                {
                    m_pageIndex = 0;
                }
            }
        }
        #region Windows Forms Controls

        /// <summary>
        /// The separator's Y position sets the height of every page.
        /// </summary>
        private GroupBox m_seperator;
        protected CyButton m_backButton;
        protected CyButton m_nextButton;
        protected CyButton m_finishButton;
        protected CyButton m_cancelButton;

        /// <summary>
        /// Controls.Add here also runs OnControlAdded for the buttons and the separator. They are
        /// not CyWizardPage, so they are not taken as pages.
        /// </summary>
        private void InitializeComponent()
        {
            m_seperator = new GroupBox();
            m_backButton = new CyButton();
            m_nextButton = new CyButton();
            m_finishButton = new CyButton();
            m_cancelButton = new CyButton();
            SuspendLayout();
            // 
            // m_seperator
            // 
            m_seperator.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            m_seperator.Location = new Point(-2,  372);
            m_seperator.Name = "m_seperator";
            m_seperator.Size = new Size(636, 2);
            m_seperator.TabIndex = 0;
            m_seperator.TabStop = false;
            // 
            // m_backButton
            // 
            m_backButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            m_backButton.AutoSize = true;
            m_backButton.FlatStyle = FlatStyle.System;
            m_backButton.Location = new Point(302, 394);
            m_backButton.Name = "m_backButton";
            m_backButton.Size = new Size(75, 26);
            m_backButton.TabIndex = 1;
            m_backButton.Text = "< &Back";
            m_backButton.UseVisualStyleBackColor = true;
            m_backButton.Click += new EventHandler(OnClickBack);
            // 
            // m_nextButton
            // 
            m_nextButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            m_nextButton.AutoSize = true;
            m_nextButton.FlatStyle = FlatStyle.System;
            m_nextButton.Location = new Point(383, 394);
            m_nextButton.Name = "m_nextButton";
            m_nextButton.Size = new Size(75, 26);
            m_nextButton.TabIndex = 2;
            m_nextButton.Text = "&Next >";
            m_nextButton.UseVisualStyleBackColor = true;
            m_nextButton.Click += new EventHandler(OnClickNext);
            // 
            // m_finishButton
            // 
            m_finishButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            m_finishButton.AutoSize = true;
            m_finishButton.FlatStyle = FlatStyle.System;
            m_finishButton.Location = new Point(464, 394);
            m_finishButton.Name = "m_finishButton";
            m_finishButton.Size = new Size(75, 26);
            m_finishButton.TabIndex = 3;
            m_finishButton.Text = "&Finish";
            m_finishButton.UseVisualStyleBackColor = true;
            m_finishButton.Click += new EventHandler(OnClickFinish);
            // 
            // m_cancelButton
            // 
            m_cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            m_cancelButton.AutoSize = true;
            m_cancelButton.DialogResult = DialogResult.Cancel;
            m_cancelButton.FlatStyle = FlatStyle.System;
            m_cancelButton.Location = new Point(545, 393);
            m_cancelButton.Name = "m_cancelButton";
            m_cancelButton.Size = new Size(75, 26);
            m_cancelButton.TabIndex = 4;
            m_cancelButton.Text = "&Cancel";
            m_cancelButton.UseVisualStyleBackColor = true;
            m_cancelButton.Click += new EventHandler(OnClickCancel);
            // 
            // CyWizardForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(632, 440);
            Controls.Add(m_cancelButton);
            Controls.Add(m_finishButton);
            Controls.Add(m_nextButton);
            Controls.Add(m_backButton);
            Controls.Add(m_seperator);
            Name = "CyWizardForm";
            Text = "CyWizard Form Template";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion // Windows Forms Controls

        /// <summary>
        /// Pages are kept in the order they were added, and m_pageIndex is the index of the shown
        /// page, or -1.
        /// </summary>
        private List<CyWizardPage> m_pages;
        private int m_pageIndex;
    }
}
