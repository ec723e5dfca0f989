/*
 * Registers the serial channel manager with the application's transport manager and takes it out
 * again at shutdown. Init does nothing; the manager is built in PostPluginsLoadedInit, once all
 * plugins are loaded. Closed undoes that registration.
 */
using System;
using System.Reflection;

using NorleNo.Framework;

namespace NorleNo.Common.Transport.Win32DeviceIO.Serial
{
    /// <summary>
    /// Adds the serial channel manager (one channel per COM port) to the transport manager once
    /// every plugin is loaded.
    /// </summary>
    public class CySerialTransportPlugin : ICyPlugin
    {
        private static readonly Guid GUID = new Guid("{9D2B6E1F-3C47-4A8E-B5D0-7F1A2C3E4B59}");
        private CySerialChannelMgr m_serialHardware;

        public CySerialTransportPlugin()
        {
            // The version comes from this plugin's own assembly; name, company and description
            // come from the Win32DeviceIO resource strings.
            PluginInfo = new CyPluginInfo(typeof(CySerialTransportPlugin), GUID, CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                resource.Serial_PluginName, resource.PluginCompany, resource.Serial_PluginDesc);
        }

        public CyPluginInfo PluginInfo { get; private set; }

        public void Init(WellaTo framework)
        {
        }

        public void PostPluginsLoadedInit()
        {
            m_serialHardware = new CySerialChannelMgr();
            BrinoVexPlugin.GetAppPlugin().TransportManager.AddChannelMgr(m_serialHardware);
        }

        public CyClosingResult Closing()
        {
            return CyClosingResult.Allow;
        }

        public void Closed()
        {
            // Removed before Dispose so the transport manager never holds a disposed manager; this
            // uses the manager PostPluginsLoadedInit created.
            BrinoVexPlugin.GetAppPlugin().TransportManager.RemoveChannelMgr(m_serialHardware);
            m_serialHardware.Dispose();
            m_serialHardware = null;
        }
    }
}
