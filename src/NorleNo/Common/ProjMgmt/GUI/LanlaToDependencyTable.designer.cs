namespace NorleNo.Common.ProjMgmt.GUI {
	partial class CyPrjMgmtDependencyTable {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.m_titleLabel = new System.Windows.Forms.Label();
			this.m_moveEntryDownButton = new System.Windows.Forms.Button();
			this.m_moveEntryUpButton = new System.Windows.Forms.Button();
			this.m_removeEntryButton = new System.Windows.Forms.Button();
			this.m_newEntryButton = new System.Windows.Forms.Button();
			this.m_tableHolderPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// m_titleLabel
			// 
			this.m_titleLabel.AutoSize = true;
			this.m_titleLabel.Location = new System.Drawing.Point(-3, 7);
			this.m_titleLabel.Name = "m_titleLabel";
			this.m_titleLabel.Size = new System.Drawing.Size(35, 17);
			this.m_titleLabel.TabIndex = 0;
			this.m_titleLabel.Text = "Title";
			// 
			// m_moveEntryDownButton
			// 
			this.m_moveEntryDownButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_moveEntryDownButton.Image = CyPrjMgmtResource.MoveDownImage;
			this.m_moveEntryDownButton.Location = new System.Drawing.Point(362, 3);
			this.m_moveEntryDownButton.Name = "m_moveEntryDownButton";
			this.m_moveEntryDownButton.Size = new System.Drawing.Size(27, 25);
			this.m_moveEntryDownButton.TabIndex = 3;
			this.m_moveEntryDownButton.UseVisualStyleBackColor = true;
			// 
			// m_moveEntryUpButton
			// 
			this.m_moveEntryUpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_moveEntryUpButton.Image = CyPrjMgmtResource.MoveUpImage;
			this.m_moveEntryUpButton.Location = new System.Drawing.Point(395, 3);
			this.m_moveEntryUpButton.Name = "m_moveEntryUpButton";
			this.m_moveEntryUpButton.Size = new System.Drawing.Size(27, 25);
			this.m_moveEntryUpButton.TabIndex = 4;
			this.m_moveEntryUpButton.UseVisualStyleBackColor = true;
			// 
			// m_removeEntryButton
			// 
			this.m_removeEntryButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_removeEntryButton.Image = CyPrjMgmtResource.DeleteHS;
			this.m_removeEntryButton.Location = new System.Drawing.Point(329, 3);
			this.m_removeEntryButton.Name = "m_removeEntryButton";
			this.m_removeEntryButton.Size = new System.Drawing.Size(27, 25);
			this.m_removeEntryButton.TabIndex = 2;
			this.m_removeEntryButton.UseVisualStyleBackColor = true;
			// 
			// m_newEntryButton
			// 
			this.m_newEntryButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_newEntryButton.Image = CyPrjMgmtResource.openFolder;
			this.m_newEntryButton.Location = new System.Drawing.Point(296, 3);
			this.m_newEntryButton.Name = "m_newEntryButton";
			this.m_newEntryButton.Size = new System.Drawing.Size(27, 25);
			this.m_newEntryButton.TabIndex = 1;
			this.m_newEntryButton.UseVisualStyleBackColor = true;
			// 
			// m_tableHolderPanel
			// 
			this.m_tableHolderPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.m_tableHolderPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_tableHolderPanel.Location = new System.Drawing.Point(0, 34);
			this.m_tableHolderPanel.Name = "m_tableHolderPanel";
			this.m_tableHolderPanel.Size = new System.Drawing.Size(422, 194);
			this.m_tableHolderPanel.TabIndex = 5;
			this.m_tableHolderPanel.TabStop = true;
			// 
			// CyPrjMgmtDependencyTable
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.m_tableHolderPanel);
			this.Controls.Add(this.m_moveEntryDownButton);
			this.Controls.Add(this.m_moveEntryUpButton);
			this.Controls.Add(this.m_removeEntryButton);
			this.Controls.Add(this.m_newEntryButton);
			this.Controls.Add(this.m_titleLabel);
			this.Name = "CyPrjMgmtDependencyTable";
			this.Size = new System.Drawing.Size(422, 228);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label m_titleLabel;
		private System.Windows.Forms.Button m_moveEntryDownButton;
		private System.Windows.Forms.Button m_moveEntryUpButton;
		private System.Windows.Forms.Button m_removeEntryButton;
		private System.Windows.Forms.Button m_newEntryButton;
		private System.Windows.Forms.Panel m_tableHolderPanel;
	}
}
