using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A set of small non-negative integers kept as bits. The size given at construction is a
    /// hint: storage is rounded up to whole words and grows when a higher bit is set; reading a
    /// bit beyond the storage gives false. Enumeration yields the members in increasing order.
    /// </summary>
    [Serializable]
    [Guid("A3966FB2-24B2-41F8-A490-FFCC594F4D4E")]
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    public class CyBitSet : IEnumerable<int>
    {
        private uint[] m_words;

        public CyBitSet() : this(0) { }

        public CyBitSet(int size)
        {
            m_words = new uint[(Math.Max(size, 0) >> 5) + 1];
        }

        protected CyBitSet(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public bool this[int index]
        {
            get { return GetAt(index); }
            set
            {
                if (value) SetAt(index); else ClearAt(index);
            }
        }

        public bool GetAt(int index)
        {
            int w = index >> 5;
            return w < m_words.Length && (m_words[w] & (1u << (index & 31))) != 0;
        }

        public void SetAt(int index)
        {
            int w = index >> 5;
            if (w >= m_words.Length)
            {
                Array.Resize(ref m_words, w + 1);
            }
            m_words[w] |= 1u << (index & 31);
        }

        public void ClearAt(int index)
        {
            int w = index >> 5;
            if (w < m_words.Length)
            {
                m_words[w] &= ~(1u << (index & 31));
            }
        }

        /// <summary>
        /// Keeps only the members that other also has.
        /// </summary>
        public void And(CyBitSet other)
        {
            for (int i = 0; i < m_words.Length; i++)
            {
                m_words[i] &= i < other.m_words.Length ? other.m_words[i] : 0u;
            }
        }

        public IEnumerator<int> GetEnumerator()
        {
            for (int w = 0; w < m_words.Length; w++)
            {
                uint word = m_words[w];
                for (int b = 0; word != 0; b++, word >>= 1)
                {
                    if ((word & 1u) != 0)
                    {
                        yield return (w << 5) + b;
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
