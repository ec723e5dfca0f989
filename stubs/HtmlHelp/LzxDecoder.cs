// Part of the stand-in for the HtmlHelp C# library: an LZX decoder for the compressed section of
// a .chm file, from one reset point on. The input is a stream of 16-bit little-endian words read
// most significant bit first; the output comes in frames of 32 KB, the input realigned to a word
// after each frame. Blocks are verbatim (1), aligned offset (2) or uncompressed (3).
using System;

namespace HtmlHelp
{
    internal class LzxDecoder
    {
        private const int FrameSize = 0x8000;
        private const int MaxMatch = 257;
        private const int LengthSymbols = 249;
        private const int Slack = 64;

        private static readonly int[] ExtraBits = new int[52];
        private static readonly int[] PositionBase = new int[52];

        private readonly byte[] m_in;
        private int m_inPos;
        private uint m_bits;
        private int m_bitsLeft;

        private readonly int m_mainSymbols;
        private readonly byte[] m_mainLengths;
        private readonly byte[] m_lengthLengths = new byte[LengthSymbols + Slack];
        private readonly byte[] m_alignedLengths = new byte[8];
        private ushort[] m_mainTable;
        private ushort[] m_lengthTable;
        private ushort[] m_alignedTable;

        static LzxDecoder()
        {
            for (int i = 0, j = 0; i < 51; i += 2)
            {
                ExtraBits[i] = ExtraBits[i + 1] = j;
                if (i != 0 && j < 17)
                {
                    j++;
                }
            }
            for (int i = 1; i < 52; i++)
            {
                PositionBase[i] = PositionBase[i - 1] + (1 << ExtraBits[i - 1]);
            }
        }

        public LzxDecoder(byte[] input, int start, int windowBits)
        {
            m_in = input;
            m_inPos = start;
            int slots = windowBits < 20 ? windowBits * 2 : (windowBits == 20 ? 42 : 50);
            m_mainSymbols = 256 + slots * 8;
            m_mainLengths = new byte[m_mainSymbols + Slack];
        }

        /// <summary>
        /// Decodes count bytes from the reset point.
        /// </summary>
        public byte[] Decode(int count)
        {
            // The whole output goes into one flat buffer, sized to the result plus MaxMatch bytes,
            // so every back-reference reads from it directly. An LZX decoder keeps a circular
            // window of 2^windowBits bytes instead; here windowBits only sets the number of
            // position slots.
            byte[] win = new byte[count + MaxMatch];
            int pos = 0;
            int nextFrame = FrameSize;
            int r0 = 1, r1 = 1, r2 = 1;
            int blockType = 0, blockLength = 0, blockRemaining = 0;

            // Header: one bit for x86 call translation, then the translation size.
            int intelSize = 0;
            if (ReadBits(1) == 1)
            {
                intelSize = (ReadBits(16) << 16) | ReadBits(16);
            }

            while (pos < count)
            {
                if (blockRemaining <= 0)
                {
                    if (blockType == 3 && (blockLength & 1) == 1)
                    {
                        m_inPos++;
                    }
                    blockType = ReadBits(3);
                    blockLength = (ReadBits(16) << 8) | ReadBits(8);
                    blockRemaining = blockLength;
                    if (blockType == 2)
                    {
                        for (int i = 0; i < 8; i++)
                        {
                            m_alignedLengths[i] = (byte)ReadBits(3);
                        }
                        m_alignedTable = BuildTable(m_alignedLengths, 8);
                    }
                    if (blockType == 1 || blockType == 2)
                    {
                        ReadLengths(m_mainLengths, 0, 256);
                        ReadLengths(m_mainLengths, 256, m_mainSymbols);
                        m_mainTable = BuildTable(m_mainLengths, m_mainSymbols);
                        ReadLengths(m_lengthLengths, 0, LengthSymbols);
                        m_lengthTable = BuildTable(m_lengthLengths, LengthSymbols);
                    }
                    else if (blockType == 3)
                    {
                        // Align to a word (1 to 16 bits dropped), then R0, R1, R2 as bytes.
                        EnsureBits(16);
                        if (m_bitsLeft > 16)
                        {
                            m_inPos -= 2;
                        }
                        m_bits = 0;
                        m_bitsLeft = 0;
                        r0 = BitConverter.ToInt32(m_in, m_inPos);
                        r1 = BitConverter.ToInt32(m_in, m_inPos + 4);
                        r2 = BitConverter.ToInt32(m_in, m_inPos + 8);
                        m_inPos += 12;
                    }
                    else
                    {
                        throw new InvalidOperationException("Bad LZX block type " + blockType + ".");
                    }
                }

                if (blockType == 3)
                {
                    int run = Math.Min(blockRemaining, count - pos);
                    Array.Copy(m_in, m_inPos, win, pos, run);
                    m_inPos += run;
                    pos += run;
                    blockRemaining -= run;
                }
                else
                {
                    int main = Decode(m_mainTable, m_mainLengths);
                    if (main < 256)
                    {
                        win[pos++] = (byte)main;
                        blockRemaining--;
                    }
                    else
                    {
                        main -= 256;
                        int length = main & 7;
                        if (length == 7)
                        {
                            length += Decode(m_lengthTable, m_lengthLengths);
                        }
                        length += 2;

                        int slot = main >> 3;
                        int offset;
                        if (slot == 0)
                        {
                            offset = r0;
                        }
                        else if (slot == 1)
                        {
                            offset = r1;
                            r1 = r0;
                            r0 = offset;
                        }
                        else if (slot == 2)
                        {
                            offset = r2;
                            r2 = r0;
                            r0 = offset;
                        }
                        else
                        {
                            int extra = ExtraBits[slot];
                            offset = PositionBase[slot] - 2;
                            if (blockType == 2 && extra >= 3)
                            {
                                if (extra > 3)
                                {
                                    offset += ReadBits(extra - 3) << 3;
                                }
                                offset += Decode(m_alignedTable, m_alignedLengths);
                            }
                            else
                            {
                                offset += ReadBits(extra);
                            }
                            r2 = r1;
                            r1 = r0;
                            r0 = offset;
                        }

                        for (int i = 0; i < length; i++, pos++)
                        {
                            win[pos] = win[pos - offset];
                        }
                        blockRemaining -= length;
                    }
                }

                while (pos >= nextFrame)
                {
                    // End of a frame: the input goes on at the next word.
                    RemoveBits(m_bitsLeft & 15);
                    nextFrame += FrameSize;
                }
            }

            if (intelSize != 0)
            {
                byte[] plain = new byte[count + MaxMatch];
                Array.Copy(win, plain, count);
                for (int frame = 0; frame < count; frame += FrameSize)
                {
                    TranslateCalls(plain, frame, Math.Min(FrameSize, count - frame), intelSize);
                }
                return plain;
            }
            return win;
        }

