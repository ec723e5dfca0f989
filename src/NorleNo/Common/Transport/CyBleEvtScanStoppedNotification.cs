/*
 * Represents a GAP event with no parameters, so it carries only its category and opcode.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtScanStoppedNotification : CyBleEventPacket
    {
        #region Constants

        public const ushort OPCODE = 0x0691;

        #endregion

		#region Construction

        public CyBleEvtScanStoppedNotification() 
            : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[0])
        {
        }

        public static CyBleEvtScanStoppedNotification Parse(CyByteStream bytes) 
        {
           // The length 6 is the fixed amount with zero parameter bytes. The reader consumes
           // nothing and returns a new instance.
           return Parse(bytes, 6, OPCODE, (stream, paramBytes) => 
           {
				return new CyBleEvtScanStoppedNotification();
            });
        }

        #endregion
    }
}
