/*
 * An Office 2003 bar renderer that starts with the blue Windows color scheme.
 */
using ActiproSoftware.UIStudio.Bar;

namespace NorleNo.Framework
{
    public class CyBarRenderer : Office2003BarRenderer
    {
        public CyBarRenderer()
        {
            BaseColorSchemeType = ActiproSoftware.Drawing.WindowsColorSchemeType.Blue;
        }
    }
}
