// Part of the stand-in for the HtmlHelp C# library: reads a compiled help (.chm) file, that is its
// header, its directory of files (PMGL listing chunks) and its two content sections: section 0
// stored as is, section 1 ("MSCompressed") LZX-compressed in frames of 32 KB with a reset table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace HtmlHelp
{
    internal class ChmFile
    {
        private const string CompressedContent = "::DataSpace/Storage/MSCompressed/Content";
        private const string ControlData = "::DataSpace/Storage/MSCompressed/ControlData";
        private const string ResetTable = "::DataSpace/Storage/MSCompressed/Transform/" +
            "{7FC28940-9D31-11D0-9B27-00A0C91E9C7C}/InstanceData/ResetTable";

        private readonly byte[] m_data;
        private readonly long m_contentOffset;
        private readonly Dictionary<string, long[]> m_entries =
            new Dictionary<string, long[]>(StringComparer.OrdinalIgnoreCase);
        private byte[] m_section1;

        public ChmFile(string path)
        {
            FilePath = path;
            m_data = File.ReadAllBytes(path);
            if (Encoding.ASCII.GetString(m_data, 0, 4) != "ITSF")
            {
                throw new InvalidDataException(path + " is not a compiled help file.");
            }

            // Header section table: [0] file size section, [1] directory.
            long dirOffset = (long)BitConverter.ToUInt64(m_data, 0x48);
            m_contentOffset = BitConverter.ToUInt32(m_data, 4) >= 3
                ? (long)BitConverter.ToUInt64(m_data, 0x58)
                : dirOffset + (long)BitConverter.ToUInt64(m_data, 0x50);

            int headerLength = BitConverter.ToInt32(m_data, (int)dirOffset + 8);
            int chunkSize = BitConverter.ToInt32(m_data, (int)dirOffset + 0x10);
            int chunks = BitConverter.ToInt32(m_data, (int)dirOffset + 0x2C);
            for (int c = 0; c < chunks; c++)
            {
                int p = (int)dirOffset + headerLength + c * chunkSize;
                if (Encoding.ASCII.GetString(m_data, p, 4) != "PMGL")
                {
                    continue;
                }
                int end = p + chunkSize - BitConverter.ToInt32(m_data, p + 4);
                int q = p + 0x14;
                while (q < end)
                {
                    int nameLength = (int)EncInt(ref q);
                    string name = Encoding.UTF8.GetString(m_data, q, nameLength);
                    q += nameLength;
                    long section = EncInt(ref q);
                    long offset = EncInt(ref q);
                    long length = EncInt(ref q);
                    m_entries[name] = new long[] { section, offset, length };
                }
            }
        }

        public string FilePath { get; private set; }

        /// <summary>
        /// The contents (.hhc) file named by the #SYSTEM file (code 0), else the first one listed.
        /// </summary>
        public string ContentsFile
        {
            get
            {
                byte[] system = Read("/#SYSTEM");
                for (int p = 4; system != null && p + 4 <= system.Length; )
                {
                    int code = BitConverter.ToUInt16(system, p);
                    int length = BitConverter.ToUInt16(system, p + 2);
                    if (code == 0 && length > 0)
                    {
                        return "/" + Encoding.Default.GetString(system, p + 4, length).TrimEnd('\0');
                    }
                    p += 4 + length;
                }
                foreach (string name in m_entries.Keys)
                {
                    if (name.EndsWith(".hhc", StringComparison.OrdinalIgnoreCase))
                    {
                        return name;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The bytes of a file of the directory (for example "/index.htm"); null if there is none.
        /// </summary>
        public byte[] Read(string name)
        {
            long[] entry;
            if (!m_entries.TryGetValue(name, out entry))
            {
                return null;
            }
            byte[] result = new byte[entry[2]];
            if (entry[0] == 0)
            {
                Array.Copy(m_data, m_contentOffset + entry[1], result, 0, entry[2]);
            }
            else
            {
                if (m_section1 == null)
                {
                    m_section1 = ReadCompressedSection();
                }
                Array.Copy(m_section1, entry[1], result, 0, entry[2]);
            }
            return result;
        }

        /// <summary>
        /// Unpacks section 1. The decoder starts anew at every reset point; the reset table gives
        /// the compressed offset of each 32 KB block.
        /// </summary>
        private byte[] ReadCompressedSection()
        {
            byte[] content = Read(CompressedContent);
            byte[] control = Read(ControlData);
            byte[] table = Read(ResetTable);

            // ControlData: count, "LZXC", version, reset interval, window size (version 2: in 32 KB units).
            long resetInterval = BitConverter.ToUInt32(control, 12);
            long windowSize = BitConverter.ToUInt32(control, 16);
            if (BitConverter.ToUInt32(control, 8) == 2)
            {
                resetInterval *= 0x8000;
                windowSize *= 0x8000;
            }

            int entries = BitConverter.ToInt32(table, 4);
            int tableHeader = BitConverter.ToInt32(table, 12);
            long length = (long)BitConverter.ToUInt64(table, 16);
            long blockLength = (long)BitConverter.ToUInt64(table, 32);
            int blocksPerReset = (int)Math.Max(1, resetInterval / blockLength);
            int windowBits = 15;
            while ((1L << windowBits) < windowSize)
            {
                windowBits++;
            }

            byte[] result = new byte[length];
            for (int block = 0; block * blockLength < length && block < entries; block += blocksPerReset)
            {
                long start = block * blockLength;
                int count = (int)Math.Min(blocksPerReset * blockLength, length - start);
                int source = (int)BitConverter.ToUInt64(table, tableHeader + 8 * block);
                byte[] part = new LzxDecoder(content, source, windowBits).Decode(count);
                Array.Copy(part, 0, result, start, count);
            }
            return result;
        }

        /// <summary>
        /// A variable length number: 7 bits a byte, most significant first, high bit set while
        /// more bytes follow.
        /// </summary>
        private long EncInt(ref int p)
        {
            long value = 0;
            byte b;
            do
            {
                b = m_data[p++];
                value = (value << 7) | (long)(b & 0x7F);
            }
            while ((b & 0x80) != 0);
            return value;
        }
    }
}
