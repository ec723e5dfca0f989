/*
 * Runs the IDE export in the background and shows its progress and outcome as the final page of
 * the export wizard. OnPageEntering adds or removes the open-in-uVision checkbox for the chosen
 * IDE. OnPageEnter lists one table row per export action, then queues
 * CyIDEExportManager.PerformExport on the thread pool with three callbacks. ActionFinished marks
 * each row, and ExportComplete adds a summary row, saves the exported path and sets which options
 * show. The callbacks re-post themselves to the UI thread through CyApp before touching controls,
 * and OnFinish acts on whichever options the user left checked.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ActiproSoftware.Wizard;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;


namespace NorleNo.Common.ProjMgmt.IDE
{
    /// <summary>
    /// Final wizard page: only Finish is shown, and it triggers OnFinish's follow-up actions.
    /// </summary>
    internal class CyIDEResultsPage : WizardPage, ICyIDEWizardPage
    {
        private IContainer components = null;
        /// <summary>
        /// Single-column, read-only list of action titles. Row i belongs to action i as passed to
        /// ActionFinished, so its row order is relied on.
        /// </summary>
        private CyTableView<CyTableViewNoSelect> m_resultsControl = null;

        /// <summary>
        /// Indices into the table's image list, assigned once in the constructor and used by
        /// ActionFinished to mark rows.
        /// </summary>
        private readonly Int32 m_errorImageIndex;
        private readonly Int32 m_doneImageIndex;

        /// <summary>
        /// Set true when OnPageEnter starts the export and cleared at the end of ExportComplete on
        /// the UI thread.
        /// </summary>
        private bool m_busy;
        /// <summary>
        /// Path copied by the clipboard button. ExportComplete sets it to null for EWA and uVision,
        /// so the button then does nothing.
        /// </summary>
        private String m_projPath;
        /// <summary>
        /// Set by ExportComplete. OnFinish reads its SelectedDevice to choose the Makefile help
        /// topic, so it must be set before Finish is used.
        /// </summary>
        private CyPrjMgmtProjectPrivoNoExe m_proj;

        public Boolean Busy
        {
            get { return m_busy; }
        }

        public CyIDEResultsPage()
        {
            InitializeComponent();
            
            // Both labels start with the uVision product name. ExportComplete later rewrites the
            // help label for the actual IDE.
            m_openInUVisionCheckBox.Text = String.Format(CyPrjMgmtResource.OpenInIDECheckboxText, CyIDEExportManager.UVisionProductName);
            m_openHelpDoc.Text = String.Format(CyPrjMgmtResource.OpenIDEExportDocsCheckboxText, CyIDEExportManager.UVisionProductName);
            
            // Back, Cancel and Next are hidden, leaving Finish as the only way off the page.
            IsInteriorPage = false;
            BackButtonVisible = false;
            CancelButtonVisible = false;
            NextButtonVisible = false;
            FinishButtonVisible = true;
            FinishButtonEnabled = WizardButtonEnabledDefault.True;

            m_resultsControl = new CyTableView<CyTableViewNoSelect>();
            m_resultsControl.Dock = DockStyle.Fill;

            // Headers and tree lines are hidden so the table reads as a plain list of steps.
            m_resultsControl.RowHeadersVisible = false;
            m_resultsControl.ColumnHeadersVisible = false;
            m_resultsControl.ShowLines = false;
            m_resultsControl.ShowPlusMinus = false;
            m_resultsControl.ShowRootLine = false;
            m_resultsControl.ShowRootPlusMinus = false;
            
            m_resultsControl.BackColor = SystemColors.Control;

            m_resultsControl.DefaultCellStyle.BorderStyle = ButtonBorderStyle.None;
            m_resultsControl.DefaultCellStyle.BackColor = SystemColors.Control;
            m_resultsControl.DefaultCellStyle.LineWrap = true;
            
            // Vetoes every selection change. PerformDispose detaches it again.
            m_resultsControl.CurrentCellChanging += m_resultsControl_CurrentCellChanging;

            m_resultsControl.RowSizeMode = CyTableViewSizeMode.Fill;

            // The two images are added in this order, and the returned indices are kept for
            // ActionFinished.
            m_errorImageIndex = m_resultsControl.Images.AddImage(CyPrjMgmtResource.ErrorXImage);
            m_doneImageIndex = m_resultsControl.Images.AddImage(CyPrjMgmtResource.CheckMarkImage);

            CyTableViewColumn column = new CyTableViewColumn();
            column.SizeMode = CyTableViewSizeMode.Fill;
            column.Readonly = true;
            
            m_resultsControl.Columns.Add(column);

            // Row 0 of the layout is the 100% percent row, so the results table takes all space
            // the option controls leave.
            m_tableLayoutPanel.Controls.Add(m_resultsControl, 0, 0);
        }

        /// <summary>
        /// Called from Dispose when disposing, to undo the subscription made in the constructor.
        /// </summary>
        private void PerformDispose()
        {
            m_resultsControl.CurrentCellChanging -= m_resultsControl_CurrentCellChanging;
        }

        private void m_resultsControl_CurrentCellChanging(object sender, CyTableViewCancelableEventArgs e)
        {
            // cancel all cell selection changes so that the user cannot change the selection
            e.Cancel = true;
        }

        /// <summary>
        /// Stores data for ExportComplete's success path, then makes sure the uVision checkbox is
        /// in layout row 2 only for the uVision targets. A removed checkbox is re-added when the
        /// user returns with a uVision target. IDE values not listed leave the layout as it is.
        /// </summary>
        void ICyIDEWizardPage.OnPageEntering(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
            Data = data;

            // Adjust checkboxes depending on the IDE
            switch(Data.IDE)
            {
                case CyIDE.uVision:
                {
                    if (!(m_tableLayoutPanel.Controls.Contains(m_openInUVisionCheckBox)))
                    {
                        m_tableLayoutPanel.Controls.Add(m_openInUVisionCheckBox, 0, 2);
                    }
                    break;
                }
                case CyIDE.uVisionSoftwarePack:
                {
                    // For software packs, the checkbox starts in the same state as the wizard's
                    // install-pack choice.
                    m_openInUVisionCheckBox.Checked = Data.InstallPackChecked;
                    if (!(m_tableLayoutPanel.Controls.Contains(m_openInUVisionCheckBox)))
                    {
                        m_tableLayoutPanel.Controls.Add(m_openInUVisionCheckBox, 0, 2);
                    }
                    break;
                }
                case CyIDE.Eclipse:
                case CyIDE.EWA:
                case CyIDE.Makefile:
                {
                    if (m_tableLayoutPanel.Controls.Contains(m_openInUVisionCheckBox))
                    { 
                        m_tableLayoutPanel.Controls.Remove(m_openInUVisionCheckBox);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Set in OnPageEntering. ExportComplete's success branch switches on Data.IDE, while its
        /// failure branch uses its own data argument.
        /// </summary>
        private CyIDEData Data { get; set; }

        void ICyIDEWizardPage.OnPageEnter(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
            // Finish is forced to True while the export runs and is set back to Default when
            // ExportComplete finishes.
            FinishButtonEnabled = WizardButtonEnabledDefault.True;

            m_busy = true;

            // Rows.Clear drops rows from an earlier visit, so row indices restart at 0 and match
            // the action numbers of this run. Bounds updates are paused while the rows are
            // rebuilt.
            m_resultsControl.SuspendBoundsUpdates();
            m_resultsControl.Rows.Clear();

            // Adds one row per action, in the order GetActions returns them. ActionFinished
            // indexes rows by action number, so the order must match the one the export reports.
            foreach (ICyIDEAction action in CyIDEExportManager.GetActions(proj, data))
            {
                CyTableViewRow row = new CyTableViewRow(new CyTableViewCell[] { new CyTableViewTextCell(false, action.Title) });
                m_resultsControl.Rows.Add(row);
            }

            m_resultsControl.ResumeBoundsUpdates();

            // Bundles the project, the wizard data and the three callbacks that PerformExport
            // reports through.
            CyExportData exportData = new CyExportData(proj, data, ActionStarting, ActionFinished, ExportComplete);
            try
            {
                // The export runs on a pool thread, so every callback may arrive off the UI
                // thread. If queuing throws, ExportComplete is called at once with the error,
                // which still clears m_busy and shows a failure row.
                ThreadPool.QueueUserWorkItem(CyIDEExportManager.PerformExport, exportData);
            }
            catch (Exception ex)
            {
                ExportComplete(proj, data, new CyErr(ex));
            }
        }

        /// <summary>
        /// When reached from the worker, this posts itself to the UI thread and returns; the
        /// second, UI-thread call does the work. On success it records the export path, picks
        /// per-IDE labels and visibility, and deletes leftover undo scripts. On failure it appends
        /// the error message.
        /// </summary>
        private void ExportComplete(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data, CyErr err)
        {
            // Call via the hosting windows --> UI thread.
            CyApp app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                // BeginInvoke does not wait, so m_proj is set here as well, before the posted call
                // runs. The return keeps the worker thread from touching any control.
                app.BeginInvoke(new CyIDEExportManager.CyIDEExportCompleteCallback(ExportComplete), new object[] { proj, data, err });
                m_proj = proj;
                return;
            }

            if (err.IsOk)
            {
                WellaTo.LogAchievement(CyAchievement.CompletedAnExport);
                // The summary row gets 20 px of top padding to set it apart from the action rows
                // above.
                CyTableViewRow row = new CyTableViewRow(new CyTableViewCell[] { new CyTableViewTextCell(false, "The export has successfully completed.") });
                row.DefaultCellStyle = new CyTableViewStyle();
                row.DefaultCellStyle.Padding = new Padding(0, 20, 0, 0);
                m_resultsControl.Rows.Add(row);

                // Save the path for future exports
                CyIDEPrjUserSettings userSettings = (CyIDEPrjUserSettings)proj.GetCustomData(typeof(CyIDEPrjUserSettings).GUID);
                if (userSettings == null)
                {
                    userSettings = new CyIDEPrjUserSettings();
                }

                // The last exported path is stored only when AppPrjPath is non-empty. It is
                // converted by CreatePersistent against the project directory, then re-registered
                // under the same GUID.
                if (!string.IsNullOrEmpty(data.AppPrjPath))
                {
                    CyPathUtil pathUtil = NorleNo.Common.Base.CyApp.GetCurrentApp().PathUtil;
                    userSettings.LastExportedPath = pathUtil.CreatePersistent(data.AppPrjPath, proj.VirtualDirectoryName); 
                    proj.RegisterCustomData(userSettings.GetType().GUID, userSettings);
                }

                m_openHelpDoc.Visible = true;
                // Only Eclipse shows the clipboard button, yet Software Pack and Makefile also set
                // m_projPath. The uVision checkbox is hidden for merge exports and shown for packs
                // only when install was chosen.
                switch (Data.IDE)
                {
                    case CyIDE.Eclipse:
                        m_openHelpDoc.Text = String.Format(CyPrjMgmtResource.OpenIDEExportDocsCheckboxText, CyPrjMgmtResource.EclipseProductName);
                        m_openInUVisionCheckBox.Visible = false;
                        m_clipboardButton.Visible = true;
                        m_projPath = proj.VirtualDirectoryName;
                        break;
                    case CyIDE.EWA:
                        m_openHelpDoc.Text = String.Format(CyPrjMgmtResource.OpenIDEExportDocsCheckboxText, CyPrjMgmtResource.IARProductName);
                        m_openInUVisionCheckBox.Visible = false;
                        m_clipboardButton.Visible = false;
                        m_projPath = null;
                        break;
                    case CyIDE.uVision:
                        m_openHelpDoc.Text = String.Format(CyPrjMgmtResource.OpenIDEExportDocsCheckboxText, CyIDEExportManager.UVisionProductName);
                        m_openInUVisionCheckBox.Visible = !data.IsMerge;
                        m_clipboardButton.Visible = false;
                        m_projPath = null;
                        break;
                    case CyIDE.uVisionSoftwarePack:
                        m_openHelpDoc.Text = String.Format(CyPrjMgmtResource.OpenIDEExportDocsCheckboxText, CyPrjMgmtResource.SoftwarePackProductName);
                        m_openInUVisionCheckBox.Visible = data.InstallPackChecked;
                        m_clipboardButton.Visible = false;
                        m_projPath = proj.VirtualDirectoryName;
                        break;
                    case CyIDE.Makefile:
                        m_openHelpDoc.Text = String.Format(CyPrjMgmtResource.OpenIDEExportDocsCheckboxText, CyPrjMgmtResource.MakefileProductName);
                        m_openInUVisionCheckBox.Visible = false;
                        m_clipboardButton.Visible = false;
                        m_projPath = proj.VirtualDirectoryName;
                        break;
                }

                // Remove undo files (if exist)
                CyFile.DeleteIfExists(Path.Combine(proj.VirtualDirectoryName, "Export", "prebuild.sh-undo"));
                // Deleting missing files is allowed, so these run whether or not the export
                // created undo copies.
                CyFile.DeleteIfExists(Path.Combine(proj.VirtualDirectoryName, "Export", "prebuild.bat-undo"));
                CyFile.DeleteIfExists(Path.Combine(proj.VirtualDirectoryName, "Export", "postbuild.sh-undo"));
                CyFile.DeleteIfExists(Path.Combine(proj.VirtualDirectoryName, "Export", "postbuild.bat-undo"));
            }
            else
            {
                // The failure row shows err.Message after a fixed prefix. Controls not changed
                // here keep the visibility they had before.
                CyTableViewRow row = new CyTableViewRow(new CyTableViewCell[] { new CyTableViewTextCell(false, String.Format("The export has failed. {0}", err.Message)) });
                row.DefaultCellStyle = new CyTableViewStyle();
                row.DefaultCellStyle.Padding = new Padding(0, 20, 0, 0);
                m_resultsControl.Rows.Add(row);
                switch (data.IDE)
                {
                    case CyIDE.Eclipse:
                        m_openHelpDoc.Text = String.Format(CyPrjMgmtResource.OpenIDEExportDocsCheckboxText, CyPrjMgmtResource.EclipseProductName);
                        break;
                    case CyIDE.EWA:
                        m_openHelpDoc.Text = String.Format(CyPrjMgmtResource.OpenIDEExportDocsCheckboxText, CyPrjMgmtResource.IARProductName);
                        break;
                    case CyIDE.uVision:
                        m_openHelpDoc.Text = String.Format(CyPrjMgmtResource.OpenIDEExportDocsCheckboxText, CyIDEExportManager.UVisionProductName);
                        break;
                    case CyIDE.uVisionSoftwarePack:
                        m_openHelpDoc.Text = String.Format(CyPrjMgmtResource.OpenIDEExportDocsCheckboxText, CyPrjMgmtResource.SoftwarePackProductName);
                        break;
                    case CyIDE.Makefile:
                        m_openHelpDoc.Text = String.Format(CyPrjMgmtResource.OpenIDEExportDocsCheckboxText, CyPrjMgmtResource.MakefileProductName);
                        // Only a failed Makefile export hides the containing-folder option, so
                        // OnFinish will not reveal the folder.
                        m_openContainingFolder.Visible = false;
                        break;
                }
                m_openHelpDoc.Visible = true;
            }

            // Both branches end here, so the page leaves the busy state and Finish returns to
            // Default whether the export passed or failed.
            m_busy = false;
            FinishButtonEnabled = WizardButtonEnabledDefault.Default;

            m_proj = proj;
        }

        /// <summary>
        /// Nothing is needed at start, because every row was already added in OnPageEnter.
        /// </summary>
        private void ActionStarting(Int32 actionNum)
        {
        }

        private void ActionFinished(Int32 actionNum, CyErr err)
        {
            // Call via the hosting windows --> UI thread.
            CyApp app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                app.BeginInvoke(new CyIDEExportManager.CyIDEActionFinishedCallback(ActionFinished), new object[] { actionNum, err });
                return;
            }

            // actionNum is used as a zero-based row index. For example, action 2 finishing with an
            // error puts the error image on the third row.
            m_resultsControl.Rows[actionNum].ImageIndex = (err.IsOk) ? m_doneImageIndex : m_errorImageIndex;
        }

        /// <summary>
        /// Works out the path to open and the uVision help topic per IDE, then runs each checked
        /// option in turn. A failed export still allows these actions, except where ExportComplete
        /// hid the control.
        /// </summary>
        void ICyIDEWizardPage.OnFinish(CyIDEData data)
        {
            String openPath = String.Empty;
            String openHelpDir = String.Empty;

            switch(data.IDE)
            {
                case CyIDE.uVision:
                    if (data.IsLegacyExport)
                    {
                        // A legacy uVision export opens the app project when merging and the
                        // workspace otherwise.
                        openPath = (data.IsMerge) ? data.AppPrjPath : data.WksPath;
                        openHelpDir = @"export/privono3/Opening_PrivoNo_3_Projects_in_uVision_IDE.htm";
                    }
                    else
                    {
                        openPath = data.AppPrjPath;
                        openHelpDir = @"export/privono4-privono5lp/opening_privono4-privono5lp_projects_in_uvision.htm";
                    }
                    break;
                case CyIDE.uVisionSoftwarePack:
                    openPath = data.AppPrjPath;
                    openHelpDir = @"export/privono4-privono5lp/Opening_Projects_in_uVision_5_IDE.htm";
                    break;
                case CyIDE.Eclipse:
                case CyIDE.EWA:
                case CyIDE.Makefile:
                    openPath = data.AppPrjPath;
                    break;
                // Any other IDE leaves openPath empty.
                default:
                    break;
            }

            // The checkbox is only honoured while visible, which a failed Makefile export turns
            // off.
            if (m_openContainingFolder.Visible && m_openContainingFolder.Checked)
            {
                CyWinShell.RevealInWindowsExplorer(openPath);
            }
            
            // Visible only after a successful uVision export that is not a merge, or a pack export
            // with install chosen.
            if ((m_openInUVisionCheckBox.Visible) && (m_openInUVisionCheckBox.Checked))
            {
                CyWinShell.OpenFileInExternalApp(openPath, null);
            }

            // Only the checked state is read. ExportComplete makes the help box visible on both
            // success and failure, and it starts out checked.
            if (m_openHelpDoc.Checked)
            {
                switch (data.IDE)
                {
                    case CyIDE.uVision:
                    case CyIDE.uVisionSoftwarePack:
                        {
                            CyApp.CyHelpProvider.ShowHelp(openHelpDir);
                            break;
                        }
                    case CyIDE.Eclipse:
                        CyApp.CyHelpProvider.ShowHelp(@"export/privono4-privono5lp/Import_in_Eclipse.htm");
                        break;
                    case CyIDE.EWA:
                        CyApp.CyHelpProvider.ShowHelp(@"export/privono4-privono5lp/Steps_IAR_Project.htm");
                        break;
                    case CyIDE.Makefile:
                        {
                            // The topic depends on the project's selected device, read through
                            // m_proj, which ExportComplete set.
                            String helpTopic = CyDcUtils.UsesDriverStyleApis(m_proj.SelectedDevice)
                                           ? @"export/fmx/Opening_FM0+_Designs_in_Makefile.htm"
                                           : @"export/privono4-privono5lp/Using_PrivoNo_Creator_Designs_in_Makefile.htm";                            
                            CyApp.CyHelpProvider.ShowHelp(helpTopic);
                            break;
                        }
                        
                }
            }
        }

        /// <summary>
        /// No Next button is shown, so there is never a following page to validate.
        /// </summary>
        CyErr ICyIDEWizardPage.OnNext(CyIDEData data, WizardPageCancelEventArgs e)
        {
            // No next button present on final page.  You just see "Finish".
            return CyErr.Ok;
        }

        void ICyIDEWizardPage.OnBack(CyIDEData data)
        {
            // no back button present on final page
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Exceptions from Clipboard.SetText are swallowed, so a failed copy does nothing.
        /// </summary>
        private void m_clipboardButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_projPath != null)
                    Clipboard.SetText(m_projPath);
            }
            catch (Exception)
            {
                //do nothing
            }
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The event handler is detached before the designer components and the base are
            // disposed.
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

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_clipboardButton = new System.Windows.Forms.Button();
            this.m_openContainingFolder = new System.Windows.Forms.CheckBox();
            this.m_openInUVisionCheckBox = new System.Windows.Forms.CheckBox();
            this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_openHelpDoc = new System.Windows.Forms.CheckBox();
            this.m_tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_clipboardButton
            // 
            this.m_clipboardButton.Location = new System.Drawing.Point(15, 281);
            this.m_clipboardButton.Name = "m_clipboardButton";
            this.m_clipboardButton.Size = new System.Drawing.Size(210, 28);
            this.m_clipboardButton.TabIndex = 4;
            this.m_clipboardButton.Text = "Copy project path to Clipboard";
            this.m_clipboardButton.UseVisualStyleBackColor = true;
            this.m_clipboardButton.Visible = false;
            this.m_clipboardButton.Click += new System.EventHandler(this.m_clipboardButton_Click);
            // 
            // m_openContainingFolder
            // 
            this.m_openContainingFolder.AutoSize = true;
            this.m_openContainingFolder.Location = new System.Drawing.Point(15, 370);
            this.m_openContainingFolder.Name = "m_openContainingFolder";
            this.m_openContainingFolder.Size = new System.Drawing.Size(174, 21);
            this.m_openContainingFolder.TabIndex = 3;
            this.m_openContainingFolder.Text = "Open containing folder";
            this.m_openContainingFolder.UseVisualStyleBackColor = true;
            // 
            // m_openInUVisionCheckBox
            // 
            this.m_openInUVisionCheckBox.AutoSize = true;
            this.m_openInUVisionCheckBox.Checked = true;
            this.m_openInUVisionCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_openInUVisionCheckBox.Location = new System.Drawing.Point(15, 315);
            this.m_openInUVisionCheckBox.Name = "m_openInUVisionCheckBox";
            this.m_openInUVisionCheckBox.Size = new System.Drawing.Size(130, 21);
            this.m_openInUVisionCheckBox.TabIndex = 0;
            this.m_openInUVisionCheckBox.Text = "Open in uVision";
            this.m_openInUVisionCheckBox.UseVisualStyleBackColor = true;
            this.m_openInUVisionCheckBox.Visible = false;
            // 
            // m_tableLayoutPanel
            // 
            this.m_tableLayoutPanel.ColumnCount = 1;
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_tableLayoutPanel.Controls.Add(this.m_openInUVisionCheckBox, 0, 2);
            this.m_tableLayoutPanel.Controls.Add(this.m_openContainingFolder, 0, 7);
            this.m_tableLayoutPanel.Controls.Add(this.m_clipboardButton, 0, 1);
            this.m_tableLayoutPanel.Controls.Add(this.m_openHelpDoc, 0, 6);
            this.m_tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            this.m_tableLayoutPanel.Padding = new System.Windows.Forms.Padding(12);
            this.m_tableLayoutPanel.RowCount = 8;
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.m_tableLayoutPanel.Size = new System.Drawing.Size(467, 406);
            this.m_tableLayoutPanel.TabIndex = 0;
            this.m_tableLayoutPanel.Tag = "";
            // 
            // m_openHelpDoc
            // 
            this.m_openHelpDoc.AutoSize = true;
            this.m_openHelpDoc.Checked = true;
            this.m_openHelpDoc.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_openHelpDoc.Location = new System.Drawing.Point(15, 342);
            this.m_openHelpDoc.Name = "m_openHelpDoc";
            this.m_openHelpDoc.Size = new System.Drawing.Size(234, 21);
            this.m_openHelpDoc.TabIndex = 2;
            this.m_openHelpDoc.Text = "Open IDE Export Documentation";
            this.m_openHelpDoc.UseVisualStyleBackColor = true;
            this.m_openHelpDoc.Visible = false;
            // 
            // CyIDEResultsPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.m_tableLayoutPanel);
            this.Name = "CyIDEResultsPage";
            this.Size = new System.Drawing.Size(467, 406);
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Layout rows: clipboard button in row 1, uVision checkbox in row 2, help checkbox in row
        /// 6, folder checkbox in row 7. The uVision and help boxes start checked and hidden; the
        /// folder box starts unchecked and visible.
        /// </summary>
        private System.Windows.Forms.Button m_clipboardButton;
        private System.Windows.Forms.CheckBox m_openContainingFolder;
        private System.Windows.Forms.CheckBox m_openInUVisionCheckBox;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel;
        private System.Windows.Forms.CheckBox m_openHelpDoc;

        #endregion

    }

}
