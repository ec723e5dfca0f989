/*
 * Carries a pipe "B" command that hands breakpoint details to the target: an original address, a
 * new address and a mask. A client builds the command with the public constructor, which renders
 * it as text. On the stub side, CreateFromString parses that text back. Execute wraps the values
 * in a CyPipeBreakpointDetailsRequest and queues it, and the queued request's completion reaches
 * TargetRequestFinished. ParseReply is the client's end of the exchange and forwards only the
 * reply's error.
 */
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
    /// Holds values fixed at construction. Run does the work against a target, and CB exposes the
    /// completion callback.
    /// </summary>
    public class CyPipeBreakpointDetailsRequest : ICyTargetRequest
    {
        private readonly ulong m_origAddr;
        private readonly ulong m_newAddr;
        private readonly byte m_mask;
        private readonly CyTargetRequestFinished m_cb;

        public CyPipeBreakpointDetailsRequest(ulong origAddr,ulong newAddr,byte mask,CyTargetRequestFinished cb)
        {
            this.m_origAddr=origAddr;
            this.m_newAddr=newAddr;
            this.m_mask=mask;
            this.m_cb=cb;
        }

        CyTargetRequestFinished ICyTargetRequest.CB
        {
            get { return m_cb; }
        }

        CyErr ICyTargetRequest.Run(ref ICySupportedTarget target, out byte[] data)
        {
            data = new byte[0];
            CyErr err;
            ZalroVioAddress origAddr;
            ZalroVioAddress newAddr=null;
            // Only the low 32 bits of each ulong reach the target, through the uint casts. The
            // original address goes through the backend conversion and the new address through the
            // hardware conversion. Each step runs only if the one before succeeded, so the first
            // error is what Run returns.
            err=target.Hardware.CreateAddressFromBackend((uint)this.m_origAddr,out origAddr);
            if(err.IsOk)
                err = target.Hardware.CreateAddressFromHardware((uint)this.m_newAddr,out newAddr);
            if(err.IsOk)
                err = target.SetBreakpointDetails(
                            origAddr,newAddr,this.m_mask);
            return err;
        }
    }

    public class CyPipeBreakpointDetailsCmd<Tclient> :CyPipeCmd<object,Tclient>
    {
        /// <summary>
        /// Accepts text such as "B1000,2000,0f": two hex numbers of any length, then a mask of one
        /// or two hex digits, with nothing before or after.
        /// </summary>
        internal static readonly Regex CommandRegEx = new Regex(@"^B[a-fA-F0-9]+,[a-fA-F0-9]+,([a-fA-F0-9]{1,2})$",  RegexOptions.Compiled|RegexOptions.Singleline);

        private ulong m_origAddr;
        private ulong m_newAddr;
        private byte m_mask;
        
        /// <summary>
        /// Expects text that already matches CommandRegEx, because it finds the two commas by
        /// position without checks. Worked through "B1000,2000,0f": the first comma is at 5, so
        /// four characters from index 1 give "1000". The second comma is at 10, giving "2000" from
        /// index 6. The remaining 13-10-1=2 characters give "0f" for the mask.
        /// </summary>
        internal static CyPipeBreakpointDetailsCmd<object> CreateFromString(string cmdStr, CyPipeCmd.CommandFinished cb)
        {
            ulong hwAddr, backend_addr;
            byte mask;
            byte[] cmd = Encoding.ASCII.GetBytes(cmdStr);
            byte[] hwAddrArray;
            byte[] addrStr;
            int addrIdx = cmdStr.IndexOf(',');
            addrStr=new byte[addrIdx-1];
            Array.Copy(cmd,1,addrStr,0,addrStr.Length);
            ZalroVioUtil.FromHex(addrStr,out hwAddrArray);
            Array.Reverse(hwAddrArray);
            hwAddr = ZalroVioUtil.CreateNumber(hwAddrArray);

            int addrIdx2 = cmdStr.IndexOf(',',addrIdx+1);
            addrStr=new byte[addrIdx2-addrIdx-1];
            Array.Copy(cmd,addrIdx+1,addrStr,0,addrStr.Length);
            ZalroVioUtil.FromHex(addrStr,out hwAddrArray);
            Array.Reverse(hwAddrArray);
            backend_addr = ZalroVioUtil.CreateNumber(hwAddrArray);

            addrStr=new byte[cmd.Length-addrIdx2-1];
            Array.Copy(cmd,addrIdx2+1,addrStr,0,addrStr.Length);
            ZalroVioUtil.FromHex(addrStr,out hwAddrArray);
            mask = (byte)ZalroVioUtil.CreateNumber(hwAddrArray);
            
            // The first number becomes origAddr and the second newAddr, the order in which the
            // public constructor writes them.
            return new CyPipeBreakpointDetailsCmd<object>(hwAddr,backend_addr,mask, cb);
        }

       public CyPipeBreakpointDetailsCmd(
            ulong origAddr,
            ulong newAddr,
            byte mask, ReturnedDataReply<object, Tclient> cb, Tclient client) :
            base("B", cb, client)
        {
            // Replaces the text given to base with the full command, in lowercase hex without
            // padding. For example, 0x1000, 0x2000 and mask 15 give "B1000,2000,f".
            this.m_cmdString = "B" +
                origAddr.ToString("x") + "," +
                newAddr.ToString("x") + "," +
                mask.ToString("x");
            this.m_origAddr=origAddr;
            this.m_newAddr = newAddr;
            this.m_mask=mask;
        }

        /// <summary>
        /// This constructor is used when the command is serialized from a string
        /// and its callback is already known.
        /// </summary>
        private CyPipeBreakpointDetailsCmd(
            ulong origAddr,
            ulong newAddr,
            byte mask, CyPipeCmd.CommandFinished cb) :
            base( cb)
        {
            this.m_origAddr=origAddr;
            this.m_newAddr = newAddr;
            this.m_mask=mask;
        }

        public override void ParseReply(CyRsltOrErr<string> result)
        {
            m_callback(result.Error,m_clientData,null);
        }

        internal override void Execute(CyGdbRspInterface gdbIf, CyTargetInterface target)
        {
            CyPipeBreakpointDetailsRequest req = new CyPipeBreakpointDetailsRequest(m_origAddr,m_newAddr,m_mask,TargetRequestFinished);
            target.QueueRequest(req);
        }

        /// <summary>
        /// m_result is set to the text OK, and err is handed on to m_cb.
        /// CyQueryRcmdStubCmd.TranslateReply, for one, sends its error packet instead when err is
        /// not Ok.
        /// </summary>
        void TargetRequestFinished(byte[] data, CyErr err)
        {
            m_result = Encoding.ASCII.GetBytes("OK");
            m_cb(this, err);
        }
    }
}
