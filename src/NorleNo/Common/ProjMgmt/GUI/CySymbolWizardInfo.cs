using System.IO;
using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt.GUI {
    /// <summary>
    /// Describes a symbol file created by the new component wizard.
    /// </summary>
    internal class CySymbolWizardInfo : CyAutoPmNewComponentItemInfo {
        /// <summary>
        /// The symbol file name comes from the component name with its extension replaced by this
        /// one, e.g. "MyComp" gives "MyComp.cysym".
        /// </summary>
        private const string Ext = ".cysym";

        /// <summary>
        /// Basic initialization.
        /// </summary>
        public CySymbolWizardInfo(string compName, string srcCanonicalName)
            : base(compName, Path.ChangeExtension(compName, Ext), null, null, null, srcCanonicalName, CyAutoPmTplType.Symbol) {
        }

        /// <summary>
        /// The name is always derived from the component, so it is reported as fixed.
        /// </summary>
        public override bool HasFixedName {
            get { return (true); }
        }
    }
}
