/*
 * Wraps a port manager obtained from PP_Accessor so that each call returns a CyErr instead of a
 * raw error code or an exception, and can record every call in a numbered log file in the temp
 * folder. The constructor opens the log if asked and then connects. The query, port and settings
 * methods share one shape: restart the shared stopwatch, call the manager inside a try block, turn
 * the code or exception into a CyErr, then write a timestamped record of the call's name,
 * duration, arguments, results and message. Ports opened while logging get the same writer.
 * Dispose writes a final entry, closes the log and disconnects.
 */
using System;
using PP_Accessor;
using System.Diagnostics;
using NorleNo.Common.Base;
using System.IO;
using System.Windows.Forms;

namespace NorleNo.Common.Transport.PPDeviceIO
{
    // Wrapper around PPIO IPortManager_v1 interface
    internal class CyPPIOPortMgrWrapper : IDisposable
    {
        /// <summary>
        /// Set by ConnectToLatest in the constructor and cleared by Dispose(true); the remove
        /// accessor of OnPortListChanged and Dispose check it for null.
        /// </summary>
        private IPortManager_v1 m_ppioPortMgr;
        /// <summary>
        /// Whether this is null is all that LoggingEnabled reports, so null means no logging; while
        /// logging, port wrappers from OpenPort write through this same writer.
        /// </summary>
        private StreamWriter m_writer;
        /// <summary>
        /// Created only when logging is requested, and reused by every logged call, so overlapping
        /// calls on one instance would reset each other's timing.
        /// </summary>
        private Stopwatch m_timer;

        #region Constructors
        /// <summary>
        /// A failed connection does not throw: any error code or exception from ConnectToLatest
        /// comes back through err. A failure to create the log is silent and just leaves logging
        /// off.
        /// </summary>
        public CyPPIOPortMgrWrapper(bool enableLogging, out CyErr err)
        {
            // Create log file
            if (enableLogging == true)
            {
                // The executable name becomes the prefix of the log file name.
                string fileBase = CyApp.GetCurrentApp().ExecutableName;

                m_timer = new Stopwatch();

                // Tries the names 000 to 999 in order and keeps the first one that opens, e.g.
                // Foo-ppdeviceio-000.log, then Foo-ppdeviceio-001.log if that one fails. If all
                // 1000 fail, m_writer stays null and logging is off, although the stopwatch has
                // already been created.
                for (int i = 0; i < 1000; i++)
                {
                    string filePath = Path.Combine(Path.GetTempPath(), string.Format("{0}-ppdeviceio-{1:000}.log", fileBase, i));

                    // Create the log file
                    try
                    {
                        m_writer = new StreamWriter(filePath);
                        // AutoFlush writes each entry to disk at once, so the log is complete up
                        // to the last call even if Dispose never runs.
                        m_writer.AutoFlush = true;
                    }
                    catch
                    {
                        continue;
                    }

                    // its created
                    break;
                }
            }

            // Connect to PP
            try
            {
                // The returned code goes through ConvertErrorCode like every other manager call.
                CyErrorCode errCode = PP_Accessor.PP_Accessor.ConnectToLatest(out m_ppioPortMgr);
                err = ConvertErrorCode(errCode);
            }
            catch (Exception ex)
            {
                err = new CyErr(ex);
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Writes a raw line to the same log between call records; does nothing when logging is
        /// off.
        /// </summary>
        public void Log(string message)
        {
            if (LoggingEnabled)
            {
                m_writer.WriteLine(message);
            }
        }

        /// <summary>
        /// string.Format runs only when logging is on, so callers pay nothing otherwise; a format
        /// that does not match args throws FormatException to the caller.
        /// </summary>
        public void Log(string format, params object[] args)
        {
            if (LoggingEnabled)
            {
                Log(string.Format(format, args));
            }
        }

        /// <summary>
        /// Header line of every call record: the current UTC time in round-trip ("o") form.
        /// </summary>
        private void LogDate()
        {
            if (LoggingEnabled)
            {
                m_writer.WriteLine(DateTimeOffset.UtcNow.ToString("o"));
            }
        }

        /// <summary>
        /// On an exception portTypes becomes an empty array. On an error code it is whatever the
        /// manager set, and the log branch below handles that being null.
        /// </summary>
        public CyErr GetPortTypes(CyTransferProtocol protocols, out string[] portTypes)
        {
            if (LoggingEnabled)
            {
                // Reset before Start so that Elapsed covers only this call and not earlier ones.
                m_timer.Reset();
                m_timer.Start();
            }

            CyErr err;

            try
            {
                CyErrorCode errCode = m_ppioPortMgr.GetPortTypes(protocols, out portTypes);
                err = ConvertErrorCode(errCode);
            }
            catch (Exception ex)
            {
                // An out parameter must be assigned on every path, and an empty array lets callers
                // enumerate the result without a null check.
                portTypes = new string[] { };
                err = new CyErr(ex);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();

                LogDate();
                m_writer.Write("GetPortTypes() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                m_writer.WriteLine("\tprotocol=" + protocols.ToString());
                if (portTypes != null)
                {
                    m_writer.WriteLine("\tportTypes=");
                    foreach (string portType in portTypes)
                    {
                        m_writer.WriteLine("\t\t" + portType);
                    }
                }
                else
                {
                    m_writer.WriteLine("\tportTypes=null");
                }
                m_writer.WriteLine(err.Message);
                m_writer.WriteLine();
            }

            return err;
        }

        /// <summary>
        /// On an exception protocols is set to the enum's zero value; the record logs the port
        /// type, the protocols and the message.
        /// </summary>
        public CyErr GetProtocols(string portType, out CyTransferProtocol protocols)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset();
                m_timer.Start();
            }

            CyErr err;

            try
            {
                CyErrorCode errCode = m_ppioPortMgr.GetProtocols(portType, out protocols);
                err = ConvertErrorCode(errCode);
            }
            catch (Exception ex)
            {
                protocols = 0;
                err = new CyErr(ex);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();

                LogDate();
                m_writer.Write("GetProtocols() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                m_writer.WriteLine("\tportType=" + portType);
                m_writer.WriteLine("\tprotocols=" + protocols.ToString());
                m_writer.WriteLine(err.Message);
                m_writer.WriteLine();
            }

            return err;
        }

        /// <summary>
        /// Same pattern as GetPortTypes: an exception yields an empty array, and a null result from
        /// the manager is logged as "ports=null".
        /// </summary>
        public CyErr GetPorts(CyTransferProtocol protocols, out string[] ports)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset();
                m_timer.Start();
            }

            CyErr err;

            try
            {
                CyErrorCode errCode = m_ppioPortMgr.GetPorts(protocols, out ports);
                err = ConvertErrorCode(errCode);
            }
            catch (Exception ex)
            {
                ports = new string[] { };
                err = new CyErr(ex);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();

                LogDate();
                m_writer.Write("GetPorts() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                m_writer.WriteLine("\tprotocols=" + protocols);

                if (ports != null)
                {
                    m_writer.WriteLine("\tports=");
                    foreach (string port in ports)
                    {
                        m_writer.WriteLine("\t\t" + port);
                    }
                }
                else
                {
                    m_writer.WriteLine("\tports=null");
                }

                m_writer.WriteLine(err.Message);
                m_writer.WriteLine();
            }

            return err;
        }

        /// <summary>
        /// Only a successful open yields a wrapper; an error code or exception leaves port null.
        /// When logging, the wrapper gets the port name and this instance's writer so its calls go
        /// to the same file; that writer is closed by this class's Dispose.
        /// </summary>
        public CyErr OpenPort(string portName, out CyPPIOPortWrapper port)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset();
                m_timer.Start();
            }

