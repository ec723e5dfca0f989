/*
 * Represents a GAP event that carries a connection handle and a one-byte reason. It can be built
 * from values or read from a byte stream by Parse, and both paths fill the fields and the base
 * parameter list in the same order.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtConnectionTerminatedNotification : CyBleEventPacket
    {
        #region Constants

        public const ushort OPCODE = 0x0690;

        #endregion

        #region Properties

      	public readonly ushort ConnectionHandle;
		public readonly byte Reason;

        #endregion

        #region Construction

        public CyBleEvtConnectionTerminatedNotification(ushort connectionHandle, byte reason) 
            : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[] {new CyBlePacketParamWord(connectionHandle),new CyBlePacketParamByte(reason)})
        {
            ConnectionHandle = connectionHandle;
            Reason = reason;
        }

        public static CyBleEvtConnectionTerminatedNotification Parse(CyByteStream bytes) 
        {
           // The length 9 is the 3 parameter bytes (2 for the handle, 1 for the reason) plus the 6
           // that every event in this group adds. Fields are read in the same order the
           // constructor lists them.
           return Parse(bytes, 9, OPCODE, (stream, paramBytes) => 
           {
                var connectionHandle = bytes.ExtractUInt16();
				var reason = bytes.ExtractUInt8();
				return new CyBleEvtConnectionTerminatedNotification(connectionHandle,reason);
            });
        }

        #endregion
    }
}
