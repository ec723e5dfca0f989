/*
 * Lets the user choose, for each of three export targets (CMSIS pack, IAR, makefile), whether to
 * generate output, and for the CMSIS pack edit its vendor, name and version. The static m_tuples
 * table drives the pane: CreateIDETargetsControl fills each combo from it and appends the combo to
 * m_combos in the same order, and later handlers map a combo's SelectedIndex back through that
 * table. A combo change writes every selected target into the shared CyGlobalTargetIdesSettings at
 * once; version parts are written on each change, vendor and name only after their Validating
 * check passes. CreateIDETargetsControl must run before the combos are read, since m_combos is
 * empty until then.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.IDE;
using NorleNo.Common.ProjMgmt.IDE.CmsisPack;
using NorleNo.Common.ProjMgmt.Toolchains.GlobalSettings;
using static NorleNo.JalneMex.CyAutoPmInternalExport;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// Reports edits by calling OnPropertyValueChanged, and for combo changes OnDataChanged as
    /// well, so the hosting dialog learns about them.
    /// </summary>
    public class CyBuildSettingTargetIdesControl : CyBuildSettingCustomControl
    {
        #region Constructors

        /// <summary>
        /// Builds the designer controls and an empty combo list; no combo has items or handlers
        /// until CreateIDETargetsControl runs.
        /// </summary>
        public CyBuildSettingTargetIdesControl()
        {
            InitializeComponent();

            m_combos = new List<ComboBox>();
            // Pack-name soft-limit notices go to this provider, so with the warning icon they look
            // different from hard errors on m_errorProvider.
            m_warningProvider.Icon = CyPrjMgmtResource.warning;

            // Replaces the designer's short "Note:" placeholder; the label stays hidden until
            // UpdatePackName shows it in the wizard.
            m_noteLabel.Text = "Note: Once you build the project a CMSIS Pack will be generated and located under [project directory]\\Export\\Pack. The CMSIS Pack can be used in Eclipse or Atollic TrueSTUDIO or ARM MDK. \nThe name or version of the pack can be changed through the Target IDE pane in the Build Settings dialog.";

            CenterText();
        }

        /// <summary>
        /// The stored vendor, name and version are copied into the boxes before
        /// AddPackNameEventHandlers runs, so loading them writes nothing back into global settings.
        /// </summary>
        public CyBuildSettingTargetIdesControl(CyGlobalTargetIdesSettings globalSettings)
            : this()
        {
            m_globalSettings = globalSettings;

            // The same settings object is passed on so each combo starts at the stored choice.
            ISettings settings = m_globalSettings.ExportSettings;

            m_txtVendor.Text = m_globalSettings.PackVendor;
            m_txtPack.Text = m_globalSettings.PackName;

            // Stored version parts are converted to int; the boxes allow 0 to 65535 for user
            // input.
            m_numVersionMajor.Value = Convert.ToInt32(m_globalSettings.PackMajor);
            m_numVersionMinor.Value = Convert.ToInt32(m_globalSettings.PackMinor);
            m_numVersionRev.Value = Convert.ToInt32(m_globalSettings.PackRevision);

            // Called with isNewPrjWizard false, so the editable vendor, name and version fields
            // show when CMSIS is set to Generate.
            CreateIDETargetsControl(settings, combo_SelectedIndexChanged, false);
        }

        #endregion

        #region Properties

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private string UserPackName
        {
            // Leading and trailing spaces are dropped before checks and before storing.
            get { return m_txtPack.Text.Trim(); }
            set { m_txtPack.Text = value; }
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private string Vendor
        {
            get { return m_txtVendor.Text.Trim(); }
            set { m_txtVendor.Text = value; }
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private int Major
        {
            // Rounded first because the box holds a decimal and Convert.ToInt32 needs a whole
            // value.
            get { return Convert.ToInt32(m_numVersionMajor.GetRoundedValue()); }
            set { m_numVersionMajor.Value = value; }
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private int Minor
        {
            get { return Convert.ToInt32(m_numVersionMinor.GetRoundedValue()); }
            set { m_numVersionMinor.Value = value; }
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private int Rev
        {
            get { return Convert.ToInt32(m_numVersionRev.GetRoundedValue()); }
            set { m_numVersionRev.Value = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Fills each combo with the non-empty option texts of its m_tuples entry and selects the
        /// stored setting. Example: CMSIS stored as Export gives items Disable, Generate with index
        /// 1 selected; CMSIS stored as ExportNoPdl has empty text, so nothing is selected.
        /// </summary>
        public void CreateIDETargetsControl(ISettings exportSettings, EventHandler comboBoxSelectedIndexChanged, bool isNewPrjWizard)
        {
            // Must be set before UpdateCmsisSelected runs below, because UpdatePackName reads it
            // to choose between the editable fields and the note.
            m_isNewPrjWzd = isNewPrjWizard;
            // This handler is attached before the items are added below, so it also fires while
            // the combo is being filled and the initial selection is set.
            m_cmsisCombo.SelectedIndexChanged += m_cmsisCombo_SelectedIndexChanged;

            foreach (var tuple in m_tuples)
            {
                TargetIde target = tuple.Item1;
                // With no export settings every target starts as Disable.
                Setting curSetting = exportSettings == null ? Setting.DontExport : exportSettings.GetSetting(target);
                ComboBox combo = GetComboForTarget(target);
                // Counts only items actually added, so it equals the item's position in the combo
                // rather than its position in the options array.
                int index = 0;

                foreach (Tuple<Setting, string> settingTuple in tuple.Item3)
                {
                    if (!String.IsNullOrEmpty(settingTuple.Item2))
                    {
                        combo.Items.Add(settingTuple.Item2);

                        // If the stored setting is one whose text is empty (not offered), no item
                        // is selected and the combo stays at -1.
                        if (settingTuple.Item1 == curSetting)
                        {
                            combo.SelectedIndex = index;
                        }

                        index++;
                    }
                }

                // Shows or hides the pack fields to match the loaded setting, before any user
                // change.
                if (target == TargetIde.CMSIS_PACK)
                {
                    // Called directly as well as through the CMSIS handler, because a combo left
                    // at -1 raises no selection event and the fields would otherwise keep their
                    // designer visibility.
                    UpdateCmsisSelected(curSetting);
                }

                // Null from the wizard path means selection changes are not pushed back into
                // global settings here.
                if (comboBoxSelectedIndexChanged != null)
                {
                    combo.SelectedIndexChanged += comboBoxSelectedIndexChanged;
                }

                m_combos.Add(combo);
            }
            // Pack name handlers are attached only after the initial values are in place, so
            // loading them does not raise change events or validation.
            AddPackNameEventHandlers();
        }

        /// <summary>
        /// Reads the current combo state rather than global settings, so it also works on the
        /// wizard path where no handler writes back. Example: CMSIS Generate, IAR Disable and
        /// makefile unselected give two pairs, (CMSIS_PACK, Export) and (IAR, DontExport).
        /// </summary>
        public IEnumerable<Tuple<TargetIde, Setting>> GetTargetIDESettings()
        {
            var settings = new List<Tuple<TargetIde, Setting>>();

            // m_combos was filled in m_tuples order, so index i names the same target in both
            // lists.
            for (int i = 0; i < m_combos.Count; i++)
            {
                ComboBox cb = m_combos[i];
                // A combo whose stored setting matched no visible option keeps index -1; that
                // target is left out of the result instead of guessing a setting.
                if (cb.SelectedIndex != -1)
                {
                    Tuple<Setting, string>[] enabledSettings = m_tuples[i].Item3;
                    Tuple<Setting, string> settingTuple = enabledSettings[cb.SelectedIndex];
                    Setting setting = settingTuple.Item1;

                    var tuple = new Tuple<TargetIde, Setting>(m_tuples[i].Item1, setting);

                    settings.Add(tuple);
                }
            }
            
            return settings;
        }

#endregion

#region Helpers

        /// <summary>
        /// Called from the constructor, on every resize and on each CMSIS selection change. With
        /// the designer size 760x293 the cap is 646 wide (0.85 x 760) and 146 high (0.5 x 293 =
        /// 146.5, truncated by the int cast).
        /// </summary>
        private void CenterText()
        {
            // Caps the note label at 85% of the panel width and half its height so the long note
            // wraps instead of widening the pane.
            m_noteLabel.MaximumSize = new System.Drawing.Size((int)(
                m_tableLayoutPanel.Width*0.85), (int)(m_tableLayoutPanel.Height*0.5));
            
        }

        /// <summary>
        /// Only Export counts as selected; DontExport and ExportNoPdl both hide the pack fields and
        /// the note.
        /// </summary>
        private void UpdateCmsisSelected(Setting setting)
        {
            m_selectedCmsisPack = setting == Setting.Export;
            CenterText();
            UpdatePackName();
        }

        /// <summary>
        /// Each of the three targets in m_tuples has a case here, so every lookup made by
        /// CreateIDETargetsControl finds a combo.
        /// </summary>
        private ComboBox GetComboForTarget(TargetIde target)
        {
            switch (target)
            {
                case TargetIde.CMSIS_PACK:
                    return m_cmsisCombo;
                case TargetIde.IAR:
                    return m_iarCombo;
                case TargetIde.MAKEFILE:
                    return m_makefileCombo;
            }

            return null;
        }

        /// <summary>
        /// Attaches the same nine handlers that PerformDispose removes; the two lists must change
        /// together.
        /// </summary>
        private void AddPackNameEventHandlers()
        {
            m_txtVendor.TextChanged += m_tbVendor_TextChanged;
            m_txtVendor.Validating += m_txtVendor_Validating;
            m_txtVendor.Validated += m_txtVendor_Validated;

            m_txtPack.TextChanged += m_tbPack_TextChanged;
            m_txtPack.Validating += m_txtPack_Validating;
            m_txtPack.Validated += m_txtPack_Validated;

            m_numVersionMajor.ValueChanged += m_numVersionMajor_ValueChanged;
            m_numVersionMinor.ValueChanged += m_numVersionMinor_ValueChanged;
            m_numVersionRev.ValueChanged += m_numVersionRev_ValueChanged;
        }

        /// <summary>
        /// Detaches handlers so the shared global settings object is no longer written through this
        /// control once it is disposed; runs only from Dispose(true).
        /// </summary>
        private void PerformDispose()
        {
            foreach (ComboBox combo in m_combos)
            {
                // Only the control's own handler is removed; a handler passed in from outside
                // stays attached to the combos.
                combo.SelectedIndexChanged -= combo_SelectedIndexChanged;
            }

            m_txtVendor.TextChanged -= m_tbVendor_TextChanged;
            m_txtVendor.Validating -= m_txtVendor_Validating;
            m_txtVendor.Validated -= m_txtVendor_Validated;

            m_txtPack.TextChanged -= m_tbPack_TextChanged;
            m_txtPack.Validating -= m_txtPack_Validating;
            m_txtPack.Validated -= m_txtPack_Validated;

            m_numVersionMajor.ValueChanged -= m_numVersionMajor_ValueChanged;
            m_numVersionMinor.ValueChanged -= m_numVersionMinor_ValueChanged;
            m_numVersionRev.ValueChanged -= m_numVersionRev_ValueChanged;
        }

        /// <summary>
        /// Runs on every pack-name keystroke and again on Validating, setting both providers each
        /// time so a stale error or warning is cleared as the text changes.
        /// </summary>
        private bool ValidateUserPackName()
        {
            var errors = new List<string>();

            // Checks the trimmed name, the same value UserPackName later stores.
            var err = CyPackUtils.IsValidInPackName(UserPackName);
            if (err.IsNotOk)
            {
                errors.Add(m_error + err.Message);
            }

            // Names longer than 28 characters are a hard error; the 29 and 48 passed below are
            // only text for the message.
            if (UserPackName.Length > 28)
            {
                string msg = string.Format(
                    CyPrjMgmtResource.UVisionHardLimit,
                    Environment.NewLine,
                    29,
                    "some third party IDEs",
                    48);

                errors.Add(m_error + msg);
            }

            // Joining an empty list gives an empty string, which clears the error icon.
            m_errorProvider.SetError(m_txtPack, string.Join(Environment.NewLine, errors.ToArray()));

            // The soft-limit warning is shown only when there are no errors, so a name is marked
            // as error or warning, never both. Example: a 20-character valid name gets the
            // warning; a 30-character one gets the error only.
            if ((errors.Count == 0) && (UserPackName.Length > 12))
            {
                string msg = string.Format(
                    CyPrjMgmtResource.UVisionSoftLimit,
                    Environment.NewLine,
                    12,
                    "some third party IDEs",
                    33,
                    32);

                m_warningProvider.SetError(m_txtPack, msg);
            }
            else
            {
                m_warningProvider.SetError(m_txtPack, null);
            }

            // True only when both the character check and the length check pass.
            return errors.Count == 0;
        }

        /// <summary>
        /// Example: CMSIS Generate outside the wizard shows vendor, pack and version and hides the
        /// note; in the wizard only the note shows; Disable hides all of them.
        /// </summary>
        private void UpdatePackName()
        {
            // Outside the wizard the editable fields show; inside the wizard only the note label
            // shows. Neither shows unless CMSIS is Generate.
            bool update = (m_selectedCmsisPack && !m_isNewPrjWzd);
            bool updateNote = (m_selectedCmsisPack && m_isNewPrjWzd);

            m_lbVendor.Visible = update;
            m_txtVendor.Visible = update;
            m_lbPack.Visible = update;
            m_txtPack.Visible = update;
            m_lbVersion.Visible = update;
            m_numVersionMajor.Visible = update;
            m_numVersionMinor.Visible = update;
            m_numVersionRev.Visible = update;
            m_noteLabel.Visible = updateNote;
        }

        /// <summary>
        /// Hands the message to TargetIdePackInfo with the current message manager; used by both
        /// Validating handlers after they cancel the focus change.
        /// </summary>
        private void PopUpErrorMsg(string msg)
        {
            prj.TargetIdePackInfo(CyApp.CurrentMsgMgr, msg);
        }

#endregion

#region Events

        /// <summary>
        /// Recomputes the label caps from the panel's new size before the base resize runs, so the
        /// note rewraps to the new width.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            CenterText();
            base.OnResize(e);
        }

        /// <summary>
        /// The sender is not used; every combo is reread, so a change in any one of them stores all
        /// selected targets.
        /// </summary>
        private void combo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The settings object is read, changed target by target, then assigned back as a whole
            // below.
            ISettings settings = m_globalSettings.ExportSettings;

            var index = 0;
            foreach (var tuple in m_tuples)
            {
                TargetIde target = tuple.Item1;
                // Depends on m_combos having been built from m_tuples in the same order by
                // CreateIDETargetsControl.
                ComboBox combo = m_combos[index];

                if (combo.SelectedIndex != -1)
                {
                    Setting setting = tuple.Item3[combo.SelectedIndex].Item1;
                    settings.SetSetting(target, setting);

                    if (target == TargetIde.CMSIS_PACK)
                    {
                        UpdateCmsisSelected(setting);
                    }
                }

                ++index;
            }

            // The settings object is written back after all combos are read, so one change event
            // stores every target's current selection together.
            m_globalSettings.ExportSettings = settings;

            OnPropertyValueChanged();
            OnDataChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Only updates visibility and writes nothing to settings; it is attached on both paths, so
        /// the wizard also shows or hides its note.
        /// </summary>
        void m_cmsisCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Assumes the CMSIS target is entry 0 of m_tuples, matching m_cmsisCombo; reordering
            // m_tuples breaks this lookup.
            Tuple<Setting, string>[] enabledSettings = m_tuples[0].Item3;
            Tuple<Setting, string> settingTuple = enabledSettings[m_cmsisCombo.SelectedIndex];
            Setting setting = settingTuple.Item1;
            UpdateCmsisSelected(setting);
        }

        /// <summary>
        /// The vendor gets only the character check, no length limits; the designer caps typing at
        /// 100 characters.
        /// </summary>
        private void m_tbVendor_TextChanged(object sender, EventArgs e)
        {
            var err = CyPackUtils.IsValidInPackName(Vendor);
            m_errorProvider.SetError(m_txtVendor, err.IsOk ? null : m_error + err.Message);

            OnPropertyValueChanged();
        }

        /// <summary>
        /// Shows errors and warnings as the user types; storing waits for m_txtPack_Validated.
        /// </summary>
        private void m_tbPack_TextChanged(object sender, EventArgs e)
        {
            ValidateUserPackName();

            OnPropertyValueChanged();
        }

        /// <summary>
        /// The getter rounds the box value before converting, so a fractional entry is stored as a
        /// whole number.
        /// </summary>
        private void m_numVersionRev_ValueChanged(object sender, EventArgs e)
        {
            // Version parts are stored on every change, unlike vendor and name, which wait for
            // validation.
            m_globalSettings.PackRevision = Rev;

            OnPropertyValueChanged();
        }

        private void m_numVersionMinor_ValueChanged(object sender, EventArgs e)
        {
            m_globalSettings.PackMinor = Minor;

            OnPropertyValueChanged();
        }

        private void m_numVersionMajor_ValueChanged(object sender, EventArgs e)
        {
            m_globalSettings.PackMajor = Major;

            OnPropertyValueChanged();
        }

        /// <summary>
        /// The value is stored only after validation succeeds; typing alone updates the error icon
        /// but not global settings.
        /// </summary>
        private void m_txtVendor_Validated(object sender, EventArgs e)
        {
            m_globalSettings.PackVendor = Vendor;
        }

        /// <summary>
        /// Validated follows only a Validating that was not cancelled, so only names without errors
        /// are stored; a name with just a soft-limit warning is stored.
        /// </summary>
        private void m_txtPack_Validated(object sender, EventArgs e)
        {
            m_globalSettings.PackName = UserPackName;
        }

        private void m_txtVendor_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var err = CyPackUtils.IsValidInPackName(Vendor);
            if (err.IsNotOk)
            {
                // Cancelling keeps focus in the box until the vendor passes the same check used on
                // each keystroke.
                e.Cancel = true;
                // Reads back the message set by the TextChanged handler, so that handler must have
                // run for the current text.
                PopUpErrorMsg(m_errorProvider.GetError(m_txtVendor));
            }
        }

        /// <summary>
        /// ValidateUserPackName returns true for warning-only names, so only hard errors cancel and
        /// keep focus here.
        /// </summary>
        private void m_txtPack_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!ValidateUserPackName())
            {
                e.Cancel = true;
                // The message was set moments earlier by ValidateUserPackName and may hold several
                // errors joined by newlines.
                PopUpErrorMsg(m_errorProvider.GetError(m_txtPack));
            }
        }

#endregion

#region Overrides

        /// <summary>
        /// Adds nothing of its own; the call stays so this override keeps the base behaviour.
        /// </summary>
        protected override void InitDisplayImpl(CyNewPrjWizardData data)
        {
            base.InitDisplayImpl(data);
        }

        /// <summary>
        /// Handlers are detached before the components container is disposed, while the controls
        /// still exist.
        /// </summary>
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

        #endregion

#region Designer Controls

        /// <summary>
        /// Lays out a 5-column, 8-row table: CMSIS, IAR and makefile combos in rows 0 to 2, vendor
        /// in row 3, pack in row 4, the three version boxes in row 5, a fixed 30-pixel row 6 as a
        /// gap, and the note in row 7 spanning all columns. Pack fields and the note start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            m_errorProvider = new System.Windows.Forms.ErrorProvider(components);
            m_warningProvider = new System.Windows.Forms.ErrorProvider(components);
            this.m_lbVersion = new System.Windows.Forms.Label();
            this.m_lbPack = new System.Windows.Forms.Label();
            this.m_lbVendor = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.m_cmsisCombo = new System.Windows.Forms.ComboBox();
            this.m_iarCombo = new System.Windows.Forms.ComboBox();
            this.m_makefileCombo = new System.Windows.Forms.ComboBox();
            this.m_txtVendor = new System.Windows.Forms.TextBox();
            this.m_txtPack = new System.Windows.Forms.TextBox();
            this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_numVersionMajor = new NorleNo.Common.Base.Controls.CyNumericUpDown();
            this.m_numVersionMinor = new NorleNo.Common.Base.Controls.CyNumericUpDown();
            this.m_numVersionRev = new NorleNo.Common.Base.Controls.CyNumericUpDown();
            this.m_noteLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_warningProvider)).BeginInit();
            this.m_tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numVersionMajor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numVersionMinor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numVersionRev)).BeginInit();
            this.SuspendLayout();
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_errorProvider.ContainerControl = this;
            // 
            // m_warningProvider
            // 
            this.m_warningProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_warningProvider.ContainerControl = this;
            // 
            // m_lbVersion
            // 
            this.m_lbVersion.AutoSize = true;
            this.m_lbVersion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_lbVersion.Location = new System.Drawing.Point(3, 146);
            this.m_lbVersion.Name = "m_lbVersion";
            this.m_lbVersion.Size = new System.Drawing.Size(95, 26);
            this.m_lbVersion.TabIndex = 10;
            this.m_lbVersion.Text = "Version:";
            this.m_lbVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_lbVersion.Visible = false;
            // 
            // m_lbPack
            // 
            this.m_lbPack.AutoSize = true;
            this.m_lbPack.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_lbPack.Location = new System.Drawing.Point(3, 118);
            this.m_lbPack.Name = "m_lbPack";
            this.m_lbPack.Size = new System.Drawing.Size(95, 28);
            this.m_lbPack.TabIndex = 8;
            this.m_lbPack.Text = "Pack:";
            this.m_lbPack.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_lbPack.Visible = false;
            // 
            // m_lbVendor
            // 
            this.m_lbVendor.AutoSize = true;
            this.m_lbVendor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_lbVendor.Location = new System.Drawing.Point(3, 90);
            this.m_lbVendor.Name = "m_lbVendor";
            this.m_lbVendor.Size = new System.Drawing.Size(95, 28);
            this.m_lbVendor.TabIndex = 6;
            this.m_lbVendor.Text = "Vendor:";
            this.m_lbVendor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_lbVendor.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.Location = new System.Drawing.Point(3, 60);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(95, 30);
            this.label3.TabIndex = 4;
            this.label3.Text = "Makefile:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Location = new System.Drawing.Point(3, 30);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(95, 30);
            this.label2.TabIndex = 2;
            this.label2.Text = "IAR EW-ARM:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(95, 30);
            this.label1.TabIndex = 0;
            this.label1.Text = "CMSIS Pack:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_cmsisCombo
            // 
            this.m_tableLayoutPanel.SetColumnSpan(this.m_cmsisCombo, 3);
            this.m_cmsisCombo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_cmsisCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmsisCombo.FormattingEnabled = true;
            this.m_cmsisCombo.Location = new System.Drawing.Point(104, 3);
            this.m_cmsisCombo.Name = "m_cmsisCombo";
            this.m_cmsisCombo.Size = new System.Drawing.Size(294, 24);
            this.m_cmsisCombo.TabIndex = 1;
            // 
            // m_iarCombo
            // 
            this.m_tableLayoutPanel.SetColumnSpan(this.m_iarCombo, 3);
            this.m_iarCombo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_iarCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_iarCombo.FormattingEnabled = true;
            this.m_iarCombo.Location = new System.Drawing.Point(104, 33);
            this.m_iarCombo.Name = "m_iarCombo";
            this.m_iarCombo.Size = new System.Drawing.Size(294, 24);
            this.m_iarCombo.TabIndex = 3;
            // 
            // m_makefileCombo
            // 
            this.m_tableLayoutPanel.SetColumnSpan(this.m_makefileCombo, 3);
            this.m_makefileCombo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_makefileCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_makefileCombo.FormattingEnabled = true;
            this.m_makefileCombo.Location = new System.Drawing.Point(104, 63);
            this.m_makefileCombo.Name = "m_makefileCombo";
            this.m_makefileCombo.Size = new System.Drawing.Size(294, 24);
            this.m_makefileCombo.TabIndex = 5;
            // 
            // m_txtVendor
            // 
            this.m_tableLayoutPanel.SetColumnSpan(this.m_txtVendor, 3);
            this.m_txtVendor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_txtVendor.Location = new System.Drawing.Point(104, 93);
            this.m_txtVendor.MaxLength = 100;
            this.m_txtVendor.Name = "m_txtVendor";
            this.m_txtVendor.Size = new System.Drawing.Size(294, 22);
            this.m_txtVendor.TabIndex = 7;
            this.m_txtVendor.Text = "Galdenia";
            this.m_txtVendor.Visible = false;
            // 
            // m_txtPack
            // 
            this.m_tableLayoutPanel.SetColumnSpan(this.m_txtPack, 3);
            this.m_txtPack.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_txtPack.Location = new System.Drawing.Point(104, 121);
            this.m_txtPack.MaxLength = 100;
            this.m_txtPack.Name = "m_txtPack";
            this.m_txtPack.Size = new System.Drawing.Size(294, 22);
            this.m_txtPack.TabIndex = 9;
            this.m_txtPack.Text = "Project Name";
            this.m_txtPack.Visible = false;
            // 
            // m_tableLayoutPanel
            // 
            this.m_tableLayoutPanel.AutoSize = true;
            this.m_tableLayoutPanel.ColumnCount = 5;
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_tableLayoutPanel.Controls.Add(this.m_txtPack, 1, 4);
            this.m_tableLayoutPanel.Controls.Add(this.m_txtVendor, 1, 3);
            this.m_tableLayoutPanel.Controls.Add(this.m_makefileCombo, 1, 2);
            this.m_tableLayoutPanel.Controls.Add(this.m_iarCombo, 1, 1);
            this.m_tableLayoutPanel.Controls.Add(this.m_cmsisCombo, 1, 0);
            this.m_tableLayoutPanel.Controls.Add(this.label1, 0, 0);
            this.m_tableLayoutPanel.Controls.Add(this.label2, 0, 1);
            this.m_tableLayoutPanel.Controls.Add(this.label3, 0, 2);
            this.m_tableLayoutPanel.Controls.Add(this.m_lbVendor, 0, 3);
            this.m_tableLayoutPanel.Controls.Add(this.m_lbPack, 0, 4);
            this.m_tableLayoutPanel.Controls.Add(this.m_lbVersion, 0, 5);
            this.m_tableLayoutPanel.Controls.Add(this.m_numVersionMajor, 1, 5);
            this.m_tableLayoutPanel.Controls.Add(this.m_numVersionMinor, 2, 5);
            this.m_tableLayoutPanel.Controls.Add(this.m_numVersionRev, 3, 5);
            this.m_tableLayoutPanel.Controls.Add(this.m_noteLabel, 0, 7);
            this.m_tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.m_tableLayoutPanel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            this.m_tableLayoutPanel.RowCount = 8;
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_tableLayoutPanel.Size = new System.Drawing.Size(760, 293);
            this.m_tableLayoutPanel.TabIndex = 16;
            // 
            // m_numVersionMajor
            // 
            this.m_numVersionMajor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_numVersionMajor.Location = new System.Drawing.Point(104, 148);
            this.m_numVersionMajor.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_numVersionMajor.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.m_numVersionMajor.Name = "m_numVersionMajor";
            this.m_numVersionMajor.Size = new System.Drawing.Size(94, 22);
            this.m_numVersionMajor.TabIndex = 11;
            this.m_numVersionMajor.UserMaximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.m_numVersionMajor.UserMinimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.m_numVersionMajor.Visible = false;
            // 
            // m_numVersionMinor
            // 
            this.m_numVersionMinor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_numVersionMinor.Location = new System.Drawing.Point(204, 148);
            this.m_numVersionMinor.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_numVersionMinor.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.m_numVersionMinor.Name = "m_numVersionMinor";
            this.m_numVersionMinor.Size = new System.Drawing.Size(94, 22);
            this.m_numVersionMinor.TabIndex = 12;
            this.m_numVersionMinor.UserMaximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.m_numVersionMinor.UserMinimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.m_numVersionMinor.Visible = false;
            // 
            // m_numVersionRev
            // 
            this.m_numVersionRev.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_numVersionRev.Location = new System.Drawing.Point(304, 148);
            this.m_numVersionRev.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_numVersionRev.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.m_numVersionRev.Name = "m_numVersionRev";
            this.m_numVersionRev.Size = new System.Drawing.Size(94, 22);
            this.m_numVersionRev.TabIndex = 13;
            this.m_numVersionRev.UserMaximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.m_numVersionRev.UserMinimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.m_numVersionRev.Visible = false;
            // 
            // m_noteLabel
            // 
            this.m_noteLabel.AutoEllipsis = true;
            this.m_noteLabel.AutoSize = true;
            this.m_tableLayoutPanel.SetColumnSpan(this.m_noteLabel, 5);
            this.m_noteLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_noteLabel.Location = new System.Drawing.Point(3, 202);
            this.m_noteLabel.Name = "m_noteLabel";
            this.m_noteLabel.Size = new System.Drawing.Size(754, 91);
            this.m_noteLabel.TabIndex = 15;
            this.m_noteLabel.Text = "Note:";
            this.m_noteLabel.Visible = false;
            // 
            // CyBuildSettingTargetIdesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.m_tableLayoutPanel);
            this.Name = "CyBuildSettingTargetIdesControl";
            this.Size = new System.Drawing.Size(760, 293);
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_warningProvider)).EndInit();
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_numVersionMajor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numVersionMinor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_numVersionRev)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Put in front of every message placed on m_errorProvider, so the popup shown by
        /// PopUpErrorMsg begins with it too.
        /// </summary>
        private const string m_error = "ERROR: ";

        /// <summary>
        /// Shared with the caller; combo changes, version changes and validated vendor and name
        /// values are written straight into it.
        /// </summary>
        CyGlobalTargetIdesSettings m_globalSettings;
        /// <summary>
        /// One combo per m_tuples entry, in the same order; combo_SelectedIndexChanged and
        /// GetTargetIDESettings index both lists with the same number.
        /// </summary>
        List<ComboBox> m_combos;

        /// <summary>
        /// True only while the CMSIS setting in effect is Export; combined with m_isNewPrjWzd in
        /// UpdatePackName to decide what is visible.
        /// </summary>
        private bool m_selectedCmsisPack;
        private bool m_isNewPrjWzd;
        private System.ComponentModel.IContainer components;
        private ErrorProvider m_errorProvider;
        /// <summary>
        /// Holds only the pack-name soft-limit warning; it is cleared whenever the name has an
        /// error or is short enough.
        /// </summary>
        private ErrorProvider m_warningProvider;
        private Label m_lbVersion;
        private Label m_lbPack;
        private Label m_lbVendor;
        private Label label3;
        private Label label2;
        private Label label1;
        private TableLayoutPanel m_tableLayoutPanel;
        private TextBox m_txtPack;
        private TextBox m_txtVendor;
        private ComboBox m_makefileCombo;
        private ComboBox m_iarCombo;
        private ComboBox m_cmsisCombo;
        private CyNumericUpDown m_numVersionMajor;
        private CyNumericUpDown m_numVersionMinor;
        private CyNumericUpDown m_numVersionRev;
        private Label m_noteLabel;

        /// <summary>
        /// Each entry is target, caption, then its (setting, display text) options. Options with
        /// empty text are not added to the combo, so combo indexes map straight onto the options
        /// array only while the empty entries stay last; a blank entry placed before a non-blank
        /// one would make every lookup by SelectedIndex pick the wrong setting.
        /// </summary>
        private static readonly Tuple<TargetIde, string, Tuple<Setting, string>[]>[] m_tuples = new []
        { 
            Tuple.Create(TargetIde.CMSIS_PACK, CyPrjMgmtResource.TargetIDEsCMSISPackText, new []
            {
                Tuple.Create(Setting.DontExport, CyPrjMgmtResource.DisableText),
                Tuple.Create(Setting.Export, CyPrjMgmtResource.GenerateText),
                Tuple.Create(Setting.ExportNoPdl, string.Empty)
            }),

            Tuple.Create(TargetIde.IAR, CyPrjMgmtResource.TargetIDEsIARText, new Tuple<Setting, string>[]
            {
                Tuple.Create(Setting.DontExport, CyPrjMgmtResource.DisableText),
                Tuple.Create(Setting.ExportNoPdl, CyPrjMgmtResource.GenerateNoPdlText),
                Tuple.Create(Setting.Export, CyPrjMgmtResource.GenerateText)
            }),

            Tuple.Create(TargetIde.MAKEFILE, CyPrjMgmtResource.TargetIDEsMakefileText, new Tuple<Setting, string>[]
            {
                Tuple.Create(Setting.DontExport, CyPrjMgmtResource.DisableText),
                Tuple.Create(Setting.Export, CyPrjMgmtResource.GenerateText),
                Tuple.Create(Setting.ExportNoPdl, string.Empty)
            })
        }; 
    }
}
