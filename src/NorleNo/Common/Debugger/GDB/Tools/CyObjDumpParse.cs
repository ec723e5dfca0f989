/*
 * Runs external tools on a target file as child processes and parses their text output line by
 * line. CyObjDumpParser reads a disassembly listing. It first finds the file-format line to set
 * endianness, then turns instruction, symbol and source lines into CyDisassembly entries, holding
 * source lines until the next instruction's address is known. CyReadElfParser builds its switches
 * from requested data flags and streams output through a state machine: section table, symbol
 * table, then the line-number dump. There it replays the line program registers to collect
 * per-file (address, line) pairs. CyElfSectionData holds one parsed section row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.GDB.Tools
{
    public class CyObjDumpParser
    {
        #region Public Properties

        public CyDataEncoding Endian { get { return m_endian; } }
        public CyDisassembly DisassemblyInfo { get { return m_disassembly; } }

        #endregion

        /// <summary>
        /// Returns 0 on success and UInt32.MaxValue if the tool cannot start, reading fails, or the
        /// exit code is non-zero. Parser state is rebuilt on each call, but Endian keeps its
        /// previous value if no file-format line is seen.
        /// </summary>
        public uint RunObjDump(string exePath, string targetPath)
        {
            uint retCode;
            try
            {
                m_parsedEndian = false;
                m_pendingSrc = new List<string>();
                m_disassembly = new CyDisassembly();

                using (var p = new Process())
                {
                    p.StartInfo.FileName = exePath;

                    // The target path is quoted so paths with spaces stay one argument. The -S
                    // output is expected to interleave source text with instruction lines, which
                    // ParseAssembly relies on.
                    p.StartInfo.Arguments = " -S \"" + targetPath + "\"";

                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.Start();

                    StreamReader sout = p.StandardOutput;
                    string line;
                    // All of stdout is read before WaitForExit, so a full pipe cannot block the
                    // child while the parent waits.
                    while ((line = sout.ReadLine()) != null)
                    {
                        AddLine(line);
                    }

                    sout.Close();

                    p.WaitForExit();

                    retCode = (uint)p.ExitCode;

                }
            }
            catch (Win32Exception)
            {
                return UInt32.MaxValue;
            }
            catch (IOException)
            {
                return UInt32.MaxValue;
            }

            if (retCode != 0)
            {
                retCode = UInt32.MaxValue;
            }

            return retCode;
        }

        /// <summary>
        /// Until the format line is found, each line only goes to ParseEndian and is otherwise
        /// dropped. The format line itself is never parsed as assembly.
        /// </summary>
        private void AddLine(string input)
        {
            if (!m_parsedEndian)
            {
                ParseEndian(input);
            }
            else
            {
                ParseAssembly(input);
            }
        }

        private void ParseEndian(string input)
        {
            Match match = m_endianMatcher.Match(input);
            if (match.Success)
            {
                // Any "big" in the line selects big-endian; all other formats are little-endian.
                // For example, "elf32-bigarm" gives BE and "elf32-littlearm" gives LE.
                m_endian = input.Contains("big") ? CyDataEncoding.BE : CyDataEncoding.LE;
                m_parsedEndian = true;
            }
        }

        private void ParseAssembly(string input)
        {
            // Instruction lines are tried first. For "  8000:\t4b04 \tldr r3, [pc, #16]" the
            // address is 0x8000, the bytes are "4b04" and insn becomes "ldr r3, [pc, #10]".
            if (m_assemblyMatcher.Match(input) is Match match && match.Success)
            {
                // Spaces are removed so byte groups like "4b 04" become one hex run before
                // decoding.
                byte[] byteStr = Encoding.ASCII.GetBytes(match.Groups["bytes"].Value.Replace(" ", string.Empty));
                ZalroVioUtil.FromHex(byteStr, out var bytes);

                ulong pc = Convert.ToUInt64(match.Groups["addr"].Value, 16);
                string insn = ConvertConstantsToHex(match.Groups["insn"].Value);
                // Every buffered non-instruction, non-symbol line, blanks included, is attached in
                // order to this instruction's address ahead of the instruction itself. Lines after
                // the last instruction are never added.
                foreach (var src in m_pendingSrc)
                {
                    m_disassembly.AddDisassemblyData(new CyDisassemblySource(pc, src));
                }
                m_pendingSrc.Clear();
                m_disassembly.AddDisassemblyData(new CyDisassemblyAssembly(pc, bytes, insn));
            }
            else
            {
                // A symbol line such as "00008000 <main>:" gives address 0x8000 and the name
                // "main". It does not flush pending source lines.
                if ((match = m_symbolMatcher.Match(input)).Success)
                {
                    ulong addr = UInt64.Parse(match.Groups["addr"].Value, NumberStyles.HexNumber, null);
                    m_disassembly.AddDisassemblyData(new CyDisassemblySymbol(addr, match.Groups["symbol"].Value));
                }
                else
                {
                    m_pendingSrc.Add(input);
                }
            }
        }

        /// <summary>
        /// Rewrites each decimal immediate after '#' in lowercase hex, so "#255" becomes "#ff" and
        /// "#8" stays "#8". All other characters are copied unchanged.
        /// </summary>
        private static string ConvertConstantsToHex(string input)
        {
            int i;
            int j = 0;
            StringBuilder builder = new StringBuilder(input.Length);

            while (j < input.Length)
            {
                if ('#' == input[j])
                {
                    i = 0;
                    builder.Append(input[j]);
                    // The pre-increment steps past '#'. The first non-digit ends the loop and is
                    // copied by the next outer pass.
                    while (++j < input.Length && Char.IsDigit(input[j]))
                    {
                        i = i * 10 + (input[j] - '0');
                    }
                    builder.Append(i.ToString("x"));
                }
                else
                {
                    builder.Append(input[j++]);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// The address patterns accept only lowercase hex digits. The assembly pattern needs
        /// "addr:" followed by a tab, then bytes and the instruction split by a space plus more
        /// whitespace.
        /// </summary>
        private readonly Regex m_endianMatcher = new Regex(":\\s*file format (?<format>.+)", RegexOptions.Compiled),
            m_symbolMatcher = new Regex(@"^(?<addr>([a-f]|[0-9])+)\s<(?<symbol>\S+)>", RegexOptions.Compiled),
            m_assemblyMatcher = new Regex(@"\s?(?<addr>([a-f]|[0-9])+):\t(?<bytes>.+) \s+(?<insn>.+)", RegexOptions.Compiled);

        private bool m_parsedEndian;
        private CyDisassembly m_disassembly;
        /// <summary>
        /// Source lines waiting for the next instruction address.
        /// </summary>
        private List<string> m_pendingSrc;

        private CyDataEncoding m_endian;
    }

    /// <summary>
    /// One row of the section table, with address, file offset and size parsed from hex.
    /// </summary>
    [DebuggerDisplay("{Name}")]
    public class CyElfSectionData
    {
        public readonly string Name, Type;
        public readonly ulong Addr, Offset, Size;

        public CyElfSectionData(string name, string type, ulong addr, ulong offset, ulong size)
        {
            Name = name; Type = type; Addr = addr; Offset = offset; Size = size;
        }
    }

    /// <summary>
    /// Starts in SECTION_TABLE even when sections were not requested; section rows simply never
    /// match then. A "Symbol table" line moves it to SYMBOL_TABLE, and "section .debug_line" moves
    /// it to UNKNOWN. From UNKNOWN, table headers and opcode lines select the directory, file-name
    /// or opcode states.
    /// </summary>
    public class CyReadElfParser
    {
        private static readonly Regex DIRECTORY_TABLE =
            new Regex(@"^\s*The Directory Table", RegexOptions.Compiled);

        private static readonly Regex FILE_TABLE =
            new Regex(@"^\s*The File Name Table", RegexOptions.Compiled);

        /// <summary>
        /// The section pattern expects one-space-separated hex columns after "] name type". For
        /// example, "[ 1] .text PROGBITS 00008000 008000 000100" gives address 0x8000, offset
        /// 0x8000 and size 0x100. The symbol pattern reads a hex address but a decimal size.
        /// </summary>
        private static readonly Regex m_sectabMatcher =
            new Regex(@"\]\s(?<name>\S+)\s+(?<type>\w+)\s+(?<addr>([a-f]|[0-9])+)\s(?<off>([a-f]|[0-9])+)\s(?<size>([a-f]|[0-9])+)", RegexOptions.Compiled),
            m_symtabMatcher =
            new Regex(@"(?<addr>([a-f]|[0-9])+)\s+(?<size>[0-9]+)\s+(?<type>\w+)\s+(?<bind>\w+)\s+\w+\s+\w+\s(?<name>.*)", RegexOptions.Compiled),
            m_dictItemMatcher =
            new Regex(@"^\s*(?:[0-9]+\t)?(?<name>\S.*)$", RegexOptions.Compiled),
            m_fileItemMatcher =
            new Regex(@"\s?(?<entry>[0-9]+)\t(?<dir>[0-9]+)\t(?<time>[0-9]+)\t(?<size>[0-9]+)\t(?<name>.+)", RegexOptions.Compiled),
            m_splOpcodeMatcher =
            new Regex(@"Special opcode \d+: advance Address by [0-9a-f]+ to 0x(?<addr>([a-f]|[0-9])+)(?<op>\[\d+\])? and Line by -?[0-9]+ to (?<line>[0-9]+)", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant),
            m_extOpcodeAddrMatcher =
            new Regex(@"Extended opcode \d+: set Address to 0x(?<addr>([a-f0-9])+)", RegexOptions.Compiled),
            m_extOpcodeLineMatcher =
            new Regex(@" Advance Line by -?[0-9]+ to (?<line>[0-9]+)", RegexOptions.Compiled),
            m_extOpcodeFileMatcher =
            new Regex(@" Set File Name to entry (?<file>[0-9]+)", RegexOptions.Compiled);

        private const string SYMBOL_TABLE_SECTION = "Symbol table";
        private const string DEBUG_LINE_SECTION = "section .debug_line";
        private const string LINE_ENTRY = "Line Number Statements";

        private CyReadElfState m_state;

        private CyVector<string> m_files, m_directories;
        /// <summary>
        /// Maps each file path to its (address, line) rows in the order they were produced.
        /// </summary>
        private CyDictionary<string, List<CyPair<ulong, int>>> m_table;
        private CyVector<CyElfSectionData> m_sections;
        private CyVector<ZalroVioSymbolData> m_symbols;

        /// <summary>
        /// Line program registers. Line starts at 1, as LnpReset also sets it.
        /// </summary>
        private uint m_lnpLine = 1, m_lnpAddress, m_lnpOpIndex, m_lnpFile, m_lnpColumn;
        private bool m_lnpIsStmt;
        private uint m_lnpDiscriminator;

        public CyReadElfParser()
        {
            m_files = new CyVector<string>();
            m_table = new CyDictionary<string, List<CyPair<ulong, int>>>();
            m_symbols = new CyVector<ZalroVioSymbolData>();
            m_sections = new CyVector<CyElfSectionData>();
        }

        /// <summary>
        /// Builds a new dictionary on each read and omits files that got no rows.
        /// </summary>
        public CyDictionary<string, CyPair<ulong, int>[]> FileLineInfo
        {
            get
            {
                CyDictionary<string, CyPair<ulong, int>[]> lineData = new CyDictionary<string, CyPair<ulong, int>[]>();
                foreach (KeyValuePair<string, List<CyPair<ulong, int>>> fileData in m_table)
                {
                    if (fileData.Value.Count > 0)
                    {
                        lineData.Add(fileData.Key, fileData.Value.ToArray());
                    }
                }

                return lineData;
            }
        }

        public ZalroVioSymbolData[] Symbols
        {
            get { return m_symbols.ToArray(); }
        }

        public CyElfSectionData[] Sections
        {
            get { return m_sections.ToArray(); }
        }

        /// <summary>
        /// Clears earlier results, then runs the tool. With both flags, the arguments are " -S -s
        /// --debug-dump=line -W \"path\"". The directory list is not cleared here but is rebuilt at
        /// each directory table.
        /// </summary>
        public CyErr RunReadElf(string exePath, string targetPath, CyReadElfDatas acquireData)
        {
            CyErr result;
            m_files.Clear();
            m_table.Clear();
            m_symbols.Clear();
            m_sections.Clear();

            result = CyErr.Ok;

            m_state = CyReadElfState.SECTION_TABLE;

            try
            {
                using (var p = new Process())
                {
                    p.StartInfo.FileName = exePath;

                    p.StartInfo.Arguments = string.Empty;
                    if ((acquireData & CyReadElfDatas.SECTIONS) > 0)
                    {
                        p.StartInfo.Arguments += " -S";
                    }
                    if ((acquireData & CyReadElfDatas.DEBUG_DATA) > 0)
                    {
                        p.StartInfo.Arguments += " -s --debug-dump=line";
                    }
                    p.StartInfo.Arguments += " -W \"" + targetPath + "\"";

                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.RedirectStandardError = true;

                    // Stderr chunks are appended without separators so they can be returned as the
                    // error text.
                    var stdErrSb = new StringBuilder();
                    p.ErrorDataReceived += (sender, e) =>
                    {
                        stdErrSb.Append(e.Data);
                    };

                    p.OutputDataReceived += (sender, e) =>
                    {
                        // A null Data marks the end of the stream and is skipped.
                        if (e.Data != null)
                        {
                            AddLine(e.Data);
                        }
                    };

                    p.Start();

                    p.BeginOutputReadLine();
                    p.BeginErrorReadLine();

                    // The parameterless WaitForExit also waits for the asynchronous output
                    // handlers to finish, so all lines are parsed before the exit code is checked.
                    p.WaitForExit();

                    if (p.ExitCode != 0)
                    {
                        // A non-zero exit keeps whatever was parsed and reports the exit code with
                        // the stderr text. Only an exception clears the collections.
                        result = new CyErr(p.ExitCode, false, stdErrSb.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                result = new CyErr(ex);
                m_files.Clear();
                m_table.Clear();
                m_symbols.Clear();
                m_sections.Clear();
            }

            return result;
        }

        private void AddLine(string input)
        {
            switch (m_state)
            {
                case CyReadElfState.SECTION_TABLE:
                    ParseSectionTable(input);
                    break;
                case CyReadElfState.SYMBOL_TABLE:
                    ParseSymbolTable(input);
                    break;
                case CyReadElfState.UNKNOWN:
                    ParseUnknownState(input);
                    break;
                case CyReadElfState.DIRECTORY_TABLE:
                    ParseDirectoryTable(input);
                    break;
                case CyReadElfState.FILE_NAME_TABLE:
                    ParseFileNameTable(input);
                    break;
                case CyReadElfState.EXTENDED_OPCODE:
                    ParseExtendedOpcode(input);
                    break;
            }
        }

        private void ParseSectionTable(string input)
        {
            Match match;
            if ((match = m_sectabMatcher.Match(input)).Success)
            {
                string name = match.Groups["name"].Value,
                    type = match.Groups["type"].Value;

                ulong addr = UInt64.Parse(match.Groups["addr"].Value, NumberStyles.HexNumber),
                    offset = UInt64.Parse(match.Groups["off"].Value, NumberStyles.HexNumber),
                    size = UInt64.Parse(match.Groups["size"].Value, NumberStyles.HexNumber);

                var sectionData = new CyElfSectionData(name, type, addr, offset, size);
                m_sections.Add(sectionData);
            }
            else
            {
                // Only a non-row line containing "Symbol table" switches the state, so section
                // rows keep being collected until then.
                if (input.Contains(SYMBOL_TABLE_SECTION))
                {
                    m_state = CyReadElfState.SYMBOL_TABLE;
                }
            }
        }

        private void ParseSymbolTable(string input)
        {
            Match match;
            if ((match = m_symtabMatcher.Match(input)).Success)
            {
                string name = match.Groups["name"].Value,
                    type = match.Groups["type"].Value,
                    bind = match.Groups["bind"].Value;

                ulong addr = UInt64.Parse(match.Groups["addr"].Value, NumberStyles.HexNumber),
                    size = UInt64.Parse(match.Groups["size"].Value);

                ZalroVioSymbolData symbolData = new ZalroVioSymbolData(name, type, bind, addr, size);
                m_symbols.Add(symbolData);
            }
            else
            {
                // The line-number dump header ends the symbol table. Later lines are routed by
                // ParseUnknownState.
                if (input.Contains(DEBUG_LINE_SECTION))
                {
                    m_state = CyReadElfState.UNKNOWN;
                }
            }
        }

        /// <summary>
        /// A directory table header starts a new directory list and resets the registers. A file
        /// table header starts a new file list, so file numbers apply per line table. Any other
        /// line is tried as an opcode, and a match both applies it and enters EXTENDED_OPCODE.
        /// </summary>
        private void ParseUnknownState(string input)
        {
            if (DIRECTORY_TABLE.IsMatch(input))
            {
                m_directories = new CyVector<string>();
                m_state = CyReadElfState.DIRECTORY_TABLE;
                LnpReset();
            }
            else if (FILE_TABLE.IsMatch(input))
            {
                m_files = new CyVector<string>();
                m_state = CyReadElfState.FILE_NAME_TABLE;
            }
            else
            {
                bool matched = ParseExtendedOpcode(input);
                if (matched)
                {
                    m_state = CyReadElfState.EXTENDED_OPCODE;
                }
            }
        }

        private void ParseDirectoryTable(string input)
        {
            Match match;
            if ((match = m_dictItemMatcher.Match(input)).Success)
            {
                // An optional "index<TAB>" prefix is dropped, so only the directory name is kept.
                m_directories.Add(match.Groups["name"].Value);
            }
            else if (string.IsNullOrEmpty(input))
            {
                m_state = CyReadElfState.UNKNOWN;
            }
        }

        private void ParseFileNameTable(string input)
        {
            Match match;
            if ((match = m_fileItemMatcher.Match(input)).Success)
            {
                string name = match.Groups["name"].Value;

                // Directory 0 means no directory; others index the list from 1. For example,
                // "1\t1\t0\t0\tmain.c" with directories ["src"] gives "src/main.c".
                int idx = int.Parse(match.Groups["dir"].Value);
                string dir = (idx == 0 ? string.Empty : m_directories[idx - 1]);

                // A name with invalid path characters is stored as "" so later file numbers stay
                // aligned. LnpCopy then skips rows for it, and its table entry stays empty.
                if (HasInvalidFileCharacters(name + dir))
                {
                    name = "";
                }
                else if (idx != 0)
                {
                    name = dir + "/" + name;
                }

                m_files.Add(name);
                // A file named by several line tables shares one row list.
                if (!m_table.ContainsKey(name))
                {
                    m_table.Add(name, new List<CyPair<ulong, int>>());
                }
            }
            else if (input.Contains(LINE_ENTRY))
            {
                m_state = CyReadElfState.EXTENDED_OPCODE;
            }
        }

        /// <summary>
        /// Applies one line-program opcode line to the registers. Special opcodes and Copy append a
        /// row. End of Sequence resets the registers and returns to UNKNOWN, as does an empty line.
        /// Returns whether the last pattern tried matched, so the empty-line case returns false.
        /// </summary>
        private bool ParseExtendedOpcode(string input)
        {
            Match match;
            if ((match = m_splOpcodeMatcher.Match(input)).Success)
            {
                m_lnpAddress = UInt32.Parse(match.Groups["addr"].Value, NumberStyles.HexNumber);
                if (match.Groups["op"].Success)
                {
                    string opIndex = match.Groups["op"].Value;
                    // Strips the brackets, so "[2]" becomes op index 2.
                    opIndex = opIndex.Substring(1, opIndex.Length - 2);
                    m_lnpOpIndex = UInt32.Parse(opIndex);
                }
                m_lnpLine = UInt32.Parse(match.Groups["line"].Value);

                LnpCopy();
            }
            else if ((match = Regex.Match(input, @"Copy$")).Success)
            {
                LnpCopy();
            }
            else if ((match = Regex.Match(input, @" Advance PC by(?: fixed size amount| constant)? [0-9a-fA-F]+ to 0x([0-9a-fA-F]+)(\[\d+\])?")).Success)
            {
                m_lnpAddress = UInt32.Parse(match.Groups[1].Value, NumberStyles.HexNumber);
                if (match.Groups[2].Success)
                {
                    string opIndex = match.Groups[2].Value;
                    opIndex = opIndex.Substring(1, opIndex.Length - 2);
                    m_lnpOpIndex = UInt32.Parse(opIndex);
                }
            }
            else if ((match = m_extOpcodeLineMatcher.Match(input)).Success)
            {
                m_lnpLine = UInt32.Parse(match.Groups["line"].Value);
            }
            else if ((match = m_extOpcodeFileMatcher.Match(input)).Success)
            {
                m_lnpFile = UInt32.Parse(match.Groups["file"].Value);
            }
            else if ((match = Regex.Match(input, @" Set column to (?<col>[0-9]+)")).Success)
            {
                m_lnpColumn = UInt32.Parse(match.Groups["col"].Value);
            }
            else if ((match = Regex.Match(input, @" Set is_stmt to (?<is_stmt>\d)")).Success)
            {
                m_lnpIsStmt = (0 != UInt32.Parse(match.Groups["is_stmt"].Value));
            }
            else if ((match = Regex.Match(input, @" Set basic block$")).Success)
            {
            }
            else if ((match = Regex.Match(input, @" Set prologue_end to true$")).Success)
            {
            }
            else if ((match = Regex.Match(input, @" Set epilogue_begin to true$")).Success)
            {
            }
            else if ((match = Regex.Match(input, @" Set ISA to (?<isa>[0-9]+)")).Success)
            {
                m_lnpDiscriminator = UInt32.Parse(match.Groups["isa"].Value);
            }
            else if ((match = m_extOpcodeAddrMatcher.Match(input)).Success)
            {
                // Setting the address also resets the op index to 0, as LnpSetAddress does.
                LnpSetAddress(UInt32.Parse(match.Groups["addr"].Value, NumberStyles.HexNumber));
            }
            else if ((match = Regex.Match(input, @" set Discriminator to (?<d>[0-9]+)")).Success)
            {
                m_lnpDiscriminator = UInt32.Parse(match.Groups["d"].Value);
            }
            else if ((match = Regex.Match(input, @" End of Sequence$")).Success)
            {
                LnpEndSequence();
                m_state = CyReadElfState.UNKNOWN;
            }
            else if (input.Length == 0)
            {
                m_state = CyReadElfState.UNKNOWN;
            }

            return match.Success;
        }

        /// <summary>
        /// Resets the line number state machine registers to their initial values.
        /// </summary>
        private void LnpReset()
        {
            m_lnpAddress = 0;
            m_lnpOpIndex = 0;
            m_lnpFile = 0;
            m_lnpLine = 1;
            m_lnpColumn = 0;
            m_lnpIsStmt = false;
            m_lnpDiscriminator = 0;
        }

        private void LnpCopy()
        {
            // File numbers start at 1, and 0 is treated as 1. For example, file 2 reads
            // m_files[1]. An index past the list or an empty name adds no row.
            int fileIdx = (int)Math.Max(m_lnpFile, 1) - 1;
            if (fileIdx < m_files.Count)
            {
                string filename;
                if (!string.IsNullOrEmpty(filename = m_files[fileIdx]))
                {
                    // Every non-empty name in m_files was also added to m_table, so this lookup
                    // finds a list.
                    m_table[filename].Add(new CyPair<ulong, int>(
                        m_lnpAddress, (int)m_lnpLine));
                }
            }

            // The discriminator is cleared after each row, whether or not a row was added.
            m_lnpDiscriminator = 0;
        }

        private void LnpEndSequence()
        {
            LnpReset();
        }

        private void LnpSetAddress(uint address)
        {
            m_lnpAddress = address;
            m_lnpOpIndex = 0;
        }

        private static bool HasInvalidFileCharacters(string str)
        {
            // The platform's invalid path characters plus '?' form the set. Intersecting it with
            // the string leaves exactly the offending characters.
            var invalidChars = new HashSet<char>(Path.GetInvalidPathChars())
            {
                // Prevents: ArgumentException => "The file name, directory name, or volume label syntax is incorrect"
                '?'
            };
            invalidChars.IntersectWith(str);

            return invalidChars.Count > 0;
        }

        /// <summary>
        /// Parser states, advanced line by line by AddLine's handlers.
        /// </summary>
        private enum CyReadElfState
        {
            SECTION_TABLE,
            SYMBOL_TABLE,
            UNKNOWN,
            DIRECTORY_TABLE,
            FILE_NAME_TABLE,
            EXTENDED_OPCODE,
        }
    }
}
