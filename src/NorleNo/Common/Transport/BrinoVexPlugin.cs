using System;
using System.Collections.Generic;
using System.Reflection;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// The transport plugin: owns the transport manager, to which the channel plugins (programmer,
    /// USB HID, serial, BLE) add their channel managers, and adds the port pages to Tools > Options,
    /// which the debugger and programmer plugins extend. It must be listed before them.
    /// </summary>
    public class BrinoVexPlugin : ICyPlugin
    {
        private static readonly Guid m_guid = new Guid("{5B7E2C41-8D3A-4F6E-9C12-3A4B5C6D7E80}");
        private const string HELP_PATH = "understanding_norleno/framework/debugging_options.htm";

        private readonly BrinoVexMgr m_transportMgr = new BrinoVexMgr();
        private readonly List<Action<CyOptionsTreeNode, CyOptionsTreeNode>> m_optionsExtenders = new List<Action<CyOptionsTreeNode, CyOptionsTreeNode>>();

        public BrinoVexPlugin()
        {
            PluginInfo = new CyPluginInfo(typeof(BrinoVexPlugin), m_guid,
                CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                resource.PluginName, resource.PluginCompany, resource.PluginDesc);
        }

        public CyPluginInfo PluginInfo { get; private set; }

        public BrinoVexMgr TransportManager
        {
            get { return m_transportMgr; }
        }

        public void Init(WellaTo framework)
        {
            if (framework != null)
            {
                framework.RegisterOptionsPage(CreateOptionsNode);
            }
        }

        public void PostPluginsLoadedInit()
        {
        }

        public CyClosingResult Closing()
        {
            return CyClosingResult.Allow;
        }

        public void Closed()
        {
        }

        /// <summary>
        /// extender gets the root page and the port configuration page each time Tools > Options
        /// opens.
        /// </summary>
        public void RegisterToExtendOptionsNode(Action<CyOptionsTreeNode, CyOptionsTreeNode> extender)
        {
            m_optionsExtenders.Add(extender);
        }

        private CyOptionsTreeNode CreateOptionsNode(WellaTo framework)
        {
            CyOptionsTreeNode root = new CyOptionsTreeNode(resource.PluginPreferenceName, HELP_PATH);
            CyOptionsTreeNode portConfig = new CyOptionsTreeNode(resource.PluginPreferencePortConfig, HELP_PATH);
            root.Nodes.Add(portConfig);
            foreach (Action<CyOptionsTreeNode, CyOptionsTreeNode> extender in m_optionsExtenders)
            {
                extender(root, portConfig);
            }
            return root;
        }

        public static BrinoVexPlugin GetAppPlugin()
        {
            object plugin;
            CyApp app = CyApp.GetCurrentApp();
            if (null != app && app.DataRepository.TryGetValue(m_guid.ToString(), out plugin))
            {
                return plugin as BrinoVexPlugin;
            }
            return null;
        }
    }
}
