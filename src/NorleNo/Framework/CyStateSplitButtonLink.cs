/*
 * A split-button link that copies its command's text and image index when created, then takes new
 * values from the command's LinkChanged event and detaches from that event on dispose.
 */
using ActiproSoftware.UIStudio.Bar;

namespace NorleNo.Framework
{
    /// <summary>
    /// CommandLink with a Split Button
    /// 
    /// Follows the text and image set on its CyStateSplitButtonCommand.
    /// </summary>
    public class CyStateSplitButtonLink : BarSplitButtonLink
    {
        public CyStateSplitButtonLink(CyStateSplitButtonCommand command)
            : base(command)
        {
            ImageIndex = command.pvt_imageIndex;
            Text = command.pvt_Text;

            // The command keeps a reference to this link through the handler until Dispose removes
            // it, so a link that is never disposed stays reachable from its command.
            command.LinkChanged += command_LinkChanged;
        }

        void command_LinkChanged(object sender, CyLinkChangedEventArgs e)
        {
            ImageIndex = e.ImageIndex;
            Text = e.Text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ((CyStateSplitButtonCommand)
                 CommandCore).LinkChanged -= command_LinkChanged;
            }
            base.Dispose(disposing);
        }
    }
}
