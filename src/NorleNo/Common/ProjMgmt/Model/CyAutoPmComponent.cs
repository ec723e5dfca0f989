/*
 * Item container built around a CyPrjMgmtComponent that starts in the Components view mode;
 * GetComponent gets the component back by casting the base container.
 */
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyAutoPmComponent : CyAutoPmItemContainer, ICyAutoPmComponentFolder
    {
        public CyAutoPmComponent(WellaTo fwk, CyPrjMgmtComponent cmp)
            : base(fwk, cmp)
        {
            ViewMode = CyWrkspcViewMode.Components;
        }

        /// <summary>
        /// Returns null if the container is not a CyPrjMgmtComponent.
        /// </summary>
        internal CyPrjMgmtComponent GetComponent()
        {
            return GetContainer() as CyPrjMgmtComponent;
        }
    }
}
