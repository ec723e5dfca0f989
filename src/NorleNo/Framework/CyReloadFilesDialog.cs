/*
 * Dialog that shows a message above a checkable list of file paths, with an OK button and an
 * optional "reload without prompting" checkbox. Its public members pass straight through to the
 * file list control or the checkbox, so callers set paths before showing it and read checked paths
 * and the checkbox afterwards. OK closes the dialog with OK, Enter presses OK, and Escape closes
 * it with Cancel.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using NorleNo.Common.Base.Controls;

namespace NorleNo.Framework
{
	public class CyReloadFilesDialog : CyDialog
	{
		private System.ComponentModel.IContainer components = null;

		private CyFileListControl m_fileListControl;
		private GroupBox groupBox1;
		private CyOkButton cyOkButton1;
		private CheckBox m_reloadWithoutPromptingCheckBox;

		/// <summary>
		/// Attaches the reloading-files help topic and centers the dialog on screen.
		/// </summary>
		public CyReloadFilesDialog()
		{
			InitializeComponent();

			AddHelp("understanding_norleno/framework/ReloadingFiles.htm");

			StartPosition = FormStartPosition.CenterScreen;
		}

		/// <summary>
		/// Chains to the default constructor so the list control exists before the message and
		/// paths are assigned to it.
		/// </summary>
		public CyReloadFilesDialog(string message, IEnumerable<string> filePaths)
			: this()
		{
			m_fileListControl.Message = message;
			m_fileListControl.FilePaths = filePaths;
		}

		/// <summary>
		/// Reads the checkbox state directly, so callers query it after ShowDialog returns.
		/// </summary>
		public bool ReloadWithoutPrompting
		{
			get
			{
				return m_reloadWithoutPromptingCheckBox.Checked;
			}
			set
			{
				m_reloadWithoutPromptingCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// Only hides or shows the checkbox; its Checked value stays as it was.
		/// </summary>
		public bool DisplayReloadWithoutPrompting
		{
			get
			{
				return m_reloadWithoutPromptingCheckBox.Visible;
			}
			set
			{
				m_reloadWithoutPromptingCheckBox.Visible = value;
			}
		}

		public string Message
		{
			get
			{
				return m_fileListControl.Message;
			}
			set
			{
				m_fileListControl.Message = value;
			}
		}

		public int FilePathsCount
		{
			get
			{
				return m_fileListControl.FilePathsCount;
			}
		}

		public IEnumerable<string> FilePaths
		{
			get
			{
				return m_fileListControl.FilePaths;
			}
			set
			{
				m_fileListControl.FilePaths = value;
			}
		}

		public int CheckedFilePathsCount
		{
			get
			{
				return m_fileListControl.CheckedFilePathsCount;
			}
		}

		public IEnumerable<string> CheckedFilePaths
		{
			get
			{
				return m_fileListControl.CheckedFilePaths;
			}
		}

		public void CheckAll()
		{
			m_fileListControl.CheckAll();
		}

		public void UnCheckAll()
		{
			m_fileListControl.UnCheckAll();
		}

		public bool IsChecked(string path)
		{
			return m_fileListControl.IsChecked(path);
		}

		/// <summary>
		/// Escape closes the dialog with Cancel, and returning true stops the key from going
		/// further. Other keys go to the base handling, where Enter triggers the OK AcceptButton.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.Escape)
			{
				DialogResult = DialogResult.Cancel;
				Close();
				return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only designer components are disposed here; child controls are released by the base
			// Dispose.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_fileListControl = new CyFileListControl();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cyOkButton1 = new CyOkButton();
			this.m_reloadWithoutPromptingCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_fileListControl
			// 
			this.m_fileListControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.m_fileListControl.Location = new System.Drawing.Point(12, 12);
			this.m_fileListControl.Message = "[Enter Message Here]";
			this.m_fileListControl.Name = "m_fileListControl";
			this.m_fileListControl.Size = new System.Drawing.Size(598, 369);
			this.m_fileListControl.TabIndex = 0;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Location = new System.Drawing.Point(12, 387);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(598, 2);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			// 
			// cyOkButton1
			// 
			this.cyOkButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cyOkButton1.AutoSize = true;
			this.cyOkButton1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cyOkButton1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cyOkButton1.Location = new System.Drawing.Point(510, 395);
			this.cyOkButton1.Name = "cyOkButton1";
			this.cyOkButton1.Size = new System.Drawing.Size(100, 28);
			this.cyOkButton1.TabIndex = 2;
			this.cyOkButton1.Text = "OK";
			this.cyOkButton1.UseVisualStyleBackColor = true;
			// 
			// m_reloadWithoutPromptingCheckBox
			// 
			this.m_reloadWithoutPromptingCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.m_reloadWithoutPromptingCheckBox.AutoSize = true;
			this.m_reloadWithoutPromptingCheckBox.Location = new System.Drawing.Point(12, 395);
			this.m_reloadWithoutPromptingCheckBox.Name = "m_reloadWithoutPromptingCheckBox";
			this.m_reloadWithoutPromptingCheckBox.Size = new System.Drawing.Size(273, 21);
			this.m_reloadWithoutPromptingCheckBox.TabIndex = 3;
			this.m_reloadWithoutPromptingCheckBox.Text = "In the future, reload without prompting.";
			this.m_reloadWithoutPromptingCheckBox.UseVisualStyleBackColor = true;
			// 
			// CyReloadFilesDialog
			// 
			this.AcceptButton = this.cyOkButton1;
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(622, 435);
			this.Controls.Add(this.m_reloadWithoutPromptingCheckBox);
			this.Controls.Add(this.cyOkButton1);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.m_fileListControl);
			this.MinimumSize = new System.Drawing.Size(420, 45);
			this.Name = "CyReloadFilesDialog";
			this.Text = "Reload Files";
			this.ResumeLayout(false);
			this.PerformLayout();

		}


		#endregion
	}
}
