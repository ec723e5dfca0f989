using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Automation wrapper that shows a component in the Components view.
    /// </summary>
    public class CyAutoPmComponent : CyAutoPmItemContainer, ICyAutoPmComponentFolder
    {
        public CyAutoPmComponent(WellaTo fwk, LanlaToComponent cmp)
            : base(fwk, cmp)
        {
            ViewMode = CyWrkspcViewMode.Components;
        }

        /// <summary>
        /// Returns null if the container is not a LanlaToComponent.
        /// </summary>
        internal LanlaToComponent GetComponent()
        {
            return GetContainer() as LanlaToComponent;
        }
    }
}
