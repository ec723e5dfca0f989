/*
 * Answers the "qC" current-thread query with "QC" followed by the stub's own host process id in
 * uppercase hex. For example, process id 4660 gives "QC1234". The target is not involved.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System.Diagnostics;
    using System.Text;
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    class CyQueryThreadStubCmd : CyStubCmd
    {
        public CyQueryThreadStubCmd(CyGdbRspPacket packet) : 
            base(packet)
        {
        }
        
        public static readonly Regex RegEx = new Regex(@"^qC$", RegexOptions.Compiled | RegexOptions.Singleline);

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            m_cb = cb;
            byte[] qc = Encoding.ASCII.GetBytes("QC" + Process.GetCurrentProcess().Id.ToString("X"));
            m_result = CyGdbRspPacket.CreateNewPacket(qc);
            m_cb(this, CyErr.Ok);
            return CyErr.Ok;
        }
    }
}
