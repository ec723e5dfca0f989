using System;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    /// <summary>
    /// Show find/replace information window.
    /// </summary>
    public class CyFindReplaceInfoReporter: CyDialog
    {
        private System.ComponentModel.IContainer components;
        private CyFindReplaceReplaceAllInfo m_replaceInfo;
        private UserControl m_findInfo;

        public CyFindReplaceInfoReporter()
        {
			InitializeComponent();

            Text = System.Windows.Forms.Application.ProductName;

            // The help topic for search results is bound here, so every constructor overload gets
            // it through this().
            m_helpProvider = CyApp.GetCurrentApp().CreateHelpProvider(this, CyDocumentationPlugin.GetAppPlugin().Topics.FR_Results);
        }

        /// <summary>
        /// Show replacment information.
        /// </summary>
        /// <param name="Type">FindResult enum value</param>
        /// <param name="occurrences">how many places are replaced</param>
        public CyFindReplaceInfoReporter(CyAutoFwkFindResult Type, int occurrences): this() 
        {
            // Replace All Information
            if (Type == CyAutoFwkFindResult.AUTO_FWK_FIND_RESULT_SEARCH_COMPLETE)
            {
                // Only SEARCH_COMPLETE adds a panel; any other result type leaves the dialog with
                // no content.
                m_replaceInfo = new CyFindReplaceReplaceAllInfo(occurrences);

                Controls.Add(m_replaceInfo);
                m_replaceInfo.Dock = DockStyle.Fill;
            }
        }

        /// <summary>
        /// Show find and replce necessary information
        /// </summary>
        /// <param name="Type">FindResult enum value</param>
        /// <param name="failedSearchText">failed search text</param>
        public CyFindReplaceInfoReporter(CyAutoFwkFindResult Type, string failedSearchText): this()
        {
            // An empty search text falls through to the "no more occurrences" panel, as does any
            // result type not tested here.
            if (Type == CyAutoFwkFindResult.AUTO_FWK_FIND_RESULT_TEXT_NOT_FOUND && failedSearchText != string.Empty)
            {
                m_findInfo = new CyFindReplaceInfoTextNotFound(failedSearchText);
            }
            else if (Type == CyAutoFwkFindResult.AUTO_FWK_FIND_RESULT_SEARCH_PATH_NOT_REACHED)
            {
                m_findInfo = new CyFindReplaceInfoSPReached();
            }
            else
            {
                m_findInfo = new CyFindReplaceInfoNoMoreOccurences();
            }

            // Docked to fill, so the dialog's AutoSize follows the chosen information panel.
            Controls.Add(m_findInfo);
            m_findInfo.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region designer generated code
        /// <summary>
        /// Method for Designer support - do not modify the contents of this method 
        /// with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CyFindReplaceInfoReporter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(437, 171);
            this.Name = "CyFindReplaceInfoReporter";
            this.ShowInTaskbar = false;
            this.Text = "Product Name";
            this.ResumeLayout(false);

        }
        #endregion designer generated code

        #region Event Handlers
            /// <summary>
            /// Capture escape key to close CyFindReplaceInfoReporter
            /// </summary>
            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                // Escape closes the dialog; the key is still passed to the base handler
                // afterwards.
                switch (keyData)
                {
                    case Keys.Escape:
                        this.Close();
                        break;
                }

                return base.ProcessCmdKey(ref msg, keyData);
            }
        #endregion
    }
}
