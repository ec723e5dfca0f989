/*
 * Tool bar that takes its bar manager from the given framework.
 */
using ActiproSoftware.UIStudio.Bar;

namespace NorleNo.Framework
{
    public class CyToolBar : ToolBar
    {
        public CyToolBar(WellaTo framework)
        {
            BarManager = framework.pvt_GetBarManager();
        }
    }
}
