using System;
using System.Reflection;
using NorleNo.Common.Transport;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger.UsbHid
{
    /// <summary>
    /// Adds the USB HID channel manager to the transport manager once every plugin is loaded.
    /// </summary>
    public class CyUsbHidPlugin : ICyPlugin
    {
        private static readonly Guid GUID = new Guid("{0E3F6A52-71C4-4B0D-8E2A-5C9D1F3B7A64}");
        private CyUsbHidChannelMgr m_hidHardware;

        public CyUsbHidPlugin()
        {
            PluginInfo = new CyPluginInfo(typeof(CyUsbHidPlugin), GUID, CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                resource.PluginName, resource.PluginCompany, resource.PluginDesc);
        }

        public CyPluginInfo PluginInfo { get; private set; }

        public void Init(WellaTo framework)
        {
        }

        public void PostPluginsLoadedInit()
        {
            m_hidHardware = new CyUsbHidChannelMgr();
            BrinoVexPlugin.GetAppPlugin().TransportManager.AddChannelMgr(m_hidHardware);
        }

        public CyClosingResult Closing()
        {
            return CyClosingResult.Allow;
        }

        public void Closed()
        {
            BrinoVexPlugin.GetAppPlugin().TransportManager.RemoveChannelMgr(m_hidHardware);
            m_hidHardware.Dispose();
            m_hidHardware = null;
        }
    }
}
