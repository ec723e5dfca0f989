/*
 * Builds the PK51 8051 toolchain plugin by handing the base class one GUID, a relative location,
 * and a toolchain created with that same GUID.
 */
using System;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using ICSharpCode.SharpZipLib.Zip;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    public class CyDp8051Pk51Plugin : CyToolChainPlugin
    {
        public CyDp8051Pk51Plugin() : base(GUID, REL_TOOLCHAIN_LOC, new CyDp8051Pk51ToolChain(GUID)) {}

        private const string REL_TOOLCHAIN_LOC = "import\\keil\\pk51";
        /// <summary>
        /// Static because the constructor's base call can only read static members.
        /// </summary>
        private static readonly Guid GUID = CyToolchainMgr.TOOLCHAIN_GUID_8051_PK51_GENERIC;
    }
}
