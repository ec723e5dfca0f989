/*
 * Keeps bytes in a fixed-size circular first-in-first-out buffer that never refuses a write: when
 * full, each new byte overwrites the oldest unread one.
 */
namespace NorleNo.Common.Transport.PPDeviceIO
{
    public class CyRingBuffer
    {
        int m_read = 0;
        int m_write = 0;
        /// <summary>
        /// Tells full from empty, since in both states the read and write indices are equal.
        /// </summary>
        int m_count = 0;
        byte[] m_buffer;

        public CyRingBuffer(int size)
        {
            m_buffer = new byte[size];
        }

        public int Count
        {
            get
            {
                return m_count;
            }
        }

        public bool Empty
        {
            get
            {
                return m_read == m_write && m_count == 0;
            }
        }

        public bool Full
        {
            get
            {
                return m_read == m_write && m_count > 0;
            }
        }

        public void WriteToBuffer(byte data)
        {
            // Drops the oldest byte by moving the read index forward, wrapping at the end. With
            // size 4, after four writes read is 0, so a fifth write moves it to 1 and overwrites
            // slot 0.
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
            m_write = (m_write + 1) % (m_buffer.Length);
        }

        public bool ReadFromBuffer(out byte data)
        {
            // The output byte is zero whenever false is returned.
            data = 0x00;

            if (Empty)
                return false;

            data = m_buffer[m_read];
            m_count--;
            m_read = (m_read + 1) % (m_buffer.Length);
            return true;
        }
    }
}
