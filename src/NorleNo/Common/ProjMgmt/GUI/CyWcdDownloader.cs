/*
 * Shows a modal progress dialog for a CyDownloader run. The constructor sizes the bar from the
 * downloader's file count and subscribes to its per-file progress, per-file completion and
 * all-done events, and OnLoad then starts the download. Each handler re-posts itself to the
 * application's UI thread before it touches controls or state. Per-file errors are collected as
 * they arrive and later joined with any overall error into one report, which decides between Abort
 * and OK before the dialog closes. Cancel stops the downloader and closes with Cancel, and Dispose
 * removes every subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyWcdDownloader : CyDialog
    {
        /// <summary>
        /// Each file owns a fixed block of ticks on the bar, so overall progress is the blocks of
        /// the finished files plus a fraction of the current file's block.
        /// </summary>
        private const int PROGRESS_TICKS_PER_FILE = 100;
        /// <summary>
        /// Holds a message and URL pair for each failed file, kept until all files are done and
        /// reported together.
        /// </summary>
        private readonly List<Tuple<string, string>> m_errorMsgs = new List<Tuple<string, string>>(); 

        private readonly CyDownloader m_downloader;
        /// <summary>
        /// Incremented only on the UI thread as each file completes. It serves as the tick offset
        /// and, plus one, as the file number shown.
        /// </summary>
        private int m_filesDownloaded = 0;
        private int m_toDownloadUrlCount;
        

        public CyWcdDownloader(CyDownloader downloader)
        {
            InitializeComponent();
            m_downloader = downloader;
            m_cancelBtn.Visible = true;
            
            if (downloader.DownloadItem != null)
            {
                m_label.Text = "Downloading " + downloader.DownloadItem + " and required dependencies";
            }

            m_toDownloadUrlCount = m_downloader.TotalFilesToDownload;
            // For example, 3 files give a maximum of 300 ticks.
            m_progressBar.Maximum = m_toDownloadUrlCount * PROGRESS_TICKS_PER_FILE;
            m_progressBar.Minimum = 0;

            // Handlers are attached here, before OnLoad starts the download, so no early event is
            // missed.
            m_downloader.FileProgressChanged += downloader_DownloadProgressChangedHandler;
            m_downloader.FileDone += downloader_OneFileDownloadCompletedHandler;
            m_downloader.AllFilesDone += downloader_AllFilesDone;
            m_cancelBtn.Click += cancelBtn_Clicked;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            m_downloader.StartDownload();
        }
        private void downloader_DownloadProgressChangedHandler(Object sender, CyDownloaderEventArgs e)
        {
            if (CyApp.Current.InvokeRequired)
            {
                CyApp.Current.BeginInvoke(new Action<Object, CyDownloaderEventArgs>(downloader_DownloadProgressChangedHandler), sender, e);
                return;
            }

            m_labelParcelCount.Text = "Downloading " + (m_filesDownloaded + 1) + " of " + m_toDownloadUrlCount;
            // Example: with 3 files, the second file (one already done) at 40 percent gives 100 +
            // 40 = 140 of 300.
            var value = (int)(PROGRESS_TICKS_PER_FILE * m_filesDownloaded + PROGRESS_TICKS_PER_FILE * e.ProgressPercentage / 100.0);
            // Clamped so that a percentage over 100 cannot push Value past Maximum, which
            // ProgressBar rejects with an exception.
            m_progressBar.Value = Math.Min(m_progressBar.Maximum, value);
        }

        private void downloader_OneFileDownloadCompletedHandler(Object sender, CyDownloaderEventArgs args)
        {
            // Re-posted to the UI thread so the count and error list are only touched there; later
            // progress events read this count to pick the file number and tick offset.
            if (CyApp.Current.InvokeRequired)
            {
                CyApp.Current.BeginInvoke(new Action<Object, CyDownloaderEventArgs>(downloader_OneFileDownloadCompletedHandler), sender, args);
                return;
            }

            m_filesDownloaded++;

            if (args.Error != null)
            {
                // Kept for the final report and also written to the message log right away.
                m_errorMsgs.Add(Tuple.Create(args.Error.Message, args.Url.ToString()));
                CyApp.GetCurrentApp().MessageManager.WriteLine(string.Format("Error: {0}, URL: {1}", args.Error.Message, args.Url.ToString()));
            }
        }

        private void downloader_AllFilesDone(Object sender, CyDownloaderAllFilesDoneEventArgs e)
        {
            if (CyApp.Current.InvokeRequired)
            {
                CyApp.Current.BeginInvoke(new Action<Object, CyDownloaderAllFilesDoneEventArgs>(downloader_AllFilesDone), sender, e);
                return;
            }

            m_labelParcelCount.Text = "completed.";
            m_progressBar.Value = m_progressBar.Maximum;
            StringBuilder sb = new StringBuilder();
            if (m_errorMsgs.Count > 0)
            {
                foreach (Tuple<string, string> item in m_errorMsgs)
                {
                    sb.AppendLine(string.Empty);
                    sb.AppendLine(string.Format("Error: {0}, URL: {1}", item.Item1, item.Item2));
                }
            }
            string msg;
            // e.Error reports a failure of the whole run, separate from the per-file errors
            // gathered above.
            if (e.Error.IsNotOk)
            {
                msg = string.Format("An unexpected error occurred during the download process: {0}", e.Error.Message);
                sb.AppendLine(msg);
                CyApp.GetCurrentApp().MessageManager.WriteLine(msg);
            }
            // Any text in the builder, from a per-file error or the overall error, makes the
            // result Abort; a run with no errors ends OK.
            DialogResult = sb.Length > 0 ? DialogResult.Abort : DialogResult.OK;
            if (sb.Length > 0)
            {
                Db.DeviceDb.ddb.CouldNotDownloadFile(CyApp.GetCurrentApp().MessageManager, sb.ToString());
            }
            Close();
        }

        /// <summary>
        /// Detaches every handler attached in the constructor, so the downloader stops calling into
        /// this dialog once it is disposed.
        /// </summary>
        private void PerformDispose()
        {
            m_downloader.FileProgressChanged -= downloader_DownloadProgressChangedHandler;
            m_downloader.FileDone -= downloader_OneFileDownloadCompletedHandler;
            m_downloader.AllFilesDone -= downloader_AllFilesDone;
            m_cancelBtn.Click -= cancelBtn_Clicked;
        }
        
        private void cancelBtn_Clicked(Object sender, EventArgs e)
        {
            m_downloader.Cancel();
            DialogResult = DialogResult.Cancel;
            Close();
        }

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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.cyUserControl1 = new NorleNo.Common.Base.Controls.CyUserControl();
            this.m_progressBar = new System.Windows.Forms.ProgressBar();
            this.m_cancelBtn = new NorleNo.Common.Base.Controls.CyButton();
            this.m_labelParcelCount = new System.Windows.Forms.Label();
            this.m_label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cyUserControl1
            // 
            this.cyUserControl1.HelpProvider = null;
            this.cyUserControl1.Location = new System.Drawing.Point(0, 0);
            this.cyUserControl1.Name = "cyUserControl1";
            this.cyUserControl1.Size = new System.Drawing.Size(150, 150);
            this.cyUserControl1.TabIndex = 0;
            // 
            // m_progressBar
            // 
            this.m_progressBar.Location = new System.Drawing.Point(15, 97);
            this.m_progressBar.Name = "m_progressBar";
            this.m_progressBar.Size = new System.Drawing.Size(386, 23);
            this.m_progressBar.TabIndex = 0;
            // 
            // m_cancelBtn
            // 
            this.m_cancelBtn.AutoSize = true;
            this.m_cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cancelBtn.Location = new System.Drawing.Point(301, 136);
            this.m_cancelBtn.Name = "m_cancelBtn";
            this.m_cancelBtn.Size = new System.Drawing.Size(100, 28);
            this.m_cancelBtn.TabIndex = 1;
            this.m_cancelBtn.Text = "Cancel";
            this.m_cancelBtn.UseVisualStyleBackColor = true;
            // 
            // m_labelParcelCount
            // 
            this.m_labelParcelCount.AutoSize = true;
            this.m_labelParcelCount.Location = new System.Drawing.Point(12, 52);
            this.m_labelParcelCount.Name = "m_labelParcelCount";
            this.m_labelParcelCount.Size = new System.Drawing.Size(89, 17);
            this.m_labelParcelCount.TabIndex = 4;
            this.m_labelParcelCount.Text = "Downloading";
            // 
            // m_label
            // 
            this.m_label.AutoSize = true;
            this.m_label.Location = new System.Drawing.Point(12, 20);
            this.m_label.Name = "m_label";
            this.m_label.Size = new System.Drawing.Size(325, 17);
            this.m_label.TabIndex = 5;
            this.m_label.Text = "Downloading new files and required dependencies";
            // 
            // Downloader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.ClientSize = new System.Drawing.Size(413, 182);
            this.Controls.Add(this.m_label);
            this.Controls.Add(this.m_labelParcelCount);
            this.Controls.Add(this.m_cancelBtn);
            this.Controls.Add(this.m_progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "Downloader";
            this.Text = "Downloader";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label m_label;
        private System.Windows.Forms.ProgressBar m_progressBar;
        private CyButton m_cancelBtn;
        private System.Windows.Forms.Label m_labelParcelCount;
        private NorleNo.Common.Base.Controls.CyUserControl cyUserControl1;

        
    }
}
