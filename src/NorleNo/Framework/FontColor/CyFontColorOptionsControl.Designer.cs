#region [using]


#endregion

namespace NorleNo.Framework.FontColor
{
    partial class CyFontColorOptionsControl
    {
        #region [Data Members]
        private System.ComponentModel.IContainer components;
        #endregion

        #region [Component Designer generated code]
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            m_btnBackground = new System.Windows.Forms.Button();
            m_cboBackground = new System.Windows.Forms.ComboBox();
            m_lblBackground = new System.Windows.Forms.Label();
            m_btnForeground = new System.Windows.Forms.Button();
            m_cboForeground = new System.Windows.Forms.ComboBox();
            m_lblForeground = new System.Windows.Forms.Label();
            m_lblDisplay = new System.Windows.Forms.Label();
            m_lstDisplay = new System.Windows.Forms.ListBox();
            m_cboSize = new System.Windows.Forms.ComboBox();
            m_lblSize = new System.Windows.Forms.Label();
            m_lblFont = new System.Windows.Forms.Label();
            m_cboFont = new System.Windows.Forms.ComboBox();
            m_btnDefault = new System.Windows.Forms.Button();
            m_cboSettings = new System.Windows.Forms.ComboBox();
            m_lblSettings = new System.Windows.Forms.Label();
            m_lblPreview = new System.Windows.Forms.Label();
            m_lblSample = new System.Windows.Forms.Label();
            m_grpFormat = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.m_cboStyle = new System.Windows.Forms.ComboBox();
            m_grpFormat.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_btnBackground
            // 
            this.m_btnBackground.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnBackground.Location = new System.Drawing.Point(325, 117);
            this.m_btnBackground.Margin = new System.Windows.Forms.Padding(4);
            this.m_btnBackground.Name = "m_btnBackground";
            this.m_btnBackground.Size = new System.Drawing.Size(101, 28);
            this.m_btnBackground.TabIndex = 8;
            this.m_btnBackground.Text = "Custom...";
            this.m_btnBackground.UseVisualStyleBackColor = true;
            // 
            // m_cboBackground
            // 
            this.m_cboBackground.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cboBackground.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_cboBackground.DropDownHeight = 310;
            this.m_cboBackground.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboBackground.FormattingEnabled = true;
            this.m_cboBackground.IntegralHeight = false;
            this.m_cboBackground.Location = new System.Drawing.Point(189, 119);
            this.m_cboBackground.Margin = new System.Windows.Forms.Padding(4);
            this.m_cboBackground.MaxDropDownItems = 18;
            this.m_cboBackground.Name = "m_cboBackground";
            this.m_cboBackground.Size = new System.Drawing.Size(127, 23);
            this.m_cboBackground.TabIndex = 7;
            // 
            // m_lblBackground
            // 
            this.m_lblBackground.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblBackground.AutoSize = true;
            this.m_lblBackground.Location = new System.Drawing.Point(185, 100);
            this.m_lblBackground.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_lblBackground.Name = "m_lblBackground";
            this.m_lblBackground.Size = new System.Drawing.Size(117, 17);
            this.m_lblBackground.TabIndex = 6;
            this.m_lblBackground.Text = "Item background:";
            // 
            // m_btnForeground
            // 
            this.m_btnForeground.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnForeground.Location = new System.Drawing.Point(325, 68);
            this.m_btnForeground.Margin = new System.Windows.Forms.Padding(4);
            this.m_btnForeground.Name = "m_btnForeground";
            this.m_btnForeground.Size = new System.Drawing.Size(101, 28);
            this.m_btnForeground.TabIndex = 5;
            this.m_btnForeground.Text = "Custom...";
            this.m_btnForeground.UseVisualStyleBackColor = true;
            // 
            // m_cboForeground
            // 
            this.m_cboForeground.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cboForeground.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_cboForeground.DropDownHeight = 310;
            this.m_cboForeground.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboForeground.FormattingEnabled = true;
            this.m_cboForeground.IntegralHeight = false;
            this.m_cboForeground.Location = new System.Drawing.Point(189, 70);
            this.m_cboForeground.Margin = new System.Windows.Forms.Padding(4);
            this.m_cboForeground.MaxDropDownItems = 18;
            this.m_cboForeground.Name = "m_cboForeground";
            this.m_cboForeground.Size = new System.Drawing.Size(127, 23);
            this.m_cboForeground.TabIndex = 4;
            // 
            // m_lblForeground
            // 
            this.m_lblForeground.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblForeground.AutoSize = true;
            this.m_lblForeground.Location = new System.Drawing.Point(186, 49);
            this.m_lblForeground.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_lblForeground.Name = "m_lblForeground";
            this.m_lblForeground.Size = new System.Drawing.Size(112, 17);
            this.m_lblForeground.TabIndex = 3;
            this.m_lblForeground.Text = "Item foreground:";
            // 
            // m_lblDisplay
            // 
            this.m_lblDisplay.AutoSize = true;
            this.m_lblDisplay.Location = new System.Drawing.Point(8, 20);
            this.m_lblDisplay.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_lblDisplay.Name = "m_lblDisplay";
            this.m_lblDisplay.Size = new System.Drawing.Size(95, 17);
            this.m_lblDisplay.TabIndex = 0;
            this.m_lblDisplay.Text = "Display items:";
            // 
            // m_lstDisplay
            // 
            this.m_lstDisplay.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lstDisplay.FormattingEnabled = true;
            this.m_lstDisplay.IntegralHeight = false;
            this.m_lstDisplay.ItemHeight = 16;
            this.m_lstDisplay.Location = new System.Drawing.Point(12, 39);
            this.m_lstDisplay.Margin = new System.Windows.Forms.Padding(4);
            this.m_lstDisplay.Name = "m_lstDisplay";
            this.m_lstDisplay.Size = new System.Drawing.Size(164, 205);
            this.m_lstDisplay.TabIndex = 1;
            // 
            // m_cboSize
            // 
            this.m_cboSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cboSize.DropDownHeight = 310;
            this.m_cboSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboSize.FormattingEnabled = true;
            this.m_cboSize.IntegralHeight = false;
            this.m_cboSize.Location = new System.Drawing.Point(341, 71);
            this.m_cboSize.Margin = new System.Windows.Forms.Padding(4);
            this.m_cboSize.Name = "m_cboSize";
            this.m_cboSize.Size = new System.Drawing.Size(100, 24);
            this.m_cboSize.TabIndex = 6;
            // 
            // m_lblSize
            // 
            this.m_lblSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblSize.AutoSize = true;
            this.m_lblSize.Location = new System.Drawing.Point(341, 49);
            this.m_lblSize.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_lblSize.Name = "m_lblSize";
            this.m_lblSize.Size = new System.Drawing.Size(39, 17);
            this.m_lblSize.TabIndex = 5;
            this.m_lblSize.Text = "Size:";
            // 
            // m_lblFont
            // 
            this.m_lblFont.AutoSize = true;
            this.m_lblFont.Location = new System.Drawing.Point(4, 49);
            this.m_lblFont.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_lblFont.Name = "m_lblFont";
            this.m_lblFont.Size = new System.Drawing.Size(211, 17);
            this.m_lblFont.TabIndex = 3;
            this.m_lblFont.Text = "Font (bold indicates fixed-width):";
            // 
            // m_cboFont
            // 
            this.m_cboFont.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cboFont.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_cboFont.DropDownHeight = 242;
            this.m_cboFont.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboFont.FormattingEnabled = true;
            this.m_cboFont.IntegralHeight = false;
            this.m_cboFont.Location = new System.Drawing.Point(8, 71);
            this.m_cboFont.Margin = new System.Windows.Forms.Padding(4);
            this.m_cboFont.MaxDropDownItems = 20;
            this.m_cboFont.Name = "m_cboFont";
            this.m_cboFont.Size = new System.Drawing.Size(324, 23);
            this.m_cboFont.TabIndex = 4;
            // 
            // m_btnDefault
            // 
            this.m_btnDefault.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnDefault.Location = new System.Drawing.Point(341, 17);
            this.m_btnDefault.Margin = new System.Windows.Forms.Padding(4);
            this.m_btnDefault.Name = "m_btnDefault";
            this.m_btnDefault.Size = new System.Drawing.Size(101, 28);
            this.m_btnDefault.TabIndex = 2;
            this.m_btnDefault.Text = "Use Defaults";
            this.m_btnDefault.UseVisualStyleBackColor = true;
            // 
            // m_cboSettings
            // 
            this.m_cboSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cboSettings.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboSettings.FormattingEnabled = true;
            this.m_cboSettings.Location = new System.Drawing.Point(8, 20);
            this.m_cboSettings.Margin = new System.Windows.Forms.Padding(4);
            this.m_cboSettings.Name = "m_cboSettings";
            this.m_cboSettings.Size = new System.Drawing.Size(324, 24);
            this.m_cboSettings.Sorted = true;
            this.m_cboSettings.TabIndex = 1;
            // 
            // m_lblSettings
            // 
            this.m_lblSettings.AutoSize = true;
            this.m_lblSettings.Location = new System.Drawing.Point(4, 0);
            this.m_lblSettings.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_lblSettings.Name = "m_lblSettings";
            this.m_lblSettings.Size = new System.Drawing.Size(120, 17);
            this.m_lblSettings.TabIndex = 0;
            this.m_lblSettings.Text = "Show settings for:";
            // 
            // m_lblPreview
            // 
            this.m_lblPreview.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblPreview.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.m_lblPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_lblPreview.Location = new System.Drawing.Point(189, 170);
            this.m_lblPreview.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_lblPreview.Name = "m_lblPreview";
            this.m_lblPreview.Size = new System.Drawing.Size(237, 74);
            this.m_lblPreview.TabIndex = 10;
            this.m_lblPreview.Text = "AaBbCcXxYyZz";
            this.m_lblPreview.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // m_lblSample
            // 
            this.m_lblSample.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblSample.AutoSize = true;
            this.m_lblSample.Location = new System.Drawing.Point(185, 149);
            this.m_lblSample.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_lblSample.Name = "m_lblSample";
            this.m_lblSample.Size = new System.Drawing.Size(59, 17);
            this.m_lblSample.TabIndex = 9;
            this.m_lblSample.Text = "Sample:";
            // 
            // m_grpFormat
            // 
            this.m_grpFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_grpFormat.Controls.Add(this.tableLayoutPanel1);
            this.m_grpFormat.Controls.Add(this.m_lblDisplay);
            this.m_grpFormat.Controls.Add(this.m_lblSample);
            this.m_grpFormat.Controls.Add(this.m_lstDisplay);
            this.m_grpFormat.Controls.Add(this.m_lblPreview);
            this.m_grpFormat.Controls.Add(this.m_lblBackground);
            this.m_grpFormat.Controls.Add(this.m_cboBackground);
            this.m_grpFormat.Controls.Add(this.m_btnBackground);
            this.m_grpFormat.Controls.Add(this.m_lblForeground);
            this.m_grpFormat.Controls.Add(this.m_cboForeground);
            this.m_grpFormat.Controls.Add(this.m_btnForeground);
            this.m_grpFormat.Location = new System.Drawing.Point(8, 105);
            this.m_grpFormat.Margin = new System.Windows.Forms.Padding(4);
            this.m_grpFormat.Name = "m_grpFormat";
            this.m_grpFormat.Padding = new System.Windows.Forms.Padding(4);
            this.m_grpFormat.Size = new System.Drawing.Size(435, 249);
            this.m_grpFormat.TabIndex = 7;
            this.m_grpFormat.TabStop = false;
            this.m_grpFormat.Text = "Element formatting";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_cboStyle, 1, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(187, 17);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(239, 23);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(0, 3);
            this.label1.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(73, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "Font style:";
            // 
            // m_cboStyle
            // 
            this.m_cboStyle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cboStyle.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_cboStyle.DropDownHeight = 310;
            this.m_cboStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboStyle.FormattingEnabled = true;
            this.m_cboStyle.IntegralHeight = false;
            this.m_cboStyle.Location = new System.Drawing.Point(81, 0);
            this.m_cboStyle.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.m_cboStyle.MaxDropDownItems = 18;
            this.m_cboStyle.Name = "m_cboStyle";
            this.m_cboStyle.Size = new System.Drawing.Size(158, 23);
            this.m_cboStyle.TabIndex = 1;
            // 
            // CyFontColorOptionsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_grpFormat);
            this.Controls.Add(this.m_lblFont);
            this.Controls.Add(this.m_cboSettings);
            this.Controls.Add(this.m_cboFont);
            this.Controls.Add(this.m_lblSettings);
            this.Controls.Add(this.m_btnDefault);
            this.Controls.Add(this.m_cboSize);
            this.Controls.Add(this.m_lblSize);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MinimumSize = new System.Drawing.Size(370, 310);
            this.Name = "CyFontColorOptionsControl";
            this.Size = new System.Drawing.Size(447, 357);
            m_grpFormat.ResumeLayout(false);
            m_grpFormat.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		#region [Variables]

		private System.Windows.Forms.Label m_lblFont;
		private System.Windows.Forms.ComboBox m_cboFont;
		private System.Windows.Forms.Button m_btnDefault;
		private System.Windows.Forms.ComboBox m_cboSettings;
		private System.Windows.Forms.Label m_lblSettings;
		private System.Windows.Forms.Button m_btnBackground;
		private System.Windows.Forms.ComboBox m_cboBackground;
		private System.Windows.Forms.Label m_lblBackground;
		private System.Windows.Forms.Button m_btnForeground;
		private System.Windows.Forms.ComboBox m_cboForeground;
		private System.Windows.Forms.Label m_lblForeground;
		private System.Windows.Forms.Label m_lblDisplay;
		private System.Windows.Forms.ListBox m_lstDisplay;
		private System.Windows.Forms.ComboBox m_cboSize;
		private System.Windows.Forms.Label m_lblSize;
		private System.Windows.Forms.Label m_lblPreview;
		private System.Windows.Forms.Label m_lblSample;
        private System.Windows.Forms.GroupBox m_grpFormat;
        private System.Windows.Forms.ComboBox m_cboStyle;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		#endregion
	}
}
