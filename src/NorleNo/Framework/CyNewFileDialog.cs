#region Using directives

using System;
using System.IO;
using NorleNo.Common.Base;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;

#endregion

namespace NorleNo.Framework
{
    public class CyNewFileDialog : CyDialog
    {
        private string m_fileToOpen;
        private CyTemplateTableView<ICyListViewItem> m_listView;
        private WellaTo m_framework;

        private System.ComponentModel.IContainer components;
        private CyCancelButton cyCancelButton1;
        private CyOkButton cyOkButton1;
        private Panel m_layoutPlaceHolder;
        private GroupBox groupBox1;

        public string FileToOpen
        {
            get { return m_fileToOpen; }
        }

        public CyNewFileDialog(WellaTo framework)
        {
            InitializeComponent();

            m_framework = framework;

            AddHelp("understanding_norleno/basic_tasks/Creating_a_New_File.htm");

            m_listView = new CyTemplateTableView<ICyListViewItem>();
            m_listView.Bounds = m_layoutPlaceHolder.Bounds;
            m_listView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            Controls.Add(m_listView);
            Controls.Remove(m_layoutPlaceHolder);
            m_layoutPlaceHolder.Dispose();

            cyOkButton1.Click += cyOkButton1_Click;
            m_listView.SelectedTemplateChanged += m_listView_SelectedTemplateChanged;
        }

        void m_listView_SelectedTemplateChanged(object sender, EventArgs e)
        {
            cyOkButton1.Enabled = (m_listView.SelectedTemplate != null);
        }

        public void AddFileTemplate(ICyListViewItem template)
        {
            m_listView.AddTemplate(template);
        }

        private void cyOkButton1_Click(object sender, EventArgs e)
        {
            if (m_listView.SelectedTemplate != null)
            {
                string fileToOpen = string.Empty;

                string nameTemplate = m_listView.SelectedTemplate.NameTemplate;

                if (nameTemplate.Contains("#"))
                {
                    // 01, 02, 03...
                    string[] parts = nameTemplate.Split('#');

                    string ext = Path.GetExtension(nameTemplate);
                    // Now we have our root..
                    string root = parts[0];


                    bool exists;

                    int i = 1;

                    do
                    {
                        exists = false;

                        fileToOpen = root + ((i < 10) ? "0" + i : i.ToString()) + ext;

                        foreach (ICyDocument openDoc in m_framework.DocumentManager)
                        {
                            if (openDoc.ShortName.Equals(fileToOpen))
                            {
                                exists = true;
                                break;
                            }
                        }

                        i++;

                    } while (exists);
                }
                else
                {
                    fileToOpen = nameTemplate;
                }

                m_fileToOpen = fileToOpen;

                CyErr err;
                ICyDocument doc;

                if ( string.IsNullOrEmpty( m_listView.SelectedTemplate.FileTemplate ) )
                    doc = m_framework.DocumentManager.NewFile( m_fileToOpen, string.Empty, out err );
                else
                    doc = m_framework.DocumentManager.NewFileFromTemplate( m_fileToOpen, m_listView.SelectedTemplate.FileTemplate, out err );

                if ( doc != null ) 
                {
                        doc.ShowDoc( true );
                }
            }
            else
            {
                m_fileToOpen = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.cyCancelButton1 = new CyCancelButton();
            this.cyOkButton1 = new CyOkButton();
            this.m_layoutPlaceHolder = new Panel();
            this.groupBox1 = new GroupBox();
            this.SuspendLayout();
            // 
            // cyCancelButton1
            // 
            this.cyCancelButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cyCancelButton1.AutoSize = true;
            this.cyCancelButton1.CausesValidation = false;
            this.cyCancelButton1.DialogResult = DialogResult.Cancel;
            this.cyCancelButton1.FlatStyle = FlatStyle.System;
            this.cyCancelButton1.Location = new System.Drawing.Point(508, 369);
            this.cyCancelButton1.Name = "cyCancelButton1";
            this.cyCancelButton1.Size = new System.Drawing.Size(100, 28);
            this.cyCancelButton1.TabIndex = 3;
            this.cyCancelButton1.Text = "Cancel";
            this.cyCancelButton1.UseVisualStyleBackColor = true;
            // 
            // cyOkButton1
            // 
            this.cyOkButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cyOkButton1.AutoSize = true;
            this.cyOkButton1.DialogResult = DialogResult.OK;
            this.cyOkButton1.FlatStyle = FlatStyle.System;
            this.cyOkButton1.Location = new System.Drawing.Point(402, 369);
            this.cyOkButton1.Name = "cyOkButton1";
            this.cyOkButton1.Size = new System.Drawing.Size(100, 28);
            this.cyOkButton1.TabIndex = 4;
            this.cyOkButton1.Text = "OK";
            this.cyOkButton1.UseVisualStyleBackColor = true;
            // 
            // m_layoutPlaceHolder
            // 
            this.m_layoutPlaceHolder.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_layoutPlaceHolder.Location = new System.Drawing.Point(12, 12);
            this.m_layoutPlaceHolder.Name = "m_layoutPlaceHolder";
            this.m_layoutPlaceHolder.Size = new System.Drawing.Size(596, 334);
            this.m_layoutPlaceHolder.TabIndex = 5;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Location = new System.Drawing.Point(12, 361);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(596, 2);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            // 
            // CyNewFileDialog
            // 
            this.AcceptButton = this.cyOkButton1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cyCancelButton1;
            this.ClientSize = new System.Drawing.Size(620, 409);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.m_layoutPlaceHolder);
            this.Controls.Add(this.cyOkButton1);
            this.Controls.Add(this.cyCancelButton1);
            this.MinimumSize = new System.Drawing.Size(392, 186);
            this.Name = "CyNewFileDialog";
            this.Text = "New File";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
