/*
 * Holds one JTAG transfer: the state it applies to, the bits to send, and which result bits are
 * valid. Result is set after construction.
 */
namespace NorleNo.Common.Debugger.Transport
{
    public class CyJtagPacket
    {
        private const int BITS_PER_BYTE = 8;

        public readonly CyJtagState State;
        public readonly uint FirstValidResultBit;
        public readonly uint ValidResultBits;
        public readonly bool PerformRead;

        public CyJtagPacket(CyJtagState state, uint firstValid, uint validCount, bool[] data)
        {
            State = state;
            Data = data;
            FirstValidResultBit = firstValid;
            ValidResultBits = validCount;
            // A read is requested whenever any result bits are marked valid. A count of 0 means a
            // write-only packet.
            PerformRead = (validCount != 0);
        }

        public bool[] Data { get; protected set; }

        public bool[] Result { get; set; }
    }
}
