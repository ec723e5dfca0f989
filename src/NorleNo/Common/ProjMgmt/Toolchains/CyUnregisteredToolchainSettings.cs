using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    /// <summary>
    /// This class is intended as a singleton to hold compiler build settings
    /// for use by CyPrjMgmtProjectPrivoNoLib when the other toolchains are not
    /// registered.
    /// </summary>
    internal class CyUnregisteredToolChainSettings : CyToolChainSettings
    {
        /// <summary>
        /// Each of the four pages starts with no settings, so its command line holds only device
        /// flags, if any.
        /// </summary>
        public CyUnregisteredToolChainSettings()
            : base(CyUnregisteredToolSettings.CreateAssemblySettings(),
                CyUnregisteredToolSettings.CreateCompilerSettings(),
                CyUnregisteredToolSettings.CreateLibrarySettings(),
                CyUnregisteredToolSettings.CreateLinkerSettings())
        {
        }

        private CyUnregisteredToolChainSettings(CyUnregisteredToolChainSettings src) : base(src)
        {
        }

        /// <summary>
        /// Cloning goes through the private copy constructor so the copy keeps this subtype.
        /// </summary>
        public override CyToolChainSettings Clone()
        {
            return new CyUnregisteredToolChainSettings(this);
        }
    }
}
