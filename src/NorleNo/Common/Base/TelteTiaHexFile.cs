using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A device programming file in Intel HEX. The address space is cut into sections: the flash
    /// program from 0, the flash configuration (ECC) bytes from 0x80000000, and 1 MB windows from
    /// 0x90000000 for customer NVL, write-once NVL, EEPROM, checksum, flash protection, metadata
    /// and chip protection, in that order (the build writes EEPROM at 0x90200000 and flash
    /// protection at 0x90400000). A section holds the bytes from its base to the last one written;
    /// gaps read as 0, and a section with no data is empty.
    /// </summary>
    public class TelteTiaHexFile
    {
        private const uint CONFIG_ADDR = 0x80000000;
        private const uint CUST_NVL_ADDR = 0x90000000;
        private const uint WO_NVL_ADDR = 0x90100000;
        private const uint EEPROM_ADDR = 0x90200000;
        private const uint FLASH_PROTECT_ADDR = 0x90400000;
        private const uint META_ADDR = 0x90500000;
        private const uint CHIP_PROTECT_ADDR = 0x90600000;
        private const uint WINDOW_MASK = 0xFFF00000;

        private readonly Dictionary<uint, List<byte>> m_sections = new Dictionary<uint, List<byte>>();

        private TelteTiaHexFile()
        {
        }

        public byte[] MetaData { get { return GetSection(META_ADDR); } }
        public byte[] EepromData { get { return GetSection(EEPROM_ADDR); } }
        public byte[] CustNvlData { get { return GetSection(CUST_NVL_ADDR); } }
        public byte[] WoNvlData { get { return GetSection(WO_NVL_ADDR); } }
        public byte[] FlashProtectData { get { return GetSection(FLASH_PROTECT_ADDR); } }
        public byte[] ChipProtectData { get { return GetSection(CHIP_PROTECT_ADDR); } }

        private byte[] GetSection(uint baseAddr)
        {
            List<byte> data;
            return m_sections.TryGetValue(baseAddr, out data) ? data.ToArray() : new byte[0];
        }

        private static uint SectionOf(uint addr)
        {
            return addr < CONFIG_ADDR ? 0 : addr < CUST_NVL_ADDR ? CONFIG_ADDR : addr & WINDOW_MASK;
        }

        private void Store(uint addr, byte value)
        {
            uint baseAddr = SectionOf(addr);
            List<byte> data;
            if (!m_sections.TryGetValue(baseAddr, out data))
            {
                m_sections[baseAddr] = data = new List<byte>();
            }
            int offset = (int)(addr - baseAddr);
            while (data.Count <= offset)
            {
                data.Add(0);
            }
            data[offset] = value;
        }

        /// <summary>
        /// Reads the file. Every record must be well formed with a right checksum, and the file
        /// must end with an end-of-file record; otherwise an error names the line.
        /// </summary>
        public static CyErr Read(string path, out TelteTiaHexFile hexFile)
        {
            hexFile = null;
            string[] lines;
            try
            {
                lines = File.ReadAllLines(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return new CyErr(e);
            }

            TelteTiaHexFile file = new TelteTiaHexFile();
            uint upper = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                byte[] rec = ParseRecord(line);
                if (rec == null)
                {
                    return new CyErr("Line {0} of {1} is not a hex record.", i + 1, path);
                }
                byte sum = 0;
                foreach (byte b in rec)
                {
                    sum += b;
                }
                if (sum != 0)
                {
                    return new CyErr("Line {0} of {1} has a bad checksum.", i + 1, path);
                }
                int count = rec[0];
                uint offset = (uint)((rec[1] << 8) | rec[2]);
                switch (rec[3])
                {
                    case 0x00:
                        for (int j = 0; j < count; j++)
                        {
                            file.Store(upper + ((offset + (uint)j) & 0xFFFF), rec[4 + j]);
                        }
                        break;
                    case 0x01:
                        hexFile = file;
                        return CyErr.Ok;
                    case 0x02:
                        upper = (uint)((rec[4] << 8) | rec[5]) << 4;
                        break;
                    case 0x04:
                        upper = (uint)((rec[4] << 8) | rec[5]) << 16;
                        break;
                    case 0x03:
                    case 0x05:
                        break;
                    default:
                        return new CyErr("Line {0} of {1} has an unknown record type {2:X2}.", i + 1, path, rec[3]);
                }
            }
            return new CyErr("{0} has no end-of-file record.", path);
        }

        /// <summary>The bytes of ":LLAAAATT...CC", or null when the text is not such a record.</summary>
        private static byte[] ParseRecord(string line)
        {
            if (line[0] != ':' || line.Length < 11 || line.Length % 2 == 0)
            {
                return null;
            }
            byte[] rec = new byte[(line.Length - 1) / 2];
            for (int i = 0; i < rec.Length; i++)
            {
                if (!byte.TryParse(line.Substring(1 + 2 * i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out rec[i]))
                {
                    return null;
                }
            }
            bool wideAddr = rec[3] == 0x02 || rec[3] == 0x04;
            return rec.Length == rec[0] + 5 && (!wideAddr || rec[0] == 2) ? rec : null;
        }

        private static void Put(List<byte> dst, ulong value, int size, bool littleEndian)
        {
            for (int i = 0; i < size; i++)
            {
                int shift = 8 * (littleEndian ? i : size - 1 - i);
                dst.Add((byte)(value >> shift));
            }
        }

        private static ulong Get(IList<byte> src, int at, int size, bool littleEndian)
        {
            ulong value = 0;
            for (int i = 0; i < size; i++)
            {
                int shift = 8 * (littleEndian ? i : size - 1 - i);
                value |= (ulong)src[at + i] << shift;
            }
            return value;
        }

        /// <summary>
        /// The 12-byte metadata section, big-endian: hex file version (2 bytes: the architecture
        /// code), silicon ID (4), silicon revision (1), debug enable (1), reserved (4).
        /// </summary>
        public class TelteTiaHexMetaData
        {
            private readonly ushort m_version;
            private readonly byte m_debugEnable;
            private readonly uint m_reserved;

            public TelteTiaHexMetaData(ushort hexFileVersion, uint siliconId, byte siliconRev, byte debugEnable, uint reserved)
            {
                m_version = hexFileVersion;
                SiliconID = siliconId;
                SiliconRev = siliconRev;
                m_debugEnable = debugEnable;
                m_reserved = reserved;
            }

            public TelteTiaHexMetaData(byte[] data)
                : this((ushort)Get(data, 0, 2, false), (uint)Get(data, 2, 4, false), data[6], data[7], (uint)Get(data, 8, 4, false))
            {
            }

            public uint SiliconID { get; private set; }
            public byte SiliconRev { get; private set; }

            public IList<byte> Data
            {
                get
                {
                    List<byte> data = new List<byte>();
                    Put(data, m_version, 2, false);
                    Put(data, SiliconID, 4, false);
                    data.Add(SiliconRev);
                    data.Add(m_debugEnable);
                    Put(data, m_reserved, 4, false);
                    return data;
                }
            }
        }

        /// <summary>
        /// The bootloader's settings, which the hex tool writes at the end of the bootloader's
        /// metadata row, the last row of flash: so they are the last bytes of the program section.
        /// Layout: version (2), checksum type (1), application images (1), flags (1: bit 0 legacy
        /// ECC, bit 1 copier, bit 2 launcher). Multi-byte values are little-endian unless the
        /// target is big-endian.
        /// </summary>
        public static class BootloaderMetaData
        {
            private const int BTLDR_DATA_SIZE = 5;

            public static byte[] LayoutBtldrData(bool littleEndian, ushort version, byte checksumType, byte appImages,
                bool legacyEcc, bool copier, bool launcher)
            {
                List<byte> data = new List<byte>();
                Put(data, version, 2, littleEndian);
                data.Add(checksumType);
                data.Add(appImages);
                data.Add((byte)((legacyEcc ? 1 : 0) | (copier ? 2 : 0) | (launcher ? 4 : 0)));
                return data.ToArray();
            }

            /// <summary>Reads back what LayoutBtldrData laid out; a program shorter than that gives zeros.</summary>
            public static void ExtractBtldrData(TelteTiaHexFile hexFile, bool littleEndian, out ushort version, out byte appImages,
                out byte checksumType, out bool ecc, out bool copier, out bool launcher)
            {
                byte[] program = hexFile.GetSection(0);
                byte[] data = new byte[BTLDR_DATA_SIZE];
                if (program.Length >= BTLDR_DATA_SIZE)
                {
                    Array.Copy(program, program.Length - BTLDR_DATA_SIZE, data, 0, BTLDR_DATA_SIZE);
                }
                version = (ushort)Get(data, 0, 2, littleEndian);
                checksumType = data[2];
                appImages = data[3];
                ecc = (data[4] & 1) != 0;
                copier = (data[4] & 2) != 0;
                launcher = (data[4] & 4) != 0;
            }

            /// <summary>
            /// The version metadata of a bootloadable application: bootloader version (2),
            /// application ID (2), application version (2), custom ID (4), copier flag (1) and the
            /// size left out of the checksum (4).
            /// </summary>
            public static byte[] LayoutBootloadableVersionMetadata(bool littleEndian, ushort btldrVersion, ushort appId,
                ushort appVersion, uint customId, bool copierEnabled, uint checksumExcludeSize)
            {
                List<byte> data = new List<byte>();
                Put(data, btldrVersion, 2, littleEndian);
                Put(data, appId, 2, littleEndian);
                Put(data, appVersion, 2, littleEndian);
                Put(data, customId, 4, littleEndian);
                data.Add(copierEnabled ? (byte)1 : (byte)0);
                Put(data, checksumExcludeSize, 4, littleEndian);
                return data.ToArray();
            }
        }
    }
}
