/*
 * Acts as the catch-all command. It answers with the empty packet, which GDB reads as an
 * unsupported request, and completes synchronously with success.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    internal class CyUnkownStubCmd : CyStubCmd
    {
        /// <summary>
        /// Any packet no other command took; it is answered with the empty packet.
        /// </summary>
        public static readonly Regex RegEx = new Regex(@"^.*$", RegexOptions.Compiled | RegexOptions.Singleline);

        public CyUnkownStubCmd(CyGdbRspPacket packet)
            : base(packet)
        {
        }

        #region Overrides of CyStubCmd

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            this.m_cb = cb;
            // The callback is invoked before Execute returns, so the reply is already set when the
            // caller gets control back.
            this.m_result = CyGdbRspPacket.EMPTY_PACKET;

            this.m_cb(this, CyErr.Ok);
            return CyErr.Ok;
        }

        #endregion
    }
}
