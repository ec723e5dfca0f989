/*
 * A WinForms options panel that edits the SPI shift direction, mode and frequency kept in an
 * ICySpiSettings object. The constructor copies the saved values into three drop-down lists and
 * mirrors them into read-only properties. After that, one shared handler refreshes all three
 * properties and calls DoOptionsChanged on every selection change. SaveSettings writes the
 * properties back and then calls Settings.Save.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport.GUI
{
    public class CySpiOptions : BrinoVexOptions
    {
        private IContainer components;
        private Label m_shift_dir_label;
        private ComboBox m_shift_dir_cb;
        private Label m_mode_label;
        private ComboBox m_mode_cb;
        private Label m_frequency_label;
        private ComboBox m_frequency_cb;

		public CySpiOptions(int[] frequencies, ICySpiSettings settings)
        {
            // Must run first, because the combo boxes it creates are used by every later step.
            InitializeComponent();

            Settings = settings;

            // The saved indices map straight onto the fixed combo items, so shift direction must
            // be 0 or 1 and mode 0 to 3.
            m_shift_dir_cb.SelectedIndex = Settings.SelectedSPIShiftDirection;
            ShiftDirection = Settings.SelectedSPIShiftDirection;

            m_mode_cb.SelectedIndex = Settings.SelectedSPIMode;
            Mode = Settings.SelectedSPIMode;

			// With no frequencies the box gets no items and Frequency stays 0, which still passes
			// ValidSettings.
			if (frequencies.Length > 0)
			{
				var foundFreq = false;
				foreach (var freq in frequencies)
				{
					m_frequency_cb.Items.Add(freq);
					if (freq == Settings.SelectedSPIFrequency)
					{
						foundFreq = true;
					}
				}

				// Falls back to the first offered frequency when the saved one is not in the list,
				// so a stale setting never leaves the box unselected.
				m_frequency_cb.SelectedItem = foundFreq ? Settings.SelectedSPIFrequency : frequencies[0];
				// Items were added as boxed ints, so the selection casts straight back; with
				// frequencies {1000, 2000} and a saved 3000, the box shows 1000 and Frequency
				// becomes 1000.
				Frequency = (int)m_frequency_cb.SelectedItem;
				m_frequency_cb.Enabled = true;
			}

            //
            // Set up the tooltips
            //
            components = new Container();
            var toolTip = new ToolTip(components);
            toolTip.SetToolTip(this, resource.BitsSizeFixed);

            //
            // Create the event handlers
            //
            m_shift_dir_cb.SelectedIndexChanged += OptionChanged;
            m_mode_cb.SelectedIndexChanged += OptionChanged;
            m_frequency_cb.SelectedIndexChanged += OptionChanged;
        }

		public ICySpiSettings Settings { get; private set; }

        public int ShiftDirection { get; private set; }

        public int Mode { get; private set; }

        public int Frequency { get; private set; }

        public override bool ValidSettings
        {
            // Only the lower bound is checked, which catches the -1 of an empty selection.
            get { return ShiftDirection >= 0 && Mode >= 0 && Frequency >= 0; }
        }

        public override void SaveSettings()
        {
			Settings.SelectedSPIShiftDirection = ShiftDirection;
			Settings.SelectedSPIMode = Mode;
			// Only write the frequency when a list was offered; otherwise the stored value is kept
			// as it was.
			if (m_frequency_cb.Items.Count > 0)
			{
				Settings.SelectedSPIFrequency = Frequency;
			}
			// Persists once, after all fields are assigned.
			Settings.Save();
        }

        /// <summary>
        /// Reads all three boxes on any change, since one handler serves them all; SelectedIndex is
        /// -1 with nothing chosen, which ValidSettings rejects.
        /// </summary>
        private void OptionChanged(object sender, EventArgs e)
        {
            ShiftDirection = m_shift_dir_cb.SelectedIndex;
            Mode = m_mode_cb.SelectedIndex;
            if (m_frequency_cb.Items.Count > 0)
            {
                Frequency = (int)m_frequency_cb.SelectedItem;
            }

            // Tells the base class listeners that the options changed, after the properties are up
            // to date.
            DoOptionsChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();

                // Handlers are detached only when components is non-null, so this runs only on
                // that path.
                m_shift_dir_cb.SelectedIndexChanged -= OptionChanged;
                m_mode_cb.SelectedIndexChanged -= OptionChanged;
                m_frequency_cb.SelectedIndexChanged -= OptionChanged;
            }
            // Runs whether or not the components branch was taken.
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order of the items in each list fixes the index mapping, with shift 0 as MSB first,
        /// 1 as LSB first, and mode index n as Mode n.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_shift_dir_label = new Label();
            this.m_shift_dir_cb = new ComboBox();
            this.m_mode_label = new Label();
            this.m_mode_cb = new ComboBox();
            this.m_frequency_label = new Label();
            this.m_frequency_cb = new ComboBox();
            this.SuspendLayout();
            //
            // m_shift_dir_label
            //
            this.m_shift_dir_label.AutoSize = true;
            this.m_shift_dir_label.Location = new Point(2, 7);
            this.m_shift_dir_label.Name = "m_shift_dir_label";
            this.m_shift_dir_label.Size = new Size(100, 17);
            this.m_shift_dir_label.TabIndex = 0;
            this.m_shift_dir_label.Text = "Shift Direction:";
            //
            // m_shift_dir_cb
            //
            this.m_shift_dir_cb.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.m_shift_dir_cb.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_shift_dir_cb.FormattingEnabled = true;
            this.m_shift_dir_cb.Items.AddRange(new object[] {
                "MSB First",
                "LSB First"});
            this.m_shift_dir_cb.Location = new Point(111, 3);
            this.m_shift_dir_cb.Name = "m_shift_dir_cb";
            this.m_shift_dir_cb.Size = new Size(86, 24);
            this.m_shift_dir_cb.TabIndex = 1;
            //
            // m_mode_label
            //
            this.m_mode_label.AutoSize = true;
            this.m_mode_label.Location = new Point(2, 65);
            this.m_mode_label.Name = "m_mode_label";
            this.m_mode_label.Size = new Size(47, 17);
            this.m_mode_label.TabIndex = 1;
            this.m_mode_label.Text = "Mode:";
            //
            // m_mode_cb
            //
            this.m_mode_cb.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.m_mode_cb.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_mode_cb.FormattingEnabled = true;
            this.m_mode_cb.Items.AddRange(new object[] {
                "Mode 0 (CPHA = 0, CPOL = 0)",
                "Mode 1 (CPHA = 0, CPOL = 1)",
                "Mode 2 (CPHA = 1, CPOL = 0)",
                "Mode 3 (CPHA = 1, CPOL = 1)"});
            this.m_mode_cb.Location = new Point(3, 85);
            this.m_mode_cb.Name = "m_mode_cb";
            this.m_mode_cb.Size = new Size(194, 24);
            this.m_mode_cb.TabIndex = 2;
            //
            // m_frequency_label
            //
            this.m_frequency_label.AutoSize = true;
            this.m_frequency_label.Location = new Point(2, 37);
            this.m_frequency_label.Name = "m_frequency_label";
            this.m_frequency_label.Size = new Size(110, 17);
            this.m_frequency_label.TabIndex = 2;
            this.m_frequency_label.Text = "Frequency (Hz):";
            //
            // m_frequency_cb
            //
            this.m_frequency_cb.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.m_frequency_cb.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_frequency_cb.FormattingEnabled = true;
            this.m_frequency_cb.Location = new Point(111, 34);
            this.m_frequency_cb.Name = "m_frequency_cb";
            this.m_frequency_cb.Size = new Size(86, 24);
            this.m_frequency_cb.TabIndex = 3;
            //
            // CySpiOptions
            //
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.m_frequency_cb);
            this.Controls.Add(this.m_frequency_label);
            this.Controls.Add(this.m_mode_cb);
            this.Controls.Add(this.m_mode_label);
            this.Controls.Add(this.m_shift_dir_cb);
            this.Controls.Add(this.m_shift_dir_label);
            this.Name = "CySpiOptions";
            this.Size = new Size(200, 130);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
