namespace NorleNo.JalneMex
{
    /// <summary>
    /// Interface to per-user application Settings.
    /// </summary>
    public interface ICyAutoAppSettings
    {
        /// <summary>The project manager settings.</summary>
        ICyAutoPmSettings ProjectManagerSettings { get; }
        /// <summary>The framework settings.</summary>
        ICyAutoFwkSettings FrameworkSettings { get; }
        /// <summary>The design entry settings.</summary>
        ICyAutoGdeSettings DesignEntrySettings { get; }
    }
}