            CyErr err;

            try
            {
                IPort_v1 ppioPort;
                CyErrorCode errCode = m_ppioPortMgr.OpenPort(portName, out ppioPort);
                err = ConvertErrorCode(errCode);
                if (err.IsOk)
                {
                    if (LoggingEnabled)
                    {
                        port = new CyPPIOPortWrapper(ppioPort, portName, m_writer);
                    }
                    else
                    {
                        port = new CyPPIOPortWrapper(ppioPort);
                    }
                }
                else
                {
                    port = null;
                }
            }
            catch (Exception ex)
            {
                port = null;
                err = new CyErr(ex);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();

                LogDate();
                m_writer.Write("OpenPort() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                m_writer.WriteLine("\tportName=" + portName);
                // On failure port is null, and concatenation with null writes just "port=".
                m_writer.WriteLine("\tport=" + port);
                m_writer.WriteLine(err.Message);
                m_writer.WriteLine();
            }

            return err;
        }

        /// <summary>
        /// Hands the manager the underlying port stored in the wrapper, the one that OpenPort
        /// received.
        /// </summary>
        public CyErr ClosePort(CyPPIOPortWrapper port)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset();
                m_timer.Start();
            }

            CyErr err;

            try
            {
                CyErrorCode errCode = m_ppioPortMgr.ClosePort(port.PPioPort);
                err = ConvertErrorCode(errCode);
            }
            catch (Exception ex)
            {
                err = new CyErr(ex);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();

                LogDate();
                m_writer.Write("ClosePort() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                m_writer.WriteLine("\tport=" + port.ToString());
                m_writer.WriteLine(err.Message);
                m_writer.WriteLine();
            }

            return err;
        }

