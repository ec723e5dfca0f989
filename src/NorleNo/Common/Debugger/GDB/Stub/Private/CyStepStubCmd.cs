/*
 * Handles the GDB s packet by queuing a single-step request, then polling the run state until the
 * target reports a stop, and replying with a stop-reason packet. The chain runs through callbacks:
 * TargetRequestFinished queues the first poll with tag 0, and TargetRequestFinished2 requeues
 * itself with the tag incremented until it can reply. Any address in the packet is ignored, and
 * Execute always returns Ok.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    internal class CyStepStubCmd : CyStubCmd
    {
        public static readonly Regex RegEx = new Regex(@"^s[a-fA-F0-9]*$",
                                                       RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Kept from Execute so the callbacks can queue further requests and read or clear the
        /// CtrlC flag.
        /// </summary>
        private CyTargetInterface m_target;
        public CyStepStubCmd(CyGdbRspPacket packet)
            : base(packet)
        {
        }

        #region Overrides of CyStubCmd

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            this.m_target = target;
            this.m_cb = cb;
            target.QueueRequest(new CySetRunStateRequest(CyDeviceState.SINGLE_STEP, this.TargetRequestFinished));

            return CyErr.Ok;
        }

        private void TargetRequestFinished(byte[] data, CyErr err)
        {
            if (err.IsOk)
            {
                // need to ensure that step has completed
                this.m_target.QueueRequest(new CyRunStateRequest<uint>(this.TargetRequestFinished2, 0));
            }
            else
            {
                // A failed step request reports "X01" in the same way as a failed poll.
                this.m_result = CyGdbRspPacket.CreateNewPacket(Encoding.ASCII.GetBytes("X01"));
                this.m_cb(this, CyErr.Ok);
            }
        }

        /// <summary>
        /// The tag counts the polls so far. A first data byte of zero ends polling; any other value
        /// polls again. Polls tagged 0 through 11 are queued with no delay, and each later one
        /// follows a 5 ms sleep on the callback thread.
        /// </summary>
        private void TargetRequestFinished2(byte[] data, CyErr err, uint tag)
        {
            if (err.IsNotOk)
            {
                // A failed poll replies X01, but the callback still gets Ok.
                this.m_result = CyGdbRspPacket.CreateNewPacket(Encoding.ASCII.GetBytes("X01"));
                this.m_cb(this, CyErr.Ok);
                return;
            }

            // gdb sometimes disregards any response after the target 
            // scanning after a ctrl-c, so short circuit it and return break stop packet
            if (this.m_target.CtrlC)
            {
                // The flag is cleared before replying, so the next stop is not also taken as a
                // Ctrl-C break.
                this.m_target.CtrlC = false;
                this.m_result = CyGdbRspPacket.BREAK_STOP_PACKET;

                this.m_cb(this, CyErr.Ok);

                return;
            }

            if (data[0] == 0)
            {
                // The poll data is handed to CreateStopReasonPacket to form the reply.
                this.m_result = CreateStopReasonPacket(data);
                this.m_cb(this, CyErr.Ok);
            }
            else
            {
                // don't hoggish the target
                if (tag > 10)
                {
                    Thread.Sleep(5);
                }
                this.m_target.QueueRequest(new CyRunStateRequest<uint>(this.TargetRequestFinished2, ++tag));
            }
        }

        #endregion
    }
}
