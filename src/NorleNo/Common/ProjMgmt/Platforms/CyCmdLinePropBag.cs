/*
 * A property bag for the command-line page of a toolchain, whose display name always comes from
 * resources.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Platforms {
    public class CyCmdLinePropBag : CyToolChainPropBag {
        public CyCmdLinePropBag(CyCmdLinePropBag orig)
            : base(orig) {
        }

        public CyCmdLinePropBag(string helpTopic) : base("Command Line", helpTopic) {
        }

        /// <summary>
        /// Delegates to CyPrjMgmtResource.CmdLinePageName
        /// </summary>
        public override string LocalizedName {
            // Assignments to LocalizedName are ignored, so the resource string cannot be
            // overridden.
            set {
            }
            get {
                return CyPrjMgmtResource.CmdLinePageName;
            }
        }
    }
}
