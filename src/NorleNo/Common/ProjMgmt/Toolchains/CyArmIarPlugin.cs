using System;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using System.Windows.Forms;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    /// <summary>
    /// Registers the generic ARM IAR toolchain with the plugin framework under its fixed toolchain
    /// GUID.
    /// </summary>
    public class CyArmIarPlugin : CyToolChainPlugin
    {
        private static readonly Guid GUID = CyToolchainMgr.TOOLCHAIN_GUID_ARM_IAR_GENERIC;
        private const string REL_TOOLCHAIN_LOC = @"";

        public CyArmIarPlugin() : base(GUID, REL_TOOLCHAIN_LOC, new CyArmIarGenericToolChain(GUID))
        {
        }

		/// <summary>
        /// True if the command line option to show IAR specific errors/warnings was found on initialization.
        /// </summary>
        public static bool IarCmdLineArgFound { get; private set; }

		/// <summary>
        /// Initialize this plugin
        /// </summary>
        /// <param name="framework">The framework</param>
        public override void Init(NorleNo.Framework.WellaTo framework)
        {
			CyApp app = CyApp.GetCurrentApp();
			// Read before base.Init so the flag is already set for anything the base
			// initialization triggers.
			CyArmIarPlugin.IarCmdLineArgFound = app.ContainsCommandLineArg("-.iar");
			base.Init(framework);
        }
    }
}
