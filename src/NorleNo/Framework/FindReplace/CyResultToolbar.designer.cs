namespace NorleNo.Framework.FindReplace
{
    partial class CyResultToolbar
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.m_currentLineButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_previousLineButton = new System.Windows.Forms.ToolStripButton();
            this.m_nextLineButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_clearAllButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.m_stopBackgroundOpButton = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_currentLineButton,
            this.toolStripSeparator1,
            this.m_previousLineButton,
            this.m_nextLineButton,
            this.toolStripSeparator2,
            this.m_clearAllButton,
            this.toolStripSeparator3,
            this.m_stopBackgroundOpButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(503, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // m_currentLineButton
            // 
            this.m_currentLineButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_currentLineButton.Image = global::NorleNo.Framework.Resource1.goto_current_line;
            this.m_currentLineButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_currentLineButton.Name = "m_currentLineButton";
            this.m_currentLineButton.Size = new System.Drawing.Size(23, 22);
            this.m_currentLineButton.Text = "toolStripButton1";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // m_previousLineButton
            // 
            this.m_previousLineButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_previousLineButton.Image = global::NorleNo.Framework.Resource1.goto_previous;
            this.m_previousLineButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_previousLineButton.Name = "m_previousLineButton";
            this.m_previousLineButton.Size = new System.Drawing.Size(23, 22);
            this.m_previousLineButton.Text = "toolStripButton2";
            // 
            // m_nextLineButton
            // 
            this.m_nextLineButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_nextLineButton.Image = global::NorleNo.Framework.Resource1.goto_next;
            this.m_nextLineButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_nextLineButton.Name = "m_nextLineButton";
            this.m_nextLineButton.Size = new System.Drawing.Size(23, 22);
            this.m_nextLineButton.Text = "toolStripButton3";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // m_clearAllButton
            // 
            this.m_clearAllButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_clearAllButton.Image = global::NorleNo.Framework.Resource1.clear_all;
            this.m_clearAllButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_clearAllButton.Name = "m_clearAllButton";
            this.m_clearAllButton.Size = new System.Drawing.Size(23, 22);
            this.m_clearAllButton.Text = "toolStripButton4";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // m_stopBackgroundOpButton
            // 
            this.m_stopBackgroundOpButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_stopBackgroundOpButton.Image = global::NorleNo.Framework.Resource1.stop_find;
            this.m_stopBackgroundOpButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_stopBackgroundOpButton.Name = "m_stopBackgroundOpButton";
            this.m_stopBackgroundOpButton.Size = new System.Drawing.Size(23, 22);
            this.m_stopBackgroundOpButton.Text = "toolStripButton5";
            // 
            // CyResultToolbar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStrip1);
            this.Name = "cyfr_resulttoolbar";
            this.Size = new System.Drawing.Size(503, 26);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();


        }


        #endregion

        private System.Windows.Forms.ToolStrip  toolStrip1;
        private System.Windows.Forms.ToolStripButton m_currentLineButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton m_previousLineButton;
        private System.Windows.Forms.ToolStripButton m_nextLineButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton m_clearAllButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton m_stopBackgroundOpButton;
    }
}
