/*
 * Fixed-size byte FIFO that overwrites the oldest byte once it is full. The read and write indexes
 * wrap modulo the array length. Both the full and the empty states leave the two indexes equal, so
 * the count is what tells them apart.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Transport;

namespace NorleNo.Common.Debugger.PPDeviceIO
{
    public class CyRingBuffer
    {
        public CyRingBuffer(int size)
        {
            m_buffer = new byte[size];
        }

        public int Count
        {
            get { return m_count; }
        }

        public bool Empty
        {
            get { return m_read == m_write && m_count == 0; }
        }

        public bool Full
        {
            get { return m_read == m_write && m_count > 0; }
        }

        public void WriteToBuffer(byte data)
        {
            // When the buffer is full, the read index steps forward (wrapping to 0 from the last
            // slot) and the count drops, so the oldest unread byte is discarded to make room for
            // the new one.
            if (Full)
            {
                if (m_read < m_buffer.Length - 1)
                {
                    m_read++;
                    m_count--;
                }
                else
                {
                    m_read = 0;
                    m_count--;
                }
            }

            m_buffer[m_write] = data;
            m_count++;
            m_write = (m_write + 1) % m_buffer.Length;
        }

        public bool ReadFromBuffer(out byte data)
        {
            data = 0;

            if (Empty)
            {
                return false;
            }

            data = m_buffer[m_read];
            m_count--;
            m_read = (m_read + 1) % m_buffer.Length;
            return true;
        }

        private int m_read;
        private int m_write;
        private int m_count;
        private Byte[] m_buffer;
    }
}
