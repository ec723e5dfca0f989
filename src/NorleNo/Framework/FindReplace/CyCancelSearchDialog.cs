using System;
using System.Windows.Forms;

namespace NorleNo.Framework.FindReplace
{
    public partial class CyCancelSearchDialog : Common.Base.Controls.CyDialog
    {
        public CyCancelSearchDialog() : base()
        {
            InitializeComponent();

            this.m_nextMatchLabel.Text = Resource1.LocatingMatch;

            m_lock = new object();
        }

        private readonly object m_lock;

        /// <summary>
        /// This method is used to just return the caller about the cancel operaton
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnDirty(object sender, EventArgs e)
        {
            // If any subscribers, raise an event
            Common.Base.CyBasic.RaiseEvent(m_canceled, this, e, m_lock);
        }

        private event EventHandler m_canceled;

        public event EventHandler Canceled
        {
            // Handlers are added and removed under the same lock that is passed along when the
            // event is raised, so subscribers can change from another thread while a search runs.
            add { lock (m_lock) { this.m_canceled += value; } }
            remove { lock (m_lock) { this.m_canceled -= value; } }
        }

        /// <summary>
        /// This is the message send to the user of the framework to let him know that cancel has been called
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cyCancelButton1_Click(object sender, EventArgs e)
        {
            this.OnDirty(this, e);

            this.Close();
        }

        private void CyCancelSearchDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing fires Canceled too, so pressing Cancel raises it twice: once from the click
            // and again as Close runs this handler. Subscribers must tolerate repeat calls.
            this.OnDirty(this, e);
        }
    }
}
