/*
 * Connects to one USB target through an ICyUsbChannel and moves data to and from it as
 * interrupt-pipe packets. ChannelConnect must run first: it picks the channel's first target and
 * keeps it in m_target, which ReadData, WriteData and ChannelDisconnect all use. Each read or
 * write sends a single CyUsbPacket through the channel and returns the channel's CyErr. The
 * handler reports a 64-byte maximum transfer size, no memory offset and no options, and applying
 * properties does nothing.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO.Ports;

using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Transport.GUI;


#endregion

namespace NorleNo.Common.Debugger.Transport.DataTransfer
{
    public class CyUsbTransportHandler : IBrinoVexHandler
    {
        #region Constructors

        public CyUsbTransportHandler(ICyUsbChannel channel, object lck)
		{
			m_channel = channel;
        }

        #endregion

        #region Properties
        public BrinoVexOptions Options { get { return null; } }

        public int MaxTransferSize { get { return MAX_TRANSFER_SIZE; } }

        public int MemoryOffsetSize { get { return 0; } }
        #endregion

        #region API
        public CyErr ApplyProperties()
        {
            return CyErr.Ok;
        }

        /// <summary>
        /// Takes the first target the channel enumerates and keeps it for every later read, write
        /// and disconnect; the result is whatever the channel returns when acquiring it.
        /// </summary>
        public CyErr ChannelConnect()
        {
            //get the first available target at this point...we'll only support a single target per channel.
            IEnumerator<IBrinoVexTarget> enumerator = m_channel.Targets.GetEnumerator();
            enumerator.MoveNext();

            m_target = (ICyUsbTarget)enumerator.Current;
            
            return m_channel.Acquire(m_target);
        }

        public CyErr ChannelDisconnect()
        {
            CyErr err = CyErr.Ok;

            // Releases the target only if ChannelConnect has set one, so a disconnect without a
            // connect returns Ok.
            if (m_target != null)
            {
                err = m_channel.Unacquire(m_target);
            }

            return err;
        }
        /// <summary>
        /// Sends a size-byte interrupt packet. Only on success are bytes 0 to size-1 of the
        /// packet's data copied into result, which must hold at least size bytes; on error result
        /// is left unchanged.
        /// </summary>
        public CyErr ReadData(int addr, int size, ref byte[] result)
        {
            CyUsbPacket packet = new CyUsbPacket(CyUsbPipe.INTERRUPT, size);
            CyErr err = m_channel.SendPacket(m_target, packet);

            if (err.IsOk)
            { 
                Array.Copy(packet.Data, 0, result, 0, size);
            }
            return err;
        }

        public CyErr WriteData(int addr, byte[] data)
        {
            CyUsbPacket packet = new CyUsbPacket(CyUsbPipe.INTERRUPT, data);
            CyErr err = m_channel.SendPacket(m_target, packet);  
            return err;
        }

        #endregion

        #region Attributes
        private const int MAX_TRANSFER_SIZE = 64;
        private ICyUsbChannel m_channel;
		private ICyUsbTarget m_target;
        #endregion
    }
}