        /// <summary>
        /// Passes the file path to the manager; success or failure is reported only through the
        /// returned CyErr.
        /// </summary>
        public CyErr RestoreSettings(string file)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset();
                m_timer.Start();
            }

            CyErr err;

            try
            {
                CyErrorCode errCode = m_ppioPortMgr.RestoreSettings(file);
                err = ConvertErrorCode(errCode);
            }
            catch (Exception ex)
            {
                err = new CyErr(ex);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();

                LogDate();
                m_writer.Write("RestoreSettings() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                m_writer.WriteLine("\tfile=" + file);
                m_writer.WriteLine(err.Message);
                m_writer.WriteLine();
            }

            return err;
        }

        /// <summary>
        /// The port's settings page for one protocol, wrapped so that saving and change events go
        /// through this wrapper.
        /// </summary>
        public CyErr GetSettings(string portType, CyTransferProtocol protocol, out CyPortSettingsControl settings)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset();
                m_timer.Start();
            }

            CyErr err;
            // Assigned up front so that both the error-code path and the exception path leave
            // settings null.
            settings = null;

            try
            {
                Control control;
                CyErrorCode errCode = m_ppioPortMgr.GetSettings(portType, protocol, out control);
                err = ConvertErrorCode(errCode);
                if (err.IsOk)
                {
                    // Built only on success, from this instance, the requested port type and
                    // protocol, and the control the manager returned.
                    settings = new CyPortSettingsControl(this, portType, protocol, control);
                }
            }
            catch (Exception ex)
            {
                err = new CyErr(ex);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();

                LogDate();
                m_writer.Write("GetSettings() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                m_writer.WriteLine("	portType=" + portType);
                m_writer.WriteLine("	protocol=" + protocol.ToString());
                m_writer.WriteLine(err.Message);
                m_writer.WriteLine();
            }

            return err;
        }

        /// <summary>
        /// Same pattern as RestoreSettings, passing the file path to the manager's SaveSettings.
        /// </summary>
        public CyErr SaveSettings(string file)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset();
                m_timer.Start();
            }

            CyErr err;

            try
            {
                CyErrorCode errCode = m_ppioPortMgr.SaveSettings(file);
                err = ConvertErrorCode(errCode);
            }
            catch (Exception ex)
            {
                err = new CyErr(ex);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();

                LogDate();
                m_writer.Write("SaveSettings() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                m_writer.WriteLine("\tfile=" + file);
                m_writer.WriteLine(err.Message);
                m_writer.WriteLine();
            }

            return err;
        }

        /// <summary>
        /// Handlers are attached directly to the manager's event, so they are called with whatever
        /// the manager raises; both accessors take BrinoVexUtils.TransportLock, so changes to the
        /// subscription are serialized with other code that holds that lock.
        /// </summary>
        public event DelegatePortChanged OnPortListChanged
        {
            add
            {
                lock (BrinoVexUtils.TransportLock)
                {
                    m_ppioPortMgr.OnPortListChanged += value;
                }
            }
            remove
            {
                // Without a connection nothing was subscribed, and nothing is removed.
                lock (BrinoVexUtils.TransportLock)
                {
                    if (m_ppioPortMgr != null)
                        m_ppioPortMgr.OnPortListChanged -= value;
                }
            }
        }

        /// <summary>
        /// Forwards to the manager's OnControlChanged under the same BrinoVexUtils.TransportLock as
        /// OnPortListChanged.
        /// </summary>
        public event DelegateControlChanged OnControlChanged
        {
            add
            {
                lock (BrinoVexUtils.TransportLock)
                {
                    m_ppioPortMgr.OnControlChanged += value;
                }
            }
            remove
            {
                lock (BrinoVexUtils.TransportLock)
                {
                    m_ppioPortMgr.OnControlChanged -= value;
                }
            }
        }

        /// <summary>
        /// Disconnects only when called from Dispose(); from the finalizer (wasUser false) the
        /// manager is left alone. Clearing the field makes a second Dispose a no-op for the
        /// connection.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser && m_ppioPortMgr != null)
            {
                PP_Accessor.PP_Accessor.Disconnect(m_ppioPortMgr);
                m_ppioPortMgr = null;
            }
        }

        /// <summary>
        /// Closes the log before disconnecting, so the disconnect is not logged. Setting m_writer
        /// to null turns LoggingEnabled off, so later calls on this instance skip logging and a
        /// second Dispose writes nothing.
        /// </summary>
        public void Dispose()
        {
            if (LoggingEnabled)
            {
                m_writer.WriteLine("Dispose");
                m_writer.WriteLine();
                m_writer.Close();
                m_writer = null;
            }

            Dispose(true);
            // The finalizer is not needed once the connection has been released here.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only if Dispose was never called; it neither disconnects nor closes the log.
        /// </summary>
        ~CyPPIOPortMgrWrapper()
        {
            Dispose(false);
        }
        #endregion

        #region Static methods
        /// <summary>
        /// Success becomes the shared CyErr.Ok. A failure keeps its message and uses the absolute
        /// value of the error number, e.g. -5 and 5 both give a CyErr with number 5.
        /// </summary>
        internal static CyErr ConvertErrorCode(CyErrorCode error)
        {
            if (!error.IsOk)
            {
                return new CyErr((error.Error < 0) ? -error.Error : error.Error, error.Message);
            }
            else
            {
                return CyErr.Ok;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// True exactly when a log writer exists; every logging branch depends on it, including
        /// whether OpenPort passes the writer on to the port.
        /// </summary>
        public bool LoggingEnabled
        {
            get
            {
                return (m_writer != null);
            }
        }
        #endregion
    }
}
