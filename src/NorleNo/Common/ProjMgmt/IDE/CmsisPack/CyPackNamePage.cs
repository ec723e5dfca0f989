/*
 * Builds the wizard page that collects a pack's vendor, name and three-part version, whether to
 * include the project datasheet, whether to install the pack, and the path to a TOOLS.INI file.
 * The constructor fills the fields from plugin settings and, when the project directory already
 * holds a gpdsc file, from that earlier export; otherwise it uses the project's display name and
 * version 1.0.0. Change handlers record problems in two error providers, and OnNext reads back
 * only m_errorProvider to decide whether the page may advance. On success OnNext copies the values
 * into the shared CyIDEData, saves the path, vendor and install choice to settings, and jumps to
 * the API files page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.Model;
using System.Windows.Forms;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.IDE.CmsisPack
{
    internal partial class CyPackNamePage : ActiproSoftware.Wizard.WizardPage, ICyIDEWizardPage
    {
        /// <summary>
        /// Prefix for error messages. Vendor and pack-name errors already carry it when their
        /// handlers set them, so OnNext adds it only to the install-pack error.
        /// </summary>
        private const string m_error = "ERROR: ";
        /// <summary>
        /// Kept so the path and checkbox handlers can pass the project to UpdateInstallPackState.
        /// </summary>
        private CyPrjMgmtProjectPrivoNoExe m_project;

        public CyPackNamePage(CyPrjMgmtProjectPrivoNoExe proj)
        {
            // Must run first, because every later line writes to controls that it creates.
            this.InitializeComponent();

            m_project = proj;
            PageCaption = "Pack Generation";
            PageDescription = "Please provide configuration information for the " +
                              CyPrjMgmtResource.SoftwarePackProductName + " application project.";
            // The warning provider shows soft-limit notices with their own icon; OnNext never
            // reads it, so warnings don't block Next.
            m_warningProvider.Icon = CyPrjMgmtResource.warning;

            CyPrjMgr plugin = CyPrjMgr.GetAppPlugin();
            m_txtPathToolsINI.Text = plugin.Settings.LastUVision5Path;
            // For devices where IsFM is true the checkbox is disabled and left unchecked, so
            // UpdateInstallPackState clears its error instead of checking a path.
            if (!CyDcUtils.IsFM(m_project.SelectedDevice)) //don't allow FM device export
            {
                m_chkInstallPack.Checked = plugin.Settings.LastInstallPackChecked;
            }
            else
            {
                m_chkInstallPack.Enabled = false;
            }

            m_txtVendor.Text = plugin.Settings.LastUVision5PackVendor;

            m_browseButtonPathSlct.SelectedPath = m_txtPathToolsINI.Text;
            m_lLbuVision.Enabled = true;

            // restore the values of a previous export, if any
            CyRsltOrErr<CyPackXmlGenerator.CyReadGpdscExportInfo> exportInfo = null;
            // Computed once: a null or empty path disables and unchecks the datasheet box, even
            // when an earlier export had it checked.
            string datasheetPath = CyPackUtils.GetDatasheetSrcPath(proj.VirtualName);
            // The gpdsc file is read only if it exists. A missing file (exportInfo stays null) and
            // a failed read both fall through to the defaults.
            if (System.IO.File.Exists(System.IO.Path.Combine(proj.VirtualDirectoryName, proj.GetGpdscFileName())))
            {
                exportInfo = CyPackXmlGenerator.ReadGpdscExportInfo(proj);
            }

            if (exportInfo != null && exportInfo.IsOk)
            {
                m_txtPack.Text = exportInfo.Value.UserPackName;
                m_numVersionMajor.Value = exportInfo.Value.UserPackVersionMajor;
                m_numVersionMinor.Value = exportInfo.Value.UserPackVersionMinor;
                m_numVersionRev.Value = exportInfo.Value.UserPackVersionRevision;
                if (!string.IsNullOrEmpty(datasheetPath))
                {
                    m_chkProjectDatasheet.Enabled = true;
                    m_chkProjectDatasheet.Checked = exportInfo.Value.UserAddDataSheet;
                }
                else
                {
                    m_chkProjectDatasheet.Enabled = false;
                    m_chkProjectDatasheet.Checked = false;
                }
            }
            else
            {
                // Names over 28 characters are a hard error in ValidateUserPackName, so the
                // default is cut. For example, a 35-character display name keeps its first 28
                // characters and passes the length check.
                if (proj.DisplayName.Length <= 28)
                {
                    m_txtPack.Text = proj.DisplayName;
                }
                else
                {
                    m_txtPack.Text = proj.DisplayName.Remove(28);
                }
                // With no earlier export the version defaults to 1.0.0.
                m_numVersionMajor.Text = "1";
                m_numVersionMinor.Text = "0";
                m_numVersionRev.Text = "0";
                if (!string.IsNullOrEmpty(datasheetPath))
                {
                    m_chkProjectDatasheet.Enabled = true;
                    m_chkProjectDatasheet.Checked = true;
                }
                else
                {
                    m_chkProjectDatasheet.Enabled = false;
                    m_chkProjectDatasheet.Checked = false;
                }
            }

            // hook up the text changed events here so we don't call actions
            // until the form's loaded
            m_txtVendor.TextChanged += m_tbVendor_TextChanged;
            m_txtPack.TextChanged += m_tbPack_TextChanged;
            m_browseButtonPathSlct.Selected += UVisionPathSelected;
            m_txtPathToolsINI.TextChanged += m_tbPathSelect_TextChanged;
            m_chkInstallPack.CheckedChanged += m_chkInstallPack_CheckedChanged;
            // Typing in the path box suggests entries from the file system's directories.
            m_txtPathToolsINI.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            m_txtPathToolsINI.AutoCompleteSource = AutoCompleteSource.FileSystemDirectories;

            // Passing true here, and only here, lets an empty path be filled by AutoFindToolsIni.
            // The TextChanged handler is already attached at this point, so a filled-in path also
            // updates the browse button.
            UpdateInstallPackState(proj, true);

            // Lines the right edges of both text boxes up with the revision box. With the designer
            // values the width is 231 + 48 - 87 = 192.
            m_txtPack.Width
                = (m_numVersionRev.Location.X + m_numVersionRev.Size.Width) - m_txtPack.Left;
            m_txtVendor.Width
                = (m_numVersionRev.Location.X + m_numVersionRev.Size.Width) - m_txtVendor.Left;

            // The handlers were attached after the values were set, so both fields are validated
            // once here. This makes errors visible at once and makes OnNext see them.
            ValidateUserPackName();
            m_tbVendor_TextChanged(m_txtVendor, EventArgs.Empty);
        }

        /// <summary>
        /// Called from Dispose only when disposing is true; detaches the five handlers that the
        /// constructor attached.
        /// </summary>
        private void PerformDispose()
        {
            m_txtVendor.TextChanged -= m_tbVendor_TextChanged;
            m_txtPack.TextChanged -= m_tbPack_TextChanged;
            m_browseButtonPathSlct.Selected -= UVisionPathSelected;
            m_txtPathToolsINI.TextChanged -= m_tbPathSelect_TextChanged;
            m_chkInstallPack.CheckedChanged -= m_chkInstallPack_CheckedChanged;
        }

        // OnPageEntering is called for next and back button clicks.
        public void OnPageEntering(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
            // PackName is set only by OnNext, so this restores what the user entered before
            // leaving the page. Setting Vendor and UserPackName fires their validation handlers;
            // the version setters do not validate.
            if (data.PackName != null)
            {
                Vendor = data.PackName.Vendor;
                UserPackName = data.PackName.UserPackName;
                Major = data.PackName.Major;
                Minor = data.PackName.Minor;
                Rev = data.PackName.Revision;
            }
        }

        public void OnPageEnter(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
            Wizard.NextButton.Focus();
        }
        /// <summary>
        /// Collects every error from m_errorProvider and returns them joined one per line. In that
        /// case nothing is written to data or settings.
        /// </summary>
        CyErr ICyIDEWizardPage.OnNext(CyIDEData data, ActiproSoftware.Wizard.WizardPageCancelEventArgs e)
        {
            var errors = new List<string>();
            string errorMessage = null;

            // The install-pack message comes from UpdateInstallPackState without a prefix, so it
            // is prefixed here.
            string error = m_errorProvider.GetError(m_chkInstallPack);
            if (!string.IsNullOrEmpty(error))
            {
                errors.Add(m_error + error);
            }

            error = m_errorProvider.GetError(m_txtPack);
            if (!string.IsNullOrEmpty(error))
            {
                errors.Add(error);
            }

            error = m_errorProvider.GetError(m_txtVendor);
            if (!string.IsNullOrEmpty(error))
            {
                errors.Add(error);
            }

            if (errors.Count > 0)
            {
                errorMessage = String.Join(Environment.NewLine, errors.ToArray());
                return new CyErr(errorMessage);
            }

            // Values are read through the properties, so names are trimmed and versions rounded.
            data.PackName = new CyPackName(Vendor, UserPackName, Major, Minor, Rev);
            data.AddDatasheetToPack = m_chkProjectDatasheet.Checked;
            data.InstallPackChecked = m_chkInstallPack.Checked;
            data.PathToToolsINI = m_txtPathToolsINI.Text;

            // Save current settings
            CyPrjMgr plugin = CyPrjMgr.GetAppPlugin();
            CyPrjMgmtSettings settings = plugin.Settings;
            // Saved only after validation passes; the constructor reads these back next time. The
            // datasheet choice is not saved here; it comes back from the gpdsc file instead.
            settings.LastUVision5Path           = m_txtPathToolsINI.Text;
            settings.LastUVision5PackVendor     = m_txtVendor.Text;
            settings.LastInstallPackChecked     = m_chkInstallPack.Checked;

            var wiz = ParentForm as CyIDEWizard;
            // The next page is chosen explicitly rather than left to the wizard's default order.
            wiz.SelectPage(wiz.m_apiFilesPage, e);

            return CyErr.Ok;
        }
        /// <summary>
        /// Values are committed only in OnNext, so going back or finishing stores nothing.
        /// </summary>
        public void OnBack(CyIDEData data)
        {
        }
        public void OnFinish(CyIDEData data)
        {
        }

        void m_tbVendor_TextChanged(object sender, EventArgs e)
        {
            // The vendor is checked with the same character rule as the pack name but has no
            // length limits; a null error clears the icon.
            CyErr result = CyPackUtils.IsValidInPackName(Vendor);

            m_errorProvider.SetError(m_txtVendor, result.IsOk ? null : m_error + result.Message);
        }

        void m_tbPack_TextChanged(object sender, EventArgs e)
        {
            ValidateUserPackName();
        }

        /// <summary>
        /// Hard errors are invalid characters and a trimmed length over 28. The soft warning
        /// appears only with no errors and a length over 12. For example, 10 characters gives
        /// neither, 20 gives a warning only, and 30 gives an error only.
        /// </summary>
        private void ValidateUserPackName()
        {
            var errors = new List<string>();

            CyErr result = CyPackUtils.IsValidInPackName(UserPackName);
            if (result.IsNotOk)
            {
                errors.Add(m_error + result.Message);
            }
            if (UserPackName.Length > 28)
            {
                string error = String.Format(CyPrjMgmtResource.UVisionHardLimit,
                    Environment.NewLine, 29, CyIDEExportManager.UVisionProductName, 48);
                errors.Add(m_error + error);
            }
            // Joining an empty list gives an empty string, which clears the error icon.
            m_errorProvider.SetError(m_txtPack, String.Join(Environment.NewLine, errors.ToArray()));

            if (errors.Count == 0 && UserPackName.Length > 12)
            {
                string warning = String.Format(CyPrjMgmtResource.UVisionSoftLimit,
                    Environment.NewLine, 12, CyIDEExportManager.UVisionProductName, 33, 32);
                m_warningProvider.SetError(m_txtPack, warning);
            }
            else
            {
                m_warningProvider.SetError(m_txtPack, null);
            }
        }

        string UserPackName
        {
            get
            {
                // Leading and trailing spaces are ignored for validation and output, but the
                // setter stores text unchanged.
                return m_txtPack.Text.Trim();
            }
            set
            {
                m_txtPack.Text = value;
            }
        }

        string Vendor
        {
            get
            {
                return m_txtVendor.Text.Trim();
            }
            set
            {
                m_txtVendor.Text = value;
            }
        }

        int Major
        {
            get
            {
                // The designer limits each box to 0 through 65535, which fits in an int.
                return Convert.ToInt32(m_numVersionMajor.GetRoundedValue());
            }
            set
            {
                m_numVersionMajor.Value = value;
            }
        }
        int Minor
        {
            get
            {
                return Convert.ToInt32(m_numVersionMinor.GetRoundedValue());
            }
            set
            {
                m_numVersionMinor.Value = value;
            }
        }
        int Rev
        {
            get
            {
                return Convert.ToInt32(m_numVersionRev.GetRoundedValue());
            }
            set
            {
                m_numVersionRev.Value = value;
            }
        }

        /// <summary>
        /// Acts only while the checkbox is checked. An empty path, an unreadable version or an
        /// unsupported version sets the error; unchecking clears it.
        /// </summary>
        private void UpdateInstallPackState(CyPrjMgmtProjectPrivoNoExe proj, bool ifAutoPopulate)
        {
            CyErr result = CyErr.Ok;

            if (m_chkInstallPack.Checked)
            {
                if (string.IsNullOrEmpty(m_txtPathToolsINI.Text))
                {
                    if (ifAutoPopulate)
                    {
                        m_txtPathToolsINI.Text = AutoFindToolsIni(proj);
                    }
                }

                // Without a path no MDK installation can be found, so this is flagged as an error.
                if (string.IsNullOrEmpty(m_txtPathToolsINI.Text))
                {
                    result = new CyErr("Could not find the MDK installation. Please enter the path to MDK 5.10 or higher.");
                }
                else
                {
                    // Get the MDK version from the selected path.
                    CyRsltOrErr<CyVersion> mdkVersionResult = CyPackUtils.GetMdkVersion(m_txtPathToolsINI.Text);

                    // Support is tested only when the version was read; otherwise the read error
                    // itself becomes the message.
                    if(mdkVersionResult.IsOk)
                    {
                        result = CyPackUtils.IsSupportedMdkVersion(mdkVersionResult.Value);
                    }
                    else
                    {
                        result = mdkVersionResult.Error;
                    }
                }

                m_errorProvider.SetError(m_chkInstallPack, result.IsOk ? null : result.Message);
            }
            else
            {
                m_errorProvider.SetError(m_chkInstallPack, null);
            }
        }

        /// <summary>
        /// Keeps the browse dialog's start path in step with the typed text. It revalidates without
        /// auto-filling, so clearing the box leaves it empty and shows the error.
        /// </summary>
        private void m_tbPathSelect_TextChanged(object sender, EventArgs e)
        {
            m_browseButtonPathSlct.SelectedPath = m_txtPathToolsINI.Text;
            UpdateInstallPackState(m_project, false);
        }

        private void m_chkInstallPack_CheckedChanged(object sender, EventArgs e)
        {
            UpdateInstallPackState(m_project, false);
        }

        private void UVisionPathSelected(object sender, CySelectedEventArgs e)
        {
            // Writing the chosen file into the text box fires TextChanged, so validation runs
            // through m_tbPathSelect_TextChanged.
            m_txtPathToolsINI.Text = e.Selected;
        }

        /// <summary>
        /// Uses the first usable processor's type to locate the executable. It then goes up two
        /// directory levels and appends TOOLS.INI, so C:\A\B\app.exe gives C:\A\TOOLS.INI. Returns
        /// null if the lookup fails or the file is missing.
        /// </summary>
        private static
        string AutoFindToolsIni(CyPrjMgmtProjectPrivoNoExe proj)
        {
            string retStr = null;

            CyDcProcessorType processorType = proj.SelectedDevice.UsableProcessors[0].Type;
            CyRsltOrErr<CyUVisionPathInfo> result = CyUVisionInfo.GetUVisionExePath(processorType);
            if (result.IsOk)
            {
                string uVisionExePath = result.Value.Path;

                if (System.IO.File.Exists(uVisionExePath))
                {
                    CyErr err;
                    string uVisionBinPath = CyPathUtil.GetDirectoryName(uVisionExePath, out err);
                    string uVisionPath    = CyPathUtil.GetDirectoryName(uVisionBinPath, out err);

                    retStr = System.IO.Path.Combine(uVisionPath, @"TOOLS.INI");
                }
            }

            return retStr;
        }

        private void m_lLbuVision_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the download page through the shell's default handler for the address.
            Process.Start("http://www.keil.com/download/product/");
        }
    }
}
