using System;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    /// <summary>
    /// Class for the ARM MDK toolchain.  this is based on the generic
    /// ARM toolchain as it shares alot of the same options
    /// </summary>
    public class CyArmMdkPlugin : CyToolChainPlugin
    {
        /// <summary>
        /// An empty relative location, so the plugin adds no sub-path under the toolchain root.
        /// </summary>
        private const string REL_TOOLCHAIN_LOC = @"";

        /// <summary>
        /// The same GUID is given to both the plugin and its toolchain, which ties them together.
        /// </summary>
        private static readonly Guid GUID = CyToolchainMgr.TOOLCHAIN_GUID_ARM_MDK_GENERIC;

        public CyArmMdkPlugin()
            : base(GUID, REL_TOOLCHAIN_LOC, new CyArmMdkGenericToolChain(GUID))
        {
        }
    }
}
