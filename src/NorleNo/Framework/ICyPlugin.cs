namespace NorleNo.Framework
{
    /// <summary>
    /// A part of the program loaded by the framework from the plugin list
    /// (conf/&lt;exe&gt;.plugins, see CyPlugin.LoadPluginsFromFile).
    /// </summary>
    public interface ICyPlugin
    {
        /// <summary>Name, GUID, version and type of the plugin.</summary>
        CyPluginInfo PluginInfo { get; }

        /// <summary>Called once after the plugin is created, with the framework it joins (null
        /// when the plugin is loaded outside the framework).</summary>
        void Init(WellaTo framework);

        /// <summary>Called after every plugin of the list has run Init.</summary>
        void PostPluginsLoadedInit();

        /// <summary>Asked when the main form closes; Deny keeps the program open.</summary>
        CyClosingResult Closing();

        /// <summary>Called when the program closes.</summary>
        void Closed();
    }

    /// <summary>
    /// Answer of <see cref="ICyPlugin.Closing"/>. The plugins name the two answers in several
    /// ways; each name stands for Allow or Deny.
    /// </summary>
    public enum CyClosingResult
    {
        Allow = 0,
        Deny = 1,

        AllowClose = Allow,
        CCR_CanClose = Allow,
        CC_NO_CANCEL = Allow,
        CC_Success = Allow,
        CLOSE_OK = Allow,
        CLOSING_CONTINUE = Allow,
        CLOSING_SUCCEEDED = Allow,
        CYCR_OK = Allow,
        CanClose = Allow,
        ClosingOK = Allow,
        ClosingOk = Allow,
        Continue = Allow,
        CyCRClosingAllowed = Allow,
        CyDoClose = Allow,
        NOT_HANDLED = Allow,
        OK = Allow,
        OK_TO_CLOSE = Allow,
        Ok = Allow,

        CyCRClosingNotAllowed = Deny,
        FAIL = Deny,
    }
}
