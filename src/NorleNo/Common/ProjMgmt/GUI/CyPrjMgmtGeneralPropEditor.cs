/*
 * Builds a WinForms options page for project-management settings. The constructor fills checkbox
 * captions and states from a CyPrjMgmtSettings object, connects every editor to a shared dirty
 * path, and sets up autocomplete for the two PDL path boxes. OnLoad and ResetToDefaults refresh
 * all controls from three settings stores through UpdateControlValuesFromSettings. That refresh
 * runs with m_loading raised, so checkbox changes made by code do not report the page as modified.
 * User edits reach the host through the Dirty event, either after a text box passes validation or
 * when a browse button returns a path. OnApplyOk copies control values back and saves each store,
 * and PerformDispose detaches the handlers when the designer's Dispose runs.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using System.Collections.Generic;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.GUI.Properties;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public partial class CyPrjMgmtGeneralPropEditor : 
        CyUserControl, 
        ICyOptionsControl
    {
        // locals
        private CyPrjMgmtSettings m_settings;
        /// <summary>
        /// Lock object for adds and removes on the m_dirty delegate through the Dirty accessors.
        /// </summary>
        private object m_lock;
        /// <summary>
        /// True only while UpdateControlValuesFromSettings writes to the controls; StateChanged
        /// checks it to suppress Dirty for those writes.
        /// </summary>
        private Boolean m_loading;

        /// <summary>
        /// The settings reference is stored as given, so OnApplyOk and ResetToDefaults write to the
        /// same object the caller passed in.
        /// </summary>
        public CyPrjMgmtGeneralPropEditor(CyPrjMgmtSettings settings)
        {
            InitializeComponent();

            // Add the help button to the control
            AddHelp("understanding_norleno/framework/project_management_options.htm");

            m_lock = new object();
            m_settings = settings;

            // Checkbox states are set here before any CheckedChanged handler is attached, so these
            // assignments cannot raise Dirty. The auto-archive box keeps the caption set in the
            // designer.
            m_reloadDocsCheckbox.Text = CyPrjMgmtResource.ReloadDocsDesc;
            m_reloadDocsCheckbox.Checked = m_settings.ReloadDocs;
            m_showErrCheckbox.Text = CyPrjMgmtResource.ShowErrWinDesc;
            m_showErrCheckbox.Checked = m_settings.ShowErrorWin;
            m_showOutputCheckbox.Text = CyPrjMgmtResource.ShowOutputDesc;
            m_showOutputCheckbox.Checked = m_settings.ShowOutput;
            m_showWrkspcCheckbox.Text = CyPrjMgmtResource.ShowWrkspcDesc;
            m_showWrkspcCheckbox.Checked = m_settings.ShowWrkspc;
            m_reloadWrkspc.Text = CyPrjMgmtResource.ReloadWrkspc;
            m_reloadWrkspc.Checked = m_settings.ReloadWrkspc;
            m_autoArchiveWkspCheckBox.Checked = m_settings.AutoArchiveWksp;
            m_noKeilDialogCheckbox.Text = CyPrjMgmtResource.NoKeilRegistrationDialog;
            m_noKeilDialogCheckbox.Checked = m_settings.NoKeilRegistrationDialog;
            // m_loading already defaults to false; it is cleared explicitly before the handlers
            // below are attached.
            m_loading = false;

            m_reloadDocsCheckbox.CheckedChanged += StateChanged;
            m_showErrCheckbox.CheckedChanged += StateChanged;
            m_showOutputCheckbox.CheckedChanged += StateChanged;
            m_showWrkspcCheckbox.CheckedChanged += StateChanged;
            m_reloadWrkspc.CheckedChanged += StateChanged;
            m_autoArchiveWkspCheckBox.CheckedChanged += StateChanged;
            m_noKeilDialogCheckbox.CheckedChanged += StateChanged;

            // Set up the projs location
            m_projsLocTextBox.Validated += new EventHandler(StateChanged);
            // Validated follows Validating only when the handler did not cancel, so an invalid
            // path never marks the page dirty and focus stays in the box.
            m_projsLocTextBox.Validating += PathLocValidating;
            m_projsLocBrowseButton.PathSelected += new EventHandler<CySelectedEventArgs>(PathSelected);

            // Set up the myTemplates location
            m_tempProjsLocTextBox.Validated += new EventHandler(StateChanged);
            m_tempProjsLocTextBox.Validating += PathLocValidating;
            m_tempProjsLocBrowseButton.PathSelected += new EventHandler<CySelectedEventArgs>(TemplatePathSelected);

            // Set up the pdl location
            m_pdl2LocTextBox.TextChanged += new EventHandler(m_pdl2LocTextBox_TextChanged);
            m_pdl2LocTextBox.Validated += new EventHandler(StateChanged);
            m_pdl2LocTextBox.Validating += PdlPathLocValidating;
            m_pdl2LocBrowseButton.PathSelected += new EventHandler<CySelectedEventArgs>(Pdl2PathSelected);
            // Autocomplete is set up only when at least one PDL v2 entry is found; otherwise the
            // text box keeps its plain designer behavior. The suggestions are the dictionary's
            // path values, visited in ascending Version key order.
            SortedDictionary<Version, string> pdlVersions = CyPrjMgmtSettings.GetPdl2Versions();
            if (pdlVersions.Count > 0)
            {
                AutoCompleteStringCollection acsc = new AutoCompleteStringCollection();
                foreach (string path in pdlVersions.Values)
                {
                    acsc.Add(path);
                }
                m_pdl2LocTextBox.AutoCompleteCustomSource = acsc;
                m_pdl2LocTextBox.AutoCompleteMode = AutoCompleteMode.Suggest;
                m_pdl2LocTextBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
            }

            // Set up the pdl3 location
            m_pdl3LocBrowseButton.PathSelected += new EventHandler<CySelectedEventArgs>(Pdl3PathSelected);
            m_pdl3LocTextBox.TextChanged += new EventHandler(m_pdl3LocTextBox_TextChanged);
            m_pdl3LocTextBox.Validated += new EventHandler(StateChanged);
            m_pdl3LocTextBox.Validating += PdlPathLocValidating;
            // Same pattern for PDL v3, using the ExePath of each installed tool returned for the
            // PDL 3.0 identifier.
            List<LanmeFen.CyInstalledTool> pdl3Files = LanmeFen.CyInstalledTools.GetInstalledTools(LanmeFen.CyInstalledTools.PDL_3_0_GUID);
            if (pdl3Files.Count > 0)
            {
                AutoCompleteStringCollection acsc = new AutoCompleteStringCollection();
                foreach (LanmeFen.CyInstalledTool ipf in pdl3Files)
                {
                    acsc.Add(ipf.ExePath);
                }
                m_pdl3LocTextBox.AutoCompleteCustomSource = acsc;
                m_pdl3LocTextBox.AutoCompleteMode = AutoCompleteMode.Suggest;
                m_pdl3LocTextBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
            }
        }

        /// <summary>
        /// Called from Dispose(true) in the designer part, before components are disposed. A
        /// removal written as new EventHandler(StateChanged) still matches the handler added with
        /// method-group syntax, because delegate equality compares target and method.
        /// </summary>
        void PerformDispose()
        {
            // detach from all the events
            m_reloadDocsCheckbox.CheckedChanged -= StateChanged;
            m_showErrCheckbox.CheckedChanged -= StateChanged;
            m_showOutputCheckbox.CheckedChanged -= StateChanged;
            m_showWrkspcCheckbox.CheckedChanged -= StateChanged;
            m_reloadWrkspc.CheckedChanged -= StateChanged;
            m_autoArchiveWkspCheckBox.CheckedChanged -= StateChanged;
            m_noKeilDialogCheckbox.CheckedChanged -= StateChanged;

            // Detach projs location
            m_projsLocTextBox.Validated -= new EventHandler(StateChanged);
            m_projsLocTextBox.Validating -= PathLocValidating;
            m_projsLocBrowseButton.PathSelected -= new EventHandler<CySelectedEventArgs>(PathSelected);

            // Detach myTemplates location
            m_tempProjsLocTextBox.Validated -= new EventHandler(StateChanged);
            m_tempProjsLocTextBox.Validating -= PathLocValidating;
            m_tempProjsLocBrowseButton.PathSelected -= new EventHandler<CySelectedEventArgs>(TemplatePathSelected);

            // Detach the pdl location events
            m_pdl2LocTextBox.TextChanged -= new EventHandler(m_pdl2LocTextBox_TextChanged);
            m_pdl2LocTextBox.Validated -= new EventHandler(StateChanged);
            m_pdl2LocTextBox.Validating -= PdlPathLocValidating;
            m_pdl2LocBrowseButton.PathSelected -= new EventHandler<CySelectedEventArgs>(Pdl2PathSelected);

            m_pdl3LocTextBox.TextChanged -= new EventHandler(m_pdl3LocTextBox_TextChanged);
            m_pdl3LocTextBox.Validated -= new EventHandler(StateChanged);
            m_pdl3LocTextBox.Validating -= PdlPathLocValidating;
            m_pdl3LocBrowseButton.PathSelected -= new EventHandler<CySelectedEventArgs>(Pdl3PathSelected);
        }

        /// <summary>
        /// Keeps the browse button's SelectedPath equal to whatever is typed, so both always hold
        /// the same path.
        /// </summary>
        private void m_pdl2LocTextBox_TextChanged(object sender, EventArgs e)
        {
            m_pdl2LocBrowseButton.SelectedPath = m_pdl2LocTextBox.Text;
        }

        private void m_pdl3LocTextBox_TextChanged(object sender, EventArgs e)
        {
            m_pdl3LocBrowseButton.SelectedPath = m_pdl3LocTextBox.Text;
        }

        /// <summary>
        /// Browse handlers set the text and raise Dirty directly, without checking m_loading.
        /// Validated does not fire for a programmatic Text change, so this call is what reports the
        /// new path.
        /// </summary>
        private void PathSelected(Object sender, CySelectedEventArgs e)
        {
            m_projsLocTextBox.Text = e.Selected;
            OnDirty(e);
        }

        private void TemplatePathSelected(Object sender, CySelectedEventArgs e)
        {
            m_tempProjsLocTextBox.Text = e.Selected;
            OnDirty(e);
        }

        private void Pdl2PathSelected(Object sender, CySelectedEventArgs e)
        {
            m_pdl2LocTextBox.Text = e.Selected;
            OnDirty(e);
        }

        private void Pdl3PathSelected(Object sender, CySelectedEventArgs e)
        {
            m_pdl3LocTextBox.Text = e.Selected;
            OnDirty(e);
        }

        /// <summary>
        /// Shared handler for every checkbox and for each path box's Validated event; it does
        /// nothing while m_loading is true.
        /// </summary>
        private void StateChanged(object sender, EventArgs e)
        {
            if (!m_loading)
            {
                OnDirty(EventArgs.Empty);
            }
        }

        /* This handles the PDL location paths, which may be left empty */
        private void PdlPathLocValidating(object sender, CancelEventArgs e)
        {
            // validate the path passed in
            TextBox tb = sender as TextBox;
            // An empty PDL path is accepted without calling IsValidPath. Any other text that
            // IsValidPath rejects is reported through prj.InvalidPath and cancels the focus
            // change, so the user must correct it before leaving the box.
            if (tb != null &&
                !string.IsNullOrEmpty(tb.Text))
            {
                NorleNo.Common.Base.CyErr err = NorleNo.Common.Base.CyDirectory.IsValidPath(tb.Text);
                if (err.IsNotOk)
                {
                    prj.InvalidPath(CyApp.CurrentMsgMgr, tb.Text, err.Message);
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Unlike PdlPathLocValidating, this checks the text even when it is empty, so an empty
        /// projects or templates location goes through IsValidPath and is rejected if that returns
        /// an error.
        /// </summary>
        private void PathLocValidating(object sender, CancelEventArgs e)
        {
            // validate the path passed in
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                NorleNo.Common.Base.CyErr err = NorleNo.Common.Base.CyDirectory.IsValidPath(tb.Text);
                if (err.IsNotOk)
                {
                    prj.InvalidPath(CyApp.CurrentMsgMgr, tb.Text, err.Message);
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Raises m_dirty with this control as sender; a subclass can override it to intercept
        /// every dirty notification from the page.
        /// </summary>
        protected virtual void OnDirty(EventArgs e)
        {
            CyBasic.RaiseEvent(m_dirty, this, e);
        }

        /// <summary>
        /// Refreshes the controls before base.OnLoad so Load subscribers see values from the
        /// stores, which may have changed since construction.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            UpdateControlValuesFromSettings();

            base.OnLoad(e);
        }

        /// <summary>
        /// Sets m_loading for the whole refresh so CheckedChanged handlers do not raise Dirty. The
        /// path text boxes get their values only here, not in the constructor. For the PDL paths,
        /// the chained assignment sets Text first, which also updates SelectedPath through
        /// TextChanged, then assigns SelectedPath again with the same value.
        /// </summary>
        private void UpdateControlValuesFromSettings()
        {
            m_loading = true;
            m_showWrkspcCheckbox.Checked = m_settings.ShowWrkspc;
            m_showOutputCheckbox.Checked = m_settings.ShowOutput;
            m_showErrCheckbox.Checked = m_settings.ShowErrorWin;
            m_reloadDocsCheckbox.Checked = m_settings.ReloadDocs;
            m_reloadWrkspc.Checked = m_settings.ReloadWrkspc;
            m_autoArchiveWkspCheckBox.Checked = m_settings.AutoArchiveWksp;
            m_noKeilDialogCheckbox.Checked = m_settings.NoKeilRegistrationDialog;
            m_pdl2LocBrowseButton.SelectedPath = m_pdl2LocTextBox.Text = m_settings.PdlLocation;
            m_pdl3LocBrowseButton.SelectedPath = m_pdl3LocTextBox.Text = m_settings.Pdl3Location;
            // The project and template locations live in separate settings stores obtained from
            // CyApp, not in m_settings.
            CyNewProjectDialogSettings npds = CyApp.AquireSettings<CyNewProjectDialogSettings>();
            m_projsLocTextBox.Text = npds.DefaultLocation;
            CyMyTemplatesLocationSettings mtls = CyApp.AquireSettings<CyMyTemplatesLocationSettings>();
            m_tempProjsLocTextBox.Text = mtls.MyTemplatesLocation;
            m_loading = false;
        }

        /// <summary>
        /// Backing delegate for Dirty; only OnDirty invokes it.
        /// </summary>
        private event EventHandler m_dirty;
        /// <summary>State of dirty has changed. Raised when either the properties has been modified by the user.</summary>
        public event EventHandler Dirty
        {
            add
            {
                lock (m_lock)
                {
                    m_dirty += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_dirty -= value;
                }
            }
        }

        #region ICyOptionsControl member functions

        public Control Control
        {
            get { return this; }
        }

        /// <summary>
        /// Writes every control back and saves m_settings before the other two stores. Each Save is
        /// a separate call, so if a later one throws, the earlier saves stay in place.
        /// </summary>
        public void OnApplyOk()
        {
            // Persist all the settings
            m_settings.ShowWrkspc = m_showWrkspcCheckbox.Checked;
            m_settings.ShowOutput = m_showOutputCheckbox.Checked;
            m_settings.ShowErrorWin = m_showErrCheckbox.Checked;
            m_settings.ReloadDocs = m_reloadDocsCheckbox.Checked;
            m_settings.ReloadWrkspc = m_reloadWrkspc.Checked;
            m_settings.AutoArchiveWksp = m_autoArchiveWkspCheckBox.Checked;
            m_settings.NoKeilRegistrationDialog = m_noKeilDialogCheckbox.Checked;

            m_settings.PdlLocation = m_pdl2LocTextBox.Text;
            m_settings.Pdl3Location = m_pdl3LocTextBox.Text;
            m_settings.Save();

            CyNewProjectDialogSettings npds = CyApp.AquireSettings<CyNewProjectDialogSettings>();
            npds.DefaultLocation = m_projsLocTextBox.Text;
            npds.Save();

            CyMyTemplatesLocationSettings mtls = CyApp.AquireSettings<CyMyTemplatesLocationSettings>();
            mtls.MyTemplatesLocation = m_tempProjsLocTextBox.Text;
            mtls.Save();
        }

        /// <summary>
        /// Resets named settings in all three stores, including NoFamilyMigrationDialog, which has
        /// no control on this page, and then reloads the controls. The reload runs with m_loading
        /// set, so the resulting checkbox changes do not raise Dirty.
        /// </summary>
        public void ResetToDefaults()
        {
            m_settings.ResetSetting(new string[] {
                "ShowWrkspc",
                "ShowOutput",
                "ShowErrorWin",
                "ReloadDocs",
                "ReloadWrkspc",
                "AutoArchiveWksp",
                "NoKeilRegistrationDialog",
                "PdlLocation",
                "Pdl3Location",
                "NoFamilyMigrationDialog" });

            CyNewProjectDialogSettings npds = CyApp.AquireSettings<CyNewProjectDialogSettings>();
            npds.ResetSetting(new string[] {
                "DefaultLocation" });

            CyMyTemplatesLocationSettings mtls = CyApp.AquireSettings<CyMyTemplatesLocationSettings>();
            mtls.ResetSetting(new string[] {
                "MyTemplatesLocation" });

            UpdateControlValuesFromSettings();
        }

        #endregion
    }
}
