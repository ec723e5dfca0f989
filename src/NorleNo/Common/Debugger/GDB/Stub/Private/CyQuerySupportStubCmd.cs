/*
 * Answers "qSupported" with a fixed feature list at once, whatever features GDB lists after the
 * colon.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System.Text;
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    class CyQuerySupportStubCmd : CyStubCmd
    {
        public CyQuerySupportStubCmd(CyGdbRspPacket packet) : 
            base(packet)
        {
        }

        public static readonly Regex RegEx = new Regex(@"^qSupported(:.*)*$", RegexOptions.Compiled | RegexOptions.Singleline);

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            m_cb = cb;
            // PacketSize is given in hex, so FF caps packets at 255 bytes. The two qXfer entries
            // announce that target descriptions and the memory map can be read.
            m_result =
                CyGdbRspPacket.CreateNewPacket(
                Encoding.ASCII.GetBytes(
                    "PacketSize=FF;" +
                    "qXfer:features:read+;" +
                    "qXfer:memory-map:read+"
                    ));
            m_cb(this, CyErr.Ok);
            return CyErr.Ok;
        }
    }
}
