/*
 * Plugin entry point that adds BLE transport to the host application. It publishes its identity
 * through PluginInfo, and once every plugin has loaded it creates a BLE channel manager and
 * registers it with the app's transport manager. When the app has closed, it unregisters and
 * disposes that manager. Init does nothing, so the manager exists only between
 * PostPluginsLoadedInit and Closed.
 */
using System;
using System.Reflection;

using NorleNo.Framework;

namespace NorleNo.Common.Transport.Win32DeviceIO.BLE
{
    public class CyBleTransportPlugin : ICyPlugin
    {
        #region Constructors

        public CyBleTransportPlugin ()
        {
            m_info = new CyPluginInfo ( typeof ( CyBleTransportPlugin ), GUID, CyPluginInfo.GetAssemblyVersion ( Assembly.GetAssembly ( GetType () ) ),
                resource.BLE_PluginName, resource.PluginCompany, resource.BLE_PluginDesc );
        }

        #endregion

        #region ICyPlugin Methods / Properties

        public CyPluginInfo PluginInfo
        {
            get
            {
                return m_info;
            }
        }

        public void Init ( WellaTo framework )
        {
        }

        public void PostPluginsLoadedInit ()
        {
            // This is done here rather than in Init because it needs the app plugin's transport
            // manager. Creating the manager also starts its port monitor and runs its first scan.
            var plugin = BrinoVexPlugin.GetAppPlugin ();

            // Start BLE channel manager
            m_bleHardware = new CyBleChannelMgr ();
            plugin.TransportManager.AddChannelMgr ( m_bleHardware );
        }

        public CyClosingResult Closing ()
        {
            return CyClosingResult.CLOSING_SUCCEEDED;
        }

        public void Closed ()
        {
            // The manager is removed before disposal, so the transport manager lets go of it
            // before its channels and monitor thread are torn down.
            BrinoVexPlugin.GetAppPlugin ().TransportManager.RemoveChannelMgr ( m_bleHardware );
            m_bleHardware.Dispose ();
            m_bleHardware = null;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Returns null when there is no current app, when the repository has no entry under this
        /// plugin's GUID string, or when the entry is not of this type.
        /// </summary>
        public static CyBleTransportPlugin GetAppPlugin ()
        {
            var app = Common.Base.CyApp.GetCurrentApp ();
            if ( app != null )
            {
                object obj;
                if ( app.DataRepository.TryGetValue ( GUID.ToString (), out obj ) )
                {
                    return obj as CyBleTransportPlugin;
                }
            }

            return null;
        }

        #endregion

        #region Member Variables

        private CyPluginInfo m_info;
        private CyBleChannelMgr m_bleHardware;

        #endregion

        #region Constants

        private static readonly Guid GUID = new Guid ( "CCEE92BF-883D-4db9-863D-F11D26013192" );

        #endregion
    }
}