        /// <summary>
        /// Undoes the x86 CALL (E8) translation of one frame: absolute targets back to relative.
        /// </summary>
        private static void TranslateCalls(byte[] data, int start, int size, int fileSize)
        {
            if (size <= 10)
            {
                return;
            }
            int end = start + size - 10;
            for (int i = start; i < end; )
            {
                if (data[i++] != 0xE8)
                {
                    continue;
                }
                int current = i - 1;
                int absolute = BitConverter.ToInt32(data, i);
                if (absolute >= -current && absolute < fileSize)
                {
                    int relative = absolute >= 0 ? absolute - current : absolute + fileSize;
                    BitConverter.GetBytes(relative).CopyTo(data, i);
                }
                i += 4;
            }
        }

        /// <summary>
        /// Reads code lengths first..last-1 through a pretree of 20 symbols, each a change from the
        /// previous length (mod 17) or a run of zeros (17, 18) or of one length (19).
        /// </summary>
        private void ReadLengths(byte[] lengths, int first, int last)
        {
            byte[] pre = new byte[20];
            for (int i = 0; i < 20; i++)
            {
                pre[i] = (byte)ReadBits(4);
            }
            ushort[] preTable = BuildTable(pre, 20);
            for (int x = first; x < last; )
            {
                int z = Decode(preTable, pre);
                if (z == 17 || z == 18)
                {
                    int run = z == 17 ? ReadBits(4) + 4 : ReadBits(5) + 20;
                    while (run-- > 0)
                    {
                        lengths[x++] = 0;
                    }
                }
                else if (z == 19)
                {
                    int run = ReadBits(1) + 4;
                    z = Decode(preTable, pre);
                    byte value = (byte)((lengths[x] - z + 17) % 17);
                    while (run-- > 0)
                    {
                        lengths[x++] = value;
                    }
                }
                else
                {
                    lengths[x] = (byte)((lengths[x] - z + 17) % 17);
                    x++;
                }
            }
        }

        /// <summary>
        /// A lookup table of 2^16 entries for a canonical Huffman code: the next 16 input bits give
        /// the symbol.
        /// </summary>
        private static ushort[] BuildTable(byte[] lengths, int symbols)
        {
            ushort[] table = new ushort[1 << 16];
            int code = 0;
            for (int bits = 1; bits <= 16; bits++, code <<= 1)
            {
                for (int symbol = 0; symbol < symbols; symbol++)
                {
                    if (lengths[symbol] != bits)
                    {
                        continue;
                    }
                    int first = code << (16 - bits);
                    int last = Math.Min(first + (1 << (16 - bits)), table.Length);
                    for (int i = first; i < last; i++)
                    {
                        table[i] = (ushort)symbol;
                    }
                    code++;
                }
            }
            return table;
        }

        private int Decode(ushort[] table, byte[] lengths)
        {
            EnsureBits(16);
            int symbol = table[m_bits >> 16];
            RemoveBits(lengths[symbol]);
            return symbol;
        }

        private void EnsureBits(int count)
        {
            while (m_bitsLeft < count)
            {
                int word = m_inPos + 1 < m_in.Length ? m_in[m_inPos] | (m_in[m_inPos + 1] << 8) : 0;
                m_inPos += 2;
                m_bits |= (uint)word << (16 - m_bitsLeft);
                m_bitsLeft += 16;
            }
        }

        private void RemoveBits(int count)
        {
            m_bits <<= count;
            m_bitsLeft -= count;
        }

        private int ReadBits(int count)
        {
            if (count == 0)
            {
                return 0;
            }
            EnsureBits(count);
            int value = (int)(m_bits >> (32 - count));
            RemoveBits(count);
            return value;
        }
    }
}
