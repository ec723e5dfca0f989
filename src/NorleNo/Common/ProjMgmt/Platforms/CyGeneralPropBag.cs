/*
 * A property bag for a toolchain's General page, whose display name always comes from resources.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Platforms {
    public class CyGeneralPropBag : CyToolChainPropBag {
        public CyGeneralPropBag(CyGeneralPropBag orig)
            : base(orig) {

        }

        public CyGeneralPropBag(string helpTopic) : base("General", helpTopic) {
        }

        /// <summary>
        /// Delegates to CyPrjMgmtResource.GeneralPageName
        /// </summary>
        public override string LocalizedName {
            // Setting LocalizedName has no effect; reads keep returning the resource string.
            set {
            }
            get {
                return CyPrjMgmtResource.GeneralPageName;
            }
        }
    }
}
