/*
 * Wraps one PP_Accessor port so its operations return a CyErr and can be traced to a text log.
 * Most operations follow the same path: if a writer was supplied, they reset and start the shared
 * Stopwatch; they call the matching port method inside a try block; they convert the returned
 * error code through CyPPIOPortMgrWrapper.ConvertErrorCode, or wrap any thrown exception in a
 * CyErr; then they write a UTC timestamp, the elapsed time, the inputs, the outputs and the result
 * message. When the port throws, out parameters get empty values, so callers still receive an
 * array, dictionary or string.
 */
using System;
using System.Collections.Generic;
using PP_Accessor;
using NorleNo.Common.Base;
using System.Diagnostics;
using System.IO;

namespace NorleNo.Common.Transport.PPDeviceIO
{
    internal class CyPPIOPortWrapper
    {
        #region Members

        /// <summary>
        /// The wrapped port; every operation and the programming-status event are forwarded to it.
        /// </summary>
        IPort_v1 m_ppioPort;
        /// <summary>
        /// Log destination. A non-null value is what turns logging on, and this class only writes
        /// to it, never opens or closes it.
        /// </summary>
        StreamWriter m_writer;
        /// <summary>
        /// One Stopwatch shared by all operations. Each call resets and restarts it, so a logged
        /// time covers only that call. It is created only together with the writer, so it exists
        /// whenever logging is on.
        /// </summary>
        Stopwatch m_timer;
        /// <summary>
        /// Label put in front of every log entry and appended by ToString. The one-argument
        /// constructor leaves it null.
        /// </summary>
        string m_portName;
        #endregion

        #region Constructor

        /// <summary>
        /// True exactly when a writer was supplied. Every log block checks this first, because
        /// m_timer and m_writer are null otherwise.
        /// </summary>
        public bool LoggingEnabled
        {
            get { return m_writer != null; }
        }

        /// <summary>
        /// With the one-argument constructor the name is null, so the text ends with " - " and
        /// nothing after it.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " - " + m_portName;
        }

        /// <summary>
        /// Chains to the one-argument constructor to store the port, then sets up logging. Passing
        /// a null writer gives the same silent wrapper as the other constructor, except that the
        /// name is kept.
        /// </summary>
        public CyPPIOPortWrapper(PP_Accessor.IPort_v1 port, string portName, StreamWriter writer)
            : this(port)
        {
            m_portName = portName;
            // The timer is created only here, alongside the writer, which keeps the rule that
            // logging and timing are either both available or both absent.
            if (writer != null)
            {
                m_timer = new Stopwatch();
                m_writer = writer;
                // Writes a header naming the port, so later entries in a shared log can be traced
                // back to this wrapper.
                m_writer.WriteLine("CyPPIOPortWrapper({0})", m_portName);
                m_writer.WriteLine();
            }
        }

        /// <summary>
        /// Stores the port only, so logging stays off and the name stays null.
        /// </summary>
        public CyPPIOPortWrapper(PP_Accessor.IPort_v1 port)
        {
            m_ppioPort = port;
        }

        #endregion

        #region Utility Functions

        /// <summary>
        /// Gives callers direct access to the wrapped port; calls made through it bypass this
        /// class's timing, logging and exception handling.
        /// </summary>
        internal PP_Accessor.IPort_v1 PPioPort { get { return m_ppioPort; } }

        /// <summary>
        /// Writes the current UTC time in the round-trip "o" format as the first line of each log
        /// entry. It does nothing when logging is off.
        /// </summary>
        void LogDate()
        {
            if (LoggingEnabled)
            {
                m_writer.WriteLine(DateTimeOffset.UtcNow.ToString("o"));
            }
        }

        #endregion

        #region CyDevice Implementation

