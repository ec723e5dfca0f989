/*
 * Shows a small error icon that is visible only while ErrorText holds a message, and shows that
 * message in a tooltip while the pointer hovers over the icon. The constructor builds the picture
 * box and hooks its hover and leave events. It then clears ErrorText, so the control starts hidden
 * at run time. The tooltip is created outside InitializeComponent, so Dispose releases it
 * separately.
 */
using NorleNo.Common.Base;
using System.Drawing;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Defines the CyErrControl Control
    /// </summary>
    public class CyErrControl : UserControl
    {
        private CyToolTip m_tooltip;
        private string m_errMsg;
        private IContainer components;
        private PictureBox m_errPic;

        /// <summary>
        /// Initializes a new CyErrControl.
        /// </summary>
        public CyErrControl()
        {
            InitializeComponent();
            m_errPic.MouseHover += new EventHandler(m_errPic_MouseHover);
            m_errPic.MouseLeave += new EventHandler(m_errPic_MouseLeave);
            // Allows a transparent back color so the parent shows through around the icon.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            m_tooltip = new CyToolTip(100);
            m_tooltip.UseAnimation = false;
            m_tooltip.UseFading = false;

            this.BackColor = Color.Transparent;
            ErrorText = string.Empty;
        }

        private void m_errPic_MouseHover(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(m_errMsg))
            {
                // The tooltip appears only when a message is set; leaving the icon hides it again.
                m_tooltip.ShowToolTip(m_errMsg, m_errPic, 0, m_errPic.Bottom + 10, 60000);
            }
        }

        private void m_errPic_MouseLeave(object sender, EventArgs e)
        {
            m_tooltip.Hide(m_errPic);
        }

        private void PerformDispose()
        {
            m_tooltip.Dispose();
        }

        public Image ImageIcon
        {
            get
            {
                return m_errPic.Image;
            }
            set
            {
                m_errPic.Image = value;
            }
        }

        public string ToolTipTitle
        {
            get
            {
                return m_tooltip.ToolTipTitle;
            }
            set
            {
                m_tooltip.ToolTipTitle = value;
            }
        }

        public string ErrorText
        {
            get
            {
                return m_errMsg;
            }
            set
            {
                m_errMsg = value;
                // Skipped in the designer so the icon stays visible there even with no text.
                if (!DesignMode)
                {
                    Visible = !string.IsNullOrEmpty(value);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PerformDispose();
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes the control to 16 by 16, with the picture box filling it and zooming the default
        /// error image to fit.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_errPic = new PictureBox();
            ((ISupportInitialize)(this.m_errPic)).BeginInit();
            this.SuspendLayout();
            // 
            // m_errPic
            // 
            this.m_errPic.Dock = DockStyle.Fill;
            this.m_errPic.Image = CyCmBaseResources.ErrorImage;
            this.m_errPic.Location = new Point(0, 0);
            this.m_errPic.Name = "pictureBox1";
            this.m_errPic.Size = new Size(16, 16);
            this.m_errPic.SizeMode = PictureBoxSizeMode.Zoom;
            this.m_errPic.TabIndex = 0;
            this.m_errPic.TabStop = false;
            // 
            // CyErrControl
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.BackColor = Color.Transparent;
            this.BackgroundImageLayout = ImageLayout.Zoom;
            this.Controls.Add(this.m_errPic);
            this.DoubleBuffered = true;
            this.Name = "CyErrControl";
            this.Size = new Size(16, 16);
            ((ISupportInitialize)(this.m_errPic)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
