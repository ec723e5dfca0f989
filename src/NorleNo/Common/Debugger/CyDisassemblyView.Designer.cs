namespace NorleNo.Common.Debugger
{
    public partial class CyDisassemblyView
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ActiproSoftware.SyntaxEditor.Document document2 = new ActiproSoftware.SyntaxEditor.Document();
            this.m_editor = new NorleNo.Common.Base.Controls.CyBasicSyntaxEditor();
            this.SuspendLayout();
            // 
            // m_editor
            // 
            this.m_editor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            document2.LexicalParsingEnabled = false;
            document2.ReadOnly = true;
            document2.SemanticParsingEnabled = false;
            this.m_editor.Document = document2;
            this.m_editor.Font = new System.Drawing.Font("Courier New", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_editor.Location = new System.Drawing.Point(0, 0);
            this.m_editor.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_editor.Name = "m_editor";
            this.m_editor.ScrollBarType = ActiproSoftware.SyntaxEditor.ScrollBarType.Vertical;
            this.m_editor.Size = new System.Drawing.Size(494, 192);
            this.m_editor.TabIndex = 1;
            // 
            // CyDisassemblyView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_editor);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "CyDisassemblyView";
            this.Size = new System.Drawing.Size(495, 194);
            this.ResumeLayout(false);

        }

        #endregion

        private NorleNo.Common.Base.Controls.CyBasicSyntaxEditor m_editor;
    }
}