        /// <summary>
        /// Fetches the port's status as a name/value dictionary. On an exception, callers get an
        /// empty dictionary rather than null.
        /// </summary>
        public CyErr GetStatus(out Dictionary<string, Object> status)
        {
            if (LoggingEnabled)
            {
                // Restarting here, before the try block, means the logged time includes exception
                // handling as well as the port call.
                m_timer.Reset(); m_timer.Start();
            }
            CyErr result;
            try
            {
                // On success, the dictionary is whatever the port returned, which may be null;
                // that is why the log below checks for null.
                var errcode = m_ppioPort.GetPortStatus(out status);
                result = CyPPIOPortMgrWrapper.ConvertErrorCode(errcode);
            }
            catch (Exception e)
            {
                status = new Dictionary<string, Object>();
                result = new CyErr(e);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();
                LogDate();
                m_writer.Write(m_portName + ".GetStatus() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                // Each pair is logged as one indented "key=value" line, using the value's
                // ToString.
                if (status != null)
                {
                    m_writer.WriteLine("\tstatus={");
                    foreach(var kvp in status)
                    {
                        m_writer.WriteLine("\t\t" + kvp.Key + "=" + kvp.Value.ToString());
                    }
                    m_writer.WriteLine("\t}");
                }
                else
                {
                    m_writer.WriteLine("\tports=null");
                }
                m_writer.WriteLine(result.Message);
                m_writer.WriteLine();
            }

            return result;
        }


        #endregion

        #region CyDevicePort Implementation

        /// <summary>
        /// Forwards the protocol choice to the port. There is no out value, so an exception leaves
        /// only the wrapped error.
        /// </summary>
        public CyErr ApplySettings(CyTransferProtocol protocol)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset(); m_timer.Start();
            }
            CyErr result;
            try
            {
                var errcode = m_ppioPort.ApplySettings(protocol);
                result = CyPPIOPortMgrWrapper.ConvertErrorCode(errcode);
            }
            catch (Exception e)
            {
                result = new CyErr(e);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();
                LogDate();
                m_writer.Write(m_portName + ".ApplySettings() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                // The protocol is logged through its ToString, which for an enum is its member
                // name.
                m_writer.WriteLine("\tprotocol=" + protocol);
                m_writer.WriteLine(result.Message);
                m_writer.WriteLine();
            }

            return result;
        }

