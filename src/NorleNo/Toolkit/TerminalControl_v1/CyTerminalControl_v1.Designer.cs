namespace NorleNo.Toolkit.TerminalControl_v1
{
    partial class CyTerminalControl_v1
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_TVPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // m_TVPanel
            // 
            this.m_TVPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_TVPanel.Location = new System.Drawing.Point(0, 0);
            this.m_TVPanel.Name = "m_TVPanel";
            this.m_TVPanel.Size = new System.Drawing.Size(384, 337);
            this.m_TVPanel.TabIndex = 0;
            // 
            // CyTerminalControl_v1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.m_TVPanel);
            this.Name = "CyTerminalControl_v1";
            this.Size = new System.Drawing.Size(384, 337);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
