/*
 * Represents an L2CAP event packet that carries seven 16-bit fields, and converts it in both
 * directions. The constructor passes the fields to the base CyBleEventPacket as
 * CyBlePacketParamWord parameters, under the L2CAP category and OPCODE, and also keeps them in
 * readonly fields. Parse reads the same seven words back from a CyByteStream in the same order and
 * builds the object through that constructor.
 */
using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtCbfcConnectionConfirmation : CyBleEventPacket
    {
        /// <summary>
        /// The constructor and Parse both pass this value to the base class.
        /// </summary>
        public const UInt16 OPCODE = 0x0501;

        #region Constructors, Destructors, and Factory Methods
        /// <summary>
        /// The order of the CyBlePacketParamWord arguments sets the order of the words and must
        /// match the extraction order in Parse. For example, swapping mTU and mPS here but not in
        /// Parse would make a parsed packet report each value in the other's field.
        /// </summary>
        public CyBleEvtCbfcConnectionConfirmation(
            UInt16 commandOpCode,
            UInt16 connectionHandle,
            UInt16 localCID,
            CyBleL2capResponseCode responseCode,
            UInt16 mTU,
            UInt16 mPS,
            UInt16 credit)
            : base(CyBleCommandCategory.L2CAP, OPCODE, new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord(connectionHandle), new CyBlePacketParamWord(localCID), new CyBlePacketParamWord((UInt16)responseCode), new CyBlePacketParamWord(mTU), new CyBlePacketParamWord(mPS), new CyBlePacketParamWord(credit))
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            LocalCID = localCID;
            ResponseCode = responseCode;
            MTU = mTU;
            MPS = mPS;
            Credit = credit;
        }

        public static CyBleEvtCbfcConnectionConfirmation Parse(CyByteStream bytes)
        {
            return Parse<CyBleEvtCbfcConnectionConfirmation>(bytes, 20, OPCODE, (stream, paramBytes) =>
                {
                    UInt16 commandOpCode = bytes.ExtractUInt16();
                    UInt16 connectionHandle = bytes.ExtractUInt16();
                    UInt16 localCID = bytes.ExtractUInt16();
                    // The raw word is cast to the enum without a range check, so a code with no
                    // named member is kept as its number.
                    CyBleL2capResponseCode responseCode = (CyBleL2capResponseCode)bytes.ExtractUInt16();
                    UInt16 mTU = bytes.ExtractUInt16();
                    UInt16 mPS = bytes.ExtractUInt16();
                    UInt16 credit = bytes.ExtractUInt16();
                    return new CyBleEvtCbfcConnectionConfirmation(commandOpCode, connectionHandle, localCID, responseCode, mTU, mPS, credit);
                });
        }
        #endregion

        #region Public Members
        public readonly UInt16 CommandOpCode;
        public readonly UInt16 ConnectionHandle;
        public readonly UInt16 LocalCID;
        public readonly CyBleL2capResponseCode ResponseCode;
        public readonly UInt16 MTU;
        public readonly UInt16 MPS;
        public readonly UInt16 Credit;
        #endregion
    }
}
