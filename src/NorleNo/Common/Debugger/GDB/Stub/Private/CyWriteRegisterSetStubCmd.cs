/*
 * Accepts the GDB G packet, which writes all registers, without writing anything. Execute invokes
 * the callback with success at once, never contacts the target and does not assign m_result.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    internal class CyWriteRegisterSetStubCmd : CyStubCmd
    {
        /// <summary>
        /// The data must be whole hex byte pairs after the G.
        /// </summary>
        public static readonly Regex RegEx = new Regex(@"^G([a-fA-F0-9]{2,2})+$",
                                                       RegexOptions.Compiled | RegexOptions.Singleline);

        public CyWriteRegisterSetStubCmd(CyGdbRspPacket packet)
            : base(packet)
        {
        }

        #region Overrides of CyStubCmd

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            this.m_cb = cb;

            // we will not support write registers
            this.m_cb(this, CyErr.Ok);

            return CyErr.Ok;
        }

        #endregion
    }
}
