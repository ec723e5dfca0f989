/*
 * Answers every packet starting with T, GDB's thread-alive query, with OK at once, so any thread
 * id is reported alive without asking the target.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    internal class CyThreadStatusStubCmd : CyStubCmd
    {
        /// <summary>
        /// Only the first character is anchored, so T followed by anything matches.
        /// </summary>
        public static readonly Regex RegEx = new Regex(@"^T", RegexOptions.Compiled);

        public CyThreadStatusStubCmd(CyGdbRspPacket packet)
            : base(packet)
        {
        }

        #region Overrides of CyStubCmd

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            this.m_cb = cb;
            this.m_result = CyGdbRspPacket.OK_PACKET;

            this.m_cb(this, CyErr.Ok);
            return CyErr.Ok;
        }

        #endregion
    }
}
