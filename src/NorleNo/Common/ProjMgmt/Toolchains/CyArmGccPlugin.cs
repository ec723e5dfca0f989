/*
 * Registers the generic GNU ARM toolchain as a plug-in under the toolchain manager's ARM GCC
 * generic id, with its tool folder given relative to the install location.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    public class CyArmGccPlugin : CyToolChainPlugin
    {
        private static readonly Guid GUID = CyToolchainMgr.TOOLCHAIN_GUID_ARM_GCC_GENERIC;
        internal const string REL_TOOLCHAIN_LOC = @"import/gnu/arm";

        public CyArmGccPlugin() :
            base(GUID, REL_TOOLCHAIN_LOC, new CyArmGccGenericToolChain(GUID))
        {

        }
    }
}
