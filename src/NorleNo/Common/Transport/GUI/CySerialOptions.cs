/*
 * A WinForms user control for choosing a serial port's baud rate, data bits, stop bits and parity.
 * The constructor fills each drop-down from caller-supplied arrays and preselects the stored
 * value, else a default, else the first entry. Changes then flow two ways: a user selection copies
 * every combo into the backing fields and raises DoOptionsChanged, and the property setters push
 * values back into the combos. Nothing reaches the ICySerialSettings store until SaveSettings
 * runs. A second constructor shows an error with empty, disabled combos.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
 
using NorleNo.Common.Base;
using NorleNo.Common.Transport.Settings;
 
 
namespace NorleNo.Common.Transport.GUI {
    public class CySerialOptions : BrinoVexOptions {
        /// <summary>
        /// Boxed as a fallback when the baud or data-bits combo has no selection, so those fields
        /// become 0 rather than a real rate.
        /// </summary>
        private const int DEFAULT_INDEX = 0;
        
        private const int DEFAULT_BAUD = 9600;
 
        private const Parity DEFAULT_PARITY = Parity.None;
        /// <summary>
        /// Gives the display text for each Parity value; PopulateCombo indexes this map directly,
        /// so a value missing from it would throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Parity, String> PARITIES = new Dictionary<Parity, String> {
            {Parity.None, "None"},
            {Parity.Odd, "Odd"},
            {Parity.Even, "Even"},
            {Parity.Mark, "Mark"},
            {Parity.Space, "Space"}
        };
 
        private const int DEFAULT_DATA_BITS = 8;
 
        private const StopBits DEFAULT_STOP_BITS = StopBits.One;
        private static readonly Dictionary<StopBits, String> STOP_BITS = new Dictionary<StopBits, String> {
            {StopBits.None, "0"},
            {StopBits.One, "1"},
            {StopBits.Two, "2"},
            {StopBits.OnePointFive, "1.5"}
        };
 
        // Settings
        private readonly ICySerialSettings Settings;
        /// <summary>
        /// These fields mirror the combos' current selections and are what SaveSettings writes out.
        /// </summary>
        private int m_baud;
        private int m_dataBits;
        private StopBits m_stopBits;
        private Parity m_parity;
 
 
        // Public baud, data rate, etc., properties
        public int Baud {
            get {
                return m_baud;
            }
            set {
                m_baud = value;
                if (m_baud_cb != null) {
                    // If this changes the selection, SelectedIndexChanged runs OptionChanged,
                    // which re-reads all four fields from the combos and raises DoOptionsChanged.
                    m_baud_cb.SelectedItem = value;
                }
            }
        }
        public int DataBits {
            get {
                return m_dataBits;
            }
            set {
                m_dataBits = value;
                if (m_dataBits_cb != null) {
                    m_dataBits_cb.SelectedItem = value;
                }
            }
        }
        public StopBits StopBits {
            get {
                return m_stopBits;
            }
            set {
                m_stopBits = value;
                if (m_stopBits_cb != null) {
                    // The stop-bit items are CyComboItem<StopBits> wrappers, so the raw enum is
                    // matched through SelectIfContains rather than assigned to SelectedItem.
                    SelectIfContains(m_stopBits_cb, value);
                }
            }
        }
        public Parity Parity {
            get {
                return m_parity;
            }
            set {
                m_parity = value;
                if (m_parity_cb != null) {
                    SelectIfContains(m_parity_cb, value);
                }
            }
        }
 
        /// <summary>
        /// Wraps each value with its display name, then picks a selection. The stored setting wins,
        /// then the default, then index 0.
        /// </summary>
        private static void PopulateCombo<T>(ComboBox combo, T[] reference, Dictionary<T, String> names, T setting, T otherwise) {
            combo.Items.Clear();
            foreach (T val in reference) {
                combo.Items.Add(new CyComboItem<T>(val, names[val]));
            }
 
            // Select the settings value, else the default, else the first or last entry in the combo box
            if (!SelectIfContains(combo, setting) && !SelectIfContains(combo, otherwise)) {
                // With an empty list, Count - 1 is -1, so nothing is selected and ValidSettings
                // reports false.
                combo.SelectedIndex = (combo.Items.Count > 0) ? 0 : combo.Items.Count - 1;
            }
        }
        /// <summary>
        /// Adds raw ints, so the combo shows plain numbers and SelectedItem unboxes directly to int
        /// in ReverseSaveSettings. With bauds {4800, 19200}, a stored 115200 and the default 9600,
        /// neither is present, so 4800 is selected.
        /// </summary>
        private static void PopulateCombo(ComboBox combo, int[] reference, int setting, int otherwise) {
            combo.Items.Clear();
            foreach (int val in reference) {
                combo.Items.Add(val);
            }
 
            // Select the settings value, else the default, else the first or last entry in the combo box
            if (combo.Items.Contains(setting)) {
                combo.SelectedItem = setting;
            }
            else if (combo.Items.Contains(otherwise)) {
                combo.SelectedItem = otherwise;
            }
            else {
                combo.SelectedIndex = (combo.Items.Count > 0) ? 0 : combo.Items.Count - 1;
            }
        }
 
        // Constructors
        public CySerialOptions(int[] allBauds, Parity[] allParities, int[] allDataBits, StopBits[] allStopBits, ICySerialSettings settings) {
            InitializeComponent();
 
            Settings = settings;
 
            PopulateCombo(m_baud_cb, allBauds, Settings.SelectedSerialBaud, DEFAULT_BAUD);
            // The settings keep parity and stop bits as ints, cast to the enums here and back to
            // int in SaveSettings.
            PopulateCombo(m_parity_cb, allParities, PARITIES, (Parity) Settings.SelectedSerialParity, Parity.None);
            PopulateCombo(m_dataBits_cb, allDataBits, Settings.SelectedSerialDataBits, DEFAULT_DATA_BITS);
            PopulateCombo(m_stopBits_cb, allStopBits, STOP_BITS, (StopBits) Settings.SelectedSerialStopBits, StopBits.One);
 
            // Handlers are attached only after populating, so the initial selections don't raise
            // DoOptionsChanged.
            m_baud_cb.SelectedIndexChanged += OptionChanged;
            m_dataBits_cb.SelectedIndexChanged += OptionChanged;
            m_stopBits_cb.SelectedIndexChanged += OptionChanged;
            m_parity_cb.SelectedIndexChanged += OptionChanged;
 
            // Because no event fired during population, the backing fields are loaded from the
            // initial selections here.
            ReverseSaveSettings();
        }
 
        /// <summary>
        /// Chains with empty arrays, so every combo has SelectedIndex -1. The fields fall back to 0
        /// for baud and data bits and to the stop-bit and parity defaults, and ValidSettings is
        /// false.
        /// </summary>
        public CySerialOptions(ICySerialSettings settings, CyErr error) : this(new int[0], new Parity[0], new int[0], new StopBits[0], settings) {
            m_lblError.Text = error.Message;
            m_lblError.Visible = true;
            m_baud_cb.Enabled = false;
            m_dataBits_cb.Enabled = false;
            m_stopBits_cb.Enabled = false;
            m_parity_cb.Enabled = false;
            m_label2.Enabled = false;
            m_label3.Enabled = false;
            m_label4.Enabled = false;
            m_label5.Enabled = false;
        }
 
        // Interface methods
        public override bool ValidSettings {
            // True only when every combo has a selection.
            get { return m_baud_cb.SelectedIndex >= 0 && m_dataBits_cb.SelectedIndex >= 0 && m_stopBits_cb.SelectedIndex >= 0 && m_parity_cb.SelectedIndex >= 0; }
        }
        /// <summary>
        /// Writes the backing fields, not the combos. OptionChanged keeps the fields in step with
        /// the combos.
        /// </summary>
        public override void SaveSettings() {
            Settings.SelectedSerialBaud = Baud;
            Settings.SelectedSerialDataBits = DataBits;
            Settings.SelectedSerialStopBits = (int) StopBits;
            Settings.SelectedSerialParity = (int) Parity;
            Settings.Save();
        }
 
        // Inner workings
        private void ReverseSaveSettings() {
            // The int combos hold boxed ints, so a plain unboxing cast works. A null selection
            // gives 0.
            m_baud = (int)(m_baud_cb.SelectedItem ?? DEFAULT_INDEX);
            m_dataBits = (int)(m_dataBits_cb.SelectedItem ?? DEFAULT_INDEX);
            // The enum combos hold CyComboItem wrappers, so the value is taken from Item, falling
            // back to the default when nothing is selected.
            m_stopBits = (m_stopBits_cb.SelectedItem != null) ? ((CyComboItem<StopBits>)m_stopBits_cb.SelectedItem).Item : DEFAULT_STOP_BITS;
            m_parity = (m_parity_cb.SelectedItem != null) ? ((CyComboItem<Parity>)m_parity_cb.SelectedItem).Item : DEFAULT_PARITY;
        }
        /// <summary>
        /// All four combos share this handler. Any one change re-reads every field before notifying
        /// through DoOptionsChanged.
        /// </summary>
        private void OptionChanged(object sender, EventArgs e) {
            ReverseSaveSettings();
            DoOptionsChanged();
        }
 
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
 
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
 
        #region Component Designer generated code
 
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.m_baud_cb = new System.Windows.Forms.ComboBox();
            this.m_dataBits_cb = new System.Windows.Forms.ComboBox();
            this.m_stopBits_cb = new System.Windows.Forms.ComboBox();
            this.m_parity_cb = new System.Windows.Forms.ComboBox();
            this.m_label2 = new System.Windows.Forms.Label();
            this.m_label3 = new System.Windows.Forms.Label();
            this.m_label4 = new System.Windows.Forms.Label();
            this.m_label5 = new System.Windows.Forms.Label();
            this.m_lblError = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_baud_cb
            // 
            this.m_baud_cb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_baud_cb.FormattingEnabled = true;
            this.m_baud_cb.Location = new System.Drawing.Point(65, 10);
            this.m_baud_cb.Name = "m_baud_cb";
            this.m_baud_cb.Size = new System.Drawing.Size(120, 21);
            this.m_baud_cb.TabIndex = 0;
            // 
            // m_dataBits_cb
            // 
            this.m_dataBits_cb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_dataBits_cb.FormattingEnabled = true;
            this.m_dataBits_cb.Location = new System.Drawing.Point(65, 37);
            this.m_dataBits_cb.Name = "m_dataBits_cb";
            this.m_dataBits_cb.Size = new System.Drawing.Size(120, 21);
            this.m_dataBits_cb.TabIndex = 2;
            // 
            // m_stopBits_cb
            // 
            this.m_stopBits_cb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_stopBits_cb.FormattingEnabled = true;
            this.m_stopBits_cb.Location = new System.Drawing.Point(65, 64);
            this.m_stopBits_cb.Name = "m_stopBits_cb";
            this.m_stopBits_cb.Size = new System.Drawing.Size(120, 21);
            this.m_stopBits_cb.TabIndex = 3;
            // 
            // m_parity_cb
            // 
            this.m_parity_cb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_parity_cb.FormattingEnabled = true;
            this.m_parity_cb.Location = new System.Drawing.Point(65, 91);
            this.m_parity_cb.Name = "m_parity_cb";
            this.m_parity_cb.Size = new System.Drawing.Size(120, 21);
            this.m_parity_cb.TabIndex = 4;
            // 
            // m_label2
            // 
            this.m_label2.AutoSize = true;
            this.m_label2.Location = new System.Drawing.Point(6, 15);
            this.m_label2.Name = "m_label2";
            this.m_label2.Size = new System.Drawing.Size(35, 13);
            this.m_label2.TabIndex = 6;
            this.m_label2.Text = "Baud:";
            // 
            // m_label3
            // 
            this.m_label3.AutoSize = true;
            this.m_label3.Location = new System.Drawing.Point(6, 41);
            this.m_label3.Name = "m_label3";
            this.m_label3.Size = new System.Drawing.Size(53, 13);
            this.m_label3.TabIndex = 7;
            this.m_label3.Text = "Data Bits:";
            // 
            // m_label4
            // 
            this.m_label4.AutoSize = true;
            this.m_label4.Location = new System.Drawing.Point(6, 67);
            this.m_label4.Name = "m_label4";
            this.m_label4.Size = new System.Drawing.Size(52, 13);
            this.m_label4.TabIndex = 8;
            this.m_label4.Text = "Stop Bits:";
            // 
            // m_label5
            // 
            this.m_label5.AutoSize = true;
            this.m_label5.Location = new System.Drawing.Point(6, 93);
            this.m_label5.Name = "m_label5";
            this.m_label5.Size = new System.Drawing.Size(36, 13);
            this.m_label5.TabIndex = 9;
            this.m_label5.Text = "Parity:";
            // 
            // m_lblError
            // 
            this.m_lblError.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblError.Location = new System.Drawing.Point(9, 115);
            this.m_lblError.Name = "m_lblError";
            this.m_lblError.Size = new System.Drawing.Size(176, 53);
            this.m_lblError.TabIndex = 10;
            this.m_lblError.Text = "Errors";
            this.m_lblError.Visible = false;
            // 
            // CySerialOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_lblError);
            this.Controls.Add(this.m_label5);
            this.Controls.Add(this.m_label4);
            this.Controls.Add(this.m_label3);
            this.Controls.Add(this.m_label2);
            this.Controls.Add(this.m_parity_cb);
            this.Controls.Add(this.m_stopBits_cb);
            this.Controls.Add(this.m_dataBits_cb);
            this.Controls.Add(this.m_baud_cb);
            this.Name = "CySerialOptions";
            this.Size = new System.Drawing.Size(200, 168);
            this.ResumeLayout(false);
            this.PerformLayout();
 
        }
 
        #endregion
 
        /// <summary>
        /// Created in InitializeComponent, which the constructor calls before PopulateCombo touches
        /// them.
        /// </summary>
        private System.Windows.Forms.ComboBox m_baud_cb;
        private System.Windows.Forms.ComboBox m_dataBits_cb;
        private System.Windows.Forms.ComboBox m_stopBits_cb;
        private System.Windows.Forms.ComboBox m_parity_cb;
        /// <summary>
        /// These labels, with the combos, are disabled by the error constructor.
        /// </summary>
        private System.Windows.Forms.Label m_label2;
        private System.Windows.Forms.Label m_label3;
        private System.Windows.Forms.Label m_label4;
        private System.Windows.Forms.Label m_label5;
        private System.Windows.Forms.Label m_lblError;
    }
}
