/*
 * A user control base that derived controls give online help by calling AddHelp with a topic; the
 * help provider it creates is kept in HelpProvider and disposed with the control.
 */
using System;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public class CyUserControl : UserControl, IDisposable
    {
        public NorleNo.Common.Base.CyApp.CyHelpProvider HelpProvider { get; set; }
        
        protected void AddHelp(string topic)
        {
            // Initialize HelpProvider that will be used with the base
            // UserControl to handle the online help for this Control.
            HelpProvider = CyApp.CreateHelpProvider(this, topic, HelpRequested_handler);
        }

        private void HelpRequested_handler(object sender, HelpEventArgs hevent)
        {
            // Help already handled elsewhere is left alone; otherwise Handled ends up as whatever
            // ShowHelp returns.
            bool showhelp = hevent.Handled;
            if (!hevent.Handled && HelpProvider != null)
            {
                showhelp = HelpProvider.ShowHelp();
            }
            hevent.Handled = showhelp;
            return;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (HelpProvider != null)
                {
                    HelpProvider.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
