using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.TabStrip;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// The tab strip of the program's editors and dialogs: pages show their tabs even when there is
    /// only one, a click on a tab gives focus to the page's first control, and with
    /// AutoSelectTabOnDragOver a tab that something is dragged over is selected, so the drop can
    /// go onto its page.
    /// </summary>
    public class CyTabStrip : TabStrip
    {
        public CyTabStrip()
        {
            SingleTabVisible = true;
            AutoSetFocusOnClick = true;
        }

        public bool AutoSelectTabOnDragOver { get; set; }

        /// <summary>Whether tabs can be moved by dragging them.</summary>
        public bool AutoInternalDragDrop { get; set; }

        /// <summary>The page whose tab is at point (client coordinates), or null.</summary>
        public TabStripPage HitTest(Point point)
        {
            for (int i = 0; i < TabPages.Count; i++)
            {
                if (GetTabRect(i).Contains(point))
                {
                    return TabPages[i] as TabStripPage;
                }
            }
            return null;
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            if (AutoSelectTabOnDragOver)
            {
                TabStripPage page = HitTest(PointToClient(new Point(drgevent.X, drgevent.Y)));
                if (page != null && page != SelectedPage)
                {
                    SelectedPage = page;
                }
            }
        }
    }
}
