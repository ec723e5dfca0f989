using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Framework
{
    /// <summary>
    /// The window CySplashScreen shows on its own thread while the program starts: the product
    /// name and a line telling what is being loaded. The text is drawn into a picture on the
    /// thread that sets it (the loading thread); the splash thread only paints that picture, so
    /// the two threads never lay out text at the same time (the graphics library under Mono
    /// cannot). For the same reason the start waits for Shown before it builds its own forms.
    /// </summary>
    public class CySplashScreenForm : Form
    {
        private static readonly Size m_size = new Size(420, 160);
        private Bitmap m_picture;

        /// <summary>Set once a splash form is on the screen.</summary>
        public static readonly System.Threading.ManualResetEvent Shown = new System.Threading.ManualResetEvent(false);

        public CySplashScreenForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            BackColor = Color.White;
            Size = m_size;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Shown.Set();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Bitmap picture = m_picture;
            if (picture != null)
                e.Graphics.DrawImageUnscaled(picture, 0, 0);
        }

        /// <summary>Shows the text in the message line; may be called from any thread.</summary>
        public void SetText(string text)
        {
            if (IsDisposed || !IsHandleCreated)
                return;
            Bitmap picture = new Bitmap(m_size.Width, m_size.Height);
            using (Graphics g = Graphics.FromImage(picture))
            using (Font product = new Font(FontFamily.GenericSansSerif, 16f, FontStyle.Bold))
            using (StringFormat center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.Clear(Color.White);
                g.DrawString(Application.ProductName, product, Brushes.Black, new RectangleF(0, 0, m_size.Width, m_size.Height - 24), center);
                g.DrawString(text ?? string.Empty, SystemFonts.DefaultFont, Brushes.Black, new PointF(8, m_size.Height - 20));
            }
            BeginInvoke(new Action<Bitmap>(ShowPicture), picture);
        }

        private void ShowPicture(Bitmap picture)
        {
            Bitmap old = m_picture;
            m_picture = picture;
            Invalidate();
            if (old != null)
                old.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_picture != null)
                m_picture.Dispose();
            base.Dispose(disposing);
        }
    }
}
