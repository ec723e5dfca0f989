/*
 * Binds one port type and transfer protocol to a shared port-manager wrapper, exposing a UI
 * control and ways to save, load or reset its settings. The constructor subscribes to the
 * wrapper's control-changed notification. The handler raises OnSettingChange only when the
 * notification's port type and protocol both match this instance's. Dispose(true) removes that
 * subscription; the finalizer's Dispose(false) does not.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Debug = System.Diagnostics.Debug;
using NorleNo.Common.Base;
using PP_Accessor;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Transport.PPDeviceIO
{
    class CyPortSettingsControl : IDisposable
    {
        // Constants
        private const string PROGRAMMER_SETTINGS_FILE = "ppdeviceio.xml";

        // Members
        private CyPPIOPortMgrWrapper m_ppio = null;
        private string m_portType = string.Empty;
        private CyTransferProtocol m_protocol;
        private EventHandler m_onSettingsChange = null;

        internal CyPortSettingsControl(CyPPIOPortMgrWrapper ppio, string portType, CyTransferProtocol protocol, Control ctrl)
        {
            m_ppio = ppio;
            m_portType = portType;
            m_protocol = protocol;
            Control = ctrl;
            m_ppio.OnControlChanged += new DelegateControlChanged(m_ppio_OnControlChanged);
        }

        #region Properties

        public Control Control
        {
            get;
            private set;
        }


        /// <summary>
        /// Settings are kept per user under the application data path.
        /// </summary>
        public static string SettingsFilePath
        {
            // We save it to the application data folder because 
            // each user could potentially have different settings
            get { return Path.Combine(CyApp.AppDataPath, PROGRAMMER_SETTINGS_FILE); }
        }
        #endregion

        #region Methods
        public bool SaveSettings()
        {
            return m_ppio.SaveSettings(SettingsFilePath).IsOk;
        }


        public bool RestoreDefaults()
        {
            // Passes an empty path instead of the settings file path; as with save and load,
            // success is read from the returned IsOk.
            return m_ppio.RestoreSettings(string.Empty).IsOk;
        }


        public bool LoadSettings()
        {
            return m_ppio.RestoreSettings(SettingsFilePath).IsOk;
        }
        #endregion

        #region Events
        public event EventHandler OnSettingChange
        {
            add
            {
                // Add and remove both take the shared transport lock, so subscriptions changed
                // from different threads cannot overwrite each other.
                lock (BrinoVexUtils.TransportLock)
                {
                    m_onSettingsChange += value;
                }
            }

            remove
            {
                lock (BrinoVexUtils.TransportLock)
                {
                    m_onSettingsChange -= value;
                }
            }
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                // A new delegate for the same target and method compares equal, so this removes
                // the subscription added in the constructor.
                m_ppio.OnControlChanged -= new DelegateControlChanged(m_ppio_OnControlChanged);
            }
        }

        ~CyPortSettingsControl()
        {
            Dispose(false);
        }

        #endregion

        void m_ppio_OnControlChanged(string portType, CyTransferProtocol protocol)
        {
            // Both values must match: a notification for this port type but another protocol
            // raises nothing.
            if (portType == m_portType && protocol == m_protocol)
            {
                CyBasic.RaiseEvent(m_onSettingsChange, this, EventArgs.Empty);
            }
        }
    }
}
