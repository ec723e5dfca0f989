/*
 * A page setup dialog that lets the user choose a paper size, orientation and four margins, and
 * exposes them as decimal properties that read and write the NumericUpDown boxes directly. Picking
 * a standard size in the combo writes width and height in the current orientation. Editing width
 * or height matches the pair back to a standard entry, or to Custom Size when nothing matches.
 * Switching orientation swaps the margins and the two dimensions. A caller sets the properties,
 * shows the dialog, and reads them back when OK closes it.
 */
namespace NorleNo.Gde
{
    using NorleNo.Common.Base.Controls;
    using NorleNo.Common.Db.GarreTec;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class CyPageSetupDialog : CyDialog
    {
        /// <summary>
        /// Kept as a field so the value-changed handler can fall back to this exact entry by
        /// reference. Its size is SizeF.Empty.
        /// </summary>
        private CySheetSize m_customSize;
        private IContainer components;
        private CyCancelButton cyCancelButton1;
        private CyOkButton cyOkButton1;
        private Label m_bottomLabel;
        private NumericUpDown m_bottomMarginNumericUpDown;
        private Label m_heightLabel;
        private NumericUpDown m_heightNumericUpDown;
        private GroupBox m_hLine;
        private RadioButton m_landscapeRadioButton;
        private Label m_leftLabel;
        private NumericUpDown m_leftMarginNumericUpDown;
        private GroupBox m_marginsGroupBox;
        private GroupBox m_oreintationGroupBox;
        private GroupBox m_paperGroupBox;
        private RadioButton m_portraitRadioButton;
        private Label m_rightLabel;
        private NumericUpDown m_rightMarginNumericUpDown;
        private ComboBox m_sizeComboBox;
        private Label m_topLabel;
        private NumericUpDown m_topMarginNumericUpDown;
        private Label m_widthLabel;
        private NumericUpDown m_widthNumericUpDown;

        /// <summary>
        /// Handlers are attached before the defaults are applied, so selecting index 0 goes through
        /// the size handler and fills the boxes with Letter in landscape, 11 x 8.5.
        /// </summary>
        public CyPageSetupDialog()
        {
            this.InitializeComponent();
            // With DisplayMember set, the combo shows each item's DisplayName member rather than
            // its ToString text.
            this.m_sizeComboBox.DisplayMember = "DisplayName";
            // Sizes are given portrait, shorter side first, while each label names the longer side
            // first. Letter is stored as 8.5 x 11.
            this.m_sizeComboBox.Items.Add(new CySheetSize("Letter (11\" x 8.5\")", new SizeF(8.5f, 11f), CySheetSize.Unit.Inch));
            this.m_sizeComboBox.Items.Add(new CySheetSize("Legal (14\" x 8.5\")", new SizeF(8.5f, 14f), CySheetSize.Unit.Inch));
            this.m_sizeComboBox.Items.Add(new CySheetSize("Ledger (17\" x 11\")", new SizeF(11f, 17f), CySheetSize.Unit.Inch));
            this.m_sizeComboBox.Items.Add(new CySheetSize("A3 (11.7\" x 16.5\")", new SizeF(11.7f, 16.5f), CySheetSize.Unit.Inch));
            this.m_sizeComboBox.Items.Add(new CySheetSize("A4 (8.3\" x 11.7\")", new SizeF(8.3f, 11.7f), CySheetSize.Unit.Inch));
            // Added last, so the matching scan reaches every standard entry before it.
            this.m_customSize = new CySheetSize("Custom Size", SizeF.Empty, CySheetSize.Unit.Inch);
            this.m_sizeComboBox.Items.Add(this.m_customSize);
            // Landscape has no handler of its own. Checking it unchecks portrait in the same
            // group, which raises this event.
            this.m_portraitRadioButton.CheckedChanged += new EventHandler(this.m_portraitRadioButton_CheckedChanged);
            this.m_sizeComboBox.SelectedIndexChanged += new EventHandler(this.m_sizeComboBox_SelectedIndexChanged);
            // Both boxes share one handler, so a change to either box alone triggers a new match
            // against the list.
            this.m_heightNumericUpDown.ValueChanged += new EventHandler(this.sizeNumericUpDown_ValueChanged);
            this.m_widthNumericUpDown.ValueChanged += new EventHandler(this.sizeNumericUpDown_ValueChanged);
            // Neither radio button starts checked, so checking landscape here does not raise the
            // portrait CheckedChanged, and no swap happens during setup.
            this.SheetOrientation = Orientation.Landscape;
            // These setters pass the value straight to NumericUpDown.Value, which throws
            // ArgumentOutOfRangeException outside Minimum and Maximum. The margins leave those at
            // their defaults, and width and height have a Minimum of 1.
            this.RightMargin = this.LeftMargin = this.BottomMargin = this.TopMargin = 1M;
            // Landscape is already checked by the SheetOrientation setter above, so this
            // assignment changes nothing and raises no event.
            this.m_landscapeRadioButton.Checked = true;
            // Width goes from 1 to 11, which matches nothing and selects Custom Size, which does
            // nothing. Height then goes to 8.5, which matches Letter and reselects index 0. That
            // rerun writes the same values, raises no ValueChanged, and ends the chain.
            this.m_sizeComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// The base call runs in both cases, so the child controls are released by Form's own
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout between paired Suspend/Resume and BeginInit/EndInit calls. Width and
        /// height get a Minimum of 1 and start at 1. The margins keep the NumericUpDown default
        /// range of 0 to 100. All six boxes show two decimal places.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_hLine = new GroupBox();
            this.cyOkButton1 = new CyOkButton();
            this.cyCancelButton1 = new CyCancelButton();
            this.m_marginsGroupBox = new GroupBox();
            this.m_bottomMarginNumericUpDown = new NumericUpDown();
            this.m_rightMarginNumericUpDown = new NumericUpDown();
            this.m_leftMarginNumericUpDown = new NumericUpDown();
            this.m_topMarginNumericUpDown = new NumericUpDown();
            this.m_bottomLabel = new Label();
            this.m_rightLabel = new Label();
            this.m_leftLabel = new Label();
            this.m_topLabel = new Label();
            this.m_oreintationGroupBox = new GroupBox();
            this.m_landscapeRadioButton = new RadioButton();
            this.m_portraitRadioButton = new RadioButton();
            this.m_paperGroupBox = new GroupBox();
            this.m_heightNumericUpDown = new NumericUpDown();
            this.m_widthNumericUpDown = new NumericUpDown();
            this.m_heightLabel = new Label();
            this.m_widthLabel = new Label();
            this.m_sizeComboBox = new ComboBox();
            this.m_marginsGroupBox.SuspendLayout();
            this.m_bottomMarginNumericUpDown.BeginInit();
            this.m_rightMarginNumericUpDown.BeginInit();
            this.m_leftMarginNumericUpDown.BeginInit();
            this.m_topMarginNumericUpDown.BeginInit();
            this.m_oreintationGroupBox.SuspendLayout();
            this.m_paperGroupBox.SuspendLayout();
            this.m_heightNumericUpDown.BeginInit();
            this.m_widthNumericUpDown.BeginInit();
            this.SuspendLayout();
            this.m_hLine.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_hLine.Location = new Point(9, 0xe4);
            this.m_hLine.Name = "m_hLine";
            this.m_hLine.Size = new Size(0x199, 2);
            this.m_hLine.TabIndex = 3;
            this.m_hLine.TabStop = false;
            this.cyOkButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cyOkButton1.AutoSize = true;
            this.cyOkButton1.DialogResult = DialogResult.OK;
            this.cyOkButton1.FlatStyle = FlatStyle.System;
            this.cyOkButton1.Location = new Point(0xd4, 0xec);
            this.cyOkButton1.Name = "cyOkButton1";
            this.cyOkButton1.Size = new Size(100, 0x1c);
            this.cyOkButton1.TabIndex = 4;
            this.cyOkButton1.Text = "OK";
            this.cyOkButton1.UseVisualStyleBackColor = true;
            this.cyCancelButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cyCancelButton1.AutoSize = true;
            this.cyCancelButton1.CausesValidation = false;
            this.cyCancelButton1.DialogResult = DialogResult.Cancel;
            this.cyCancelButton1.FlatStyle = FlatStyle.System;
            this.cyCancelButton1.Location = new Point(0x13e, 0xec);
            this.cyCancelButton1.Name = "cyCancelButton1";
            this.cyCancelButton1.Size = new Size(100, 0x1c);
            this.cyCancelButton1.TabIndex = 5;
            this.cyCancelButton1.Text = "Cancel";
            this.cyCancelButton1.UseVisualStyleBackColor = true;
            this.m_marginsGroupBox.BackColor = Color.Transparent;
            this.m_marginsGroupBox.Controls.Add(this.m_bottomMarginNumericUpDown);
            this.m_marginsGroupBox.Controls.Add(this.m_rightMarginNumericUpDown);
            this.m_marginsGroupBox.Controls.Add(this.m_leftMarginNumericUpDown);
            this.m_marginsGroupBox.Controls.Add(this.m_topMarginNumericUpDown);
            this.m_marginsGroupBox.Controls.Add(this.m_bottomLabel);
            this.m_marginsGroupBox.Controls.Add(this.m_rightLabel);
            this.m_marginsGroupBox.Controls.Add(this.m_leftLabel);
            this.m_marginsGroupBox.Controls.Add(this.m_topLabel);
            this.m_marginsGroupBox.Location = new Point(9, 140);
            this.m_marginsGroupBox.Name = "m_marginsGroupBox";
            this.m_marginsGroupBox.Size = new Size(0x197, 0x52);
            this.m_marginsGroupBox.TabIndex = 2;
            this.m_marginsGroupBox.TabStop = false;
            this.m_marginsGroupBox.Text = "Margins";
            this.m_bottomMarginNumericUpDown.DecimalPlaces = 2;
            NumericUpDown bottomMarginUpDown = this.m_bottomMarginNumericUpDown;
            int[] bits = new int[4];
            bits[0] = 1;
            bits[3] = 0x10000;
            bottomMarginUpDown.Increment = new decimal(bits);
            this.m_bottomMarginNumericUpDown.Location = new Point(0x119, 0x15);
            this.m_bottomMarginNumericUpDown.Name = "m_bottomMarginNumericUpDown";
            this.m_bottomMarginNumericUpDown.Size = new Size(120, 0x16);
            this.m_bottomMarginNumericUpDown.TabIndex = 7;
            this.m_rightMarginNumericUpDown.DecimalPlaces = 2;
            NumericUpDown rightMarginUpDown = this.m_rightMarginNumericUpDown;
            int[] numArray2 = new int[4];
            numArray2[0] = 1;
            numArray2[3] = 0x10000;
            rightMarginUpDown.Increment = new decimal(numArray2);
            this.m_rightMarginNumericUpDown.Location = new Point(0x119, 0x31);
            this.m_rightMarginNumericUpDown.Name = "m_rightMarginNumericUpDown";
            this.m_rightMarginNumericUpDown.Size = new Size(120, 0x16);
            this.m_rightMarginNumericUpDown.TabIndex = 6;
            this.m_leftMarginNumericUpDown.DecimalPlaces = 2;
            NumericUpDown leftMarginUpDown = this.m_leftMarginNumericUpDown;
            int[] numArray3 = new int[4];
            numArray3[0] = 1;
            numArray3[3] = 0x10000;
            leftMarginUpDown.Increment = new decimal(numArray3);
            this.m_leftMarginNumericUpDown.Location = new Point(0x38, 0x31);
            this.m_leftMarginNumericUpDown.Name = "m_leftMarginNumericUpDown";
            this.m_leftMarginNumericUpDown.Size = new Size(120, 0x16);
            this.m_leftMarginNumericUpDown.TabIndex = 5;
            this.m_topMarginNumericUpDown.DecimalPlaces = 2;
            NumericUpDown topMarginUpDown = this.m_topMarginNumericUpDown;
            int[] numArray4 = new int[4];
            numArray4[0] = 1;
            numArray4[3] = 0x10000;
            topMarginUpDown.Increment = new decimal(numArray4);
            this.m_topMarginNumericUpDown.Location = new Point(0x38, 0x15);
            this.m_topMarginNumericUpDown.Name = "m_topMarginNumericUpDown";
            this.m_topMarginNumericUpDown.Size = new Size(120, 0x16);
            this.m_topMarginNumericUpDown.TabIndex = 4;
            this.m_bottomLabel.AutoSize = true;
            this.m_bottomLabel.Location = new Point(0xd4, 0x17);
            this.m_bottomLabel.Name = "m_bottomLabel";
            this.m_bottomLabel.Size = new Size(0x38, 0x11);
            this.m_bottomLabel.TabIndex = 3;
            this.m_bottomLabel.Text = "Bottom:";
            this.m_rightLabel.AutoSize = true;
            this.m_rightLabel.Location = new Point(0xd6, 0x33);
            this.m_rightLabel.Name = "m_rightLabel";
            this.m_rightLabel.Size = new Size(0x2d, 0x11);
            this.m_rightLabel.TabIndex = 2;
            this.m_rightLabel.Text = "Right:";
            this.m_leftLabel.AutoSize = true;
            this.m_leftLabel.Location = new Point(6, 0x36);
            this.m_leftLabel.Name = "m_leftLabel";
            this.m_leftLabel.Size = new Size(0x24, 0x11);
            this.m_leftLabel.TabIndex = 1;
            this.m_leftLabel.Text = "Left:";
            this.m_topLabel.AutoSize = true;
            this.m_topLabel.Location = new Point(6, 0x17);
            this.m_topLabel.Name = "m_topLabel";
            this.m_topLabel.Size = new Size(0x25, 0x11);
            this.m_topLabel.TabIndex = 0;
            this.m_topLabel.Text = "Top:";
            this.m_oreintationGroupBox.BackColor = Color.Transparent;
            this.m_oreintationGroupBox.Controls.Add(this.m_landscapeRadioButton);
            this.m_oreintationGroupBox.Controls.Add(this.m_portraitRadioButton);
            this.m_oreintationGroupBox.Location = new Point(0x112, 12);
            this.m_oreintationGroupBox.Name = "m_oreintationGroupBox";
            this.m_oreintationGroupBox.Size = new Size(0x8e, 0x7a);
            this.m_oreintationGroupBox.TabIndex = 1;
            this.m_oreintationGroupBox.TabStop = false;
            this.m_oreintationGroupBox.Text = "Orientation";
            this.m_landscapeRadioButton.AutoSize = true;
            this.m_landscapeRadioButton.Location = new Point(20, 0x47);
            this.m_landscapeRadioButton.Name = "m_landscapeRadioButton";
            this.m_landscapeRadioButton.Size = new Size(0x63, 0x15);
            this.m_landscapeRadioButton.TabIndex = 1;
            this.m_landscapeRadioButton.TabStop = true;
            this.m_landscapeRadioButton.Text = "Landscape";
            this.m_landscapeRadioButton.UseVisualStyleBackColor = true;
            this.m_portraitRadioButton.AutoSize = true;
            this.m_portraitRadioButton.Location = new Point(20, 0x20);
            this.m_portraitRadioButton.Name = "m_portraitRadioButton";
            this.m_portraitRadioButton.Size = new Size(0x4b, 0x15);
            this.m_portraitRadioButton.TabIndex = 0;
            this.m_portraitRadioButton.TabStop = true;
            this.m_portraitRadioButton.Text = "Portrait";
            this.m_portraitRadioButton.UseVisualStyleBackColor = true;
            this.m_paperGroupBox.BackColor = Color.Transparent;
            this.m_paperGroupBox.Controls.Add(this.m_heightNumericUpDown);
            this.m_paperGroupBox.Controls.Add(this.m_widthNumericUpDown);
            this.m_paperGroupBox.Controls.Add(this.m_heightLabel);
            this.m_paperGroupBox.Controls.Add(this.m_widthLabel);
            this.m_paperGroupBox.Controls.Add(this.m_sizeComboBox);
            this.m_paperGroupBox.Location = new Point(9, 12);
            this.m_paperGroupBox.Name = "m_paperGroupBox";
            this.m_paperGroupBox.Size = new Size(0xfd, 0x7a);
            this.m_paperGroupBox.TabIndex = 0;
            this.m_paperGroupBox.TabStop = false;
            this.m_paperGroupBox.Text = "Paper";
            this.m_heightNumericUpDown.DecimalPlaces = 2;
            NumericUpDown heightUpDown = this.m_heightNumericUpDown;
            int[] numArray5 = new int[4];
            numArray5[0] = 1;
            numArray5[3] = 0x10000;
            heightUpDown.Increment = new decimal(numArray5);
            this.m_heightNumericUpDown.Location = new Point(0x5d, 0x58);
            this.m_heightNumericUpDown.Minimum = 1M;
            this.m_heightNumericUpDown.Name = "m_heightNumericUpDown";
            this.m_heightNumericUpDown.Size = new Size(120, 0x16);
            this.m_heightNumericUpDown.TabIndex = 5;
            this.m_heightNumericUpDown.Value = 1M;
            this.m_widthNumericUpDown.DecimalPlaces = 2;
            NumericUpDown widthUpDown = this.m_widthNumericUpDown;
            int[] numArray6 = new int[4];
            numArray6[0] = 1;
            numArray6[3] = 0x10000;
            widthUpDown.Increment = new decimal(numArray6);
            this.m_widthNumericUpDown.Location = new Point(0x5d, 0x38);
            this.m_widthNumericUpDown.Minimum = 1M;
            this.m_widthNumericUpDown.Name = "m_widthNumericUpDown";
            this.m_widthNumericUpDown.Size = new Size(120, 0x16);
            this.m_widthNumericUpDown.TabIndex = 4;
            this.m_widthNumericUpDown.Value = 1M;
            this.m_heightLabel.AutoSize = true;
            this.m_heightLabel.Location = new Point(6, 90);
            this.m_heightLabel.Name = "m_heightLabel";
            this.m_heightLabel.Size = new Size(0x31, 0x11);
            this.m_heightLabel.TabIndex = 3;
            this.m_heightLabel.Text = "Height";
            this.m_widthLabel.AutoSize = true;
            this.m_widthLabel.Location = new Point(6, 0x3a);
            this.m_widthLabel.Name = "m_widthLabel";
            this.m_widthLabel.Size = new Size(0x30, 0x11);
            this.m_widthLabel.TabIndex = 2;
            this.m_widthLabel.Text = "Width:";
            this.m_sizeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_sizeComboBox.FormattingEnabled = true;
            this.m_sizeComboBox.Location = new Point(9, 0x15);
            this.m_sizeComboBox.Name = "m_sizeComboBox";
            this.m_sizeComboBox.Size = new Size(238, 0x18);
            this.m_sizeComboBox.TabIndex = 1;
            base.AcceptButton = this.cyOkButton1;
            base.AutoScaleDimensions = new SizeF(8f, 16f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.cyCancelButton1;
            base.ClientSize = new Size(430, 0x117);
            base.Controls.Add(this.m_paperGroupBox);
            base.Controls.Add(this.m_oreintationGroupBox);
            base.Controls.Add(this.m_marginsGroupBox);
            base.Controls.Add(this.cyCancelButton1);
            base.Controls.Add(this.cyOkButton1);
            base.Controls.Add(this.m_hLine);
            this.MinimumSize = new Size(0x1c0, 0x144);
            base.Name = "CyPageSetupDialog";
            this.Text = "Page Setup";
            this.m_marginsGroupBox.ResumeLayout(false);
            this.m_marginsGroupBox.PerformLayout();
            this.m_bottomMarginNumericUpDown.EndInit();
            this.m_rightMarginNumericUpDown.EndInit();
            this.m_leftMarginNumericUpDown.EndInit();
            this.m_topMarginNumericUpDown.EndInit();
            this.m_oreintationGroupBox.ResumeLayout(false);
            this.m_oreintationGroupBox.PerformLayout();
            this.m_paperGroupBox.ResumeLayout(false);
            this.m_paperGroupBox.PerformLayout();
            this.m_heightNumericUpDown.EndInit();
            this.m_widthNumericUpDown.EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Fires on both check and uncheck, so it runs once per orientation switch, and
        /// SheetOrientation already reports the new value here. Top trades with left and bottom
        /// with right, so a 1/2/3/4 top/left/bottom/right setup becomes 2/1/4/3.
        /// </summary>
        private void m_portraitRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // All values are read before the matching writes, with one temporary reused for the
            // three swaps. The margin boxes have no handlers, so these writes trigger nothing
            // else.
            decimal topMargin = this.TopMargin;
            this.TopMargin = this.LeftMargin;
            this.LeftMargin = topMargin;
            topMargin = this.BottomMargin;
            this.BottomMargin = this.RightMargin;
            this.RightMargin = topMargin;
            // Swapping width and height fires sizeNumericUpDown_ValueChanged twice. After the
            // first assignment both boxes briefly hold the same value, so the combo may flip to
            // Custom Size before the second assignment restores the matching standard size.
            topMargin = this.SheetWidth;
            this.SheetWidth = this.SheetHeight;
            this.SheetHeight = topMargin;
        }

        /// <summary>
        /// Standard sizes are stored portrait (width &lt; height). Landscape puts the longer side
        /// in the width box, so Letter shows 11 x 8.5.
        /// </summary>
        private void m_sizeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Every item added in the constructor is a CySheetSize, so this cast holds for the
            // built list.
            CySheetSize selectedItem = (CySheetSize) this.m_sizeComboBox.SelectedItem;
            // Custom Size holds SizeF.Empty, so picking it keeps whatever dimensions are already
            // typed.
            if (selectedItem.Size != SizeF.Empty)
            {
                switch (this.SheetOrientation)
                {
                    case Orientation.Portrait:
                        // Each assignment re-enters sizeNumericUpDown_ValueChanged. After only the
                        // width changes the pair may match nothing and select Custom Size, until
                        // the height assignment selects the standard entry again.
                        this.m_widthNumericUpDown.Value = (decimal) selectedItem.Size.Width;
                        this.m_heightNumericUpDown.Value = (decimal) selectedItem.Size.Height;
                        return;

                    // Ledger, stored as 11 x 17, shows width 17 and height 11 here.
                    case Orientation.Landscape:
                        this.m_widthNumericUpDown.Value = (decimal) selectedItem.Size.Height;
                        this.m_heightNumericUpDown.Value = (decimal) selectedItem.Size.Width;
                        return;
                }
            }
        }

        /// <summary>
        /// Matches typed dimensions back to a standard size for the current orientation. Custom
        /// Size is scanned too, but its 0 x 0 size can never match because both boxes have a
        /// Minimum of 1, so a miss falls through to it.
        /// </summary>
        private void sizeNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // Entries are scanned in list order and the first match wins. Assigning the already
            // selected item raises no SelectedIndexChanged. Selecting a different standard entry
            // reruns the size handler, which writes identical values and stops there.
            foreach (CySheetSize size in this.m_sizeComboBox.Items)
            {
                switch (this.SheetOrientation)
                {
                    case Orientation.Portrait:
                        // The float-to-decimal cast keeps about 7 significant digits, so 11.7f
                        // compares as 11.7 and matches a typed 11.70 exactly.
                        if ((this.m_widthNumericUpDown.Value == (decimal) size.Size.Width) && (this.m_heightNumericUpDown.Value == (decimal) size.Size.Height))
                        {
                            this.m_sizeComboBox.SelectedItem = size;
                            return;
                        }
                        break;

                    case Orientation.Landscape:
                        // Landscape A4 typed as width 11.70 and height 8.30 matches the stored 8.3
                        // x 11.7.
                        if ((this.m_widthNumericUpDown.Value == (decimal) size.Size.Height) && (this.m_heightNumericUpDown.Value == (decimal) size.Size.Width))
                        {
                            this.m_sizeComboBox.SelectedItem = size;
                            return;
                        }
                        break;
                }
            }
            // Selecting Custom Size runs the size handler, which returns without writing because
            // its size is empty, so the typed values stay.
            this.m_sizeComboBox.SelectedItem = this.m_customSize;
        }

