/*
 * A property bag for a toolchain's Optimization page, whose display name always comes from
 * resources.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Platforms {
    public class CyOptimizationPropBag : CyToolChainPropBag {
        public CyOptimizationPropBag(CyOptimizationPropBag orig)
            : base(orig) {
        }

        public CyOptimizationPropBag(string helpTopic) : base("Optimization", helpTopic) {
        }

        /// <summary>
        /// Delegates to CyPrjMgmtResource.OptimizationPageName
        /// </summary>
        public override string LocalizedName {
            // Assignments are ignored, so the localized resource name cannot be replaced.
            set { }
            get {
                return CyPrjMgmtResource.OptimizationPageName;
            }
        }
    }
}
