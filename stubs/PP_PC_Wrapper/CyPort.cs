// Stands in for one port of the installed programmer: the probe's SWD link to its simulated
// Cortex-M target (CySimCortexM), reset, acquire, and programming a hex file into the target's
// flash; nothing is wired to its JTAG pins (TDO reads high). A bridge port has no target, and no
// I2C device answers it. The byte formats are those of NorleNo's BrinoVexUtils (request byte, then for a write four
// data bytes LSB first and a parity byte; answer: ACK byte, then for a read four data bytes and a
// parity byte; bytes that are no request, such as line resets, get no answer).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using PP_Accessor;

namespace PP_PC_Wrapper
{
    public class CyPort : IPort_v1
    {
        private const byte ACK_OK = 1;

        private readonly string m_name;
        private readonly string m_type;
        private readonly CyTransferProtocol m_protocols;
        private readonly CySimCortexM m_target;
        private CyTransferProtocol m_protocol = CyTransferProtocol.NOT_SET;
        private Thread m_programming;
        private volatile bool m_abort;

        public event DelegateProgrammingStatusChanged OnProgrammingStatusChanged;

        public CyPort(string name, string type, CyTransferProtocol protocols)
        {
            m_name = name;
            m_type = type;
            m_protocols = protocols;
            if ((protocols & CyTransferProtocol.SWD) != 0)
            {
                m_target = new CySimCortexM(Path.Combine(Path.GetTempPath(), "PP_PC_Wrapper", name + ".flash"));
            }
        }

        internal bool IsOpenNow { get; set; }

        internal CySimCortexM Target
        {
            get { return m_target; }
        }

        public string GetPortName()
        {
            return m_name;
        }

        public CyErrorCode IsOpen(out bool portStatus)
        {
            portStatus = IsOpenNow;
            return CyErrorCode.OK;
        }

        public CyErrorCode GetPortInfo(out string portVersion)
        {
            portVersion = m_type + " (simulated probe) 2.10";
            return CyErrorCode.OK;
        }

        public string GetPortType()
        {
            return m_type;
        }

        public CyErrorCode GetPortStatus(out Dictionary<string, object> portStatus)
        {
            portStatus = new Dictionary<string, object>
            {
                { CyPortStatusKeys.key_POWER, 1 },
                { CyPortStatusKeys.key_FREQUENCY, 1500000 },
                { CyPortStatusKeys.key_VOLTAGE_ADC, 3300 },
                { CyPortStatusKeys.key_PROTOCOL, m_protocol },
            };
            return CyErrorCode.OK;
        }

        public CyErrorCode GetPortUpgradeStatus(out CyVersionStatus status, out string msg)
        {
            status = CyVersionStatus.CAN_USE;
            msg = string.Empty;
            return CyErrorCode.OK;
        }

        public CyErrorCode ApplySettings(CyTransferProtocol protocol)
        {
            if ((protocol & ~m_protocols) != 0)
            {
                return new CyErrorCode("Protocol " + protocol + " is not supported by " + m_name);
            }
            m_protocol = protocol;
            return CyErrorCode.OK;
        }

        public CyErrorCode EnumerateDevices(out string[] devices)
        {
            devices = m_protocol == CyTransferProtocol.SWD
                ? new[] { CySimCortexM.IDCODE.ToString("X8", CultureInfo.InvariantCulture) }
                : new string[0];
            return CyErrorCode.OK;
        }

        public CyErrorCode SendJtagPacket(byte[] tdi_tms, out byte[] result)
        {
            result = new byte[tdi_tms.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = 0xFF;
            }
            return (m_protocols & CyTransferProtocol.JTAG) != 0 ? CyErrorCode.OK : new CyErrorCode("JTAG is not supported by " + m_name);
        }

        public CyErrorCode SendSwdPacket(byte[] data, out byte[] result)
        {
            if (m_target == null)
            {
                result = new byte[0];
                return NoTarget();
            }
            var answer = new List<byte>();
            for (int i = 0; i < data.Length; i++)
            {
                byte header = data[i];
                if (!IsRequest(header))
                {
                    continue;
                }
                bool ap = (header & 0x02) != 0;
                bool read = (header & 0x04) != 0;
                int addr = (header >> 3) & 0x3;
                uint value = 0;
                if (!read)
                {
                    if (i + 5 >= data.Length)
                    {
                        result = answer.ToArray();
                        return new CyErrorCode("SWD write request without data");
                    }
                    // The parity byte after the four data bytes is skipped without being checked
                    // here; a real SW-DP checks write-data parity, drops the write on a mismatch
                    // and sets WDATAERR in CTRL/STAT.
                    value = BitConverter.ToUInt32(data, i + 1);
                    i += 5;
                }
                byte ack = m_target.Transfer(ap, read, addr, ref value) ? ACK_OK : (byte)4;
                answer.Add(ack);
                if (read)
                {
                    answer.AddRange(BitConverter.GetBytes(value));
                    answer.Add((byte)(Parity(value) ? 1 : 0));
                }
            }
            result = answer.ToArray();
            return CyErrorCode.OK;
        }

        public CyErrorCode SendI2CPacket(byte[] data, int restartLocation, out byte[] result)
        {
            result = new byte[] { 0 };
            return new CyErrorCode("No I2C device behind " + m_name);
        }

        public CyErrorCode SendSpiPacket(byte mode, byte[] data, out byte[] result)
        {
            result = new byte[0];
            return new CyErrorCode("SPI is not supported by " + m_name);
        }

