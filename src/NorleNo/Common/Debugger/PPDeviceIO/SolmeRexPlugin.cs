/*
 * Plugs a PP device IO channel manager into the transport plugin and, in graphical mode, adds its
 * per-port-type options pages. Init stores the framework, and PostPluginsLoadedInit then builds
 * the channel manager on a thread synchronizer and registers it with the transport manager. If a
 * framework is present, it also asks the manager for I2C and SWD settings controls and groups them
 * by port type into option tree nodes. Closed undoes these steps in reverse. The user's protocol
 * choice per port type is kept in settings as two parallel arrays.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using NorleNo.Common.Debugger.Transport.GUI;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Transport;
using NorleNo.Framework;
using PP_Accessor;

namespace NorleNo.Common.Debugger.PPDeviceIO
{
    /// <summary>
    /// This is the main plugin class for the PP Device IO plugin.
    /// </summary>
    public class SolmeRexPlugin : ICyPlugin
    {
        /// <summary>
        /// Used both as the plugin identity in PluginInfo and as the DataRepository key that
        /// GetAppPlugin looks up.
        /// </summary>
        private static readonly Guid m_guid = new Guid("{376C4AD7-5E02-47f3-A294-FEB8111FD5C7}");

        private CyPPIOChannelMgr m_channelMgr;
        /// <summary>
        /// Holds one options tree node per port type. It stays null unless SetupOptions ran, which
        /// happens only in graphical mode with a framework.
        /// </summary>
        private Dictionary<string, CyOptionsTreeNode> m_deviceOptions;

        #region ICyPlugin Members

        public SolmeRexPlugin()
            :base()
        {
            PluginInfo = new CyPluginInfo(typeof(SolmeRexPlugin), m_guid, 
                CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(this.GetType())),
                                           cyppioresource.PluginName,
                                           cyppioresource.PluginCompany,
                                           cyppioresource.PluginDesc);
        }

        public CyPluginInfo PluginInfo
        {
            get; private set;
        }

        private WellaTo m_framework;
        /// <summary>
        /// This must run before PostPluginsLoadedInit for the options UI to be built, because
        /// SetupChannelMgr checks m_framework.
        /// </summary>
        public void Init(WellaTo framework)
        {
            m_framework = framework;
        }

        public void PostPluginsLoadedInit()
        {
            CyErr cyErr = CyErr.Ok;
            cyErr = SetupChannelMgr();

            // Failures are shown to the user only outside unit tests.
            if (cyErr.IsNotOk && !CyApp.GetCurrentApp().IsUnitTest)
            {
                trn.UnableToConnect(CyApp.CurrentMsgMgr, cyppioresource.ProgrammerName);
            }
        }

        public CyClosingResult Closing()
        {
            return CyClosingResult.ClosingOK;
        }

        public void Closed()
        {
            // This relies on PostPluginsLoadedInit having assigned m_channelMgr.
            BrinoVexPlugin.GetAppPlugin().TransportManager.RemoveChannelMgr(m_channelMgr);
            
            // dispose
            m_channelMgr.Dispose();

            if (CyApp.GetCurrentApp().IsGraphical && m_framework != null)
            {
                BrinoVexPlugin transPlug = BrinoVexPlugin.GetAppPlugin();
                
                // The preference root is unregistered before its node tree is edited and
                // registered again afterwards, mirroring SetupOptions. If unregistering fails, the
                // device nodes are left in place.
                CyErr cyErr = m_framework.UnRegisterOptionsPage(transPlug.PreferenceRoot);
                if (cyErr.IsOk)
                {
                    if (m_deviceOptions != null)
                    {
                        foreach (CyOptionsTreeNode node in m_deviceOptions.Values)
                        {
                            transPlug.PortConfigurationPreferenceRoot.Nodes.Remove(node);
                        }
                    }
                    m_framework.RegisterOptionsPage(transPlug.PreferenceRoot);
                }
            }

            // make all nulls
            m_channelMgr = null;
            m_framework = null;
        }

        public static SolmeRexPlugin GetAppPlugin()
        {
            object ctx;
            CyApp app = CyApp.GetCurrentApp();
            if (app!=null)
            {
                // Returns null when there is no current app, no entry under the guid, or an entry
                // of another type.
                if (app.DataRepository.TryGetValue(m_guid.ToString(), out ctx))
                {
                    return ctx as SolmeRexPlugin;
                }
            }

            return null;
        }
        #endregion

        internal SolmeRexSettings GeneralSettings
        {
            // Settings are obtained through AquireSettings on every access rather than cached
            // here.
            get { return CyApp.AquireSettings<SolmeRexSettings>(); }
        }

        #region Setup

        /// <summary>
        /// Setup the channel manager
        /// </summary>
        private CyErr SetupChannelMgr()
        {
            BrinoVexPlugin transPlug = BrinoVexPlugin.GetAppPlugin();
            // create
            CyErr cyErr;
            CyThreadSynchronizer ct;
            // In graphical mode without a framework, a hidden form is created so the synchronizer
            // has a control. With a framework, the synchronizer uses the framework's form. In
            // non-graphical mode it gets null.
            if (CyApp.GetCurrentApp().IsGraphical)
            {
                if (m_framework == null)
                {
                    // need a form to support synchronization methods
                    Form form = new Form();
                    form.Visible = false;
                    form.CreateControl();
                    ct = new CyThreadSynchronizer(form);
                }
                else
                {
                    ct = new CyThreadSynchronizer(m_framework.Form);
                }
            }
            else
            {
                ct = new CyThreadSynchronizer(null);
            }
            m_channelMgr = new CyPPIOChannelMgr(ct, out cyErr);
            // Registration and UI setup happen only on success. m_channelMgr is assigned and the
            // error is returned either way.
            if (cyErr.IsOK)
            {
                // register
                transPlug.TransportManager.AddChannelMgr(m_channelMgr);

                // setup ui
                if (CyApp.GetCurrentApp().IsGraphical && m_framework != null)
                {
                    SetupOptions();
                }
            }

            return cyErr;
        }

        public void SetupSettingsForUnitTest(Dictionary<string, CyTransferProtocol> settings)
        {
            // Keys and Values of one Dictionary enumerate in the same order, so the two arrays
            // stay index-aligned for GetSelectedProtocol.
            GeneralSettings.PortTypes = new List<string>(settings.Keys).ToArray();
            GeneralSettings.PortProtocols = new List<CyTransferProtocol>(settings.Values).ToArray();
            GeneralSettings.Save();
        }

        private CyErr SetupOptions()
        {
            m_deviceOptions = new Dictionary<string, CyOptionsTreeNode>();
            
            CyErr cyErr;
            CyOptionsTreeNode treeNode;
            CyPPIOOptions options;
            
            CyDictionary<string, CyDictionary<CyTransferProtocol, CyPortSettingsControl>> settings = new CyDictionary<string, CyDictionary<CyTransferProtocol, CyPortSettingsControl>>();

            // SWD is queried only if I2C succeeded. A port type that supports both protocols ends
            // up with two entries in its inner dictionary.
            cyErr = SetupOptions(CyTransferProtocol.I2C, settings);
            if (cyErr.IsOk)
            {
                cyErr = SetupOptions(CyTransferProtocol.SWD, settings);
            }

            if (cyErr.IsOk)
            {
                CyDocumentationPlugin docPlugin = CyDocumentationPlugin.GetAppPlugin();
                string helpTopic = docPlugin.Topics.OptionsDebugging;

                foreach (var entry in settings)
                {
                    options = new CyPPIOOptions(entry.Key, entry.Value);
                    treeNode = new CyOptionsTreeNode(entry.Key, options, helpTopic);
                    m_deviceOptions.Add(entry.Key, treeNode);
                }

                BrinoVexPlugin transPlug = BrinoVexPlugin.GetAppPlugin();
                
                cyErr = m_framework.UnRegisterOptionsPage(transPlug.PreferenceRoot);
                if (cyErr.IsOk)
                {
                    // add to the users page
                    foreach (CyOptionsTreeNode node in m_deviceOptions.Values)
                    {
                        transPlug.PortConfigurationPreferenceRoot.Nodes.Add(node);
                    }
                    m_framework.RegisterOptionsPage(transPlug.PreferenceRoot);
                }
            }

            return cyErr;
        }

        private CyErr SetupOptions(CyTransferProtocol protocol, CyDictionary<string, CyDictionary<CyTransferProtocol, CyPortSettingsControl>> settings)
        {
            CyPortSettingsControl control;
            string[] portTypes = new string[0];

            // cyErr is overwritten for each port type, so the result reflects the type list call
            // or the last GetSettings call. Types whose settings fail are skipped.
            CyErr cyErr = m_channelMgr.PortMgrWrapper.GetPortTypes(protocol, out portTypes);
            if (cyErr.IsOK)
            {
                foreach (string type in portTypes)
                {
                    cyErr = m_channelMgr.PortMgrWrapper.GetSettings(type, protocol, out control);
                    if (cyErr.IsOk)
                    {
                        if (!settings.ContainsKey(type))
                        {
                            settings.Add(type, new CyDictionary<CyTransferProtocol, CyPortSettingsControl>());
                        }
                        settings[type].Add(protocol, control);
                    }
                }
            }

            return cyErr;
        }

        internal bool ConfigureChannel(string portType)
        {
            CyOptionsTreeNode cyNode = null;
            string helpTopic = string.Empty;

            if (m_deviceOptions != null)
            {
                m_deviceOptions.TryGetValue(portType, out cyNode);
            }
            if (null != cyNode)
            {
                CyConfigureChannelDialog dlg = new CyConfigureChannelDialog(cyNode.OptionsControl, helpTopic);
                if (DialogResult.OK == dlg.ShowDialog())
                {
                    cyNode.OptionsControl.OnApplyOk();
                }
            }

            // Returns true when no options node exists for the port type, meaning no dialog was
            // shown. OnApplyOk runs only when the dialog closes with OK.
            return (null == cyNode);
        }
        #endregion

        internal CyTransferProtocol GetSelectedProtocol(string portType)
        {
            string[] types = GeneralSettings.PortTypes;
            CyTransferProtocol[] protocols = GeneralSettings.PortProtocols;

            foreach (string str in types)
            {
                if (str == portType)
                {
                    // The position of the matching port type picks the protocol from the parallel
                    // array. For example, types {"A","B"} with protocols {I2C, SWD} and portType
                    // "B" give index 1, which is SWD. With no match, the default protocol value is
                    // returned.
                    return protocols[Array.IndexOf(types, str)];
                }
            }

            return default(CyTransferProtocol);
        }
    }
}
