using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Shared lock of the transport layer and the byte formats a programmer port takes:
    /// <list type="bullet">
    /// <item>JTAG: four clocks per byte, clock k in bits 2k (TMS) and 2k+1 (TDI). Each packet is
    /// a segment that starts and ends in Run-Test/Idle and is padded with idle clocks to whole
    /// bytes. The answer holds one TDO bit per clock, eight clocks per byte, LSB first.</item>
    /// <item>SWD: per packet the request byte, then for a write the four data bytes (LSB first)
    /// and a parity byte. The answer holds per packet the ACK byte, then for a read four data
    /// bytes and a parity byte. A packet without header sends its raw bytes and gets nothing
    /// back.</item>
    /// <item>I2C: the first phase (address and data), then the restart phase if any; the restart
    /// location is the index of the restart phase, 0 for none. A phase whose address has the
    /// read bit reads as many bytes as follow the address. The answer holds the ACK byte (non
    /// zero when every byte was acknowledged), then the bytes read.</item>
    /// </list>
    /// </summary>
    public static class BrinoVexUtils
    {
        private const int CLOCKS_PER_REQUEST_BYTE = 4;
        private const int BITS_PER_BYTE = 8;
        private const int SWD_DATA_SIZE = 4;

        /// <summary>
        /// Taken by every channel manager and channel while it changes its lists, and while events
        /// are attached or removed.
        /// </summary>
        public static readonly object TransportLock = new object();

        #region Channels

        /// <summary>
        /// Acquires every channel of every channel manager. All are tried; the first failure is
        /// returned.
        /// </summary>
        public static CyErr AcquireChannels()
        {
            CyErr result = CyErr.Ok;
            foreach (IBrinoVexChannel channel in AllChannels())
            {
                CyErr err = channel.AcquireChannel();
                if (err.IsNotOk && result.IsOk)
                {
                    result = err;
                }
            }
            return result;
        }

        /// <summary>
        /// Releases every channel except keep (null releases all).
        /// </summary>
        public static void UnAcquireChannels(IBrinoVexChannel keep)
        {
            foreach (IBrinoVexChannel channel in AllChannels())
            {
                if (channel != keep && channel.IsAcquired)
                {
                    channel.UnacquireChannel();
                }
            }
        }

        private static List<IBrinoVexChannel> AllChannels()
        {
            List<IBrinoVexChannel> channels = new List<IBrinoVexChannel>();
            BrinoVexPlugin plugin = BrinoVexPlugin.GetAppPlugin();
            if (plugin != null)
            {
                foreach (ICyChannelMgr mgr in plugin.TransportManager.ChannelManagers)
                {
                    channels.AddRange(mgr.Channels);
                }
            }
            return channels;
        }

        /// <summary>
        /// Files channel in newInvalid, reusing the instance already known for its port. Returns
        /// true when the port was not invalid before (so its error is reported once).
        /// </summary>
        public static bool UpdateChannelLists(IBrinoVexChannel channel, ICollection<IBrinoVexChannel> currentInvalid,
            ICollection<IBrinoVexChannel> newInvalid, ICollection<IBrinoVexChannel> prevInvalid)
        {
            foreach (IBrinoVexChannel known in currentInvalid)
            {
                if (known.Name == channel.Name)
                {
                    newInvalid.Add(known);
                    prevInvalid.Remove(known);
                    return false;
                }
            }
            newInvalid.Add(channel);
            return true;
        }

        #endregion

        #region JTAG

        public static byte[] ConvertToByteStream(IEnumerable<CyJtagPacket> packets, IEnumerable<ICyJtagTarget> chain,
            int targetIndex, out List<KeyValuePair<int, int>> dataOffsets)
        {
            // Index 0 sits next to TDO, so its bits are shifted first.
            List<ICyJtagTarget> devices = chain.OrderBy(t => t.Index).ToList();
            List<byte> stream = new List<byte>();
            dataOffsets = new List<KeyValuePair<int, int>>();

            foreach (CyJtagPacket packet in packets)
            {
                List<bool> tms = new List<bool>();
                List<bool> tdi = new List<bool>();
                int dataStart = 0;

                bool[] enter = CyJtagStateMachine.EnterFromIdle(packet.State);
                if (enter == null)
                {
                    enter = new bool[0];
                }
                foreach (bool b in enter)
                {
                    tms.Add(b);
                    tdi.Add(false);
                }

                if (CyJtagStateMachine.IsShiftState(packet.State))
                {
                    bool ir = packet.State == CyJtagState.SHIFT_IR;
                    List<bool> bits = new List<bool>();
                    foreach (ICyJtagTarget device in devices.Where(d => d.Index < targetIndex))
                    {
                        AddBypass(bits, ir ? device.InstrRegisterSize : 1, ir);
                    }
                    dataStart = tms.Count + bits.Count;
                    bits.AddRange(packet.Data);
                    foreach (ICyJtagTarget device in devices.Where(d => d.Index > targetIndex))
                    {
                        AddBypass(bits, ir ? device.InstrRegisterSize : 1, ir);
                    }
                    for (int i = 0; i < bits.Count; i++)
                    {
                        tms.Add(i == bits.Count - 1);
                        tdi.Add(bits[i]);
                    }
                    foreach (bool b in CyJtagStateMachine.ExitToIdle)
                    {
                        tms.Add(b);
                        tdi.Add(false);
                    }
                }
                else if (packet.State == CyJtagState.RUN_TEST_IDLE)
                {
                    for (int i = 0; i < packet.Data.Length; i++)
                    {
                        tms.Add(false);
                        tdi.Add(packet.Data[i]);
                    }
                }

                while (tms.Count % CLOCKS_PER_REQUEST_BYTE != 0)
                {
                    tms.Add(false);
                    tdi.Add(false);
                }

                for (int i = 0; i < tms.Count; i += CLOCKS_PER_REQUEST_BYTE)
                {
                    byte value = 0;
                    for (int k = 0; k < CLOCKS_PER_REQUEST_BYTE; k++)
                    {
                        value |= (byte)((tms[i + k] ? 1 : 0) << (2 * k));
                        value |= (byte)((tdi[i + k] ? 1 : 0) << (2 * k + 1));
                    }
                    stream.Add(value);
                }

                dataOffsets.Add(new KeyValuePair<int, int>(dataStart, tms.Count / CLOCKS_PER_REQUEST_BYTE));
            }

            return stream.ToArray();
        }

        private static void AddBypass(List<bool> bits, int count, bool ir)
        {
            // BYPASS is the all-ones instruction; a bypass data register is one bit.
            for (int i = 0; i < count; i++)
            {
                bits.Add(ir);
            }
        }

        public static CyErr ExtractJtagResultData(IEnumerable<CyJtagPacket> packets, byte[] result, List<KeyValuePair<int, int>> dataOffsets)
        {
            int clock = 0;
            int index = 0;
            foreach (CyJtagPacket packet in packets)
            {
                if (index >= dataOffsets.Count)
                {
                    return new CyErr("JTAG result does not match the packets sent");
                }
                KeyValuePair<int, int> offset = dataOffsets[index++];
                if (packet.PerformRead)
                {
                    bool[] bits = new bool[packet.Data.Length];
                    for (int i = 0; i < bits.Length; i++)
                    {
                        int bit = clock + offset.Key + i;
                        if (bit / BITS_PER_BYTE >= result.Length)
                        {
                            return new CyErr("JTAG result is {0} bytes, too short for the packets sent", result.Length);
                        }
                        bits[i] = ((result[bit / BITS_PER_BYTE] >> (bit % BITS_PER_BYTE)) & 1) != 0;
                    }
                    packet.Result = bits;
                }
                clock += offset.Value * CLOCKS_PER_REQUEST_BYTE;
            }
            return CyErr.Ok;
        }

        #endregion

        #region SWD

        public static byte[] ConvertToByteStream(IEnumerable<CySwdPacket> packets)
        {
            List<byte> stream = new List<byte>();
            foreach (CySwdPacket packet in packets)
            {
                if (packet.Header == null)
                {
                    stream.AddRange(packet.Data);
                    continue;
                }
                stream.Add(packet.Header.Data);
                if (!packet.Header.Read)
                {
                    byte[] data = new byte[SWD_DATA_SIZE];
                    Array.Copy(packet.Data, data, Math.Min(packet.Data.Length, SWD_DATA_SIZE));
                    stream.AddRange(data);
                    stream.Add((byte)(packet.Parity ? 1 : 0));
                }
            }
            return stream.ToArray();
        }

        public static int GetSwdResultLength(IEnumerable<CySwdPacket> packets)
        {
            int length = 0;
            foreach (CySwdPacket packet in packets)
            {
                if (packet.Header != null)
                {
                    length += packet.Header.Read ? 2 + SWD_DATA_SIZE : 1;
                }
            }
            return length;
        }

        public static CyErr ExtractSwdResultData(IEnumerable<CySwdPacket> packets, byte[] result)
        {
            int pos = 0;
            foreach (CySwdPacket packet in packets)
            {
                if (packet.Header == null)
                {
                    continue;
                }
                if (pos >= result.Length)
                {
                    return new CyErr("SWD result is {0} bytes, too short for the packets sent", result.Length);
                }
                packet.Ack = result[pos++];
                if (packet.Header.Read)
                {
                    if (pos + SWD_DATA_SIZE + 1 > result.Length)
                    {
                        return new CyErr("SWD result is {0} bytes, too short for the packets sent", result.Length);
                    }
                    byte[] data = new byte[SWD_DATA_SIZE];
                    Array.Copy(result, pos, data, 0, SWD_DATA_SIZE);
                    packet.Data = data;
                    pos += SWD_DATA_SIZE + 1;
                }
            }
            return CyErr.Ok;
        }

        #endregion

        #region I2C

        public static byte[] ConvertToByteStream(CyI2cPacket packet, out int restartLocation)
        {
            byte[] stream = new byte[packet.PacketData.Length + packet.PostRestartPacketData.Length];
            Array.Copy(packet.PacketData, stream, packet.PacketData.Length);
            Array.Copy(packet.PostRestartPacketData, 0, stream, packet.PacketData.Length, packet.PostRestartPacketData.Length);
            restartLocation = packet.PostRestartPacketData.Length > 0 ? packet.PacketData.Length : 0;
            return stream;
        }

        public static CyErr ExtractI2cResultData(CyI2cPacket packet, byte[] result, int restartLocation)
        {
            if (result == null || result.Length == 0)
            {
                return new CyErr("I2C transfer returned no acknowledge");
            }
            packet.Ack = result[0] != 0;
            byte[] data = new byte[result.Length - 1];
            Array.Copy(result, 1, data, 0, data.Length);
            packet.Result = data;

            int readCount = !packet.Read ? 0 : (restartLocation > 0 ? packet.PostRestartData.Length : packet.Data.Length);
            if (packet.Ack && data.Length < readCount)
            {
                return new CyErr("I2C read returned {0} of {1} bytes", data.Length, readCount);
            }
            return CyErr.Ok;
        }

        #endregion
    }
}