        /// <summary>
        /// Lists the devices the port can see. After an exception the list is an empty array, so
        /// callers can iterate it without a null check.
        /// </summary>
        public CyErr EnumerateDevices(out string[] devices)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset(); m_timer.Start();
            }
            CyErr result;
            try
            {
                var errcode = m_ppioPort.EnumerateDevices(out devices);
                result = CyPPIOPortMgrWrapper.ConvertErrorCode(errcode);
            }
            catch (Exception e)
            {
                // An empty array, not null, so both the caller and the logging loop below always
                // have a collection to walk.
                devices = new string[0];
                result = new CyErr(e);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();
                LogDate();
                m_writer.Write(m_portName + ".EnumerateDevices() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                // A null list from a successful port call is logged as "devices=null", unlike the
                // empty list, which prints just the heading.
                if(devices != null)
                {
                    m_writer.WriteLine("\tdevices=");
                    foreach(var device in devices)
                    {
                        m_writer.WriteLine("\t\t" + device);
                    }
                }
                else
                {
                    m_writer.WriteLine("\tdevices=null");
                }
                m_writer.WriteLine(result.Message);
                m_writer.WriteLine();
            }

            return result;
        }

        /// <summary>
        /// Sends a JTAG packet, taking TDI/TMS bytes in and returning the port's response bytes. An
        /// exception yields an empty response and a wrapped error.
        /// </summary>
        public CyErr SendJtagPacket(byte[] tdi_tms, out byte[] result)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset(); m_timer.Start();
            }
            CyErr cyerr;
            try
            {
                var errcode = m_ppioPort.SendJtagPacket(tdi_tms, out result);
                cyerr = CyPPIOPortMgrWrapper.ConvertErrorCode(errcode);
            }
            catch (Exception e)
            {
                result = new byte[0];
                cyerr = new CyErr(e);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();
                LogDate();
                m_writer.Write(m_portName + ".SendJtagPacket() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                String tdi_tms_raw = string.Empty;
                // Each byte is written as two uppercase hex digits with no separator, so {0x0A,
                // 0xFF} is logged as "0AFF".
                foreach (var b in tdi_tms)
                {
                    tdi_tms_raw += b.ToString("X2");
                }
                m_writer.WriteLine("\ttdi_tms=" + tdi_tms_raw);
                String result_raw = string.Empty;
                if (result != null)
                {
                    foreach (var r in result)
                    {
                        result_raw += r.ToString("X2");
                    }
                }
                m_writer.WriteLine("\tresult=" + result_raw);
                m_writer.WriteLine(cyerr.Message);
                m_writer.WriteLine();
            }

            return cyerr;
        }

        /// <summary>
        /// Sends an SWD packet. Besides the raw hex, the log decodes each request header. Unlike
        /// the other operations, the error text is written only when the result is not OK.
        /// </summary>
        public CyErr SendSwdPacket(byte[] data, out byte[] result)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset(); m_timer.Start();
            }
            CyErr cyerr;
            try
            {
                var errcode = m_ppioPort.SendSwdPacket(data, out result);
                cyerr = CyPPIOPortMgrWrapper.ConvertErrorCode(errcode);
            }
            catch (Exception e)
            {
                result = new byte[0];
                cyerr = new CyErr(e);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();
                LogDate();
                m_writer.Write(m_portName + ".SendSwdPacket() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                String data_str = string.Empty;
                foreach (var b in data)
                {
                    data_str += b.ToString("X2");
                }
                m_writer.WriteLine("\tdata=" + data_str);
                // Walks the request stream. A read header stands alone, while a write header is
                // followed by a four-byte value; the skip further down keeps later headers
                // aligned.
                for (int i = 0; i < data.Length; i++)
                {
                    // Header bits as decoded here: bits 3–4 give the register address, bit 2 set
                    // means read, and bit 1 set means AP rather than DP. For example, 0x0A gives
                    // address 1, write, AP, which is logged as "AP w 1".
                    int addr = (data[i] >> 3) & 0x3;
                    bool rnw = (data[i] & 0x4) != 0;
                    bool ap = (data[i] & 0x2) != 0;
                    m_writer.Write("\t{0} {1} {2}", ap ? "AP" : "DP", rnw ? 'r' : 'w', addr);
                    if (!rnw)
                    {
                        // Writes the four bytes after a write header as one 32-bit value.
                        // BitConverter uses the machine's byte order, so on a little-endian
                        // machine bytes 01 00 00 00 print as 0x00000001.
                        m_writer.WriteLine(" 0x{0:X8}", System.BitConverter.ToUInt32(data, i + 1));
                        // Together with the loop's own increment this moves past the header and
                        // its four data bytes, landing on the next header.
                        i += 4;
                    }
                    else {
                        m_writer.WriteLine();
                    }
                }
                String result_raw = string.Empty;
                if (result != null)
                {
                    foreach (var r in result)
                    {
                        result_raw += r.ToString("X2");
                    }
                }
                m_writer.WriteLine("\tresult=" + result_raw);
                // When an exception was wrapped, its full ToString, including the stack trace, is
                // logged instead of the short message.
                if (cyerr.IsNotOk)
                {
                    m_writer.WriteLine("Error: " + (cyerr.HasWrappedException ? cyerr.WrappedException.ToString() : cyerr.Message));
                }
                m_writer.WriteLine();
            }

            return cyerr;
        }

        /// <summary>
        /// Sends an I2C packet, passing restartLocation through to the port unchanged. An exception
        /// yields an empty response and a wrapped error.
        /// </summary>
        public CyErr SendI2CPacket(byte[] data, int restartLocation, out byte[] result)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset(); m_timer.Start();
            }
            CyErr cyerr;
            try
            {
                var errcode = m_ppioPort.SendI2CPacket(data, restartLocation, out result);
                cyerr = CyPPIOPortMgrWrapper.ConvertErrorCode(errcode);
            }
            catch (Exception e)
            {
                result = new byte[0];
                cyerr = new CyErr(e);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();
                LogDate();
                m_writer.Write(m_portName + ".SendI2cPacket() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                String data_str = string.Empty;
                foreach (var b in data)
                {
                    data_str += b.ToString("X2");
                }
                m_writer.WriteLine("\tdata=" + data_str);
                // restartLocation is logged as a plain decimal number next to the hex data, so its
                // value can be compared against the byte positions.
                m_writer.WriteLine("\trestartLocation=" + restartLocation);
                String result_raw = string.Empty;
                if (result != null)
                {
                    foreach (var r in result)
                    {
                        result_raw += r.ToString("X2");
                    }
                }
                m_writer.WriteLine("\tresult=" + result_raw);
                m_writer.WriteLine(cyerr.Message);
                m_writer.WriteLine();
            }

            return cyerr;
        }

        /// <summary>
        /// Sends an SPI packet with the given mode byte. The mode is logged in decimal, while the
        /// data and response are logged as hex.
        /// </summary>
        public CyErr SendSpiPacket(byte mode, byte[] data, out byte[] result)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset(); m_timer.Start();
            }
            CyErr cyerr;
            try
            {
                var errcode = m_ppioPort.SendSpiPacket(mode, data, out result);
                cyerr = CyPPIOPortMgrWrapper.ConvertErrorCode(errcode);
            }
            catch (Exception e)
            {
                result = new byte[0];
                cyerr = new CyErr(e);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();
                LogDate();
                m_writer.Write(m_portName + ".SendSpiPacket() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                m_writer.WriteLine("\tmode=" + mode);
                String data_str = string.Empty;
                foreach (var b in data)
                {
                    data_str += b.ToString("X2");
                }
                m_writer.WriteLine("\tdata=" + data_str);
                String result_raw = string.Empty;
                if (result != null)
                {
                    foreach (var r in result)
                    {
                        result_raw += r.ToString("X2");
                    }
                }
                m_writer.WriteLine("\tresult=" + result_raw);
                m_writer.WriteLine(cyerr.Message);
                m_writer.WriteLine();
            }

            return cyerr;
        }

        /// <summary>
        /// Asks the port for SWV data; it takes no input. An exception yields an empty array and a
        /// wrapped error.
        /// </summary>
        public CyErr RequestSwvPackets(out byte[] result)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset(); m_timer.Start();
            }
            CyErr cyerr;
            try
            {
                var errcode = m_ppioPort.RequestSwvPackets(out result);
                cyerr = CyPPIOPortMgrWrapper.ConvertErrorCode(errcode);
            }
            catch (Exception e)
            {
                result = new byte[0];
                cyerr = new CyErr(e);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();
                LogDate();
                m_writer.Write(m_portName + ".RequestSwvPackets() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                String result_raw = string.Empty;
                if (result != null)
                {
                    foreach (var r in result)
                    {
                        result_raw += r.ToString("X2");
                    }
                }
                m_writer.WriteLine("\tresult=" + result_raw);
                m_writer.WriteLine(cyerr.Message);
                m_writer.WriteLine();
            }

            return cyerr;
        }

        /// <summary>
        /// Forwards the reset level and duration to the port unchanged and logs both. Any
        /// interpretation of the duration value is left to the port.
        /// </summary>
        public CyErr ToggleReset(bool active, int duration)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset(); m_timer.Start();
            }
            CyErr result;
            try
            {
                var errcode = m_ppioPort.ToggleReset(active, duration);
                result = CyPPIOPortMgrWrapper.ConvertErrorCode(errcode);
            }
            catch (Exception e)
            {
                result = new CyErr(e);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();
                LogDate();
                m_writer.Write(m_portName + ".ToggleReset() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                m_writer.WriteLine("\tactive=" + active);
                m_writer.WriteLine("\tduration=" + duration);
                m_writer.WriteLine(result.Message);
                m_writer.WriteLine();
            }

            return result;
        }

        /// <summary>
        /// Passes the acquire mode straight to the port and logs it by name.
        /// </summary>
        public CyErr PortAcquire(CyAcquireTarget mode)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset(); m_timer.Start();
            }
            CyErr result;
            try
            {
                var errcode = m_ppioPort.PortAcquire(mode);
                result = CyPPIOPortMgrWrapper.ConvertErrorCode(errcode);
            }
            catch (Exception e)
            {
                result = new CyErr(e);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();
                LogDate();
                m_writer.Write(m_portName + ".PortAcquire() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                m_writer.WriteLine("\tmode=" + mode);
                m_writer.WriteLine(result.Message);
                m_writer.WriteLine();
            }

            return result;
        }


        /// <summary>
        /// Returns the port's type string rather than a CyErr. Any exception becomes an empty
        /// string, so callers cannot tell a failure from a port that reports an empty type.
        /// </summary>
        public string GetPortType()
        {
            if (LoggingEnabled)
            {
                m_timer.Reset(); m_timer.Start();
            }
            String result;
            try
            {
                result = m_ppioPort.GetPortType();
            }
            catch
            {
                // The exception itself is discarded: nothing about it is returned or logged, only
                // the empty result.
                result = string.Empty;
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();
                LogDate();
                m_writer.Write(m_portName + ".GetPortType() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                m_writer.WriteLine(result);
                m_writer.WriteLine();
            }

            return result;
        }

        /// <summary>
        /// Reports the port's upgrade status and message through CyVersionStatus. On an exception,
        /// status becomes CyVersionStatus.OK and msg becomes empty, with the error carried in the
        /// returned CyErr.
        /// </summary>
        public CyErr GetPortVersion(out CyVersionStatus status, out string msg)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset(); m_timer.Start();
            }
            CyErr result;
            try
            {
                // These assignments happen before the port call; the out arguments then replace
                // them with whatever the port returns.
                status = CyVersionStatus.Current;
                msg = string.Empty;
                var errcode = m_ppioPort.GetPortUpgradeStatus(out status, out msg);
                result = CyPPIOPortMgrWrapper.ConvertErrorCode(errcode);
            }
            catch (Exception e)
            {
                status = CyVersionStatus.OK;
                msg = string.Empty;
                result = new CyErr(e);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();
                LogDate();
                m_writer.Write(m_portName + ".GetPortVersion() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                m_writer.WriteLine("\tstatus=" + status);
                m_writer.WriteLine("\tmsg=" + msg);
                m_writer.WriteLine(result.Message);
                m_writer.WriteLine();
            }

            return result;
        }

        /// <summary>
        /// Returns the port's information text through msg, which is empty after an exception.
        /// </summary>
        public CyErr GetPortInfo(out string msg)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset(); m_timer.Start();
            }
            CyErr result;
            try
            {
                var errcode = m_ppioPort.GetPortInfo(out msg);
                result = CyPPIOPortMgrWrapper.ConvertErrorCode(errcode);
            }
            catch (Exception e)
            {
                msg = string.Empty;
                result = new CyErr(e);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();
                LogDate();
                m_writer.Write(m_portName + ".GetPortInfo() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                m_writer.WriteLine("\tmsg=" + msg);
                m_writer.WriteLine(result.Message);
                m_writer.WriteLine();
            }

            return result;
        }

        /// <summary>
        /// Wraps one name/value pair in a new dictionary, because the port's SetParameter takes a
        /// dictionary.
        /// </summary>
        public CyErr SetParameter(string name, object value)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset(); m_timer.Start();
            }
            CyErr result;
            try
            {
                Dictionary<string, object> parms = new Dictionary<string, object>();
                // A null name makes Dictionary.Add throw ArgumentNullException, which the catch
                // turns into the returned CyErr instead of letting it escape.
                parms.Add(name, value);
                var errcode = m_ppioPort.SetParameter(parms);
                result = CyPPIOPortMgrWrapper.ConvertErrorCode(errcode);
            }
            catch (Exception e)
            {
                result = new CyErr(e);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();
                LogDate();
                m_writer.Write(m_portName + ".SetParameter() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                m_writer.WriteLine("\tname=" + name);
                m_writer.WriteLine("\tvalue=" + value);
                m_writer.WriteLine(result.Message);
                m_writer.WriteLine();
            }

            return result;
        }

        /// <summary>
        /// Same as the single-pair overload, but also sends the protocol in the same dictionary
        /// under the key "PROTOCOL".
        /// </summary>
        public CyErr SetParameter(CyTransferProtocol protocol, string name, Object value)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset(); m_timer.Start();
            }
            CyErr result;
            try
            {
                Dictionary<string, object> parms = new Dictionary<string, object>();
                // "PROTOCOL" is added first, so a caller whose name is also "PROTOCOL" makes the
                // next Add throw ArgumentException, which comes back as a CyErr; the log lines
                // below do not include the protocol.
                parms.Add("PROTOCOL", protocol);
                parms.Add(name, value);
                var errcode = m_ppioPort.SetParameter(parms);
                result = CyPPIOPortMgrWrapper.ConvertErrorCode(errcode);
            }
            catch (Exception e)
            {
                result = new CyErr(e);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();
                LogDate();
                m_writer.Write(m_portName + ".SetParameter() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                m_writer.WriteLine("\tname=" + name);
                m_writer.WriteLine("\tvalue=" + value);
                m_writer.WriteLine(result.Message);
                m_writer.WriteLine();
            }

            return result;
        }

        /// <summary>
        /// Passes the file, index and chain to the port for programming, and returns its converted
        /// error code.
        /// </summary>
        public CyErr Program(string file, int idx, int[] chain)
        {
            if (LoggingEnabled)
            {
                m_timer.Reset(); m_timer.Start();
            }
            CyErr result;
            try
            {
                var errcode = m_ppioPort.Program(file, idx, chain);
                result = CyPPIOPortMgrWrapper.ConvertErrorCode(errcode);
            }
            catch (Exception e)
            {
                result = new CyErr(e);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();
                LogDate();
                m_writer.Write(m_portName + ".Program() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                m_writer.WriteLine("\tfile=" + file);
                m_writer.WriteLine("\tidx=" + idx);
                // Only the number of chain entries is logged, not their values.
                m_writer.WriteLine("\tchain=" + chain.Length);
                m_writer.WriteLine(result.Message);
                m_writer.WriteLine();
            }

            return result;
        }

        /// <summary>
        /// Asks the port whether programming is in progress. Any exception is swallowed and
        /// reported as false.
        /// </summary>
        public Boolean IsProgramming()
        {
            // The result is initialized to false so that this is the value left behind when the
            // port call throws.
            Boolean result = false;
            if (LoggingEnabled)
            {
                m_timer.Reset(); m_timer.Start();
            }
            try
            {
                result = m_ppioPort.IsProgramming();
            }
            catch
            {
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();
                LogDate();
                m_writer.Write(m_portName + ".IsProgramming() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                m_writer.WriteLine(result.ToString());
                m_writer.WriteLine();
            }

            return result;
        }

        /// <summary>
        /// Forwards an abort request to the port, with the same timing and error wrapping as the
        /// other operations.
        /// </summary>
        public CyErr AbortProgramming()
        {
            if (LoggingEnabled)
            {
                m_timer.Reset(); m_timer.Start();
            }
            CyErr result;
            try
            {
                var errcode = m_ppioPort.AbortProgramming();
                result = CyPPIOPortMgrWrapper.ConvertErrorCode(errcode);
            }
            catch (Exception e)
            {
                result = new CyErr(e);
            }

            if (LoggingEnabled)
            {
                m_timer.Stop();
                LogDate();
                m_writer.Write(m_portName + ".AbortProgramming() ");
                m_writer.WriteLine("time=" + m_timer.Elapsed.ToString());
                m_writer.WriteLine(result.Message);
                m_writer.WriteLine();
            }

            return result;
        }

        /// <summary>
        /// Subscriptions are not stored here; they go straight onto the wrapped port's event, so
        /// the port raises handlers directly and this wrapper never logs those notifications.
        /// </summary>
        public event DelegateProgrammingStatusChanged OnProgrammingStatusChanged
        {
            // Adding and removing handlers happens under BrinoVexUtils.TransportLock, so changes
            // to the port's handler list are serialized with any other code that holds that lock.
            add { lock(BrinoVexUtils.TransportLock) m_ppioPort.OnProgrammingStatusChanged += value; }
            remove { lock(BrinoVexUtils.TransportLock) m_ppioPort.OnProgrammingStatusChanged -= value; }
        }


        #endregion
    }
}
