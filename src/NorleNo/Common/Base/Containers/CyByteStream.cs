using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base.Containers
{
    /// <summary>
    /// A first-in first-out byte buffer read as little-endian values. Reads inside a transaction
    /// are only provisional: TransactionCommit drops the bytes read since TransactionStart,
    /// TransactionAbort puts them back. Outside a transaction every read consumes its bytes.
    /// </summary>
    public class CyByteStream
    {
        private readonly List<byte> m_bytes = new List<byte>();
        private int m_readPos;
        private bool m_inTransaction;

        /// <summary>
        /// Bytes not yet read.
        /// </summary>
        public int Count { get { return m_bytes.Count - m_readPos; } }

        public void Add(byte b)
        {
            m_bytes.Add(b);
        }

        public void TransactionStart()
        {
            m_inTransaction = true;
        }

        public void TransactionCommit()
        {
            m_inTransaction = false;
            Consume();
        }

        public void TransactionAbort()
        {
            m_inTransaction = false;
            m_readPos = 0;
        }

        public byte ExtractUInt8()
        {
            return Read(1)[0];
        }

        public ushort ExtractUInt16()
        {
            byte[] b = Read(2);
            return (ushort)(b[0] | (b[1] << 8));
        }

        public uint ExtractUInt32()
        {
            byte[] b = Read(4);
            return (uint)(b[0] | (b[1] << 8) | (b[2] << 16) | (b[3] << 24));
        }

        public ushort PeekUInt16()
        {
            Need(2);
            return (ushort)(m_bytes[m_readPos] | (m_bytes[m_readPos + 1] << 8));
        }

        private byte[] Read(int n)
        {
            Need(n);
            byte[] b = m_bytes.GetRange(m_readPos, n).ToArray();
            m_readPos += n;
            if (!m_inTransaction)
            {
                Consume();
            }
            return b;
        }

        private void Need(int n)
        {
            if (Count < n)
            {
                throw new InvalidOperationException(string.Format("{0} bytes needed, {1} available.", n, Count));
            }
        }

        private void Consume()
        {
            m_bytes.RemoveRange(0, m_readPos);
            m_readPos = 0;
        }
    }
}
