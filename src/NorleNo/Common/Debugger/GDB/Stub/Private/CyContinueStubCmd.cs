/*
 * Resumes the target for a GDB "c" packet and replies only once the target stops. Execute clears
 * the shared CtrlC flag and queues a run-state change. That change's completion starts a chain of
 * run-state polls, each completion queuing the next. The chain ends when the target reports a
 * stop, a poll fails, or CtrlC, which CyControlCStubCmd sets, asks for a halt. The optional
 * address in the packet is not read.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    class CyContinueStubCmd : CyStubCmd
    {
        private CyTargetInterface m_target;

        public CyContinueStubCmd(CyGdbRspPacket packet) : 
            base(packet)
        {
        }
        
        public static readonly Regex RegEx = new Regex(@"^c[a-fA-F0-9]*$", RegexOptions.Compiled | RegexOptions.Singleline);

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            m_target = target;
            m_cb = cb;
            target.CtrlC = false;
            target.QueueRequest(new CySetRunStateRequest(CyDeviceState.HISTORY_NONE, TargetRequestFinished));
            return CyErr.Ok;
        }

        void TargetRequestFinished(byte[] data, CyErr err)
        {
            if(err.IsOk)
            {
                m_target.QueueRequest(new CyRunStateRequest<uint>(TargetRequestFinished2,0));            
            }
            else
            {
                data = new byte[1];
                TargetRequestFinished(data,CyErr.Ok);
            }

        }

        void TargetRequestFinished2(byte[] data, CyErr err,uint tag)
        {
            if (err.IsNotOk)
            {
                m_result = CyGdbRspPacket.CreateNewPacket(Encoding.ASCII.GetBytes("X01"));
                m_cb(this, CyErr.Ok);
                return;
            }
            // A Ctrl-C seen between polls halts the target and answers with the break stop packet,
            // or with "X01" if the halt fails.
            if (m_target.CtrlC)
            {
                m_target.CtrlC = false;
                m_target.QueueRequest(new CySetRunStateRequest(CyDeviceState.HALTED, delegate(byte[] d, CyErr e)
                {
                    m_result = e.IsOk ? CyGdbRspPacket.BREAK_STOP_PACKET : CyGdbRspPacket.CreateNewPacket(Encoding.ASCII.GetBytes("X01"));;
                    m_cb(this, e);
                }));
                return;
            }
            // A zero first byte from the poll marks a stop, and anything else queues another poll.
            if (data[0] == 0)
            {
                // this is a valid stop
                m_result = CreateStopReasonPacket(data);
                m_cb(this, CyErr.Ok);
            }
            else
            {
                // Target is still running this shouldn't happen unless
                // the halt query used is not accurate.
                if (tag > 10)
                {
                    // If target is still beating its head on a wall
                    // sleep a little to not overload the target with
                    // state queries.
                    Thread.Sleep(5);
                }

               // Polls tagged 0 to 10 are queued back to back. From tag 11 on, each poll first
               // waits 5 ms on the calling thread.
               m_target.QueueRequest(new CyRunStateRequest<uint>(TargetRequestFinished2, tag + 1));
            }
        }
    }
}
