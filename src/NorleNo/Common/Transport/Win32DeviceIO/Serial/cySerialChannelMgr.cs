/*
 * Tracks the machine's COM ports as channels, keyed by port name, in a dictionary that each
 * refresh rebuilds and swaps in under the shared TransportLock. A background thread waits for
 * change notifications on the registry key that lists serial ports and refreshes on each one.
 * Friendly names come from a WMI query run on its own MTA thread. After each refresh, listeners
 * get at most one added and one removed event. Dispose signals the terminate event and joins the
 * monitor thread.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using NorleNo.Common.Base;
using Microsoft.Win32;

namespace NorleNo.Common.Transport.Win32DeviceIO.Serial
{
    /// <summary>
    /// This class manages all serial port devices for the system. It searches for all physical serial ports on the device and
    /// then monitors the system for changes. It allows the user to get a list of physically connected serial ports.
    /// </summary>
    [Guid ( "A6CE23AB-7ACA-4490-8A34-39B68E96BD32" )]
    public class CySerialChannelMgr : ICyChannelMgr
    {
        #region Constants and Statitcs

        /// <summary>
        /// Returned by Serialize; a derived manager overrides Serialize to return its own constant.
        /// </summary>
        private const string SERIALIZED_NAME = "SERIAL";

        #endregion

        #region Member Variables

        /// <summary>
        /// COM port hardware
        /// </summary>
        protected Dictionary<string, IBrinoVexChannel> m_channels;
        /// <summary>
        /// System thread used to update channels
        /// </summary>
        private Thread m_monitorThread;
        /// <summary>
        /// Signalled only by Dispose. The monitor loop checks it on every pass and also waits on it
        /// beside the registry event, so it can leave while blocked.
        /// </summary>
        private ManualResetEvent m_eventTerminate;

        //we want to add and remove ports as they get plugged and unplugged from the machine

        #endregion

        #region Constructors
        /// <summary>
        /// Consturctor for a serial port manager
        /// </summary>
        public CySerialChannelMgr ()
        {
            // Initialize variable
            m_channels = new Dictionary<string, IBrinoVexChannel> (  );
            // Created unsignalled before the thread starts, because MonitorThread reads it
            // immediately.
            m_eventTerminate = new ManualResetEvent( false );

            // Start the event listener and grab the available ports
            m_monitorThread = new Thread ( new ThreadStart ( MonitorThread ) );
            m_monitorThread.Name = "Serial Port monitor";
            m_monitorThread.Start ();

            // The first scan runs synchronously, so Channels is filled when the constructor
            // returns. Because UpdateChannels is virtual, a derived manager's override runs here,
            // before the derived constructor body.
            UpdateChannels ();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Snapshots the dictionary under the lock, scans outside it, then swaps in a new
        /// dictionary. The count starts at the old size and drops for each port that is kept, so
        /// anything left means ports vanished. Example: old {COM1, COM3} and ports {COM3, COM4}:
        /// COM3 is kept (2→1), COM4 is new, so both events fire.
        /// </summary>
        protected virtual void UpdateChannels ()
        {
            int count;
            Dictionary<string, IBrinoVexChannel> current;

            lock ( BrinoVexUtils.TransportLock )
            {
                count = m_channels.Count;

                current = new Dictionary<string, IBrinoVexChannel> ( m_channels );
            }

            var ports = SerialPort.GetPortNames ();
            var portInfo = GetCOMPortDetailedNames ();

            var added = false;
            var tmp = new Dictionary<string, IBrinoVexChannel>();
            foreach ( string port in ports )
            {
                if ( current.ContainsKey ( port ) )
                {
                    tmp[ port ] = current[ port ];
                    count--;
                }
                else
                {
                    // Looks for a caption such as "... (COM4)". If WMI gave nothing, for example
                    // when the query failed, the bare port name is used.
                    string name = portInfo.FirstOrDefault( s => s.Contains( "(" + port + ")" ) ) ?? port;

                    var hw = new CySerialChannel ( this, port, name );
                    tmp[ port ] = hw;
                    added = true;
                }

            }

            lock ( BrinoVexUtils.TransportLock )
            {
                m_channels = tmp;
            }

            // Raised outside the lock and after the swap, so handlers that read Channels see the
            // new set.
            TriggerEvents ( added, count > 0 );
        }

        /// <summary>
        /// Raises at most one event of each kind, added first, with null arguments, however many
        /// channels changed.
        /// </summary>
        protected void TriggerEvents ( bool added, bool removed )
        {
            if ( added )
            {
                CyBasic.RaiseEvent ( ChannelAddedEvent, this, null );
            }

            if ( removed )
            {
                CyBasic.RaiseEvent ( ChannelRemovedEvent, this, null );
            }
        }

        #endregion

        #region Public Properties
        public virtual string Serialize
        {
            get
            {
                return SERIALIZED_NAME;
            }
        }

        public virtual Guid Guid
        {
            get
            {
                return typeof ( CySerialChannelMgr ).GUID;
            }
        }

        bool ICyChannelMgr.IsSimulation
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// This property gets the underlying ports this class manages
        /// </summary>
        public virtual IEnumerable<IBrinoVexChannel> Channels
        {
            get
            {
                IEnumerable<IBrinoVexChannel> tmp;

                lock ( BrinoVexUtils.TransportLock )
                {
                    // Returns the Values view of the dictionary current at that moment. Refreshes
                    // replace the dictionary instead of editing it, so a later refresh does not
                    // change what the caller enumerates.
                    tmp = m_channels.Values;
                }

                return tmp;
            }
        }

        string ICyChannelMgr.SettingsFilePath
        {
            get
            {
                // This manager has no settings file.
                return null;
            }
        }
        #endregion

        #region Events
        public event EventHandler<EventArgs> ChannelAddedEvent;
        public event EventHandler<EventArgs> ChannelRemovedEvent;
        #endregion

        #region IDisposable Members

        public void Dispose ()
        {
            this.Dispose ( true );
            GC.SuppressFinalize ( this );
        }

        /// <summary>
        /// Desctructor
        /// </summary>
        ~CySerialChannelMgr ()
        {
            // Passes false, so the managed cleanup below is skipped when running from the
            // finalizer.
            this.Dispose ( false );
        }

        /// <summary>
        /// Dispose function that allows inheriting classes to choose what disposes.
        /// </summary>
        /// <param name="wasUser"></param>
        protected virtual void Dispose ( bool wasUser )
        {
            if ( wasUser )
            {
                if ( m_monitorThread != null )
                {
                    // Order matters: signal, wait for the loop to exit, and only then dispose the
                    // event it was waiting on.
                    m_eventTerminate.Set();
                    m_monitorThread.Join();
                    m_eventTerminate.Dispose();

                    // Setting this to null makes a second Dispose skip the shutdown steps.
                    m_monitorThread = null;
                }

                m_channels = null;
            }
        }

        #endregion

        #region Helper Functions
        /// <summary>
        /// Runs the WMI lookup on a dedicated MTA thread and blocks until it ends, so the caller's
        /// apartment does not matter. Returns the captions containing "(COM", or an empty list if
        /// the query failed.
        /// </summary>
        protected IEnumerable<string> GetCOMPortDetailedNames ()
        {
            var information = new List<string> ();

            var t = new Thread ( GetCOMPortDetailedNamesWorker );
            t.SetApartmentState ( ApartmentState.MTA );
            t.Start ( information );

            t.Join ();

            IEnumerable<string> tmp;

            lock ( information )
            {
                tmp = information;
            }

            return tmp;
        }

        /// <summary>
        /// Queries the local machine's root\CIMV2 namespace for Plug and Play devices with no
        /// Configuration Manager error. Every exception is swallowed, leaving the list empty or
        /// partly filled.
        /// </summary>
        private static void GetCOMPortDetailedNamesWorker ( object o )
        {
            try
            {
                var information = o as IList<string>;
                if ( information == null )
                {
                    return;
                }

                var connection = new ConnectionOptions
                {
                    Impersonation = ImpersonationLevel.Impersonate,
                    Authentication = AuthenticationLevel.Default,
                    EnablePrivileges = true
                };

                var scope = new ManagementScope
                {
                    Path = new ManagementPath ( "\\\\" + Environment.MachineName + "\\root\\CIMV2" ),
                    Options = connection
                };

                scope.Connect ();

                //
                // Win32_SerialPort doesn't contain the friendly name
                //
                var query = new ObjectQuery ( "SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0" );

                // The list is locked while it is filled, matching the lock the caller takes after
                // Join.
                lock ( information )
                {
                    using ( var searcher = new ManagementObjectSearcher ( scope, query ) )
                    {
                        string name = null;

                        using ( var results = searcher.Get () )
                        foreach ( var item in results )
                        {
                            if ( item == null )
                            {
                                continue;
                            }

                            var tmp = item[ "Caption" ];

                            if ( tmp != null )
                            {
                                name = tmp.ToString ();

                                // Keeps only devices whose caption names a COM port, e.g. "USB
                                // Serial Device (COM3)".
                                if ( name.Contains ( "(COM" ) )
                                {
                                    information.Add ( name );
                                }
                            }

                            // Each result object is disposed as soon as its caption has been read.
                            item.Dispose ();
                        }
                    }
                }
            }
            catch ( Exception )
            {
            }
        }
        #endregion

        #region Monitor Thread
        /// <summary>
        /// Watches HKLM\HARDWARE\DEVICEMAP\SERIALCOMM, the registry list of present serial ports,
        /// and refreshes channels whenever its values change. The key stays open for the whole
        /// loop, so the raw handle stays valid.
        /// </summary>
        private void MonitorThread ()
        {
            try
            {
                var hKey = IntPtr.Zero;
                using ( var key = Registry.LocalMachine.OpenSubKey ( @"HARDWARE\DEVICEMAP\SERIALCOMM" ) )
                {
                    if ( key != null )
                    {
                        // RegNotifyChangeKeyValue needs the native HKEY, so it is read by
                        // reflection from RegistryKey's private SafeHandle field and then from
                        // that handle's own field.
                        object safeHandle = typeof ( RegistryKey ).InvokeMember ( "hkey",
                            BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, key, null );
                        hKey = (IntPtr) typeof ( SafeHandle ).InvokeMember ( "handle",
                            BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, safeHandle, null );
                    }

                    // If the key is missing or the handle could not be read, the thread ends and
                    // no change monitoring happens.
                    if ( hKey == IntPtr.Zero )
                    {
                        return;
                    }

                    using ( var waitThread = new AutoResetEvent ( false ) )
                    {
                    var list = new WaitHandle[] { waitThread, m_eventTerminate };

                    while ( !m_eventTerminate.WaitOne ( 0 ) )
                    {
                        // Asynchronous registration watches the subtree for value changes and
                        // signals waitThread once. It is re-armed on every pass because each
                        // registration fires only once.
                        int result = NativeMethods.RegNotifyChangeKeyValue ( hKey, true,
                            NativeMethods.REG_NOTIFY_CHANGE.LAST_SET, waitThread.SafeWaitHandle.DangerousGetHandle (), true );

                        // A nonzero Win32 error code ends monitoring.
                        if ( result != 0 )
                        {
                            break;
                        }

                        // Index 0 means the registry changed. Index 1 means termination was
                        // requested, and the loop condition then exits.
                        if ( WaitHandle.WaitAny ( list ) == 0 )
                        {
                            try
                            {
                                // Refresh errors are swallowed so that monitoring continues.
                                UpdateChannels ();
                            }
                            catch ( Exception )
                            {
                            }
                        }
                    }
                    }
                }
            }
            catch ( Exception )
            {
            }
        }
        #endregion
    }
}
