namespace NorleNo.Common.Debugger
{
    partial class CySwvDataView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CySwvDataView));
            this.m_txtOutput = new System.Windows.Forms.RichTextBox();
            this.m_menuOptions = new System.Windows.Forms.ToolStrip();
            this.m_btnEncoding = new System.Windows.Forms.ToolStripDropDownButton();
            this.m_btnManchester = new System.Windows.Forms.ToolStripMenuItem();
            this.m_btnUart = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_lblClock = new System.Windows.Forms.ToolStripLabel();
            this.m_txtClock = new System.Windows.Forms.ToolStripTextBox();
            this.m_lblHz = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_btnSave = new System.Windows.Forms.ToolStripButton();
            this.m_btnSync = new System.Windows.Forms.ToolStripButton();
            this.m_btnClear = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.m_btnPackets = new System.Windows.Forms.ToolStripDropDownButton();
            this.m_btnPacketSync = new System.Windows.Forms.ToolStripMenuItem();
            this.m_btnPacketTimeStamp = new System.Windows.Forms.ToolStripMenuItem();
            this.m_btnPacketOverflow = new System.Windows.Forms.ToolStripMenuItem();
            this.m_btnPacketReserved = new System.Windows.Forms.ToolStripMenuItem();
            this.m_btnPacketData = new System.Windows.Forms.ToolStripMenuItem();
            this.m_menuOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_txtOutput
            // 
            this.m_txtOutput.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtOutput.Location = new System.Drawing.Point(4, 28);
            this.m_txtOutput.Name = "m_txtOutput";
            this.m_txtOutput.Size = new System.Drawing.Size(503, 119);
            this.m_txtOutput.TabIndex = 0;
            this.m_txtOutput.Text = "";
            // 
            // m_menuOptions
            // 
            this.m_menuOptions.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_menuOptions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_btnEncoding,
            this.toolStripSeparator1,
            this.m_lblClock,
            this.m_txtClock,
            this.m_lblHz,
            this.toolStripSeparator2,
            this.m_btnSave,
            this.m_btnSync,
            this.m_btnClear,
            this.toolStripSeparator3,
            this.m_btnPackets});
            this.m_menuOptions.Location = new System.Drawing.Point(0, 0);
            this.m_menuOptions.Name = "m_menuOptions";
            this.m_menuOptions.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.m_menuOptions.Size = new System.Drawing.Size(510, 25);
            this.m_menuOptions.TabIndex = 1;
            // 
            // m_btnEncoding
            // 
            this.m_btnEncoding.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.m_btnEncoding.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_btnManchester,
            this.m_btnUart});
            this.m_btnEncoding.Image = ((System.Drawing.Image)(resources.GetObject("m_btnEncoding.Image")));
            this.m_btnEncoding.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_btnEncoding.Name = "m_btnEncoding";
            this.m_btnEncoding.Size = new System.Drawing.Size(78, 22);
            this.m_btnEncoding.Text = "Encoding";
            // 
            // m_btnManchester
            // 
            this.m_btnManchester.Name = "m_btnManchester";
            this.m_btnManchester.Size = new System.Drawing.Size(167, 22);
            this.m_btnManchester.Text = "Manchester";
            this.m_btnManchester.Click += new System.EventHandler(this.EncodingChanged);
            // 
            // m_btnUart
            // 
            this.m_btnUart.Name = "m_btnUart";
            this.m_btnUart.Size = new System.Drawing.Size(167, 22);
            this.m_btnUart.Text = "UART NRZI";
            this.m_btnUart.Click += new System.EventHandler(this.EncodingChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // m_lblClock
            // 
            this.m_lblClock.Name = "m_lblClock";
            this.m_lblClock.Size = new System.Drawing.Size(95, 22);
            this.m_lblClock.Text = "Target Clock:";
            // 
            // m_txtClock
            // 
            this.m_txtClock.Name = "m_txtClock";
            this.m_txtClock.Size = new System.Drawing.Size(100, 25);
            // 
            // m_lblHz
            // 
            this.m_lblHz.Name = "m_lblHz";
            this.m_lblHz.Size = new System.Drawing.Size(25, 22);
            this.m_lblHz.Text = "Hz";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // m_btnSave
            // 
            this.m_btnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_btnSave.Image = ((System.Drawing.Image)(resources.GetObject("m_btnSave.Image")));
            this.m_btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_btnSave.Name = "m_btnSave";
            this.m_btnSave.Size = new System.Drawing.Size(23, 22);
            this.m_btnSave.Text = "Save";
            this.m_btnSave.Click += new System.EventHandler(this.m_btnCommit_Click);
            // 
            // m_btnSync
            // 
            this.m_btnSync.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_btnSync.Image = ((System.Drawing.Image)(resources.GetObject("m_btnSync.Image")));
            this.m_btnSync.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_btnSync.Name = "m_btnSync";
            this.m_btnSync.Size = new System.Drawing.Size(23, 22);
            this.m_btnSync.Text = "Force Sync";
            this.m_btnSync.Click += new System.EventHandler(this.m_btnSync_Click);
            // 
            // m_btnClear
            // 
            this.m_btnClear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_btnClear.Image = ((System.Drawing.Image)(resources.GetObject("m_btnClear.Image")));
            this.m_btnClear.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_btnClear.Name = "m_btnClear";
            this.m_btnClear.Size = new System.Drawing.Size(23, 22);
            this.m_btnClear.Text = "Clear";
            this.m_btnClear.Click += new System.EventHandler(this.m_btnClear_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // m_btnPackets
            // 
            this.m_btnPackets.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.m_btnPackets.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_btnPacketSync,
            this.m_btnPacketTimeStamp,
            this.m_btnPacketOverflow,
            this.m_btnPacketReserved,
            this.m_btnPacketData});
            this.m_btnPackets.Image = ((System.Drawing.Image)(resources.GetObject("m_btnPackets.Image")));
            this.m_btnPackets.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_btnPackets.Name = "m_btnPackets";
            this.m_btnPackets.Size = new System.Drawing.Size(66, 22);
            this.m_btnPackets.Text = "Display";
            // 
            // m_btnPacketSync
            // 
            this.m_btnPacketSync.CheckOnClick = true;
            this.m_btnPacketSync.Name = "m_btnPacketSync";
            this.m_btnPacketSync.Size = new System.Drawing.Size(171, 22);
            this.m_btnPacketSync.Text = "Sync";
            this.m_btnPacketSync.Click += new System.EventHandler(this.m_btnPacketSync_Click);
            // 
            // m_btnPacketTimeStamp
            // 
            this.m_btnPacketTimeStamp.CheckOnClick = true;
            this.m_btnPacketTimeStamp.Name = "m_btnPacketTimeStamp";
            this.m_btnPacketTimeStamp.Size = new System.Drawing.Size(171, 22);
            this.m_btnPacketTimeStamp.Text = "Time Stamp";
            this.m_btnPacketTimeStamp.Click += new System.EventHandler(this.m_btnPacketTimeStamp_Click);
            // 
            // m_btnPacketOverflow
            // 
            this.m_btnPacketOverflow.CheckOnClick = true;
            this.m_btnPacketOverflow.Name = "m_btnPacketOverflow";
            this.m_btnPacketOverflow.Size = new System.Drawing.Size(171, 22);
            this.m_btnPacketOverflow.Text = "Overflow";
            this.m_btnPacketOverflow.Click += new System.EventHandler(this.m_btnPacketOverflow_Click);
            // 
            // m_btnPacketReserved
            // 
            this.m_btnPacketReserved.CheckOnClick = true;
            this.m_btnPacketReserved.Name = "m_btnPacketReserved";
            this.m_btnPacketReserved.Size = new System.Drawing.Size(171, 22);
            this.m_btnPacketReserved.Text = "Reserved";
            this.m_btnPacketReserved.Click += new System.EventHandler(this.m_btnPacketReserved_Click);
            // 
            // m_btnPacketData
            // 
            this.m_btnPacketData.Checked = true;
            this.m_btnPacketData.CheckOnClick = true;
            this.m_btnPacketData.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_btnPacketData.Name = "m_btnPacketData";
            this.m_btnPacketData.Size = new System.Drawing.Size(171, 22);
            this.m_btnPacketData.Text = "Data";
            this.m_btnPacketData.Click += new System.EventHandler(this.m_btnPacketData_Click);
            // 
            // CySwvDataView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_menuOptions);
            this.Controls.Add(this.m_txtOutput);
            this.Name = "CySwvDataView";
            this.Size = new System.Drawing.Size(510, 150);
            this.m_menuOptions.ResumeLayout(false);
            this.m_menuOptions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.RichTextBox m_txtOutput;
        private System.Windows.Forms.ToolStrip m_menuOptions;
        private System.Windows.Forms.ToolStripDropDownButton m_btnEncoding;
        private System.Windows.Forms.ToolStripMenuItem m_btnManchester;
        private System.Windows.Forms.ToolStripMenuItem m_btnUart;
        private System.Windows.Forms.ToolStripLabel m_lblClock;
        private System.Windows.Forms.ToolStripTextBox m_txtClock;
        private System.Windows.Forms.ToolStripLabel m_lblHz;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton m_btnSave;
        private System.Windows.Forms.ToolStripButton m_btnSync;
        private System.Windows.Forms.ToolStripButton m_btnClear;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripDropDownButton m_btnPackets;
        private System.Windows.Forms.ToolStripMenuItem m_btnPacketSync;
        private System.Windows.Forms.ToolStripMenuItem m_btnPacketTimeStamp;
        private System.Windows.Forms.ToolStripMenuItem m_btnPacketOverflow;
        private System.Windows.Forms.ToolStripMenuItem m_btnPacketReserved;
        private System.Windows.Forms.ToolStripMenuItem m_btnPacketData;
    }
}
