namespace NorleNo.Common.Base
{
    /// <summary>
    /// These are configuration feature switches, and their names are used as keys, so renaming them
    /// changes behaviour.
    /// </summary>
    public enum CyAppFeatureCfg
    {
        /// <summary>
        /// Hacky thing to get PrivoNo Creator to install all supported devices independent of platform/etc.
        /// </summary>
        Creator__EnableAllDevices,
        /// <summary>
        /// Hacky thing to get Vinyl to install all components (overrides deps)
        /// </summary>
        Creator__EnableAllComponents,
        Creator__DisableInstalledComponentDeps,
        Creator_OverrideUserInstallDirectory,
        AllowNonCommercialUse,
        ADMIN,
        DisableWcd,
        NTFeaturesUnlock,
        EXT_DEV,
        DISABLE_WHITE_LIST_CHECK,
        DEVICE_CONFIGURATION_ADVANCED_ENABLED,
        AddHdlPackages,
    }
}
