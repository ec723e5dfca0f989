using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.GDB.Tools
{
    /// <summary>
    /// Builds a minimal 32-bit ELF file laid out as: ELF header, one program header, all section
    /// headers, program bytes, then the section data in order.
    /// </summary>
    public class CyElfFileGenerator
    {
        /// <summary>
        /// 52, 40 and 32 are the fixed ELF32 sizes of the file header, a section header and a
        /// program header.
        /// </summary>
        private const int HEADER_SIZE = 52;
        private const int SECTION_HEADER_SIZE = 40;
        private const int PROGRAM_HEADER_SIZE = 32;
        /// <summary>
        /// Section 0 is the null section and section 1 is always .strtab, so every later section
        /// takes an index from 2.
        /// </summary>
        private const int STRING_TABLE_INDEX = 1;

        private const ushort ADDRESS_SIZE_32BIT = 2;
        private const uint ELF_FILE_VERSION = 1;

        private CyDataEncoding m_endian;

        private byte[] m_header;
        private byte[] m_programHeader;
        private List<byte[]> m_sectionHeaders;

        private byte[] m_program;
        private List<byte[]> m_sections;

        private string m_strTable;

        public CyElfFileGenerator()
        {
            m_header = null;
            m_strTable = string.Empty;

            m_sectionHeaders = new List<byte[]>();
            m_sections = new List<byte[]>();

            // default section header and data

            SetSectionData(new byte[0], string.Empty, 0, 0, 0, 0, 0, 0);
            // Type 3 is a string table; its data stays empty until WriteElfFile fills it from the
            // collected names.
            SetSectionData(new byte[0], ".strtab", 3, 0, 0, 0, 0, STRING_TABLE_INDEX);
        }

        /// <summary>
        /// SetHeader must be called before SetProgramData and SetSectionData, because SetData
        /// encodes with m_endian; the two default sections from the constructor are encoded again
        /// here.
        /// </summary>
        public void SetHeader(CyDataEncoding endian, ushort machine, uint flags, uint entry)
        {
            m_endian = endian;

            // the .strtab header from the constructor holds non-zero fields, so encode them again
            SetData(1u, m_sectionHeaders[STRING_TABLE_INDEX], 0);
            SetData(3u, m_sectionHeaders[STRING_TABLE_INDEX], 4);
            SetData((uint)STRING_TABLE_INDEX, m_sectionHeaders[STRING_TABLE_INDEX], 32);

            byte encoding = (byte) (m_endian == CyDataEncoding.LE ? 1 : 2);

            byte[] tmp =
                {
                    0x7f, 0x45, 0x4c, 0x46,     // magic number
                    0x01,                       // elf format
                    0x00,                       // endian placeholder
                    0x01,                       // ELF version
                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00    // reserved
                };

            // Byte 5 of the identification is EI_DATA: 1 means little-endian and 2 means
            // big-endian.
            tmp[5] = encoding;  //set endian (index 5)

            m_header = new byte[HEADER_SIZE];
            Array.Copy(tmp, m_header, tmp.Length);

            // file type
            SetData(2, m_header, 16);

            // machine
            SetData(machine, m_header, 18);

            // version
            SetData(ELF_FILE_VERSION, m_header, 20);

            // entry point
            SetData(entry, m_header, 24);

            // program header offset
            SetData((uint)HEADER_SIZE, m_header, 28);

            // section header offset
            SetData((uint)(HEADER_SIZE + PROGRAM_HEADER_SIZE), m_header, 32);

            // flags
            SetData(flags, m_header, 36);

            // elf header size
            SetData(HEADER_SIZE, m_header, 40);

            // program header size
            SetData(PROGRAM_HEADER_SIZE, m_header, 42);

            // program header count
            SetData(1, m_header, 44);

            // section header size
            SetData(SECTION_HEADER_SIZE, m_header, 46);

            // section header count (update later)
            SetData(0, m_header, 48);

            // index of string table
            SetData(1, m_header, 50);
        }

        /// <summary>
        /// The file offset at byte 4 is left at zero here and is filled in by WriteElfFile once the
        /// number of section headers is known.
        /// </summary>
        public void SetProgramData(byte[] data, uint addr)
        {
            m_programHeader = new byte[PROGRAM_HEADER_SIZE];

            const uint loadableSegment = 1;
            // readable, execuatble
            const uint flags = 5;

            // program header type
            SetData(loadableSegment, m_programHeader, 0);

            // virtual address
            SetData(addr, m_programHeader, 8);

            // physical address
            SetData(addr, m_programHeader, 12);

            // size of program in file
            SetData((uint)data.Length, m_programHeader, 16);

            // size of program in memory
            SetData((uint)data.Length, m_programHeader, 20);

            // r-x flags
            SetData(flags, m_programHeader, 24);

            // alignment
            SetData(0u, m_programHeader, 28);

            m_program = data;
        }

        /// <summary>
        /// The name offset is the current length of m_strTable, so names must be appended in the
        /// same order as the headers. For example, "" then ".strtab" gives offsets 0 and 1.
        /// </summary>
        public void SetSectionData(byte[] data, string name, uint type, uint flags, uint addr,
            uint link, uint info, uint addrAllign)
        {
            var sectionHeader = new byte[SECTION_HEADER_SIZE];

            // string table index
            SetData((uint)m_strTable.Length, sectionHeader, 0);

            // section type
            SetData(type, sectionHeader, 4);

            // flags
            SetData(flags, sectionHeader, 8);

            // addr
            SetData(addr, sectionHeader, 12);

            // length
            SetData((uint)data.Length, sectionHeader, 20);

            // link
            SetData(link, sectionHeader, 24);

            // info
            SetData(info, sectionHeader, 28);

            // addr alignment
            SetData(addrAllign, sectionHeader, 32);

            // entry size - set to 0 if not used
            SetData(0u, sectionHeader, 36);

            m_strTable += name + '\0';

            m_sectionHeaders.Add(sectionHeader);
            m_sections.Add(data);
        }

        /// <summary>
        /// Both SetHeader and SetProgramData must have been called first, or m_header or
        /// m_programHeader is null.
        /// </summary>
        public void WriteElfFile(string file)
        {
            // the string table is built after all sections have been set

            m_sections[STRING_TABLE_INDEX] = new byte[m_strTable.Length + 1];

            // set the new data size in the string table header
            SetData((uint) m_sections[STRING_TABLE_INDEX].Length,
                m_sectionHeaders[STRING_TABLE_INDEX], 20);

            for (int i = 0; i < m_strTable.Length; ++i)
            {
                m_sections[STRING_TABLE_INDEX][i] = (byte)m_strTable[i];
            }
            // This adds a second trailing NUL after the terminator already appended with the last
            // name, which is why the buffer is one byte longer than m_strTable.
            m_sections[STRING_TABLE_INDEX][m_strTable.Length] = 0;

            // section header count
            SetData((ushort)m_sectionHeaders.Count, m_header, 48);

            // section/program header data and program offset
            uint offset = (uint)(HEADER_SIZE + PROGRAM_HEADER_SIZE +
                (m_sectionHeaders.Count * SECTION_HEADER_SIZE));
            // Program data starts right after all the headers. For example, with 2 sections it
            // starts at 52 + 32 + 2*40 = 164.
            SetData(offset, m_programHeader, 4);

            offset += (uint) m_program.Length;

            // Section data follows the program bytes in list order, so each offset is the running
            // sum of the sizes before it.
            for (int i = 0; i < m_sectionHeaders.Count; ++i)
            {
                SetData(offset, m_sectionHeaders[i], 16);
                offset += (uint) m_sections[i].Length;
            }

            // write out data
            var stream = new FileStream(file, FileMode.Create, FileAccess.Write);
            var wr = new BinaryWriter(stream);

            wr.Write(m_header, 0, m_header.Length);
            wr.Write(m_programHeader, 0, m_programHeader.Length);

            foreach (byte[] sectionHeader in m_sectionHeaders)
            {
                wr.Write(sectionHeader, 0, sectionHeader.Length);
            }

            wr.Write(m_program, 0, m_program.Length);

            foreach (var section in m_sections)
            {
                wr.Write(section, 0, section.Length);
            }

            wr.Close();
            stream.Close();
        }

        private void SetData(uint value, byte[] data, int index)
        {
            var tmp = CyDataConverter.GetBytes(value, m_endian);
            Array.Copy(tmp, 0, data, index, tmp.Length);
        }

        private void SetData(ushort value, byte[] data, int index)
        {
            var tmp = CyDataConverter.GetBytes(value, m_endian);
            Array.Copy(tmp, 0, data, index, tmp.Length);
        }
    }
}
