using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Framework
{
    /// <summary>
    /// The window CySplashScreen shows on its own thread while the program starts: the product
    /// name and a line telling what is being loaded.
    /// </summary>
    public class CySplashScreenForm : Form
    {
        private readonly Label m_productLabel;
        private readonly Label m_messageLabel;

        public CySplashScreenForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            BackColor = Color.White;
            Size = new Size(420, 160);

            m_productLabel = new Label();
            m_productLabel.Dock = DockStyle.Fill;
            m_productLabel.TextAlign = ContentAlignment.MiddleCenter;
            m_productLabel.Font = new Font(FontFamily.GenericSansSerif, 16f, FontStyle.Bold);
            m_productLabel.Text = Application.ProductName;

            m_messageLabel = new Label();
            m_messageLabel.Dock = DockStyle.Bottom;
            m_messageLabel.Height = 24;
            m_messageLabel.Padding = new Padding(8, 0, 8, 0);
            m_messageLabel.TextAlign = ContentAlignment.MiddleLeft;

            Controls.Add(m_productLabel);
            Controls.Add(m_messageLabel);
        }

        /// <summary>Shows the text in the message line; may be called from any thread.</summary>
        public void SetText(string text)
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                if (IsHandleCreated)
                    BeginInvoke(new Action<string>(SetText), text);
                return;
            }
            m_messageLabel.Text = text;
        }
    }
}
