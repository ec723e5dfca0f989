using System.Windows.Forms;

namespace NorleNo.Branding
{
    /// <summary>Called with the data of the topic node that was clicked.</summary>
    public delegate void CyNodeClickedDelegate(object data);

    /// <summary>
    /// The scrolling panel on the left of the start page that holds the topic boxes.
    /// </summary>
    public class CyNavigationPanel : Panel
    {
        public CyNavigationPanel()
        {
            DoubleBuffered = true;
        }
    }
}
