/*
 * Represents an L2CAP disconnect-indication event whose only field is a 16-bit local channel ID,
 * written as one word by the constructor and read back as one word by Parse.
 */
using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtCbfcDisconnectIndication : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0502;

        #region Constructors, Destructors, and Factory Methods
        public CyBleEvtCbfcDisconnectIndication(UInt16 localCID) : base(CyBleCommandCategory.L2CAP, OPCODE, new CyBlePacketParamWord(localCID))
        {
            LocalCID = localCID;
        }

        public static CyBleEvtCbfcDisconnectIndication Parse(CyByteStream bytes)
        {
            // Parse reads only the channel ID from the captured bytes stream and builds the packet
            // through the public constructor.
            return Parse<CyBleEvtCbfcDisconnectIndication>(bytes, 8, OPCODE, (stream, paramBytes) =>
            {
                UInt16 localCID = bytes.ExtractUInt16();
                return new CyBleEvtCbfcDisconnectIndication(localCID);
            });
        }
        #endregion

        #region Public Members
        public readonly UInt16 LocalCID;
        #endregion
    }
}