        public CyErrorCode RequestSwvPackets(out byte[] result)
        {
            result = new byte[0];
            return CyErrorCode.OK;
        }

        public CyErrorCode ToggleReset(bool active, int duration)
        {
            if (m_target == null)
            {
                return NoTarget();
            }
            m_target.Reset(false);
            return CyErrorCode.OK;
        }

        public CyErrorCode PortAcquire(CyAcquireTarget mode)
        {
            if (m_target == null)
            {
                return NoTarget();
            }
            m_target.Reset(true);
            return CyErrorCode.OK;
        }

        private CyErrorCode NoTarget()
        {
            return new CyErrorCode("No target is wired to " + m_name);
        }

        /// <summary>
        /// Programs the Intel hex file into the target's flash on a thread of its own, reporting
        /// each step through OnProgrammingStatusChanged.
        /// </summary>
        public CyErrorCode Program(string file, int idx, int[] chain)
        {
            if (IsProgramming())
            {
                return new CyErrorCode("Programming is already running");
            }
            if (m_target == null)
            {
                return NoTarget();
            }
            if (!File.Exists(file))
            {
                return new CyErrorCode("Hex file " + file + " not found");
            }
            m_abort = false;
            m_programming = new Thread(() => RunProgramming(file)) { IsBackground = true, Name = "Simulated programming" };
            m_programming.Start();
            return CyErrorCode.OK;
        }

        public bool IsProgramming()
        {
            return m_programming != null && m_programming.IsAlive;
        }

        public CyErrorCode AbortProgramming()
        {
            m_abort = true;
            if (m_programming != null)
            {
                m_programming.Join();
            }
            return CyErrorCode.OK;
        }

        public CyErrorCode SetParameter(Dictionary<string, object> param)
        {
            return CyErrorCode.OK;
        }

        private void RunProgramming(string file)
        {
            Report(CyProgrammingStatus.Initializing, "Connecting to " + m_name);
            Dictionary<uint, byte> image;
            string error = CyIntelHex.Read(file, out image);
            if (error != null)
            {
                Report(CyProgrammingStatus.ProgrammingError, error);
                return;
            }
            Report(CyProgrammingStatus.LoadingFirmware, "Acquiring the device");
            m_target.Reset(true);
            Report(CyProgrammingStatus.Erasing, "Erasing flash");
            m_target.EraseFlash();
            Report(CyProgrammingStatus.Programming, "Programming flash");
            foreach (KeyValuePair<uint, byte> b in image)
            {
                if (m_abort)
                {
                    return;
                }
                m_target.ProgramFlash(b.Key, b.Value);
            }
            m_target.SaveFlash();
            Report(CyProgrammingStatus.StartingTarget, "Starting the device");
            m_target.Reset(false);
            Report(CyProgrammingStatus.Finished, "Programming finished");
        }

        private void Report(CyProgrammingStatus status, string msg)
        {
            DelegateProgrammingStatusChanged handler = OnProgrammingStatusChanged;
            if (handler != null && !m_abort)
            {
                handler(status, msg);
            }
        }

        /// <summary>
        /// A request byte: start bit 0 and park bit 7 set, stop bit 6 clear, bit 5 the parity of
        /// bits 1..4.
        /// </summary>
        private static bool IsRequest(byte b)
        {
            if ((b & 0xC1) != 0x81)
            {
                return false;
            }
            int bits = (b >> 1) & 0xF;
            bool parity = ((bits ^ (bits >> 1) ^ (bits >> 2) ^ (bits >> 3)) & 1) != 0;
            return parity == ((b & 0x20) != 0);
        }

        private static bool Parity(uint v)
        {
            v ^= v >> 16; v ^= v >> 8; v ^= v >> 4; v ^= v >> 2; v ^= v >> 1;
            return (v & 1) != 0;
        }
    }

    /// <summary>
    /// Reads an Intel hex file (data, end of file, extended segment and linear address records).
    /// </summary>
    internal static class CyIntelHex
    {
        public static string Read(string file, out Dictionary<uint, byte> image)
        {
            image = new Dictionary<uint, byte>();
            uint upper = 0;
            int lineNo = 0;
            foreach (string raw in File.ReadAllLines(file))
            {
                lineNo++;
                string line = raw.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                if (line[0] != ':' || line.Length < 11 || (line.Length - 1) % 2 != 0)
                {
                    return string.Format("{0}({1}): not an Intel hex record", file, lineNo);
                }
                var bytes = new byte[(line.Length - 1) / 2];
                for (int i = 0; i < bytes.Length; i++)
                {
                    bytes[i] = byte.Parse(line.Substring(1 + 2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }
                byte sum = 0;
                foreach (byte b in bytes)
                {
                    sum += b;
                }
                int count = bytes[0];
                if (sum != 0 || bytes.Length != count + 5)
                {
                    return string.Format("{0}({1}): bad record checksum or length", file, lineNo);
                }
                uint offset = (uint)((bytes[1] << 8) | bytes[2]);
                switch (bytes[3])
                {
                    case 0:
                        for (int i = 0; i < count; i++)
                        {
                            image[upper + offset + (uint)i] = bytes[4 + i];
                        }
                        break;
                    case 1:
                        return null;
                    case 2:
                        upper = (uint)((bytes[4] << 8) | bytes[5]) << 4;
                        break;
                    case 4:
                        upper = (uint)((bytes[4] << 8) | bytes[5]) << 16;
                        break;
                }
            }
            return null;
        }
    }
}
