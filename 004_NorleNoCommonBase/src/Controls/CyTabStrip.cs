using ActiproSoftware.UIStudio.TabStrip;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// The tab strip of the program's editors and dialogs: pages show their tabs even when there is
    /// only one, and a click on a tab gives focus to the page's first control.
    /// </summary>
    public class CyTabStrip : TabStrip
    {
        public CyTabStrip()
        {
            SingleTabVisible = true;
            AutoSetFocusOnClick = true;
        }
    }
}
