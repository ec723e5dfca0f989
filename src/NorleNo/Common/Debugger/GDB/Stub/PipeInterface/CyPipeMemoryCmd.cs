namespace NorleNo.Common.Debugger.GDB.Stub.PipeInterface
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Diagnostics;
    using System.Text.RegularExpressions;
    using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    /// <summary>
    /// Target request that reads m_len bytes at m_addr. Both values are cast to uint.
    /// </summary>
    public class CyPipeReadMemoryRequest : ICyTargetRequest
    {
        private readonly ulong m_addr;
        private readonly ulong m_len;
        private readonly CyTargetRequestFinished m_cb;

        public CyPipeReadMemoryRequest(ulong hwaddr, ulong len, CyTargetRequestFinished cb)
        {
            this.m_addr=hwaddr;
            this.m_len=len;
            this.m_cb=cb;
        }

        CyTargetRequestFinished ICyTargetRequest.CB
        {
            get { return m_cb; }
        }

        CyErr ICyTargetRequest.Run(ref ICySupportedTarget target, out byte[] data)
        {
            data = new byte[0];
            return target.ReadMem((uint)m_addr,(uint)m_len, out data, 0);
        }
    }

    /// <summary>
    /// Target request that writes the whole buffer at m_addr as a single write.
    /// </summary>
    public class CyPipeWriteMemoryRequest : ICyTargetRequest
    {
        private readonly ulong m_addr;
        private readonly byte[] m_buf;
        private readonly CyTargetRequestFinished m_cb;

        public CyPipeWriteMemoryRequest(ulong hwaddr, byte[] buf, CyTargetRequestFinished cb)
        {
            this.m_addr = hwaddr;
            this.m_buf = buf;
            this.m_cb = cb;
        }

        CyTargetRequestFinished ICyTargetRequest.CB
        {
            get { return m_cb; }
        }

        CyErr ICyTargetRequest.Run(ref ICySupportedTarget target, out byte[] data)
        {
            data = new byte[0];
            return target.WriteMem((uint)m_addr,m_buf, 0);
        }
    }

    /// <summary>
    /// Performs a read of target memory. 
    /// The written string has the following format Xaaaaaaaa,llll where
    /// X is the single-character command code 'm'
    /// aaaaaaaa is a hex string encoding the numeric read address.
    /// , is the separator character
    /// llll is the hex string encoding the length
    /// 
    /// This class models a complete pipe command that supports:
    /// string serialization, reply string parsing, and command execution
    /// </summary>
    public class CyPipeReadMemoryCmd<Tclient> :CyPipeCmd<CyReturnedMemory,Tclient>
    {
        internal static readonly Regex CommandRegEx = new Regex(@"^m[a-fA-F0-9]+,[a-fA-F0-9]+$",  RegexOptions.Compiled|RegexOptions.Singleline);

        private ulong m_addr;
        private ulong m_len;

        /// <summary>
        /// Expects a string that CommandRegEx has already matched. The address and length are hex
        /// written most significant first; reversing them lets CreateNumber build the value. For
        /// example, "m2000,10" reads 0x10 bytes at 0x2000.
        /// </summary>
        internal static CyPipeReadMemoryCmd<object> CreateFromString(string cmdStr, CyPipeCmd.CommandFinished cb)
        {
            ulong addr, len;
            int commaIdx = cmdStr.IndexOf(',');
            byte[] cmd = Encoding.ASCII.GetBytes(cmdStr);
            byte[] addrStr = new byte[commaIdx - 1];
            byte[] addrBytes;
            Array.Copy(cmd, 1, addrStr, 0, addrStr.Length);
            ZalroVioUtil.FromHex(addrStr, out addrBytes);
            Array.Reverse(addrBytes);
            addr = ZalroVioUtil.CreateNumber(addrBytes);
            addrStr = new byte[cmd.Length - commaIdx - 1];
            Array.Copy(cmd, commaIdx + 1, addrStr, 0, addrStr.Length);
            ZalroVioUtil.FromHex(addrStr, out addrBytes);
            Array.Reverse(addrBytes);
            len = ZalroVioUtil.CreateNumber(addrBytes);
            return new CyPipeReadMemoryCmd<object>( addr, len, cb);
        }

       public CyPipeReadMemoryCmd(
            ulong addr,
            ulong length, ReturnedDataReply<CyReturnedMemory, Tclient> cb, Tclient client) :
            base("m" + addr.ToString("x") + "," + length.ToString("x"), cb, client)
        {
            this.m_addr = addr;
            this.m_len = length;
        }

        /// <summary>
        /// This constructor is used when the command is serialized from a string
        /// and its callback is already known.
        /// </summary>
        private CyPipeReadMemoryCmd(
            ulong addr,
            ulong length, CyPipeCmd.CommandFinished cb) :
            base(cb)
        {
            this.m_addr = addr;
            this.m_len = length;
        }

        public override void ParseReply(CyRsltOrErr<string> result)
        {
            byte[] data = null;
            CyErr err = result.Error;
            if (err.IsOk)
            {
                string resultStr = result.Value;
                // Each byte takes two hex characters, so a 4-byte read must return exactly 8
                // characters. Any other length becomes an error and data stays null.
                if (resultStr.Length == (long) (2 * this.m_len))
                {
                    ZalroVioUtil.FromHex(Encoding.ASCII.GetBytes(resultStr),out data);
                }
                else
                {
                    err = new CyErr(string.Format("Invalid length for result data. Expected {0}, but got {1}", this.m_len * 2, resultStr.Length));
                }               
            }
            m_callback(err, m_clientData, new CyReturnedMemory(null, m_addr, data));
        }

        internal override void Execute(CyGdbRspInterface gdbIf,CyTargetInterface target)
        {
            // The gdbIf argument is captured so the completion handler can send console output
            // packets while the request is in flight.
            target.QueueRequest(new CyPipeReadMemoryRequest((uint)m_addr,(uint)m_len,
                    delegate(byte[] data,CyErr err){TargetRequestFinished(gdbIf,data,err);}));
        }

        void TargetRequestFinished(CyGdbRspInterface gdbIf,byte[] data, CyErr err)
        {
            // Sends the data as 'O' console-output packets of at most 16 bytes each. Each byte
            // becomes its two hex digit characters, and each of those characters is hex-encoded
            // again, giving 4 characters per byte. For example, 0xAB gives the characters "AB" and
            // then "4142".
            if (err.IsOk)
            {
                // Echo the reply back to GDB
                int i = 0;
                while (i < data.Length)
                {
                    int l = Math.Min(data.Length - i, 16);
                    // One leading 'O' plus four characters per byte, so 16 bytes gives 65 bytes.
                    byte[] rply = new byte[1 + 4 * l];

                    rply[0] = (byte)'O';
                    for (int j = 0; j < l; j++)
                    {
                        byte c = ZalroVioUtil.ToHex((byte)(data[i + j] >> 4));
                        byte c1 = ZalroVioUtil.ToHex((byte)(data[i+j] & 0xf));

                        rply[j * 4 + 1] = ZalroVioUtil.ToHex((byte)(c >> 4));
                        rply[j * 4 + 2] = ZalroVioUtil.ToHex((byte)(c & 0xf));
                        rply[j * 4 + 3] = ZalroVioUtil.ToHex((byte)(c1 >> 4));
                        rply[j * 4 + 4] = ZalroVioUtil.ToHex((byte)(c1 & 0xf));
                    }
                    i += l;
                    gdbIf.Write(CyGdbRspPacket.CreateNewPacket(rply));
                }
            }
            // The final reply carries only the status; the memory contents went out in the 'O'
            // packets above.
            m_result = Encoding.ASCII.GetBytes(err.IsOk ? "OK" : "E00");
            m_cb(this, err);
        }
    }

    /// <summary>
    /// Performs a write of target memory. 
    /// The written string has the following format Xaaaaaaaa,dddddddddd where
    /// X is the single-character command code 'M'
    /// aaaaaaaa is a hex string encoding the numeric write address.
    /// , is the separator character
    /// dddddddddd are the bytes to write in hex string form
    /// This class models a complete pipe command that supports:
    /// string serialization, reply string parsing, and command execution
    /// </summary>
    public class CyPipeWriteMemoryCmd<Tclient> :CyPipeCmd<CyReturnedMemory,Tclient>
    {
        /// <summary>
        /// The data must be whole hex byte pairs, so an odd number of digits does not match.
        /// </summary>
        internal static readonly Regex CommandRegEx = new Regex(@"^M[a-fA-F0-9]+,([a-fA-F0-9]{2,2})+$",  RegexOptions.Compiled|RegexOptions.Singleline);

        private ulong m_addr;
        private byte[] m_data;

        /// <summary>
        /// Only the address is reversed into a number. The data bytes are kept in the order they
        /// appear in the string.
        /// </summary>
        internal static CyPipeWriteMemoryCmd<object> CreateFromString(string cmdStr, CyPipeCmd.CommandFinished cb)
        {
            ulong addr;
            byte[] addrBytes, wrData;
            byte[] cmd = Encoding.ASCII.GetBytes(cmdStr);
            int commaIdx = cmdStr.IndexOf(',');
            byte[] addrStr = new byte[commaIdx - 1];
            Array.Copy(cmd, 1, addrStr, 0, addrStr.Length);
            ZalroVioUtil.FromHex(addrStr, out addrBytes);
            Array.Reverse(addrBytes);
            addr = ZalroVioUtil.CreateNumber(addrBytes);
            addrStr = new byte[cmd.Length - commaIdx - 1];
            Array.Copy(cmd, commaIdx + 1, addrStr, 0, addrStr.Length);
            ZalroVioUtil.FromHex(addrStr, out wrData);
            return new CyPipeWriteMemoryCmd<object>(addr, wrData, cb);
        }

       public CyPipeWriteMemoryCmd(
            ulong address,
            byte[] data, ReturnedDataReply<CyReturnedMemory, Tclient> cb, Tclient client) :
            base("M", cb, client)
        {
            byte[] wrdata;
            ZalroVioUtil.ToHex(data, out wrdata);
            // The base constructor is given only "M"; the full string adds the address and the
            // data encoded as hex.
            this.m_cmdString = "M" +
                address.ToString("x") + "," +
                Encoding.ASCII.GetString(wrdata);
            this.m_addr = address;
            this.m_data = data;
        }

        /// <summary>
        /// This constructor is used when the command is serialized from a string
        /// and its callback is already known.
        /// </summary>
       private CyPipeWriteMemoryCmd(ulong address, byte[] data, CyPipeCmd.CommandFinished cb) : base(cb)
        {
            this.m_addr = address;
            this.m_data = data;
        }

        public override void ParseReply(CyRsltOrErr<string> result)
        {
            m_callback(result.Error, m_clientData, new CyReturnedMemory(null, m_addr, m_data));
        }

        internal override void Execute(CyGdbRspInterface gdbIf,CyTargetInterface target)
        {
            target.QueueRequest(new CyPipeWriteMemoryRequest(m_addr, m_data, TargetRequestFinished));
        }

        void TargetRequestFinished(byte[] data, CyErr err)
        {
            m_result = Encoding.ASCII.GetBytes(err.IsOk ? "OK" : "E00");
            m_cb(this, err);
        }
    }
}