        /// <summary>
        /// Like the other margin properties, this reads and writes the box directly. Values outside
        /// 0 to 100 throw.
        /// </summary>
        public decimal BottomMargin
        {
            get
            {
                return this.m_bottomMarginNumericUpDown.Value;
            }
            set
            {
                this.m_bottomMarginNumericUpDown.Value = value;
            }
        }

        public decimal LeftMargin
        {
            get
            {
                return this.m_leftMarginNumericUpDown.Value;
            }
            set
            {
                this.m_leftMarginNumericUpDown.Value = value;
            }
        }

        public decimal RightMargin
        {
            get
            {
                return this.m_rightMarginNumericUpDown.Value;
            }
            set
            {
                this.m_rightMarginNumericUpDown.Value = value;
            }
        }

        /// <summary>
        /// Reports Landscape whenever portrait is unchecked. The setter ignores values other than
        /// the two enum members.
        /// </summary>
        public Orientation SheetOrientation
        {
            get
            {
                // Reports Portrait only when the portrait box is checked.
                return (!this.m_portraitRadioButton.Checked ? Orientation.Landscape : Orientation.Portrait);
            }
            set
            {
                switch (value)
                {
                    case Orientation.Portrait:
                        // Checking portrait unchecks landscape and raises the swap handler, so
                        // setting the orientation in code also swaps the margins and dimensions.
                        this.m_portraitRadioButton.Checked = true;
                        return;

                    case Orientation.Landscape:
                        this.m_landscapeRadioButton.Checked = true;
                        return;
                }
            }
        }

        /// <summary>
        /// Values below 1 throw. A write raises ValueChanged, which can change the combo selection.
        /// </summary>
        public decimal SheetHeight
        {
            get
            {
                return this.m_heightNumericUpDown.Value;
            }
            set
            {
                this.m_heightNumericUpDown.Value = value;
            }
        }

        /// <summary>
        /// Width is matched together with height, so after one write the combo can show Custom Size
        /// until the other dimension is set.
        /// </summary>
        public decimal SheetWidth
        {
            get
            {
                return this.m_widthNumericUpDown.Value;
            }
            set
            {
                this.m_widthNumericUpDown.Value = value;
            }
        }

        /// <summary>
        /// This swaps with LeftMargin whenever the orientation changes.
        /// </summary>
        public decimal TopMargin
        {
            get
            {
                return this.m_topMarginNumericUpDown.Value;
            }
            set
            {
                this.m_topMarginNumericUpDown.Value = value;
            }
        }

        /// <summary>
        /// Used by SheetOrientation. Only these two members map to a radio button.
        /// </summary>
        public enum Orientation
        {
            Portrait,
            Landscape
        }
    }
}
