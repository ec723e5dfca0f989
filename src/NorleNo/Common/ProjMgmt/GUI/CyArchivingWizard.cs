/*
 * Collects archive settings on a first wizard page, runs the archive on a thread-pool thread while
 * a second page shows progress, and shows a summary on the third page. On the first page every
 * edit to the name, destination, compress box or level revalidates the inputs and decides whether
 * Next is enabled, and the name is filled in automatically until the user types one. Entering the
 * second page snapshots the settings into a CyArchivingData and queues StartArchive, whose
 * progress callbacks marshal back to the UI thread. GoToDonePage stores that data in m_results,
 * which the summary page and the public result properties then read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using ActiproSoftware.Wizard;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyArchivingWizard : CyDialog, ICyArchiverWizard
    {
        // ************************************
        #region TYPES

        private class QualaTecItem : IComparable, IComparable<QualaTecItem>
        {
            /// <summary>
            /// The workspace or project this combo box entry stands for; SourceItem reads it back
            /// from the selected entry.
            /// </summary>
            public CyPrjMgmtBaseContainer Source { get; private set; }

            public QualaTecItem(CyPrjMgmtBaseContainer source)
            {
                Source = source;
            } // constructor

            #region COMPARABLE INTERFACE MEMBERS

            /// <summary>
            /// The combo box shows each entry through this text: a type word, then the display name
            /// in quotes. A container that is neither a project nor a workspace gets an empty type
            /// word, so its text starts with a space.
            /// </summary>
            public override string ToString()
            {
                var type = string.Empty;
                if (Source is CyPrjMgmtProject)
                {
                    type = CyPrjMgmtResource.Project;
                }
                else if (Source is CyPrjMgmtWrkspc)
                {
                    type = CyPrjMgmtResource.WorkspaceName;
                }
                return string.Format("{0} '{1}'", type, Source.DisplayName);
            } // ToString

            /// <summary>
            /// Workspaces sort before every other container, and display names are compared only
            /// inside the same group. For example, workspace "B" against project "A" gives -1, so
            /// the workspace comes first despite its name. A null other gives 1, so null sorts
            /// ahead of this item.
            /// </summary>
            public int CompareTo(QualaTecItem other)
            {
                var retVal = 1;
                if (other != null)
                {
                    if (Source is CyPrjMgmtWrkspc)
                    {
                        if (other.Source is CyPrjMgmtWrkspc)
                        {
                            retVal = string.Compare(Source.DisplayName, other.Source.DisplayName);
                        }
                        else
                        {
                            retVal = -1;
                        }
                    }
                    else
                    {
                        if (other.Source is CyPrjMgmtWrkspc)
                        {
                            retVal = 1;
                        }
                        else
                        {
                            retVal = string.Compare(Source.DisplayName, other.Source.DisplayName);
                        }
                    }
                }
                return retVal;
            } // CompareTo

            /// <summary>
            /// List&lt;QualaTecItem&gt;.Sort reaches the generic CompareTo through
            /// Comparer&lt;T&gt;.Default; this overload serves callers that only see IComparable. A
            /// null argument returns -1, and a non-null object of another type reaches
            /// CompareTo(null) and returns 1.
            /// </summary>
            int IComparable.CompareTo(object obj)
            {
                var other = obj as QualaTecItem;
                return obj != null ? CompareTo(other) : -1;
            } // IComparable.CompareTo

            #endregion COMPARABLE INTERFACE MEMBERS
        } // QualaTecItem

        #endregion TYPES

        // ************************************
        #region DATA

        private CyArchivingData m_results = null;

        /// <summary>
        /// Lets GoToDonePage be re-queued on the UI thread with its data argument; the
        /// parameterless display methods use MethodInvoker instead.
        /// </summary>
        private delegate void CyDoneDelegate(CyArchivingData data);

        /// <summary>
        /// Carries the file count when DisplayCopyingFiles re-queues itself on the UI thread.
        /// </summary>
        private delegate void CyDisplayCopyingFilesDelegate(int numFiles);

        /// <summary>
        /// Set by UpdateAfterNameChanged; UpdateNextEnabled runs the existence checks only while
        /// both format flags are true.
        /// </summary>
        private bool m_archiveNameInValidFormat = true;

        /// <summary>
        /// Set by m_destTextBox_TextChanged from CyDirectory.IsValidPath on every change to the
        /// destination text.
        /// </summary>
        private bool m_archiveLocationInValidFormat = true;

        #endregion DATA

        // ***********************************
        #region PROPERTIES

        public CyArchiverLevel Level
        {
            // Minimal maps to TYPICAL. If no button is checked, which the setter's default case
            // can cause, the level reads as COMPLETE.
            get
            {
                if (m_minimalRadioButton.Checked)
                {
                    return CyArchiverLevel.TYPICAL;
                }
                if (m_completeRadioButton.Checked)
                {
                    return CyArchiverLevel.COMPLETE;
                }
                if (m_bundleRadioButton.Checked)
                {
                    return CyArchiverLevel.BUNDLE;
                }
                return CyArchiverLevel.COMPLETE;
            }
            // The three buttons share one parent panel, so checking one clears the others. An
            // unknown enum value clears all three, and the getter then reports COMPLETE.
            private set
            {
                var level = value;
                switch (level)
                {
                    case CyArchiverLevel.TYPICAL:
                        m_minimalRadioButton.Checked = true;
                        break;

                    case CyArchiverLevel.COMPLETE:
                        m_completeRadioButton.Checked = true;
                        break;

                    case CyArchiverLevel.BUNDLE:
                        m_bundleRadioButton.Checked = true;
                        break;

                    default:
                        m_minimalRadioButton.Checked = m_completeRadioButton.Checked = m_bundleRadioButton.Checked = false;
                        break;
                }
            }
        } // Level

        public bool IncludeStdGaldeniaLibraries
        {
            // Read whether or not the box is enabled; Init binds its Enabled state to the Bundle
            // button, not its value.
            get { return m_includeStdLibsCheckBox.Checked; }
        }

        public bool CompressArchive
        {
            get { return m_compressCheckBox.Checked; }
        }

        /// <summary>
        /// Null when no entry is selected. UpdateDefaultName and OnPage1Entered use it without a
        /// null check, so an entry must be selected before they run.
        /// </summary>
        private CyPrjMgmtBaseContainer SourceItem
        {
            get
            {
                var source = m_sourceComboBox.SelectedItem as QualaTecItem;
                return source != null ? source.Source : null;
            }
        } // SourceItem

        private string ArchiveName
        {
            get
            {
                return m_nameTextBox.Text;
            }
            set
            {
                // TextChanged is unhooked while the text is written, so a generated name does not
                // set the Tag that marks a name as typed by the user. Validation then runs
                // directly, because the handler did not.
                m_nameTextBox.TextChanged -= m_nameTextBox_TextChanged;
                m_nameTextBox.Text = value;
                m_nameTextBox.TextChanged += m_nameTextBox_TextChanged;
                UpdateAfterNameChanged();
            }
        } // ArchiveName

        private string ArchiveLocation
        {
            get { return m_destTextBox.Text; }
            set
            {
                // Assigning here revalidates the location, may regenerate the default name and
                // recomputes whether Next is enabled.
                m_destTextBox.Text = value;
                // this will call m_destTextBox_TextChanged as event handler
            }
        } // Its set this way, so that the event handler gets invoked

        #endregion PROPERTIES

        // ***********************************
        #region CONSTRUCTOR

        public CyArchivingWizard()
        {
            InitializeComponent();
            AddHelp("understanding_norleno/basic_tasks/Archiving_a_Project.htm");
            // Must follow InitializeComponent, since Init hooks events and bindings on the
            // controls it creates.
            Init();
            OnPage1Entered();
        } // constructor

        /// <summary>
        /// Order matters: the combo box must be filled before OnPage1Entered, which reads
        /// SourceItem to derive the default location and name. OnPage1Entered then replaces
        /// defaultLevel with the saved level setting whenever that setting parses.
        /// </summary>
        public CyArchivingWizard(IEnumerable<CyPrjMgmtBaseContainer> sources, CyPrjMgmtBaseContainer defaultSource, CyArchiverLevel defaultLevel)
        {
            InitializeComponent();
            AddHelp("understanding_norleno/basic_tasks/Archiving_a_Project.htm");
            Init();

            Level = defaultLevel;

            // The combo box's change handler is hooked only at the end of InitSourceComboBox, so
            // the initial selection does not regenerate the name here.
            InitSourceComboBox(sources, defaultSource);

            OnPage1Entered();
        }

        private void Init()
        {
            DoubleBuffered = true;

            // Enter presses Next and Esc presses Cancel; OnPage3Entered later moves AcceptButton
            // to the Finish button.
            AcceptButton = m_wizardControl.NextButton;
            CancelButton = m_wizardControl.CancelButton;

            // Gives every wizard button the same size as CyButton.ButtonSize.
            m_wizardControl.ButtonHeight = CyButton.ButtonSize.Height;
            m_wizardControl.BackButtonWidth = CyButton.ButtonSize.Width;
            m_wizardControl.CancelButtonWidth = CyButton.ButtonSize.Width;
            m_wizardControl.HelpButtonWidth = CyButton.ButtonSize.Width;
            m_wizardControl.FinishButtonWidth = CyButton.ButtonSize.Width;
            m_wizardControl.NextButtonWidth = CyButton.ButtonSize.Width;
            m_wizardControl.HelpButtonClick += m_wizardControl_HelpButtonClick;
            m_wizardControl.SelectionChanged += m_wizardControl_SelectionChanged;

            // Error icons stay steady and sit left of the name and destination boxes, not over the
            // browse button or the text.
            m_errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            m_errorProvider.SetIconAlignment(m_nameTextBox, ErrorIconAlignment.MiddleLeft);
            m_errorProvider.SetIconAlignment(m_destTextBox, ErrorIconAlignment.MiddleLeft);

            // set up archive location/destination text box
            m_destTextBox.AutoCompleteMode = AutoCompleteMode.Suggest;
            m_destTextBox.AutoCompleteSource = AutoCompleteSource.FileSystemDirectories;
            m_destTextBox.TextChanged += m_destTextBox_TextChanged;

            // set up the name constant but going to use the pattern below as not to have the name change when location is changed.
            m_nameTextBox.Tag = null;
            // A null Tag means the name is still generated. The first edit typed into the box sets
            // the Tag, and after that UpdateDefaultName leaves the name alone.
            m_nameTextBox.TextChanged += m_nameTextBox_TextChanged;

            // Bundle mode decides whether the target's existence is checked, and compression
            // changes both the default name and which target path is checked.
            m_bundleRadioButton.CheckedChanged += m_bundleRadioButton_CheckedChanged;
            m_compressCheckBox.CheckedChanged += m_compressCheckBox_CheckedChanged;

            m_ellipsisFolderBrowseButton.Description = CyPrjMgmtResource.ArchiverFolderBrowseDesc;
            m_ellipsisFolderBrowseButton.Selected += m_ellipsisFolderBrowseButton_Selected;

            // bind the bundle sub-settings to their mode
            m_includeStdLibsCheckBox.DataBindings.Add("Enabled", m_bundleRadioButton, "Checked");
            // The name box, its label and the standard-libraries box are enabled only while Bundle
            // is checked; the bindings follow every change of that button's Checked value.
            m_nameTextBox.DataBindings.Add("Enabled", m_bundleRadioButton, "Checked");
            m_nameLabel.DataBindings.Add("Enabled", m_bundleRadioButton, "Checked");

            // Runs the save check before the wizard can move from the settings page to the
            // progress page.
            wizardPage1.NextButtonClick += wizardPage1_NextButtonClick;
        }

        private void m_wizardControl_HelpButtonClick(object sender, EventArgs e)
        {
            if (HelpProvider != null)
            {
                HelpProvider.ShowHelp();
            }
        }

        private void m_wizardControl_SelectionChanged(object sender, EventArgs e)
        {
            // Index 1 is the progress page and index 2 the summary page, in the order the pages
            // are added in InitializeComponent. Page 0 needs no case because the constructors call
            // OnPage1Entered.
            var cur = m_wizardControl.Pages.IndexOf(m_wizardControl.SelectedPage);
            switch (cur)
            {
                case 1:
                    OnPage2Entered();
                    break;

                case 2:
                    OnPage3Entered();
                    break;
            }
        }

        /// <summary>
        /// Cancelling the event keeps the wizard on the settings page, so archiving never starts
        /// while the save step reports unsaved files for the selected source.
        /// </summary>
        private void wizardPage1_NextButtonClick(object sender, WizardPageCancelEventArgs e)
        {
            // don't allow the click if there are unsaved files
            // return is: false = unsaved files, true = no unsaved files
            e.Cancel = !CyPrjMgr.GetAppPlugin().SaveModifiedFilesForArchiving(SourceItem);
        }

        private void m_sourceComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // A new source changes the generated name's base, but only while the user has not
            // typed a name.
            UpdateDefaultName();
        }

        /// <summary>
        /// Matches defaultSource against each source with ==; when none matches, the first entry
        /// after sorting is selected. An empty sources sequence makes SelectedIndex = 0 throw
        /// ArgumentOutOfRangeException, so at least one source is required.
        /// </summary>
        private void InitSourceComboBox(IEnumerable<CyPrjMgmtBaseContainer> sources, CyPrjMgmtBaseContainer defaultSource)
        {
            QualaTecItem defaultSrcComboItem = null;
            var items = new List<QualaTecItem>();
            foreach (var source in sources)
            {
                var item = new QualaTecItem(source);
                items.Add(item);
                if (source == defaultSource)
                {
                    defaultSrcComboItem = item;
                }
            }
            // Sorting uses QualaTecItem.CompareTo, so workspaces come first and each group is in
            // display-name order.
            items.Sort();

            // add items to the combo box
            m_sourceComboBox.Items.AddRange(items.ToArray());
            if (defaultSrcComboItem != null)
            {
                m_sourceComboBox.SelectedItem = defaultSrcComboItem;
            }
            else
            {
                m_sourceComboBox.SelectedIndex = 0;
            }

            // Hooked last, so the programmatic selection above fires no handler; OnPage1Entered
            // computes the first default name instead.
            m_sourceComboBox.SelectedValueChanged += m_sourceComboBox_SelectedValueChanged;
        } // InitSourceComboBox

        #endregion CONSTRUCTOR

        // ***********************************
        #region SETTINGS PAGE LOGIC

        private void m_bundleRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires both when Bundle is checked and when it is cleared, and either
            // change switches the existence check on or off.
            UpdateNextEnabled();
        } // m_bundleRadioButton_CheckedChanged

        private void m_compressCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // have to update the default name in case they've clicked on the destination text box before unchecking or rechecking archive
            UpdateDefaultName();
            UpdateNextEnabled();
        } // m_compressCheckBox_CheckedChanged

        private void m_nameTextBox_TextChanged(object sender, EventArgs e)
        {
            // Any edit made through the box, even one that restores the generated text, marks the
            // name as typed for the rest of the dialog, so later location or compress changes no
            // longer rename it.
            m_nameTextBox.Tag = "userSet";
            UpdateAfterNameChanged();
        } // m_nameTextBox_TextChanged

        /// <summary>
        /// this method runs whenever the name text box is modified or the archive location is modified
        /// to validate the name and location.
        /// it sets the next button disabled if either name or location is invalid
        /// </summary>
        private void UpdateAfterNameChanged()
        {
            // Checks only the name's format here; whether the target already exists is decided
            // afterwards by UpdateNextEnabled.
            var errNameResult = CyPrjMgmtItem.IsValidName(ArchiveName);
            m_archiveNameInValidFormat = errNameResult.IsOk;
            if (errNameResult.IsNotOk)
            {
                // error can contain a & which leads the windows form' provider to garble it like &t. so we double ourselves
                var errMsg = errNameResult.Message;
                // For example, a message containing "a&b" becomes "a&&b", which shows as "a&b".
                errMsg = errMsg.Replace("&", "&&");
                m_errorProvider.SetError(m_nameTextBox, errMsg);
            }
            else
            {
                m_errorProvider.SetError(m_nameTextBox, string.Empty);
            }
            UpdateNextEnabled();
        } // UpdateAfterNameChanged

        /// <summary>
        /// Runs for typing, for the ArchiveLocation setter and for the browse button's selection,
        /// so all three take the same validation path.
        /// </summary>
        private void m_destTextBox_TextChanged(object sender, EventArgs e)
        {
            // someone changed the folder name, lets update the browse dialog to this path as well
            m_ellipsisFolderBrowseButton.SelectedPath = ArchiveLocation;

            var err = CyDirectory.IsValidPath(ArchiveLocation);
            m_archiveLocationInValidFormat = err.IsOk;
            // An empty string clears the icon; otherwise the message from IsValidPath is shown
            // beside the box.
            m_errorProvider.SetError(m_destTextBox, err.IsOk ? string.Empty : err.Message);

            // only update the location if its in a valid format, that way we don't cause the window to disappear for some reason
            if (m_archiveLocationInValidFormat)
            {
                UpdateDefaultName();
            }
            // Runs even for an invalid path, so that Next is disabled through the flag cleared
            // above.
            UpdateNextEnabled();
        } // m_destTextBox_TextChanged

        private void m_ellipsisFolderBrowseButton_Selected(object sender, CySelectedEventArgs e)
        {
            // Writing Text raises m_destTextBox_TextChanged, which validates the chosen folder and
            // syncs the browse button back.
            m_destTextBox.Text = m_ellipsisFolderBrowseButton.SelectedPath;
        } // m_ellipsisFolderBrowseButton_FolderSelected

        /// <summary>
        /// Next is enabled only when the name and location formats are both valid and, in Bundle
        /// mode, the target does not exist yet. The zip or folder check is chosen by the compress
        /// box, because that decides which path will be created.
        /// </summary>
        private void UpdateNextEnabled()
        {
            if (m_archiveNameInValidFormat && m_archiveLocationInValidFormat)
            {
                if (CompressArchive)
                {
                    ValidateZipFileDoesntExist();
                }
                else
                {
                    ValidateFolderDoesntExist();
                }
            }
            else
            {
                wizardPage1.NextButtonEnabled = WizardButtonEnabledDefault.False;
            }
        } // UpdateNextEnabled

        /// <summary>
        /// With location C:\Arch and name Ws.Bundle, the target is C:\Arch\Ws.Bundle.zip, and it
        /// counts as taken if it exists as either a file or a directory. If the file probe itself
        /// fails, Next stays disabled and its error is shown. Outside Bundle mode the name error is
        /// cleared and Next enabled without touching the disk.
        /// </summary>
        private void ValidateZipFileDoesntExist()
        {
            if (m_bundleRadioButton.Checked)
            {
                var zipFile = Path.Combine(ArchiveLocation, ArchiveName + ".zip");
                var errResult = CyErr.Ok;
                if (CyFile.Exists(zipFile, out errResult) || Directory.Exists(zipFile))
                {
                    m_errorProvider.SetError(m_nameTextBox, string.Format(CyPrjMgmtResource.WkspBundlerPathExistsErrorMsg, zipFile));
                    wizardPage1.NextButtonEnabled = WizardButtonEnabledDefault.False;
                }
                else
                {
                    if (errResult.IsNotOk)
                    {
                        m_errorProvider.SetError(m_nameTextBox, string.Format(CyPrjMgmtResource.WkspBundlerErrorCheckingPathExistsMsg, errResult.Message));
                        wizardPage1.NextButtonEnabled = WizardButtonEnabledDefault.False;
                    }
                    else
                    {
                        m_errorProvider.SetError(m_nameTextBox, string.Empty);
                        wizardPage1.NextButtonEnabled = WizardButtonEnabledDefault.True;
                    }
                }
            }
            else
            {
                m_errorProvider.SetError(m_nameTextBox, string.Empty);
                wizardPage1.NextButtonEnabled = WizardButtonEnabledDefault.True;
            }
        } // ValidateZipFileDoesntExist

        /// <summary>
        /// Same rules as the zip check, for the folder Location\Name. Directory.Exists runs first,
        /// so CyFile.Exists and its error result are reached only when no such directory exists.
        /// </summary>
        private void ValidateFolderDoesntExist()
        {
            if (m_bundleRadioButton.Checked)
            {
                var folder = Path.Combine(ArchiveLocation, ArchiveName);
                var errResult = CyErr.Ok;
                if (Directory.Exists(folder) || CyFile.Exists(folder, out errResult))
                {
                    m_errorProvider.SetError(m_nameTextBox, string.Format(CyPrjMgmtResource.WkspBundlerPathExistsErrorMsg, folder));
                    wizardPage1.NextButtonEnabled = WizardButtonEnabledDefault.False;
                }
                else
                {
                    if (errResult.IsNotOk)
                    {
                        m_errorProvider.SetError(m_nameTextBox, string.Format(CyPrjMgmtResource.WkspBundlerErrorCheckingPathExistsMsg, errResult.Message));
                        wizardPage1.NextButtonEnabled = WizardButtonEnabledDefault.False;
                    }
                    else
                    {
                        m_errorProvider.SetError(m_nameTextBox, string.Empty);
                        wizardPage1.NextButtonEnabled = WizardButtonEnabledDefault.True;
                    }
                }
            }
            else
            {
                m_errorProvider.SetError(m_nameTextBox, string.Empty);
                wizardPage1.NextButtonEnabled = WizardButtonEnabledDefault.True;
            }
        } // ValidateFolderDoesntExist

        /// <summary>
        /// Load up the settings one time as the first page of the wizard is shown
        /// </summary>
        private void OnPage1Entered()
        {
            // The default destination is an Archive folder under the owning workspace's directory.
            // Assigning it runs the destination handler, which already validates it and generates
            // a first name before the saved settings are applied.
            var wkspc = CyPrjMgmtArchivingCommon.GetOwningWksp(SourceItem);
            var archiveLocDefault = Path.Combine(wkspc.VirtualDirectoryName, "Archive");
            ArchiveLocation = archiveLocDefault;

            var settings = CyApp.AquireSettings<CyPrjMgmtSettings>();

            // Restoring the compress setting raises its CheckedChanged handler when the value
            // differs, which regenerates the name for the zip or folder form.
            m_compressCheckBox.Checked = settings.ArchiverCompress;

            try
            {
                // A saved level that is empty or no longer names an enum value makes Enum.Parse
                // throw; the exception is swallowed and the current level is kept.
                Level = (CyArchiverLevel)Enum.Parse(typeof(CyArchiverLevel), settings.ArchiverLevel);
            }
            catch
            {
            }

            // The saved flag is applied only while the checkbox is enabled, which Init binds to
            // the Bundle button.
            if (m_includeStdLibsCheckBox.Enabled)
            {
                m_includeStdLibsCheckBox.Checked = settings.ArchiverIncludeGaldeniaLibraries;
            }

            m_openInExplorerCheckBox.Checked = settings.ArchiverOpenInWinExplorer;

            // Runs last, so the generated name reflects the restored compress setting.
            UpdateDefaultName();

            // Puts keyboard focus on the source list when the dialog opens.
            m_sourceComboBox.Select();
        } // OnPage1Entered

        /// <summary>
        /// With source "Ws" and compression on, the name comes from
        /// GetUniqueNumberedZipFileName(location, "Ws.Bundle"); otherwise from the directory form
        /// of that call. Writing through ArchiveName keeps the Tag null, so the name stays
        /// generated.
        /// </summary>
        private void UpdateDefaultName()
        {
            // if the user has manually set a name, nothing to do, otherwise ...
            if (m_nameTextBox.Tag == null)
            {
                // if there is no user set name, pick a default
                string name;
                if (CompressArchive)
                {
                    name = CyPrjMgmtArchivingCommon.GetUniqueNumberedZipFileName(ArchiveLocation, SourceItem.DisplayName + ".Bundle");
                }
                else
                {
                    name = CyPrjMgmtArchivingCommon.GetUniqueNumberedDirectoryName(ArchiveLocation, SourceItem.DisplayName + ".Bundle");
                }
                ArchiveName = name;
            }
        } // UpdateDefaultName

        #endregion SETTINGS PAGE LOGIC

        // ***********************************
        #region ARCHIVING PAGE

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // don't allow user to cancel when in the middle of archiving
            if (m_wizardControl.SelectedIndex == 1)
            {
                // Index 1 is the progress page, which has no Cancel, Back or Next buttons. Closing
                // is refused there until GoToDonePage moves the wizard to the summary page.
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        } // OnFormClosing

        private void OnPage2Entered()
        {
            // Cleared so a stale result cannot be read while the new archive runs; GoToDonePage
            // sets it again.
            m_results = null;
            // Hides every check mark and progress bar; the display callbacks then reveal them one
            // step at a time.
            m_gatherFilesPictureBox.Visible = m_gatherFilesProgressBar.Visible = false;
            m_validatingPictureBox.Visible = m_validatingProgressBar.Visible = false;
            m_copyingPictureBox.Visible = m_copyingProgressBar.Visible = false;

            // Every setting is read from the controls here on the UI thread, so the worker gets
            // fixed values in one object.
            var data = new CyArchivingData(ArchiveName, ArchiveLocation, IncludeStdGaldeniaLibraries, CompressArchive, Level, SourceItem);

            // -1 gives the label without a file count until DisplayCopyingFiles reports one.
            UpdateCopyingFilesLabel(-1);

            try
            {
                // If the work item cannot be queued, the failure is reported, stored on the data
                // and the wizard goes straight to the summary page.
                ThreadPool.QueueUserWorkItem(StartArchive, data);
            }
            catch (Exception ex)
            {
                prj.ArchiveFailed(CyApp.CurrentMsgMgr, ex.Message);
                data.Err = new CyErr(ex);
                GoToDonePage(data);
            }
        } // OnPage2Entered

        /// <summary>
        /// Off the UI thread, the call re-queues itself on the application's control and EndInvoke
        /// blocks the worker until it has run, so the steps appear in order. On the UI thread it
        /// takes the else branch.
        /// </summary>
        private void DisplayGatheringFiles()
        {
            var app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                var result = app.BeginInvoke(new MethodInvoker(DisplayGatheringFiles));
                app.EndInvoke(result);
            }
            else
            {
                m_gatherFilesProgressBar.Visible = true;
            }
        } // DisplayGatheringFiles

        /// <summary>
        /// Called during CreateArchive: the gathering bar becomes a check mark and the validating
        /// bar starts.
        /// </summary>
        void ICyArchiverWizard.DisplayValidatingFiles()
        {
            var app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                var result = app.BeginInvoke(new MethodInvoker(((ICyArchiverWizard)this).DisplayValidatingFiles));
                app.EndInvoke(result);
            }
            else
            {
                m_gatherFilesProgressBar.Visible = false;
                m_gatherFilesPictureBox.Visible = true;
                m_validatingProgressBar.Visible = true;
            }
        } // DisplayValidatingFiles

        /// <summary>
        /// MethodInvoker takes no arguments, so the count travels through
        /// CyDisplayCopyingFilesDelegate when the call is re-queued.
        /// </summary>
        void ICyArchiverWizard.DisplayCopyingFiles(int numFiles)
        {
            var app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                var result = app.BeginInvoke(new CyDisplayCopyingFilesDelegate(((ICyArchiverWizard)this).DisplayCopyingFiles), numFiles);
                app.EndInvoke(result);
            }
            else
            {
                UpdateCopyingFilesLabel(numFiles);
                m_validatingProgressBar.Visible = false;
                m_validatingPictureBox.Visible = true;
                m_copyingProgressBar.Visible = true;
            }
        } // DisplayCopyingFiles

        /// <summary>
        /// updates the copying file message depending on if we are bundling or not
        /// if we've discovered the number of files, updates to that
        /// </summary>
        private void UpdateCopyingFilesLabel(int numFiles)
        {
            // The compress box picks the archiving or the copying label. A count of 12 fills the
            // resource's {0} slot with "(12) ", while 0 or -1 fills it with an empty string.
            var message = CompressArchive ? CyPrjMgmtResource.ArchivingFilesLabel : CyPrjMgmtResource.CopyingFilesLabel;
            if (numFiles > 0)
            {
                message = string.Format(message, "(" + numFiles + ") ");
            }
            else
            {
                message = string.Format(message, string.Empty);
            }
            m_copyingFilesLabel.Text = message;
        }

        /// <summary>
        /// Marks the last step as finished before the wizard moves to the summary page.
        /// </summary>
        private void DisplayDone()
        {
            var app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                var result = app.BeginInvoke(new MethodInvoker(DisplayDone));
                app.EndInvoke(result);
            }
            else
            {
                m_copyingProgressBar.Visible = false;
                m_copyingPictureBox.Visible = true;
            }
        } // DisplayDone

        /// <summary>
        /// m_results must be set before the page changes, because selecting the last page raises
        /// SelectionChanged, and OnPage3Entered reads m_results at once.
        /// </summary>
        private void GoToDonePage(CyArchivingData data)
        {
            var app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                var result = app.BeginInvoke(new CyDoneDelegate(GoToDonePage), data);
                app.EndInvoke(result);
            }
            else
            {
                m_results = data;
                m_wizardControl.SelectedIndex = m_wizardControl.Pages.Count - 1;
            }
        } // GoToDonePage

        /// <summary>
        /// Runs on a thread-pool thread. CreateArchive runs synchronously here and reports its
        /// later steps back through this wizard, and the summary page is reached only after the
        /// messages are written.
        /// </summary>
        private void StartArchive(Object obj)
        {
            var data = obj as CyArchivingData;
            DisplayGatheringFiles();

            CyPrjMgmtArchivingCommon.CreateArchive(data, this);

            DisplayMsgsToOutputWindow(data);

            DisplayDone();
            GoToDonePage(data);
        }

        /// <summary>
        /// An error is reported on its own. On success, missing files and unfound projects are each
        /// reported as one message; files a and b give NewLine, "a", NewLine, "b", NewLine.
        /// </summary>
        private static void DisplayMsgsToOutputWindow(CyArchivingData archivingData)
        {
            if (archivingData.Err.IsNotOk)
            {
                prj.ArchiveFailed(CyApp.CurrentMsgMgr, archivingData.Err.Message);
            }
            else
            {
                // display the list of missing files if there are some
                if (archivingData.MissingFiles.Count > 0)
                {
                    var missingFiles = Environment.NewLine;
                    foreach (var missingFile in archivingData.MissingFiles)
                    {
                        missingFiles = missingFiles + missingFile + Environment.NewLine;
                    }
                    prj.ArchiveSucceededWithMissingFiles(CyApp.CurrentMsgMgr, missingFiles);
                }

                // display projects that couldn't be found if there are some
                if (archivingData.UnfoundProjects.Count > 0)
                {
                    var unarchivedProjects = new StringBuilder();
                    unarchivedProjects.Append(Environment.NewLine);
                    foreach (var unarchivedProject in archivingData.UnfoundProjects)
                    {
                        unarchivedProjects.Append(unarchivedProject);
                        unarchivedProjects.Append(Environment.NewLine);
                    }
                    prj.ArchiveSucceededWithMissingProjects(CyApp.CurrentMsgMgr, unarchivedProjects.ToString());
                }
            }
        } // DisplayMsgsToOutputWindow

        #endregion ARCHIVING PAGE

        // ***********************************
        #region DETAILS PAGE

        protected override void OnResize(EventArgs e)
        {
            // Shortened paths depend on the text box width, so the summary is rebuilt on resize
            // while it shows. The null check covers a resize before InitializeComponent creates
            // the wizard control.
            if (m_wizardControl != null && m_wizardControl.SelectedIndex == 2)
            {
                UpdateResultsText();
            }
            base.OnResize(e);
        }

        private void OnPage3Entered()
        {
            // The summary page has no Next button, so Enter now presses Finish.
            AcceptButton = m_wizardControl.FinishButton;

            if (m_results.Err.IsNotOk)
            {
                // After a failure there is nothing to open; OpenInExplorer also returns false
                // then.
                m_openInExplorerCheckBox.Visible = false;
            }

            UpdateResultsText();
        } // OnPage3Entered

        /// <summary>
        /// Clears and rebuilds all text on each call, including every resize. The error line is
        /// bold, and the previous selection font is restored before the bold font is disposed.
        /// </summary>
        private void UpdateResultsText()
        {
            m_archiveSummaryTextBox.Clear();
            if (m_results.Err.IsOk)
            {
                m_archiveSummaryTextBox.AppendText(CyPrjMgmtResource.Archiver_ResultsSucceeded);
            }
            else
            {
                var defaultFont = m_archiveSummaryTextBox.SelectionFont;
                using (var errorFont = new Font(defaultFont, FontStyle.Bold))
                {
                    m_archiveSummaryTextBox.SelectionFont = errorFont;
                    m_archiveSummaryTextBox.AppendText(string.Format("{0} {1} {2}", CyPrjMgmtResource.ErrorTag,
                        CyPrjMgmtResource.Archiver_ResultsFailed, m_results.Err.Message));
                    m_archiveSummaryTextBox.SelectionFont = defaultFont;
                }
            }

            var summaryText = new StringBuilder();
            summaryText.Append(Environment.NewLine);
            summaryText.Append(Environment.NewLine);

            // measure the length of the test.  then find out how many characters fit on a line.  so many chars, and you'll get two lines
            // if you just measure the width of the text, rather than fewer chars, you would get fewer chars, the path is shortened not to
            // cause word wrap, but it would cause the third line
            var sizeOfSource = TextRenderer.MeasureText(m_results.Source.VirtualName, m_archiveSummaryTextBox.Font);
            // For example, a 40-character name measuring 280 px gives 7 px per character; in a 500
            // px box with an 80 px label that allows floor(420 / 7) = 60 characters.
            var sizeOfSourcePreTag = TextRenderer.MeasureText(CyPrjMgmtResource.Archiver_ResultsSource, m_archiveSummaryTextBox.Font);
            var sizeSourceChar = (double)sizeOfSource.Width / m_results.Source.VirtualName.Length;
            var sizeCanFit = (int)Math.Floor((m_archiveSummaryTextBox.ClientSize.Width - sizeOfSourcePreTag.Width) / sizeSourceChar);
            summaryText.Append(string.Format("{0} {1}", CyPrjMgmtResource.Archiver_ResultsSource, CyPathUtil.ShortenPath(m_results.Source.VirtualName, sizeCanFit)));
            summaryText.Append(Environment.NewLine);

            // same as above
            var destPath = ArchivePath;
            var sizeOfDest = TextRenderer.MeasureText(destPath, m_archiveSummaryTextBox.Font);
            var sizeOfDestPreTag = TextRenderer.MeasureText(CyPrjMgmtResource.Archiver_ResultsDest, m_archiveSummaryTextBox.Font);
            var sizeDestChar = (double)sizeOfDest.Width / destPath.Length;
            sizeCanFit = (int)Math.Floor((m_archiveSummaryTextBox.ClientSize.Width - sizeOfDestPreTag.Width) / sizeDestChar);
            // After a failure ArchivePath is empty and is printed without shortening.
            summaryText.Append(string.Format("{0} {1}", CyPrjMgmtResource.Archiver_ResultsDest, (!string.IsNullOrEmpty(destPath)) ? CyPathUtil.ShortenPath(destPath, sizeCanFit) : destPath));
            summaryText.Append(Environment.NewLine);

            summaryText.Append(string.Format(CyPrjMgmtResource.Archiver_ResultsLevel, GetArchiveLevelDisplay(m_results.ArchiveLevel)));
            summaryText.Append(Environment.NewLine);

            summaryText.Append(string.Format(CyPrjMgmtResource.Archiver_ResultsZip, m_results.CompressArchive ? CyPrjMgmtResource.Yes : CyPrjMgmtResource.No));

            m_archiveSummaryTextBox.AppendText(summaryText.ToString());

            // Both lists are added only after a successful archive; FormatMissingItemInfo checks
            // that itself.
            FormatMissingItemInfo(m_results.MissingFiles, CyPrjMgmtResource.Archiver_ResultsMissingFiles);
            FormatMissingItemInfo(m_results.UnfoundProjects, CyPrjMgmtResource.Archiver_ResultsMissingProjects);
        }

        /// <summary>
        /// Each path is shortened to the full box width, with no label, using the same
        /// per-character estimate as the summary lines, and all paths are added in blue before the
        /// previous color is restored.
        /// </summary>
        private void FormatMissingItemInfo(List<string> missingItems, string missingItemsMessage)
        {
            if (m_results.Err.IsOk && missingItems.Count > 0)
            {
                m_archiveSummaryTextBox.AppendText(Environment.NewLine);
                m_archiveSummaryTextBox.AppendText(Environment.NewLine);
                m_archiveSummaryTextBox.AppendText(missingItemsMessage);
                m_archiveSummaryTextBox.AppendText(Environment.NewLine);
                var allFilesPaths = new StringBuilder();
                // we've discovered some missing files, tell the user about them and give the option to re-archive if they fix their projects up
                foreach (var missingFilePath in missingItems)
                {
                    var missingFileSize = TextRenderer.MeasureText(missingFilePath, m_archiveSummaryTextBox.Font);
                    var missingFileCharSize = (double)missingFileSize.Width / missingFilePath.Length;
                    var numberOfCharsThatWillFit = (int)Math.Floor(m_archiveSummaryTextBox.ClientSize.Width / missingFileCharSize);

                    // note using this function anywhere that margins may change the window width. because of how word-wrap works once it goes to a smaller window, the last line will wrap up handing
                    // the path off to the line above it.  doesn't happen at the larger window width.
                    allFilesPaths.Append(CyPathUtil.ShortenPath(missingFilePath, numberOfCharsThatWillFit));
                    allFilesPaths.Append(Environment.NewLine);
                }

                var saveColor = m_archiveSummaryTextBox.SelectionColor;
                m_archiveSummaryTextBox.SelectionColor = Color.Blue;
                m_archiveSummaryTextBox.AppendText(allFilesPaths.ToString());
                m_archiveSummaryTextBox.SelectionColor = saveColor;
            }
        }

        /// <summary>
        /// TYPICAL shows as Minimal, matching the button that the Level property maps to TYPICAL;
        /// unknown values show as an empty string.
        /// </summary>
        private string GetArchiveLevelDisplay(CyArchiverLevel level)
        {
            switch (level)
            {
                case CyArchiverLevel.TYPICAL:
                    return CyPrjMgmtResource.Minimal;

                case CyArchiverLevel.COMPLETE:
                    return CyPrjMgmtResource.Complete;

                case CyArchiverLevel.BUNDLE:
                    return CyPrjMgmtResource.Bundle;

                default:
                    return string.Empty;
            }
        }

        #endregion DETAILS PAGE

        // ***********************************
        #region ICyArchivingWizard

        Control ICyArchiverWizard.Control
        {
            // Gives the ICyArchiverWizard interface the form itself as its control.
            get { return this; }
        }

        // ***********************************
        #region PUBLIC API

        public bool OpenInExplorer
        {
            // False until an archive has finished without error, whatever the checkbox shows.
            get { return m_results != null && m_results.Err.IsOk && m_openInExplorerCheckBox.Checked; }
        }

        public string ArchivePath
        {
            // Empty until an archive succeeds; after that it is the destination path that
            // CreateArchive stored on the data.
            get { return m_results != null && m_results.Err.IsOk ? m_results.DestPath : string.Empty; }
        }

        #endregion PUBLIC API

        #endregion ICyArchivingWizard

        #region Window Designer Generated Code

        /// <summary>
        /// Owns the error provider, which is built with this container, so Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private ActiproSoftware.Wizard.Wizard m_wizardControl;
        private ActiproSoftware.Wizard.WizardPage wizardPage1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.RadioButton m_completeRadioButton;
        private System.Windows.Forms.RadioButton m_bundleRadioButton;
        private System.Windows.Forms.RadioButton m_minimalRadioButton;
        private System.Windows.Forms.CheckBox m_compressCheckBox;
        private System.Windows.Forms.TextBox m_nameTextBox;
        private System.Windows.Forms.Label m_nameLabel;
        private NorleNo.Common.Base.Controls.CyEllipsisFolderBrowseButton m_ellipsisFolderBrowseButton;
        private System.Windows.Forms.TextBox m_destTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox m_sourceComboBox;
        private System.Windows.Forms.Label label1;
        private ActiproSoftware.Wizard.WizardPage wizardPage2;
        private System.Windows.Forms.CheckBox m_includeStdLibsCheckBox;
        private System.Windows.Forms.Panel panel2;
        private ActiproSoftware.Wizard.WizardPage wizardPage3;
        private System.Windows.Forms.ProgressBar m_gatherFilesProgressBar;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.CheckBox m_openInExplorerCheckBox;
        private System.Windows.Forms.PictureBox m_copyingPictureBox;
        private System.Windows.Forms.PictureBox m_validatingPictureBox;
        private System.Windows.Forms.PictureBox m_gatherFilesPictureBox;
        private System.Windows.Forms.Label m_gatheringFilesLabel;
        private System.Windows.Forms.Label m_vaildatingLabel;
        private System.Windows.Forms.Label m_copyingFilesLabel;
        private System.Windows.Forms.ProgressBar m_validatingProgressBar;
        private System.Windows.Forms.ProgressBar m_copyingProgressBar;
        private System.Windows.Forms.TableLayoutPanel m_settingsTableLayoutPanel;
        private System.Windows.Forms.ErrorProvider m_errorProvider;
        private System.Windows.Forms.TableLayoutPanel m_archivingTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel m_detailsTableLayoutPanel;
        private System.Windows.Forms.RichTextBox m_archiveSummaryTextBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the pages in the order settings, progress, summary; SelectionChanged, OnFormClosing
        /// and OnResize depend on those indices. The defaults set here (Complete level, compression
        /// and open-in-explorer checked) apply until the saved settings replace them, and the form
        /// has no close box.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ActiproSoftware.Wizard.WindowsClassicWizardRenderer windowsClassicWizardRenderer1 = new ActiproSoftware.Wizard.WindowsClassicWizardRenderer();
            this.m_wizardControl = new ActiproSoftware.Wizard.Wizard();
            this.wizardPage1 = new ActiproSoftware.Wizard.WizardPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_settingsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_minimalRadioButton = new System.Windows.Forms.RadioButton();
            this.m_completeRadioButton = new System.Windows.Forms.RadioButton();
            this.m_bundleRadioButton = new System.Windows.Forms.RadioButton();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.m_nameLabel = new System.Windows.Forms.Label();
            this.m_nameTextBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.m_includeStdLibsCheckBox = new System.Windows.Forms.CheckBox();
            this.m_compressCheckBox = new System.Windows.Forms.CheckBox();
            this.m_ellipsisFolderBrowseButton = new NorleNo.Common.Base.Controls.CyEllipsisFolderBrowseButton();
            this.m_destTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.m_sourceComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.wizardPage2 = new ActiproSoftware.Wizard.WizardPage();
            this.panel2 = new System.Windows.Forms.Panel();
            this.m_archivingTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_gatherFilesPictureBox = new System.Windows.Forms.PictureBox();
            this.m_copyingProgressBar = new System.Windows.Forms.ProgressBar();
            this.m_validatingPictureBox = new System.Windows.Forms.PictureBox();
            this.m_validatingProgressBar = new System.Windows.Forms.ProgressBar();
            this.m_copyingPictureBox = new System.Windows.Forms.PictureBox();
            this.m_gatherFilesProgressBar = new System.Windows.Forms.ProgressBar();
            this.m_copyingFilesLabel = new System.Windows.Forms.Label();
            this.m_vaildatingLabel = new System.Windows.Forms.Label();
            this.m_gatheringFilesLabel = new System.Windows.Forms.Label();
            this.wizardPage3 = new ActiproSoftware.Wizard.WizardPage();
            this.panel3 = new System.Windows.Forms.Panel();
            this.m_detailsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_archiveSummaryTextBox = new System.Windows.Forms.RichTextBox();
            this.m_openInExplorerCheckBox = new System.Windows.Forms.CheckBox();
            this.m_errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_wizardControl)).BeginInit();
            this.wizardPage1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.m_settingsTableLayoutPanel.SuspendLayout();
            this.wizardPage2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.m_archivingTableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_gatherFilesPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_validatingPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_copyingPictureBox)).BeginInit();
            this.wizardPage3.SuspendLayout();
            this.panel3.SuspendLayout();
            this.m_detailsTableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_wizardControl
            // 
            this.m_wizardControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_wizardControl.FinishButtonText = "OK";
            this.m_wizardControl.Location = new System.Drawing.Point(0, 0);
            this.m_wizardControl.Name = "m_wizardControl";
            this.m_wizardControl.NextButtonText = "Archive";
            this.m_wizardControl.Pages.AddRange(new ActiproSoftware.Wizard.WizardPage[] {
            this.wizardPage1,
            this.wizardPage2,
            this.wizardPage3});
            this.m_wizardControl.Renderer = windowsClassicWizardRenderer1;
            this.m_wizardControl.Size = new System.Drawing.Size(622, 435);
            this.m_wizardControl.TabIndex = 0;
            this.m_wizardControl.TabStop = false;
            this.m_wizardControl.Text = "wizard1";
            // 
            // wizardPage1
            // 
            this.wizardPage1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.wizardPage1.BackButtonVisible = false;
            this.wizardPage1.BackColor = System.Drawing.SystemColors.Window;
            this.wizardPage1.Controls.Add(this.panel1);
            this.wizardPage1.IsInteriorPage = false;
            this.wizardPage1.Location = new System.Drawing.Point(0, 0);
            this.wizardPage1.Name = "wizardPage1";
            this.wizardPage1.Size = new System.Drawing.Size(622, 396);
            this.wizardPage1.TabIndex = 10;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.m_settingsTableLayoutPanel);
            this.panel1.Controls.Add(this.m_compressCheckBox);
            this.panel1.Controls.Add(this.m_ellipsisFolderBrowseButton);
            this.panel1.Controls.Add(this.m_destTextBox);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.m_sourceComboBox);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(622, 396);
            this.panel1.TabIndex = 0;
            // 
            // m_settingsTableLayoutPanel
            // 
            this.m_settingsTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_settingsTableLayoutPanel.AutoScroll = true;
            this.m_settingsTableLayoutPanel.ColumnCount = 3;
            this.m_settingsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 21F));
            this.m_settingsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_settingsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_settingsTableLayoutPanel.Controls.Add(this.m_minimalRadioButton, 0, 0);
            this.m_settingsTableLayoutPanel.Controls.Add(this.m_completeRadioButton, 0, 2);
            this.m_settingsTableLayoutPanel.Controls.Add(this.m_bundleRadioButton, 0, 4);
            this.m_settingsTableLayoutPanel.Controls.Add(this.label5, 1, 3);
            this.m_settingsTableLayoutPanel.Controls.Add(this.label4, 1, 1);
            this.m_settingsTableLayoutPanel.Controls.Add(this.m_nameLabel, 1, 7);
            this.m_settingsTableLayoutPanel.Controls.Add(this.m_nameTextBox, 2, 7);
            this.m_settingsTableLayoutPanel.Controls.Add(this.label6, 1, 5);
            this.m_settingsTableLayoutPanel.Controls.Add(this.m_includeStdLibsCheckBox, 2, 8);
            this.m_settingsTableLayoutPanel.Location = new System.Drawing.Point(102, 97);
            this.m_settingsTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.m_settingsTableLayoutPanel.Name = "m_settingsTableLayoutPanel";
            this.m_settingsTableLayoutPanel.RowCount = 9;
            this.m_settingsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_settingsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_settingsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_settingsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_settingsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_settingsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_settingsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.m_settingsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_settingsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_settingsTableLayoutPanel.Size = new System.Drawing.Size(468, 286);
            this.m_settingsTableLayoutPanel.TabIndex = 60;
            // 
            // m_minimalRadioButton
            // 
            this.m_minimalRadioButton.AutoSize = true;
            this.m_settingsTableLayoutPanel.SetColumnSpan(this.m_minimalRadioButton, 3);
            this.m_minimalRadioButton.Location = new System.Drawing.Point(0, 3);
            this.m_minimalRadioButton.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.m_minimalRadioButton.Name = "m_minimalRadioButton";
            this.m_minimalRadioButton.Size = new System.Drawing.Size(76, 21);
            this.m_minimalRadioButton.TabIndex = 6;
            this.m_minimalRadioButton.Text = "Minimal";
            this.m_minimalRadioButton.UseVisualStyleBackColor = true;
            // 
            // m_completeRadioButton
            // 
            this.m_completeRadioButton.AutoSize = true;
            this.m_completeRadioButton.Checked = true;
            this.m_settingsTableLayoutPanel.SetColumnSpan(this.m_completeRadioButton, 3);
            this.m_completeRadioButton.Location = new System.Drawing.Point(0, 64);
            this.m_completeRadioButton.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.m_completeRadioButton.Name = "m_completeRadioButton";
            this.m_completeRadioButton.Size = new System.Drawing.Size(88, 21);
            this.m_completeRadioButton.TabIndex = 7;
            this.m_completeRadioButton.TabStop = true;
            this.m_completeRadioButton.Text = "Complete";
            this.m_completeRadioButton.UseVisualStyleBackColor = true;
            // 
            // m_bundleRadioButton
            // 
            this.m_bundleRadioButton.AutoSize = true;
            this.m_settingsTableLayoutPanel.SetColumnSpan(this.m_bundleRadioButton, 3);
            this.m_bundleRadioButton.Location = new System.Drawing.Point(0, 142);
            this.m_bundleRadioButton.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.m_bundleRadioButton.Name = "m_bundleRadioButton";
            this.m_bundleRadioButton.Size = new System.Drawing.Size(73, 21);
            this.m_bundleRadioButton.TabIndex = 8;
            this.m_bundleRadioButton.Text = "Bundle";
            this.m_bundleRadioButton.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoEllipsis = true;
            this.label5.AutoSize = true;
            this.m_settingsTableLayoutPanel.SetColumnSpan(this.label5, 2);
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(21, 88);
            this.label5.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(431, 51);
            this.label5.TabIndex = 57;
            this.label5.Text = "Archives all source files, generated source files, build output files, and user d" +
    "ata files that are also located under the Source\'s parent directory.";
            // 
            // label4
            // 
            this.label4.AutoEllipsis = true;
            this.label4.AutoSize = true;
            this.m_settingsTableLayoutPanel.SetColumnSpan(this.label4, 2);
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(21, 27);
            this.label4.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(416, 34);
            this.label4.TabIndex = 56;
            this.label4.Text = "Archives all source files and generated source files that are also located under " +
    "the Source\'s parent directory.";
            // 
            // m_nameLabel
            // 
            this.m_nameLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_nameLabel.AutoSize = true;
            this.m_nameLabel.Location = new System.Drawing.Point(21, 232);
            this.m_nameLabel.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.m_nameLabel.Name = "m_nameLabel";
            this.m_nameLabel.Size = new System.Drawing.Size(49, 17);
            this.m_nameLabel.TabIndex = 50;
            this.m_nameLabel.Text = "Name:";
            // 
            // m_nameTextBox
            // 
            this.m_nameTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_nameTextBox.Location = new System.Drawing.Point(76, 230);
            this.m_nameTextBox.Name = "m_nameTextBox";
            this.m_nameTextBox.Size = new System.Drawing.Size(389, 22);
            this.m_nameTextBox.TabIndex = 2;
            // 
            // label6
            // 
            this.label6.AutoEllipsis = true;
            this.label6.AutoSize = true;
            this.m_settingsTableLayoutPanel.SetColumnSpan(this.label6, 2);
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(21, 166);
            this.label6.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(426, 51);
            this.label6.TabIndex = 58;
            this.label6.Text = "Archives all source files, generated source files, build output files, user data" +
    " files, and dependent projects (no matter where they are located). Note: prj/wk" +
    "sp references are updated as needed.";
            // 
            // m_includeStdLibsCheckBox
            // 
            this.m_includeStdLibsCheckBox.AutoSize = true;
            this.m_includeStdLibsCheckBox.Location = new System.Drawing.Point(76, 258);
            this.m_includeStdLibsCheckBox.Name = "m_includeStdLibsCheckBox";
            this.m_includeStdLibsCheckBox.Size = new System.Drawing.Size(244, 21);
            this.m_includeStdLibsCheckBox.TabIndex = 9;
            this.m_includeStdLibsCheckBox.Text = "Include standard Galdenia libraries";
            this.m_includeStdLibsCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_compressCheckBox
            // 
            this.m_compressCheckBox.AutoSize = true;
            this.m_compressCheckBox.Checked = true;
            this.m_compressCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_compressCheckBox.Location = new System.Drawing.Point(102, 70);
            this.m_compressCheckBox.Name = "m_compressCheckBox";
            this.m_compressCheckBox.Size = new System.Drawing.Size(176, 21);
            this.m_compressCheckBox.TabIndex = 5;
            this.m_compressCheckBox.Text = "Compress Archive (zip)";
            this.m_compressCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_ellipsisFolderBrowseButton
            // 
            this.m_ellipsisFolderBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ellipsisFolderBrowseButton.AutoSize = true;
            this.m_ellipsisFolderBrowseButton.DefaultPath = null;
            this.m_ellipsisFolderBrowseButton.Description = "";
            this.m_ellipsisFolderBrowseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_ellipsisFolderBrowseButton.Location = new System.Drawing.Point(576, 39);
            this.m_ellipsisFolderBrowseButton.Name = "m_ellipsisFolderBrowseButton";
            this.m_ellipsisFolderBrowseButton.SelectedPath = "";
            this.m_ellipsisFolderBrowseButton.Size = new System.Drawing.Size(34, 28);
            this.m_ellipsisFolderBrowseButton.TabIndex = 4;
            this.m_ellipsisFolderBrowseButton.Text = "...";
            this.m_ellipsisFolderBrowseButton.UseVisualStyleBackColor = true;
            // 
            // m_destTextBox
            // 
            this.m_destTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_destTextBox.Location = new System.Drawing.Point(102, 42);
            this.m_destTextBox.Name = "m_destTextBox";
            this.m_destTextBox.Size = new System.Drawing.Size(468, 22);
            this.m_destTextBox.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 45);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(83, 17);
            this.label2.TabIndex = 47;
            this.label2.Text = "Destination:";
            // 
            // m_sourceComboBox
            // 
            this.m_sourceComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_sourceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_sourceComboBox.FormattingEnabled = true;
            this.m_sourceComboBox.Location = new System.Drawing.Point(102, 12);
            this.m_sourceComboBox.Name = "m_sourceComboBox";
            this.m_sourceComboBox.Size = new System.Drawing.Size(468, 24);
            this.m_sourceComboBox.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(57, 17);
            this.label1.TabIndex = 45;
            this.label1.Text = "Source:";
            // 
            // wizardPage2
            // 
            this.wizardPage2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.wizardPage2.BackButtonVisible = false;
            this.wizardPage2.BackColor = System.Drawing.SystemColors.Window;
            this.wizardPage2.CancelButtonVisible = false;
            this.wizardPage2.Controls.Add(this.panel2);
            this.wizardPage2.FinishButtonVisible = false;
            this.wizardPage2.IsInteriorPage = false;
            this.wizardPage2.Location = new System.Drawing.Point(0, 0);
            this.wizardPage2.Name = "wizardPage2";
            this.wizardPage2.NextButtonVisible = false;
            this.wizardPage2.Size = new System.Drawing.Size(622, 396);
            this.wizardPage2.TabIndex = 1;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.Control;
            this.panel2.Controls.Add(this.m_archivingTableLayoutPanel);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(622, 396);
            this.panel2.TabIndex = 0;
            // 
            // m_archivingTableLayoutPanel
            // 
            this.m_archivingTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_archivingTableLayoutPanel.ColumnCount = 3;
            this.m_archivingTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.m_archivingTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_archivingTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_archivingTableLayoutPanel.Controls.Add(this.m_gatherFilesPictureBox, 0, 0);
            this.m_archivingTableLayoutPanel.Controls.Add(this.m_copyingProgressBar, 2, 2);
            this.m_archivingTableLayoutPanel.Controls.Add(this.m_validatingPictureBox, 0, 1);
            this.m_archivingTableLayoutPanel.Controls.Add(this.m_validatingProgressBar, 2, 1);
            this.m_archivingTableLayoutPanel.Controls.Add(this.m_copyingPictureBox, 0, 2);
            this.m_archivingTableLayoutPanel.Controls.Add(this.m_gatherFilesProgressBar, 2, 0);
            this.m_archivingTableLayoutPanel.Controls.Add(this.m_copyingFilesLabel, 1, 2);
            this.m_archivingTableLayoutPanel.Controls.Add(this.m_vaildatingLabel, 1, 1);
            this.m_archivingTableLayoutPanel.Controls.Add(this.m_gatheringFilesLabel, 1, 0);
            this.m_archivingTableLayoutPanel.Location = new System.Drawing.Point(12, 12);
            this.m_archivingTableLayoutPanel.Name = "m_archivingTableLayoutPanel";
            this.m_archivingTableLayoutPanel.RowCount = 3;
            this.m_archivingTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.m_archivingTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.m_archivingTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.m_archivingTableLayoutPanel.Size = new System.Drawing.Size(598, 106);
            this.m_archivingTableLayoutPanel.TabIndex = 23;
            // 
            // m_gatherFilesPictureBox
            // 
            this.m_gatherFilesPictureBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_gatherFilesPictureBox.Image = global::NorleNo.Common.ProjMgmt.CyPrjMgmtResource.CheckMarkImage;
            this.m_gatherFilesPictureBox.Location = new System.Drawing.Point(3, 9);
            this.m_gatherFilesPictureBox.Name = "m_gatherFilesPictureBox";
            this.m_gatherFilesPictureBox.Size = new System.Drawing.Size(16, 16);
            this.m_gatherFilesPictureBox.TabIndex = 18;
            this.m_gatherFilesPictureBox.TabStop = false;
            // 
            // m_copyingProgressBar
            // 
            this.m_copyingProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_copyingProgressBar.Location = new System.Drawing.Point(202, 76);
            this.m_copyingProgressBar.Name = "m_copyingProgressBar";
            this.m_copyingProgressBar.Size = new System.Drawing.Size(393, 23);
            this.m_copyingProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.m_copyingProgressBar.TabIndex = 22;
            // 
            // m_validatingPictureBox
            // 
            this.m_validatingPictureBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_validatingPictureBox.Image = global::NorleNo.Common.ProjMgmt.CyPrjMgmtResource.CheckMarkImage;
            this.m_validatingPictureBox.Location = new System.Drawing.Point(3, 44);
            this.m_validatingPictureBox.Name = "m_validatingPictureBox";
            this.m_validatingPictureBox.Size = new System.Drawing.Size(16, 16);
            this.m_validatingPictureBox.TabIndex = 19;
            this.m_validatingPictureBox.TabStop = false;
            // 
            // m_validatingProgressBar
            // 
            this.m_validatingProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_validatingProgressBar.Location = new System.Drawing.Point(202, 41);
            this.m_validatingProgressBar.Name = "m_validatingProgressBar";
            this.m_validatingProgressBar.Size = new System.Drawing.Size(393, 23);
            this.m_validatingProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.m_validatingProgressBar.TabIndex = 21;
            // 
            // m_copyingPictureBox
            // 
            this.m_copyingPictureBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_copyingPictureBox.Image = global::NorleNo.Common.ProjMgmt.CyPrjMgmtResource.CheckMarkImage;
            this.m_copyingPictureBox.Location = new System.Drawing.Point(3, 80);
            this.m_copyingPictureBox.Name = "m_copyingPictureBox";
            this.m_copyingPictureBox.Size = new System.Drawing.Size(16, 16);
            this.m_copyingPictureBox.TabIndex = 20;
            this.m_copyingPictureBox.TabStop = false;
            // 
            // m_gatherFilesProgressBar
            // 
            this.m_gatherFilesProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_gatherFilesProgressBar.Location = new System.Drawing.Point(202, 6);
            this.m_gatherFilesProgressBar.Name = "m_gatherFilesProgressBar";
            this.m_gatherFilesProgressBar.Size = new System.Drawing.Size(393, 23);
            this.m_gatherFilesProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.m_gatherFilesProgressBar.TabIndex = 0;
            // 
            // m_copyingFilesLabel
            // 
            this.m_copyingFilesLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_copyingFilesLabel.AutoSize = true;
            this.m_copyingFilesLabel.Location = new System.Drawing.Point(25, 79);
            this.m_copyingFilesLabel.Name = "m_copyingFilesLabel";
            this.m_copyingFilesLabel.Size = new System.Drawing.Size(92, 17);
            this.m_copyingFilesLabel.TabIndex = 15;
            this.m_copyingFilesLabel.Text = "Copying Files";
            // 
            // m_vaildatingLabel
            // 
            this.m_vaildatingLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_vaildatingLabel.AutoSize = true;
            this.m_vaildatingLabel.Location = new System.Drawing.Point(25, 44);
            this.m_vaildatingLabel.Name = "m_vaildatingLabel";
            this.m_vaildatingLabel.Size = new System.Drawing.Size(70, 17);
            this.m_vaildatingLabel.TabIndex = 16;
            this.m_vaildatingLabel.Text = "Validating";
            // 
            // m_gatheringFilesLabel
            // 
            this.m_gatheringFilesLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_gatheringFilesLabel.AutoSize = true;
            this.m_gatheringFilesLabel.Location = new System.Drawing.Point(25, 9);
            this.m_gatheringFilesLabel.Name = "m_gatheringFilesLabel";
            this.m_gatheringFilesLabel.Size = new System.Drawing.Size(171, 17);
            this.m_gatheringFilesLabel.TabIndex = 17;
            this.m_gatheringFilesLabel.Text = "Gathering Files to Archive";
            // 
            // wizardPage3
            // 
            this.wizardPage3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.wizardPage3.BackButtonVisible = false;
            this.wizardPage3.BackColor = System.Drawing.SystemColors.Window;
            this.wizardPage3.CancelButtonVisible = false;
            this.wizardPage3.Controls.Add(this.panel3);
            this.wizardPage3.FinishButtonEnabled = ActiproSoftware.Wizard.WizardButtonEnabledDefault.True;
            this.wizardPage3.IsInteriorPage = false;
            this.wizardPage3.Location = new System.Drawing.Point(0, 0);
            this.wizardPage3.Name = "wizardPage3";
            this.wizardPage3.NextButtonVisible = false;
            this.wizardPage3.Size = new System.Drawing.Size(622, 396);
            this.wizardPage3.TabIndex = 3;
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.SystemColors.Control;
            this.panel3.Controls.Add(this.m_detailsTableLayoutPanel);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(622, 396);
            this.panel3.TabIndex = 0;
            // 
            // m_detailsTableLayoutPanel
            // 
            this.m_detailsTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_detailsTableLayoutPanel.BackColor = System.Drawing.SystemColors.Control;
            this.m_detailsTableLayoutPanel.ColumnCount = 1;
            this.m_detailsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_detailsTableLayoutPanel.Controls.Add(this.m_archiveSummaryTextBox, 0, 0);
            this.m_detailsTableLayoutPanel.Controls.Add(this.m_openInExplorerCheckBox, 0, 1);
            this.m_detailsTableLayoutPanel.Location = new System.Drawing.Point(12, 12);
            this.m_detailsTableLayoutPanel.Name = "m_detailsTableLayoutPanel";
            this.m_detailsTableLayoutPanel.RowCount = 2;
            this.m_detailsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_detailsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_detailsTableLayoutPanel.Size = new System.Drawing.Size(598, 371);
            this.m_detailsTableLayoutPanel.TabIndex = 18;
            // 
            // m_archiveSummaryTextBox
            // 
            this.m_archiveSummaryTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.m_archiveSummaryTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_archiveSummaryTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_archiveSummaryTextBox.Location = new System.Drawing.Point(3, 3);
            this.m_archiveSummaryTextBox.Name = "m_archiveSummaryTextBox";
            this.m_archiveSummaryTextBox.ReadOnly = true;
            this.m_archiveSummaryTextBox.Size = new System.Drawing.Size(592, 338);
            this.m_archiveSummaryTextBox.TabIndex = 17;
            this.m_archiveSummaryTextBox.Text = "";
            // 
            // m_openInExplorerCheckBox
            // 
            this.m_openInExplorerCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_openInExplorerCheckBox.AutoSize = true;
            this.m_openInExplorerCheckBox.Checked = true;
            this.m_openInExplorerCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_openInExplorerCheckBox.Location = new System.Drawing.Point(3, 347);
            this.m_openInExplorerCheckBox.Name = "m_openInExplorerCheckBox";
            this.m_openInExplorerCheckBox.Size = new System.Drawing.Size(246, 21);
            this.m_openInExplorerCheckBox.TabIndex = 1;
            this.m_openInExplorerCheckBox.Text = "Open archive in Windows Explorer";
            this.m_openInExplorerCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.ContainerControl = this;
            // 
            // CyArchivingWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(622, 435);
            this.ControlBox = false;
            this.Controls.Add(this.m_wizardControl);
            this.MinimumSize = new System.Drawing.Size(500, 459);
            this.Name = "CyArchivingWizard";
            this.Text = "Workspace/Project Archiver";
            ((System.ComponentModel.ISupportInitialize)(this.m_wizardControl)).EndInit();
            this.wizardPage1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.m_settingsTableLayoutPanel.ResumeLayout(false);
            this.m_settingsTableLayoutPanel.PerformLayout();
            this.wizardPage2.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.m_archivingTableLayoutPanel.ResumeLayout(false);
            this.m_archivingTableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_gatherFilesPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_validatingPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_copyingPictureBox)).EndInit();
            this.wizardPage3.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.m_detailsTableLayoutPanel.ResumeLayout(false);
            this.m_detailsTableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion Window Designer Generated Code
    }
}
