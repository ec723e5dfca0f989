/*
 * Answers "qOffsets" with fixed zero relocation offsets for the text, data and bss sections. GDB
 * therefore uses the symbol file's addresses unchanged, and the target is never queried.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System.Text;
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    class CyQueryOffsetsStubCmd : CyStubCmd
    {
        public CyQueryOffsetsStubCmd(CyGdbRspPacket packet) : 
            base(packet)
        {
        }
        
        public static readonly Regex RegEx = new Regex(@"^qOffsets$", RegexOptions.Compiled | RegexOptions.Singleline);

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            m_cb = cb;
            m_result = CyGdbRspPacket.CreateNewPacket(Encoding.ASCII.GetBytes("Text=000;Data=000;Bss=000"));
            m_cb(this, CyErr.Ok);
            return CyErr.Ok;
        }
    }
}
