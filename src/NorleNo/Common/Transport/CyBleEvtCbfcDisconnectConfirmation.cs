/*
 * Represents an L2CAP disconnect-confirmation event with three 16-bit fields: a command opcode, a
 * local channel ID and a result code. The constructor passes them to the base class as words in
 * that order. Parse extracts them in the same order and rebuilds the object through the
 * constructor.
 */
using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtCbfcDisconnectConfirmation : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0503;

        #region Constructors, Destructors, and Factory Methods
        public CyBleEvtCbfcDisconnectConfirmation(UInt16 commandOpCode, UInt16 localCID, CyBleL2capResponseCode result)
            : base(CyBleCommandCategory.L2CAP, OPCODE, new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord(localCID), new CyBlePacketParamWord((UInt16)result))
        {
            CommandOpCode = commandOpCode;
            LocalCID = localCID;
            Result = result;
        }

        public static CyBleEvtCbfcDisconnectConfirmation Parse(CyByteStream bytes)
        {
            return Parse<CyBleEvtCbfcDisconnectConfirmation>(bytes, 12, OPCODE, (stream, paramBytes) =>
            {
                UInt16 commandOpCode = bytes.ExtractUInt16();
                UInt16 localCID = bytes.ExtractUInt16();
                // The result word is cast to CyBleL2capResponseCode without a check, so an
                // undefined code survives as a plain number.
                CyBleL2capResponseCode result = (CyBleL2capResponseCode)bytes.ExtractUInt16();
                return new CyBleEvtCbfcDisconnectConfirmation(commandOpCode, localCID, result);
            });
        }
        #endregion

        #region Public Members
        public readonly UInt16 CommandOpCode;
        public readonly UInt16 LocalCID;
        public readonly CyBleL2capResponseCode Result;
        #endregion
    }
}
