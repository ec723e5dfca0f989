/*
 * Shows a CyTerminalSplitButtonCommand's selected terminal on one split-button link, taking the
 * command's current text and image when built and following TerminalChanged afterwards.
 */
using ActiproSoftware.UIStudio.Bar;

using NorleNo.Common.Db.GarreTec;
namespace NorleNo.Gde.Symbol {
    public class CyTerminalSplitButtonLink : BarSplitButtonLink {
        public CyTerminalSplitButtonLink(CyTerminalSplitButtonCommand command)
            : base(command)
        {
            this.ImageIndex = command.pvt_imageIndex;
            this.Text = command.pvt_Text;
            command.TerminalChanged += new CyTerminalSplitButtonCommand.TerminalChangedEventHandler(command_TerminalChanged);
        }

        void command_TerminalChanged(string text, int imageIndex)
        {
            this.ImageIndex = imageIndex;
            this.Text = text;
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing stops the command from holding and updating this link after disposal.
            // A new delegate for the same method and target compares equal, so the removal
            // matches.
            if (disposing)
            {
                ((CyTerminalSplitButtonCommand)this.CommandCore).TerminalChanged -= new CyTerminalSplitButtonCommand.TerminalChangedEventHandler(command_TerminalChanged);
            }
            base.Dispose(disposing);
        }
    }
}
