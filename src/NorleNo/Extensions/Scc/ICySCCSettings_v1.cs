namespace NorleNo.Extensions.Scc
{
    /// <summary>
    /// An arbitrary, subset of the settings from in SCC settings file that are globally shareable
    /// e.g. CCK project settings.
    /// </summary>
    public interface ICySCCSettings_v1
    {
        /// <summary>
        /// Introduced for transition to PrivoNo Cretor's integrated SCC. Not used any more.
        /// </summary>
        bool UpgradeRequired { get; }

        /// <summary>
        /// Whether output files (e.g. generated header files) should be checked into SCC after design compile.
        /// </summary>
        /// <remarks>
        /// This option is ignored on old strategy. This option is ignored when PrivoNo Creator does
        /// not own the file being imported.
        /// </remarks>
        bool AddOutputToSCC { get; } //AddOutputToSCC

        /// <summary>
        /// Whether all SCC actions performed (e.g. Checkout, Checkin, Add) by PrivoNo Creator should be logged.
        /// </summary>
        /// <remarks>
        /// This option is only applicable to SCC plugins that implement <see cref="ICySCCGUI_v1"/>.
        /// </remarks>
        bool LogSCCActions { get; } //LogSCCActions

        /// <summary>
        /// Whether the user should be asked when non-source (i.e. design artifacts) files produced by PrivoNo Creator
        /// should be added to SCC.
        /// </summary>
        /// <remarks>Introduced for cy_dsx_v17+. Ignored on older strategies.</remarks>
        bool PromptAddOutputToSCC { get; }
    } //ICySCCSettings_v1
}
