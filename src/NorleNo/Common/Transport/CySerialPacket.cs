namespace NorleNo.Common.Transport
{
    /// <summary>
    /// This is used to store and expose serial packet object.
    /// </summary>
    public class CySerialPacket
    {
        /// <summary>
        /// A sized packet is a read request whose Data buffer is filled by the channel.
        /// </summary>
        public CySerialPacket(int size)
        {
            Data = new byte[size];
            Size = size;
            Read = true;
        }

        /// <summary>
        /// A packet built from existing bytes is a write; the array is stored as given, not copied.
        /// </summary>
        public CySerialPacket(byte[] data)
        {
            Data = data;
            Size = data.Length;
            Read = false;
        }

        public byte[] Data { get; set; }
        public int Size { get; private set; }

        public readonly bool Read;
    }
}
