/*
 * Adds a device I/O plugin that builds a channel manager, hooks per-port settings pages into the
 * options tree, and drives device programming through a port wrapper. The plugin is created, then
 * `Init` stores the framework, then `PostPluginsLoadedInit` creates and registers the channel
 * manager and posts notices, and `Closed` tears these down in reverse. `TelteTiaProgrammer` starts
 * a programming run on a port, turns the port's status callbacks into progress events, and passes
 * the final result to a one-shot done callback. `BrinoVexOptionsWrapper` hosts one port settings
 * control inside an options page and forwards its change and save calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Debugger;
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.GUI;
using NorleNo.Framework;

using PP_Accessor;

namespace NorleNo.Common.Transport.PPDeviceIO
{
    /// <summary>
    /// Owns one channel manager for its lifetime and reads a per-port protocol choice from
    /// `SolmeRexSettings`, where port types and protocols are stored as two arrays kept in the same
    /// order.
    /// </summary>
    public class SolmeRexPlugin : ICyPlugin
    {
        /// <summary>
        /// Set by `Init`; when it is still null at setup, a hidden form is used for thread
        /// synchronization instead of the framework form.
        /// </summary>
        private NorleNo.Framework.WellaTo m_framework;
        /// <summary>
        /// Assigned by `SetupChannelMgr` even when setup fails, but added to the transport manager
        /// only on success.
        /// </summary>
        private CyPPIOChannelMgr m_channelMgr;
        private bool m_forceWaitLoad = false;
        /// <summary>
        /// Collects the notices raised during `PostPluginsLoadedInit`, which are then published and
        /// displayed together.
        /// </summary>
        private readonly CyStsMsgNoticeSet m_set = new CyStsMsgNoticeSet(CyApp.CurrentMsgMgr);
        /// <summary>
        /// Identifies the plugin in `PluginInfo` and is the key `GetAppPlugin` uses to find the
        /// instance in the application data repository.
        /// </summary>
        private static readonly Guid m_guid = new Guid("{376C4AD7-5E02-47f3-A294-FEB8111FD5C7}");

        public SolmeRexPlugin() : this(false)
        {
        }

        /// <summary>
        /// The flag is only stored here and later handed unchanged to the channel manager
        /// constructor in `SetupChannelMgr`.
        /// </summary>
        public SolmeRexPlugin(bool forceWaitLoad)
        {
            m_forceWaitLoad = forceWaitLoad;

            PluginInfo = new NorleNo.Framework.CyPluginInfo(typeof(SolmeRexPlugin), m_guid,
                CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())), 
                cyppioresource.PluginName, cyppioresource.PluginCompany, cyppioresource.PluginDesc);
        }

        public CyPluginInfo PluginInfo
        {
            get;
            private set;
        }

        public void Init(NorleNo.Framework.WellaTo framework)
        {
            m_framework = framework;
        }

        /// <summary>
        /// The channel manager must exist before `ExtendOptionsNode` is registered, because the
        /// options nodes are built from its port manager. The connection and version notices are
        /// skipped in unit tests, yet the collected set is still published and displayed.
        /// </summary>
        public void PostPluginsLoadedInit()
        {
            CyErr err = CyErr.Ok;

            err = SetupChannelMgr();

            BrinoVexPlugin.GetAppPlugin().RegisterToExtendOptionsNode(ExtendOptionsNode);

            if (err.IsNotOk && !CyApp.GetCurrentApp().IsUnitTest)
            {
                trn.UnableToConnect(m_set, null, null, CreateInstallProgrammerDocLoc(), cyppioresource.ProgrammerName);
            }

            if (!TelteTiaProgrammer.IsRequiredVersionInstalled && !CyApp.GetCurrentApp().IsUnitTest)
            {
                NorleNo.Common.Debugger.dbg.ProgrammerNotCompatible(m_set, null, null, CreateInstallProgrammerDocLoc(), TelteTiaProgrammer.MinRequiredVersion.ToString());
            }

            m_set.Publish(CyStsMsgNoticeReasons.CommunicationComponentLoaded);
            m_set.NoticeMgr.Display(CyStsMsgNoticeReasons.CommunicationComponentLoaded, false);
        }

        /// <summary>
        /// Returns a one-element sequence so the same download location can be attached to both the
        /// connection notice and the version notice.
        /// </summary>
        private static IEnumerable<CyDocLoc> CreateInstallProgrammerDocLoc()
        {
            CyDocLoc docLoc = new CyDocLoc("http://www.programmer-downloads.example/go/programmer", null, null, cyppioresource.ProgrammerName, CyDocLoc.WEBPAGE_DOCLOC_HANDLER_GUID);
            return new CyDocLoc[] { docLoc };
        }

        public CyClosingResult Closing()
        {
            return CyClosingResult.Ok;
        }

        /// <summary>
        /// The channel manager is removed from the transport manager before it is disposed, so the
        /// transport manager no longer holds a disposed manager.
        /// </summary>
        public void Closed()
        {
            BrinoVexPlugin.GetAppPlugin().TransportManager.RemoveChannelMgr(m_channelMgr);
            m_channelMgr.Dispose();
            m_channelMgr = null;

            m_framework = null;

            m_set.Dispose();
        }

        /// <summary>
        /// Returns null when there is no current app, when nothing is stored under the plugin's
        /// GUID string, or when the stored object is not a `SolmeRexPlugin`.
        /// </summary>
        public static SolmeRexPlugin GetAppPlugin()
        {
            object plugin;

            CyApp app = CyApp.GetCurrentApp();
            if (null != app)
            {
                if (app.DataRepository.TryGetValue(m_guid.ToString(), out plugin))
                {
                    return plugin as SolmeRexPlugin;
                }
            }

            return null;
        }

        /// <summary>
        /// Fetched from the application on each access rather than cached in a field.
        /// </summary>
        internal SolmeRexSettings GeneralSettings
        {
            get
            {
                return CyApp.AquireSettings<SolmeRexSettings>();
            }
        }

        #region Device Options

        /// <summary>
        /// Picks the synchronizer target first: the framework form in graphical mode, a hidden form
        /// when no framework has been set, and null in non-graphical mode. The "-.iolog"
        /// command-line argument decides the instrumentation flag passed to the channel manager.
        /// The returned error is the channel manager constructor's.
        /// </summary>
        private CyErr SetupChannelMgr()
        {
            CyErr err;
 
            BrinoVexPlugin transportPlugin = BrinoVexPlugin.GetAppPlugin();
            CyThreadSynchronizer threadSync;
            if (CyApp.GetCurrentApp().IsGraphical)
            {
                if (null == m_framework)
                {
                    // needed for unit testing...
                    Form dummyForm = new Form();
                    dummyForm.Visible = false;
                    // ORDER OF IMPORTANCE: CreateControl must follow the setting of Visible, in order to actually create the underlying control.
                    dummyForm.CreateControl();
                    threadSync = new CyThreadSynchronizer(dummyForm);
                }
                else
                {
                    threadSync = new CyThreadSynchronizer(m_framework.Form);
                }
            }
            else
            {
                threadSync = new CyThreadSynchronizer(null);
            }

            bool setInstrTap = CyApp.GetCurrentApp().ContainsCommandLineArg("-.iolog");

            m_channelMgr = new CyPPIOChannelMgr(threadSync, m_forceWaitLoad, setInstrTap, out err);
            if (err.IsOk)
            {
                transportPlugin.TransportManager.AddChannelMgr(m_channelMgr);
            }

            return err;
        }

        /// <summary>
        /// `Dictionary` enumerates `Keys` and `Values` in matching order, so the two saved arrays
        /// stay paired index by index, which `GetSelectedProtocol` relies on.
        /// </summary>
        public void SetupSettingsForUnitTest(Dictionary<string, CyTransferProtocol> settings)
        {
            GeneralSettings.PortTypes = new List<string>(settings.Keys).ToArray();
            GeneralSettings.PortProtocols = new List<CyTransferProtocol>(settings.Values).ToArray();
            GeneralSettings.Save();
        }

        /// <summary>
        /// Builds one options node per port type, each holding every protocol's settings control
        /// for that port. I2C is gathered first and USBI2C only if that succeeded. On any error, or
        /// when no channel manager exists, the result is empty. A port type that supports both
        /// protocols ends up as a single node with two entries.
        /// </summary>
        private Dictionary<string, CyOptionsTreeNode> CreateDeviceOptionNodes()
        {
            CyDictionary<string, CyDictionary<CyTransferProtocol, CyPortSettingsControl>> settings = 
                new CyDictionary<string, CyDictionary<CyTransferProtocol, CyPortSettingsControl>>();
            Dictionary<string, CyOptionsTreeNode> nodes = new Dictionary<string, CyOptionsTreeNode>();

            if (m_channelMgr != null)
            {
                CyErr err = SetupOptions(CyTransferProtocol.I2C, settings);
                if (err.IsOk)
                {
                    err = SetupOptions(CyTransferProtocol.USBI2C, settings);
                }
                if (err.IsOk)
                {
                    foreach (var kvp in settings)
                    {
                        // A per-iteration copy of the pair is captured for the options object.
                        var kvpCopy = kvp;
                        CyOptionsTreeNode treeNode = new CyOptionsTreeNode(kvp.Key, new CyPPIOOptions(kvpCopy.Key, kvpCopy.Value), "understanding_norleno/framework/debugging_options.htm");
                        nodes.Add(kvp.Key, treeNode);
                    }
                }
            }

            return nodes;
        }

        /// <summary>
        /// Registered as a callback in `PostPluginsLoadedInit`, so the nodes are rebuilt from the
        /// port manager each time the options tree is extended.
        /// </summary>
        private void ExtendOptionsNode(CyOptionsTreeNode preferencesRoot, CyOptionsTreeNode portConfigurationPreferenceRoot)
        {
            Dictionary<string, CyOptionsTreeNode> deviceOptionNodes = CreateDeviceOptionNodes();

            foreach (CyOptionsTreeNode treeNode in deviceOptionNodes.Values)
            {
                portConfigurationPreferenceRoot.Nodes.Add(treeNode);
            }
        }

        /// <summary>
        /// Merges this protocol's settings controls into `settings`, keyed by port type. A port
        /// whose `GetSettings` fails is skipped, but `err` is overwritten on each port, so the
        /// result reflects the last port only. For example, ports A (fails) and B (succeeds) return
        /// Ok.
        /// </summary>
        private CyErr SetupOptions(CyTransferProtocol protocol, CyDictionary<string, CyDictionary<CyTransferProtocol, CyPortSettingsControl>> settings)
        {
            string[] portTypes = new string[0];

            CyErr err = m_channelMgr.PortMgrWrapper.GetPortTypes(protocol, out portTypes);
            if (err.IsOk)
            {
                foreach (string portType in portTypes)
                {
                    CyPortSettingsControl portSettings;
                    err = m_channelMgr.PortMgrWrapper.GetSettings(portType, protocol, out portSettings);
                    if (err.IsOk)
                    {
                        if (!settings.ContainsKey(portType))
                        {
                            settings.Add(portType, new CyDictionary<CyTransferProtocol, CyPortSettingsControl>());
                        }
                        settings[portType].Add(protocol, portSettings);
                    }
                }
            }

            return err;
        }

        #endregion

        #region CyPPIOOptions wrap

        /// <summary>
        /// Rebuilds the options nodes from scratch and shows a modal dialog for the matching port.
        /// OK applies the changes and Cancel calls the options control's cancel handler. The return
        /// value is true only when no node was found for `portType`.
        /// </summary>
        internal bool ConfigureChannel(string portType)
        {
            Dictionary<string, CyOptionsTreeNode> deviceOptionNodes = CreateDeviceOptionNodes();

            CyOptionsTreeNode ppioOptions = null;
            if (deviceOptionNodes.TryGetValue(portType, out ppioOptions) && ppioOptions != null)
            {
                using (CyConfigureChannelDialog dialog = new CyConfigureChannelDialog(ppioOptions.OptionsControl, string.Empty))
                {
                    DialogResult result = dialog.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        ppioOptions.OptionsControl.OnApplyOk();
                    }

                    if (result == DialogResult.Cancel)
                    {
                        ((CyPPIOOptions)ppioOptions.OptionsControl).OnApplyCancel();
                    }
                }
            }

            return (null == ppioOptions);
        }

        /// <summary>
        /// Scans the saved port-type array and returns the protocol at the same index. For example,
        /// PortTypes {"A","B"} with PortProtocols {I2C, USBI2C} gives USBI2C for "B" and None for
        /// "C". This assumes the protocol array is at least as long as the port-type array.
        /// </summary>
        internal CyTransferProtocol GetSelectedProtocol(string portType)
        {
            string[] portTypes = GeneralSettings.PortTypes;
            CyTransferProtocol[] protocols = GeneralSettings.PortProtocols;
            int start = 0;
            foreach (string oldPortType in portTypes)
            {
                if (oldPortType == portType)
                {
                    return protocols[start];
                }
                ++start;
            }

            return CyTransferProtocol.None;
        }

        #endregion
    }

    /// <summary>
    /// Runs one programming session at a time on a port wrapper. State changes on the port are
    /// guarded by `BrinoVexUtils.TransportLock`, while the done callback and event subscriptions
    /// are guarded by `m_lock`.
    /// </summary>
    class TelteTiaProgrammer : ICyProgrammer
    {
        #region  Class Members

        private const int PROGRESS_FINISHED = 100;
        private const int PROGRESS_ERROR = -1;
        /// <summary>
        /// Progress percentage for each status code. A status's integer value is used directly as
        /// the index, so codes handled through this table must lie in 0..6.
        /// </summary>
        private static readonly int[] PROGRESS = new int[] { 0, 5, 10, 15, 25, 30, 80 };
        /// <summary>
        /// Compared against the "releaseversion" registry value in `IsRequiredVersionInstalled`.
        /// </summary>
        public static readonly Version MinRequiredVersion = new Version(3, 17, 0, 1424);

        private readonly CyPPIOPortWrapper m_port;
        private event EventHandler<CyProgramStatusEventArgs> m_statusChanged;
        /// <summary>
        /// Done callback for the current run; `EndProgramming` takes and clears it so it fires at
        /// most once per `Start`.
        /// </summary>
        private CyProgrammingDoneCallback m_cb;
        /// <summary>
        /// Index into `PROGRESS` of the last reported status, used to compute each event's progress
        /// delta.
        /// </summary>
        private int m_lastCode;
        /// <summary>
        /// Set by `Abort` before the port is told to stop, so status callbacks that arrive during
        /// the abort are ignored.
        /// </summary>
        private bool m_aborting;
        /// <summary>
        /// Tick count of the last throttled `StartingTarget` report; reset to 0 in the early stages
        /// so the first later report goes through.
        /// </summary>
        private long m_lastReportTime = 0;

        #endregion

        #region Constructors

        public TelteTiaProgrammer(CyPPIOPortWrapper port)
        {
            m_port = port;
        }

        #endregion

        #region Helper Methods
        /// <summary>
        /// When the registry key is absent the result is true. When the value is missing or does
        /// not parse as a `Version`, the result is false. A registry exception is reported and also
        /// yields false.
        /// </summary>
        public static bool IsRequiredVersionInstalled
        {
            get
            {
                bool requiredVersionInstalled = false;
                string regPath = CyApp.LiveUpdateClientsRegPath + "\\Programmer 3.10\\";

                try
                {
                    using (Microsoft.Win32.RegistryKey programmer = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regPath))
                    {
                        if (programmer != null)
                        {
                            string releaseVersionString = (string)programmer.GetValue("releaseversion") ?? "";
                            Version releaseVersion;
                            if (Version.TryParse(releaseVersionString, out releaseVersion))
                            {
                                requiredVersionInstalled = releaseVersion >= MinRequiredVersion;
                            }
                        }
                        else
                        {
                            // prerelease version of programmer likely installed
                            requiredVersionInstalled = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    NorleNo.Common.Base.bse.UnableToAccessRegistryEntry(GarneZaPlugin.GetAppPlugin().DebugMessageMgr, regPath, ex.Message);
                }

                return requiredVersionInstalled;
            }
        }

        #endregion

        #region ICyProgrammer implementation

        private readonly Object m_lock = new Object();

        /// <summary>
        /// Add and remove are serialized on `m_lock` so subscribers can change while status events
        /// are raised from another thread.
        /// </summary>
        public event EventHandler<CyProgramStatusEventArgs> StatusChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_statusChanged += value;
                }
            }

            remove
            {
                lock (m_lock)
                {
                    m_statusChanged -= value;
                }
            }
        }

        public int MaxProgress
        {
            get
            {
                return PROGRESS_FINISHED;
            }
        }

        public int MinProgress
        {
            get
            {
                return PROGRESS[0];
            }
        }

        /// <summary>
        /// C# `lock` is re-entrant, so callers such as `Start` and `Abort` that already hold
        /// `TransportLock` can read this property.
        /// </summary>
        public bool IsProgramming
        {
            get
            {
                lock (BrinoVexUtils.TransportLock)
                {
                    return null != m_port && m_port.IsProgramming();
                }
            }
        }

        /// <summary>
        /// The callback is stored before the run starts so that `EndProgramming`, called from the
        /// status handler or from the exception path, can deliver the result. The status handler is
        /// subscribed before `Program` is called so that no early status is missed.
        /// </summary>
        public CyErr Start(ICyUsableTarget target, string file, CyProgrammingDoneCallback cb)
        {
            CyErr err;

            lock (m_lock)
            {
                m_cb = cb;
            }
            
            try
            {
                lock (BrinoVexUtils.TransportLock)
                {
                    if (IsProgramming)
                    {
                        err = new CyErr(cyppioresource.ProgrammerErrorStart);
                    }
                    else
                    {
                        m_aborting = false;
                        m_lastCode = 0;
                        m_port.OnProgrammingStatusChanged += new DelegateProgrammingStatusChanged(HandleProgrammingStatusChanged);

                        // An active JTAG transport on the target's channel selects USBI2C, which
                        // needs the chain position and instruction-register sizes; otherwise I2C
                        // programs with index 0 and an empty list.
                        CyTransferProtocol protocol = target.Channel.IsTransportActive<ICyJtagChannel>() ? CyTransferProtocol.USBI2C : CyTransferProtocol.I2C;

                        err = m_port.SetParameter(protocol, "SILICON_ID_CHECK", 0);
                        if (false == err.IsNotOk)
                        {
                            // Only program if not a unsupported parameter error.
                            if (protocol == CyTransferProtocol.USBI2C)
                            {
                                int index;
                                int[] ir;
                                GetChainData((ICyJtagChannel)target.Channel, (ICyJtagTarget)target, out index, out ir);
                                err = m_port.Program(file, index, ir);
                            }
                            else
                            {
                                err = m_port.Program(file, 0, new int[0]);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A thrown exception ends the run at once, which unsubscribes the handler and
                // fires the done callback with this error.
                err = new CyErr(e, cyppioresource.ProgrammerErrorException);
                EndProgramming(err);
                trn.LogException(CyApp.GetCurrentApp().MessageManager, e.Message, e.ToString());
            }
            return err;
        }

        /// <summary>
        /// Does nothing and returns Ok when no run is active. After a successful port abort it
        /// emits an "aborted" event with progress -1 and finishes the run with an aborted error.
        /// </summary>
        public CyErr Abort()
        {
            CyErr err = CyErr.Ok;

            lock (BrinoVexUtils.TransportLock)
            {
                if (IsProgramming)
                {
                    m_aborting = true;
                    err = m_port.AbortProgramming();
                    if (err.IsOk)
                    {
                        OnProgramEvent(cyppioresource.ProgrammerStatusAborted, -1, -1, true);
                        EndProgramming(new CyErr(cyppioresource.ProgrammerStatusAborted));
                    }
                }
            }
            return err;
        }

        /// <summary>
        /// Maps port status codes to progress events. The aborting flag is read under the transport
        /// lock, but event raising happens outside that lock.
        /// </summary>
        private void HandleProgrammingStatusChanged(CyProgrammingStatus status, string message)
        {
            bool aborting;
            lock (BrinoVexUtils.TransportLock)
            {
                aborting = m_aborting;
            }

            if (!aborting)
            {
                int code = (int)status;

                switch (status)
                {
                    case CyProgrammingStatus.Initializing:
                    case CyProgrammingStatus.LoadingFirmware:
                        // Progress and delta come from the table. For example, moving from a
                        // status of value 1 to one of value 4 reports 25 with a delta of 25 - 5 =
                        // 20.
                        OnProgramEvent(message, PROGRESS[code], PROGRESS[code] - PROGRESS[m_lastCode]);
                        m_lastCode = code;
                        m_lastReportTime = 0;
                        break;

                    case CyProgrammingStatus.Erasing:
                    case CyProgrammingStatus.VerifyingErased:
                    case CyProgrammingStatus.Programming:
                    case CyProgrammingStatus.ProtectingFlash:
                        OnProgramEvent(message, PROGRESS[code], PROGRESS[code] - PROGRESS[m_lastCode]);
                        m_lastCode = code;
                        break;

                    // Bug 804 : Upon reset the programmer stops changing the status text on device IO window 
                    case CyProgrammingStatus.StartingTarget:
                        // The fixed starting text is emitted only when arriving from an earlier
                        // stage, not on repeated StartingTarget updates.
                        if (m_lastCode < (int)CyProgrammingStatus.StartingTarget)
                        {
                            OnProgramEvent("Programming of Flash Starting...", PROGRESS[code], PROGRESS[code] - PROGRESS[m_lastCode]);
                        }

                        // Ticks are 100 ns, so 5*10*1000 = 50,000 ticks. With the last report at
                        // 1,000,000 ticks, a callback at 1,040,000 is dropped and one at 1,060,000
                        // is reported. These throttled reports are kept out of the log.
                        long now = DateTime.UtcNow.Ticks;

                        // report every 5 msec
                        if (now > m_lastReportTime + (5 * 10 * 1000))
                        {

                            OnProgramEvent(message, PROGRESS[code], PROGRESS[code] - PROGRESS[m_lastCode], false);
                            m_lastReportTime = now;
                        }

                        m_lastCode = code;
                        break;

                    case CyProgrammingStatus.Finished:
                        // Jumps to 100. For example, after the last table stage at 80 the delta is
                        // 20. The run then ends with success.
                        OnProgramEvent(cyppioresource.ProgrammerStatusFinished, PROGRESS_FINISHED, PROGRESS_FINISHED - PROGRESS[m_lastCode]);
                        EndProgramming(CyErr.Ok);
                        break;

                    case CyProgrammingStatus.ProgrammingError:
                        // Both progress and delta are -1 to mark failure, and the run ends with an
                        // error built from the code and the message.
                        OnProgramEvent(message, PROGRESS_ERROR, PROGRESS_ERROR);
                        string error = String.Format(cyppioresource.ProgrammerErrorExternal, code, message);
                        EndProgramming(new CyErr(error));
                        break;

                    default:
                        // Codes above 100 emit an error progress event but do not end the run or
                        // fire the done callback.
                        if (code > PROGRESS_FINISHED)
                        {
                            OnProgramEvent(message, PROGRESS_ERROR, PROGRESS_ERROR);
                            String.Format(cyppioresource.ProgrammerErrorExternal, code, message);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Unsubscribes from the port first, then swaps the callback out under `m_lock` and invokes
        /// it outside that lock, so a second call finds null and does nothing.
        /// </summary>
        private void EndProgramming(CyErr err)
        {
            lock (BrinoVexUtils.TransportLock)
            {
                if (null != m_port)
                {
                    m_port.OnProgrammingStatusChanged -= new DelegateProgrammingStatusChanged(HandleProgrammingStatusChanged);
                }
            }

            CyProgrammingDoneCallback cb;
            lock (m_lock)
            {
                cb = m_cb;
                m_cb = null;
            }

            if (null != cb)
            {
                cb(err);
            }
        }

        /// <summary>
        /// Log visibility defaults to true; only throttled StartingTarget updates pass false.
        /// </summary>
        private void OnProgramEvent(string status, int progress, int deltaProgress, bool showInLog = true)
        {
            var args = new CyProgramStatusEventArgs(status, progress, deltaProgress, showInLog);

            CyBasic.RaiseEvent(m_statusChanged, this, args);
        }

        #endregion

        /// <summary>
        /// The index is the target's position in the JTAG chain, and `ir` lists each chain member's
        /// instruction-register size in chain order.
        /// </summary>
        private static void GetChainData(ICyJtagChannel channel,
                                        ICyJtagTarget target,
                                        out int index,
                                        out int[] ir)
        {
            index = target.Index;
            ir = channel.JtagChain.Select(chainTarget => chainTarget.InstrRegisterSize).ToArray();
        }
    }

    /// <summary>
    /// Options page that docks a single port settings control in its panel, relays that control's
    /// changes as options-changed notifications, and delegates saving to it.
    /// </summary>
    class BrinoVexOptionsWrapper : BrinoVexOptions
    {
        internal BrinoVexOptionsWrapper(CyPortSettingsControl baseControl)
        {
            InitializeComponent();
            m_baseControl = baseControl;
            baseControl.Control.Dock = DockStyle.Fill;
            m_pnlHost.Controls.Add(baseControl.Control);
            m_baseControl.OnSettingChange += new EventHandler(OnSettingChange);            
        }

        /// <summary>
        /// Always reports valid, so any validation is left to the hosted control.
        /// </summary>
        public override bool ValidSettings
        {
            get
            {
                return true;
            }
        }
        
        public override void SaveSettings()
        {
            m_baseControl.SaveSettings();            
        }

        private CyPortSettingsControl m_baseControl;

        private void OnSettingChange(object sender, EventArgs e)
		{
			DoOptionsChanged();
		}

        /// <summary>
        /// The handler on the hosted control is removed only when disposing and a components
        /// container exists.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
            {
                m_baseControl.OnSettingChange -= new EventHandler(OnSettingChange);
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			  this.m_pnlHost = new System.Windows.Forms.Panel();
			  this.SuspendLayout();
			  // 
			  // m_pnlHost
			  // 
			  this.m_pnlHost.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			  this.m_pnlHost.Location = new System.Drawing.Point(0, 0);
			  this.m_pnlHost.Name = "m_pnlHost";
			  this.m_pnlHost.Size = new System.Drawing.Size(150, 150);
			  this.m_pnlHost.TabIndex = 0;
			  // 
			  // CyOptionsWrapper
			  // 
			  this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			  this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			  this.Controls.Add(this.m_pnlHost);
			  this.Name = "CyOptionsWrapper";
			  this.ResumeLayout(false);
        }

        /// <summary>
        /// Panel filling the page; the hosted control is docked into it in the constructor.
        /// </summary>
        private System.Windows.Forms.Panel m_pnlHost;
    }
}
