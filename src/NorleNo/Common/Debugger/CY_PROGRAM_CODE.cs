/*
 * Holds a program's debug information, a disassembly listing plus a table of source lines and
 * addresses, and answers debugger queries that move between source lines, addresses and
 * instructions. The constructor turns the (address, line) pairs into two indexes: one keyed by
 * normalized file name and sorted by line, one keyed by address and sorted by line. Frontend file
 * names are matched to those keys first by exact key, then by bare file name, then by joining with
 * the search paths. Instruction lookups go through CyDisassembly, which keeps records both by kind
 * and in insertion order. The text listing either rebuilds source from files on disk for the
 * device selected in the application plugin, or replays that insertion order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// All indexes are built once in the constructor and only read afterwards; the disassembly is
    /// held by reference, so records added to it later still show up in instruction lookups.
    /// </summary>
    public class CyProgramCode
    {
        /// <summary>
        /// In source, each backend file name maps to pairs whose First is an address and whose
        /// Second is a line number; srcPaths is enumerated again on each use.
        /// </summary>
        public CyProgramCode(CyDisassembly disassembly, CyDictionary<string, CyPair<ulong, int>[]> source, IEnumerable<string> srcPaths, IEnumerable<ZalroVioSymbolData> symbols, CyDictionary<string, CyPair<ulong, ulong>> sections)
        {
            m_disassembly = disassembly;
            m_srcPaths = srcPaths;
            Symbols = symbols;
            Sections = sections;

            // Both maps must exist before any query, and GetEquivilantSourceFile depends on the
            // keys being normalized here.
            BuildSourceMap(source, out m_sourceMap, out m_addr2LineMap);
        }

        public IEnumerable<ZalroVioSymbolData> Symbols { get; private set; }

        /// <summary>
        /// Keys are addresses that start a source line; each list is sorted by line number and may
        /// hold lines from several files.
        /// </summary>
        public IDictionary<ulong, IList<CyBackendFileLine>> AddrToLineMap
        {
            get { return m_addr2LineMap; }
        }

        public CyDictionary<string, CyPair<ulong, ulong>> Sections { get; private set; }

        internal CyDisassembly Disassembly
        {
            get { return m_disassembly; }
        }

        public IEnumerable<string> GetSourceFiles()
        {
            // These are normalized names from GetSourceFileName (lowercased, uniform slashes), not
            // the names passed to the constructor.
            return m_sourceMap.Keys;
        }

        public CyRsltOrErr<CyBackendFileLine> GetNextBackendFileLine(string file, int lineNumber)
        {
            string filename = GetEquivilantSourceFile(file);
            IList<CyBackendFileLine> backendFileLines;
            // filename is null when no key matches, which leads to the no-debug-info error.
            if (filename != null && m_sourceMap.TryGetValue(filename, out backendFileLines))
            {
                foreach (CyBackendFileLine line in backendFileLines)
                {
                    if (line.LineNumber >= lineNumber)
                        return new CyRsltOrErr<CyBackendFileLine>(line);
                }
                return CyRsltOrErr<CyBackendFileLine>.GetError("No line {0} in {1}", lineNumber, file);
            }
            return CyRsltOrErr<CyBackendFileLine>.GetError("No debug info for file {0}", file);
        }

        /// <summary>
        /// Collects the instruction run for the first mapped line at or after line; address is used
        /// only when the file has no line data.
        /// </summary>
        public CyErr GetAssembly(string frontendFileName, int line, ulong address, out CyDisassemblyAssembly[] assembly)
        {
            IList<CyBackendFileLine> backendFileLines;

            string sourceFile = GetEquivilantSourceFile(frontendFileName);

            // Without line data for the file, fall back to the single instruction at address; line
            // then appears only in the error text.
            if (sourceFile == null || !m_sourceMap.TryGetValue(sourceFile, out backendFileLines))
            {
                CyDisassemblyAssembly disAssem = this[address];
                if(disAssem == null)
                { 
                    assembly = new CyDisassemblyAssembly[0];
                    return new CyErr(string.Format("Unable to locate assembly information for {0} {1}", frontendFileName, line));
                }
                assembly = new CyDisassemblyAssembly[] { disAssem };
                return CyErr.Ok;
            }

            List<CyDisassemblyAssembly> instrs = new List<CyDisassemblyAssembly>();
            foreach (CyBackendFileLine backEndFileLine in backendFileLines)
            {
                if (backEndFileLine.LineNumber >= line)
                {
                    ulong addr = backEndFileLine.Address;

                    // When the mapped address is not an instruction start, step forward one byte
                    // at a time, no further than the highest address mapped for this file; largest
                    // stays 0 when the address is valid, so the loop is skipped.
                    ulong largest = 0;
                    if (!m_disassembly.ContainsAddress(addr))
                    {
                        foreach (CyBackendFileLine item in backendFileLines)
                        {
                            if (item.Address > largest)
                                largest = item.Address;
                        }
                    }
                    while (!m_disassembly.ContainsAddress(addr) && addr <= largest)
                    {
                        addr += 1;
                    }
                    // Walk consecutive instructions by byte length and stop at an address that
                    // begins another source line, at a gap, or on a null lookup. Example: a 2-byte
                    // instruction at 0x100 and a 4-byte one at 0x102, with 0x106 mapped, give two
                    // instructions.
                    do
                    {
                        CyDisassemblyAssembly instr = m_disassembly.GetAssemblyInstr(addr);
                        if (instr == null)
                            break;
                        instrs.Add(instr);
                        addr += (ulong)instr.Bytes.Length;
                        if (m_addr2LineMap.ContainsKey(addr))
                            break;
                    } while (m_disassembly.ContainsAddress(addr));
                    // Only the first qualifying backend line is used.
                    break;
                }
            }
            assembly = instrs.ToArray();
            // An empty run, such as when the byte scan found no instruction, is reported as an
            // error with an empty array.
            if (assembly.Length <= 0)
                return new CyErr(string.Format("Unable to locate assembly information for {0} {1}", frontendFileName, line));
            return CyErr.Ok;
        }

        /// <summary>
        /// Exact start-address lookup; gives null for addresses inside an instruction or outside
        /// the listing.
        /// </summary>
        public CyDisassemblyAssembly this[ulong addr]
        {
            get { return m_disassembly.GetAssemblyInstr(addr); }
        }

        public bool ContainsAddress(ulong addr)
        {
            return m_disassembly.ContainsAddress(addr);
        }

        public CyErr GetAssembly(ulong addr, out CyDisassemblyAssembly assembly)
        {
            CyErr result = CyErr.Ok;
            assembly = m_disassembly.GetAssemblyInstr(addr);
            if (assembly == null)
                result = new CyErr("Unable to find address");
            return result;
        }

        /// <summary>
        /// Finds only addresses that start a mapped line; on failure file is null and line is 0.
        /// </summary>
        public CyErr GetSourceLoc(ulong addr, out string file, out int line)
        {
            CyErr result = CyErr.Ok;
            IList<CyBackendFileLine> lines;
            if (m_addr2LineMap.TryGetValue(addr, out lines))
            {
                // lines[0] has the smallest line number because BuildSourceMap sorts each address
                // list by line; the file name is the raw backend name, not the normalized key.
                file = lines[0].BackendFileName;
                line = lines[0].LineNumber;
            }
            else
            {
                file = null;
                line = 0;
                result = new CyErr(string.Format("Unable to find source for the provided address {0}", addr));
            }
            return result;
        }

        /// <summary>
        /// includeSource adds source text, includeCode adds raw instruction bytes, showLineNum
        /// prefixes source with line numbers and filerBlankLines drops blank source lines.
        /// </summary>
        public string GetDisassemblyText(bool includeSource, bool includeCode, bool showLineNum, bool filerBlankLines)
        {
            StringBuilder sb = new StringBuilder();

            // The PrivoNo 3 path rebuilds source text from the files on disk and the line map. Other
            // devices print the interleaved records in their stored order.
            ICyDcDevice device = GarneZaPlugin.GetAppPlugin().HardwareManager.SelectedDevice;
            // The device is read from the global plugin at call time, so the same object can
            // render differently after the selected device changes.
            if (device != null && CyDcUtils.IsPrivoNo3(device))
            {
                string projectDir = GarneZaPlugin.GetAppPlugin().ProjectData.ProjectDir;
                CyDictionary<string, string[]> fileLines = new CyDictionary<string, string[]>();
                // Only instructions are walked here, in insertion order; symbol records are not
                // printed on this path.
                foreach (CyDisassemblyAssembly assem in m_disassembly.Assembly)
                {
                    IList<CyBackendFileLine> backendFileLines;
                    if (includeSource && m_addr2LineMap.TryGetValue(assem.Address, out backendFileLines))
                    {
                        // no ends up as the highest mapped line below this instruction's lines, in
                        // the same file and at another address, or 0 if there is none.
                        int no = 0;
                        // Get the minimum and maximum line number for the same file (no multiple files)
                        string firstFileName = backendFileLines[0].BackendFileName;
                        int minNum = int.MaxValue;
                        int maxNum = int.MinValue;
                        foreach (CyBackendFileLine backendFileLine in backendFileLines)
                        {
                            if (backendFileLine.BackendFileName == firstFileName)
                            {
                                minNum = Math.Min(backendFileLine.LineNumber, minNum);
                                maxNum = Math.Max(backendFileLine.LineNumber, maxNum);
                                // We will not break out. We need to find the maximum here.
                            }
                        }
                        IList<CyBackendFileLine> prevBackendFileLines;
                        // The source map is keyed by normalized name, while fileLines is keyed by
                        // the raw backend name.
                        if (m_sourceMap.TryGetValue(GetSourceFileName(firstFileName), out prevBackendFileLines))
                        {
                            // The list is sorted by line, so the last assignment gives the nearest
                            // earlier line.
                            foreach (CyBackendFileLine prevLine in prevBackendFileLines)
                            {
                                if (prevLine.LineNumber < minNum && prevLine.Address != assem.Address)
                                    no = prevLine.LineNumber;
                            }
                        }
                        // Each file is read at most once per call; a file that can't be found is
                        // cached as an empty array, so its lines print nothing.
                        if (!fileLines.ContainsKey(firstFileName))
                        {
                            string path;
                            // Relative names are tried in the project directory, then in each
                            // source path in turn; if none exists, path keeps the last candidate
                            // and the check below fails.
                            if (CyPathUtil.IsCanonical(firstFileName))
                                path = firstFileName;
                            else
                            {
                                path = Path.Combine(projectDir, firstFileName);
                                if (!File.Exists(path))
                                {
                                    foreach (string s in m_srcPaths)
                                    {
                                        path = Path.Combine(s, firstFileName);
                                        if (File.Exists(path))
                                            break;
                                    }
                                }
                            }
                            fileLines.Add(firstFileName, File.Exists(path) ? File.ReadAllLines(path) : new string[] { });
                        }
                        minNum = Math.Min(no, minNum);
                        string[] lines = fileLines[firstFileName];
                        // Long ranges are cut to their ends. Example: range 0 to 30 prints 0 to 4,
                        // then "...", then 25 to 29, because AppendLines excludes its end.
                        if (maxNum - minNum > 10)
                        {
                            AppendLines(lines, sb, minNum, minNum + 5, showLineNum, filerBlankLines);
                            sb.AppendLine("...");
                            AppendLines(lines, sb, maxNum - 5, maxNum, showLineNum, filerBlankLines);
                        } else
                            AppendLines(lines, sb, minNum, maxNum, showLineNum, filerBlankLines);
                    }
                    if (includeCode)
                    {
                        // Same layout as CyDisassemblyAssembly.ToString(true): the byte column is
                        // padded as if four bytes long, plus a space, so a two-byte instruction
                        // gets five spaces before its text.
                        sb.Append(string.Format("0x{0:X8} ", assem.Address));
                        foreach (byte b in assem.Bytes)
                            sb.Append(b.ToString("X2"));
                        if (assem.Bytes.Length <= 4)
                            sb.Append(string.Empty.PadRight(((4 - assem.Bytes.Length) * 2) + 1, ' '));
                        else
                            sb.Append(' ');
                        sb.AppendLine(assem.Instr);
                    }
                    else
                        sb.AppendLine(string.Format("0x{0:X8} {1}", assem.Address, assem.Instr));
                }
            }
            else
            {
                List<CyDisassemblySource> sources = new List<CyDisassemblySource>();
                // Records are replayed in insertion order, so the listing follows whatever order
                // the producer added symbols, source and code.
                foreach (CyDisassemblyData data in m_disassembly.AllData)
                {
                    if (data is CyDisassemblyAssembly)
                    {
                        // In numbered mode, source records wait for the next instruction because
                        // their numbers come from that instruction's mapped line, which is 0 when
                        // the address has no mapping.
                        if (showLineNum)
                        {
                            string tmp;
                            int line;
                            GetSourceLoc(data.Address, out tmp, out line);
                            while (sources.Count > 0)
                            {
                                sb.AppendLine(string.Format("{0,4}: {1}", line - sources.Count + 1, sources[0].Line));
                                sources.RemoveAt(0);
                            }
                        }
                        sb.AppendLine((data as CyDisassemblyAssembly).ToString(includeCode));
                    }
                    else if (data is CyDisassemblySource && includeSource != false)
                    {
                        string temp = data.ToString();
                        // Only empty text counts as blank here; whitespace-only source is kept,
                        // unlike in AppendLines, which trims.
                        if (!filerBlankLines || temp.Length > 0)
                        {
                            if (showLineNum == true)
                                sources.Add(data as CyDisassemblySource);
                            else
                                sb.AppendLine(temp);
                        }
                    }
                    else if (data is CyDisassemblySymbol)
                    {
                        // A blank line separates each symbol header from what came before.
                        sb.AppendLine(Environment.NewLine + data.ToString());
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Copies lines[start] up to but not including lines[end], stopping early at the array's
        /// end; start and end are used directly as array indexes.
        /// </summary>
        private void AppendLines(string[] lines, StringBuilder sb, int start, int end, bool showLineNum, bool filerBlankLines)
        {
            for (int lineNo = start; lineNo < end && lineNo < lines.Length; lineNo++)
            {
                if (!filerBlankLines || lines[lineNo].Trim().Length > 0)
                {
                    if (showLineNum)
                        sb.Append(string.Format("{0,4}: ", lineNo));
                    sb.AppendLine(lines[lineNo]);
                }
            }
        }

        /// <summary>
        /// Maps a frontend path to a source-map key: exact key first, then a case-insensitive match
        /// on the bare file name, then, for keys starting with "..\", a match against each source
        /// path joined with the key. Gives null for null, empty or unmatched input.
        /// </summary>
        private string GetEquivilantSourceFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return null;
            if (m_sourceMap.ContainsKey(filePath))
                return filePath;

            string fileName;
            // Path.GetFileName can throw ArgumentException on invalid path characters; the whole
            // string is then compared instead.
            try
            {
                fileName = Path.GetFileName(filePath);
                if (string.IsNullOrEmpty(fileName))
                    fileName = filePath;
            }
            catch (System.ArgumentException)
            {
                fileName = filePath;
            }

            if (string.IsNullOrEmpty(fileName))
                return null;
            string normFilePath = ConsistantFileName(filePath);

            // Keys already went through ConsistantFileName in GetSourceFileName, so the returned
            // name has the same form as the dictionary keys. The first key with a matching file
            // name wins, so two same-named files in different folders resolve to whichever the
            // dictionary yields first.
            foreach (string file in GetSourceFiles().Select<string, string>(ConsistantFileName))
            {
                string fileToCompare;
                try
                {
                    fileToCompare = Path.GetFileName(file);
                    if (string.IsNullOrEmpty(fileToCompare))
                        fileToCompare = file;
                }
                catch (System.ArgumentException)
                {
                    fileToCompare = file;
                }

                // First, is the filename the same?
                if (string.Equals(fileName, fileToCompare, StringComparison.OrdinalIgnoreCase))
                    return file;
                // Then is the normalized same?
                if (file.StartsWith("..\\"))
                    foreach (string sourcePath in m_srcPaths)
                    {
                        // The joined path is normalized like the input, and relatives are removed,
                        // before an exact string comparison.
                        string combined = ConsistantFileName(Path.Combine(sourcePath, file));
                        combined = CyPathUtil.RemoveRelatives(combined);
                        if (normFilePath == combined)
                            return file;
                    }
            }
            return null;
        }

        /// <summary>
        /// Lowercases, makes slashes uniform and strips any run of leading "./" or ".\"; "../" is
        /// kept because the pattern needs a slash right after a single dot.
        /// </summary>
        private static string ConsistantFileName(string file)
        {
            string tmp = CyPathUtil.MakeSlashesUniform(file).ToLowerInvariant();
            return Regex.Replace(tmp, @"^(?:\.[\\/])+", "");
        }

        /// <summary>
        /// Entries with an empty name or no pairs are skipped; names that normalize to the same key
        /// share one list, while each record keeps its raw backend name.
        /// </summary>
        private static void BuildSourceMap(IEnumerable<KeyValuePair<string, CyPair<ulong, int>[]>> source, out IDictionary<string, IList<CyBackendFileLine>> sourceMap, out IDictionary<ulong, IList<CyBackendFileLine>> addressMap)
        {
            sourceMap = new Dictionary<string, IList<CyBackendFileLine>>();
            addressMap = new Dictionary<ulong, IList<CyBackendFileLine>>();

            foreach (KeyValuePair<string, CyPair<ulong, int>[]> kvp in source)
            {
                string backendFileName = kvp.Key;
                if (!string.IsNullOrEmpty(backendFileName) && kvp.Value.Length != 0)
                {
                    string key = GetSourceFileName(backendFileName);
                    IList<CyBackendFileLine> lines;
                    if (!sourceMap.TryGetValue(key, out lines))
                    {
                        lines = new List<CyBackendFileLine>();
                        sourceMap.Add(key, lines);
                    }
                    foreach (CyPair<ulong, int> pair in kvp.Value)
                    {
                        // pair.First is the address and pair.Second is the line number.
                        CyBackendFileLine backendFileLine = new CyBackendFileLine(backendFileName, pair.Second, pair.First);
                        lines.Add(backendFileLine);

                        IList<CyBackendFileLine> addrLines;
                        if (!addressMap.TryGetValue(backendFileLine.Address, out addrLines))
                        {
                            addrLines = new List<CyBackendFileLine>();
                            addressMap.Add(backendFileLine.Address, addrLines);
                        }

                        addrLines.Add(backendFileLine);
                    }
                }
            }

            // Sorting by line then address lets forward searches find the earliest line at or
            // after a target, at its lowest address.
            foreach (List<CyBackendFileLine> list in sourceMap.Values)
                list.Sort(delegate(CyBackendFileLine x, CyBackendFileLine y)
                {
                    if (x.LineNumber != y.LineNumber)
                        return x.LineNumber - y.LineNumber;

                    return x.Address.CompareTo(y.Address);
                });

            // Sorted by line only; List.Sort is not stable, so records with equal line numbers,
            // such as one line from two files, have no fixed order.
            foreach (List<CyBackendFileLine> backendFileLines in addressMap.Values)
                backendFileLines.Sort(delegate(CyBackendFileLine x, CyBackendFileLine y)
                {
                    return x.LineNumber - y.LineNumber;
                });
        }

        /// <summary>
        /// Example: "Main.c" becomes "./Main.c" and then "main.c". Rooted names and names starting
        /// with "." get no prefix, and an unrooted name starting with a slash gets only the dot.
        /// </summary>
        private static string GetSourceFileName(string backendFileName)
        {
            if (!CyPathUtil.IsRooted(backendFileName) && !backendFileName.StartsWith("."))
            {
                string prefix = string.Empty;
                prefix += '.';
                if (!backendFileName.StartsWith("/") && !backendFileName.StartsWith(@"\"))
                    prefix += '/';
                backendFileName = prefix + backendFileName;
            }            
            backendFileName = ConsistantFileName(backendFileName);
            return backendFileName;
        }

        private readonly CyDisassembly m_disassembly;
        /// <summary>
        /// Shared by address lookups and by the end-of-run check in GetAssembly.
        /// </summary>
        private readonly IDictionary<ulong, IList<CyBackendFileLine>> m_addr2LineMap;
        /// <summary>
        /// Directories searched in order for relative source names; also used to resolve "..\"
        /// keys.
        /// </summary>
        private readonly IEnumerable<string> m_srcPaths;
        /// <summary>
        /// Normalized file name to that file's mapped lines, sorted by line then address.
        /// </summary>
        private readonly IDictionary<string, IList<CyBackendFileLine>> m_sourceMap;
    }

    /// <summary>
    /// One line-table entry: the raw backend file name, a line number and the address of that
    /// line's code.
    /// </summary>
    public class CyBackendFileLine
    {
        public readonly string BackendFileName;
        public readonly int LineNumber;
        public readonly ulong Address;

        public CyBackendFileLine(string backendFileName, int lineNumber, ulong address)
        {
            this.BackendFileName = backendFileName;
            this.LineNumber = lineNumber;
            this.Address = address;
        }

        public override string ToString()
        {
            return string.Format("{0}:{1} - 0x{2:X8}", BackendFileName, LineNumber, Address);
        }
    }

    /// <summary>
    /// Base for listing records; Text holds the record's main string, which each subclass also
    /// exposes under its own field.
    /// </summary>
    public abstract class CyDisassemblyData
    {
        public readonly ulong Address;
        public readonly string Text;

        protected CyDisassemblyData(ulong address, string text)
        {
            Address = address;
            Text = text;
        }
    }

    public class CyDisassemblySource : CyDisassemblyData
    {
        public readonly string Line;

        public CyDisassemblySource(ulong address, string line)
            : base(address, line)
        {
            Line = line;
        }

        public override string ToString()
        {
            return Line;
        }
    }

    public class CyDisassemblySymbol : CyDisassemblyData
    {
        public readonly string Name;

        public CyDisassemblySymbol(ulong address, string name)
            : base(address, name)
        {
            Name = name;
        }

        /// <summary>
        /// Prints as a label, for example "0x00000100 &lt;main&gt;:".
        /// </summary>
        public override string ToString()
        {
            return String.Format("0x{0:X8} <{1}>:", Address, Name);
        }
    }

    /// <summary>
    /// Bytes.Length is the instruction size, used to step to the next instruction.
    /// </summary>
    public class CyDisassemblyAssembly : CyDisassemblyData
    {
        public readonly byte[] Bytes;
        public readonly string Instr;

        public CyDisassemblyAssembly(ulong address, byte[] bytes, string instr)
            : base(address, instr)
        {
            Instr = instr;
            Bytes = bytes;
        }

        public string ToString(bool includeCodeBytes)
        {
            StringBuilder sb = new StringBuilder();
            if (includeCodeBytes)
            {
                sb.Append(string.Format("0x{0:X8} ", Address));
                foreach (byte b in Bytes)
                    sb.Append(b.ToString("X2"));
                // Shorter instructions are padded to eight hex digits plus a space; longer ones
                // get a single space, which pushes the text right.
                if (Bytes.Length <= 4)
                    sb.Append(string.Empty.PadRight(((4 - Bytes.Length) * 2) + 1, ' '));
                else
                    sb.Append(' ');
                sb.Append(Instr);
            }
            else
                sb.Append(string.Format("0x{0:X8} {1}", Address, Instr));
            return sb.ToString();
        }

        public override string ToString()
        {
            return ToString(true);
        }
    }

    /// <summary>
    /// Keeps records both by kind and in one combined list in insertion order.
    /// </summary>
    public class CyDisassembly
    {
        public CyDisassembly()
        {
            m_assembly = new List<CyDisassemblyAssembly>();
            m_source = new List<CyDisassemblySource>();
            m_symbols = new List<CyDisassemblySymbol>();
            m_data = new List<CyDisassemblyData>();
        }

        /// <summary>
        /// Each record is also kept in m_data in the order it was added. The non-PrivoNo 3 listing
        /// relies on that order to interleave symbols, source and code.
        /// </summary>
        public void AddDisassemblyData(CyDisassemblyData data)
        {
            // Records of any other type are kept only in the combined list.
            if (data is CyDisassemblyAssembly)
                m_assembly.Add(data as CyDisassemblyAssembly);
            else if (data is CyDisassemblySource)
                m_source.Add(data as CyDisassemblySource);
            else if (data is CyDisassemblySymbol)
                m_symbols.Add(data as CyDisassemblySymbol);
            m_data.Add(data);
        }

        public IEnumerable<CyDisassemblyAssembly> Assembly
        {
            get { return m_assembly; }
        }

        public IEnumerable<CyDisassemblySource> Source
        {
            get { return m_source; }
        }

        public IEnumerable<CyDisassemblySymbol> Symbols
        {
            get { return m_symbols; }
        }

        public IEnumerable<CyDisassemblyData> AllData
        {
            get { return m_data; }
        }

        public bool ContainsAddress(ulong addr)
        {
            return null != GetAssemblyInstr(addr);
        }

        /// <summary>
        /// Linear scan that returns the first instruction with this exact start address, or null;
        /// ContainsAddress uses it too, so the byte-by-byte scan in CyProgramCode.GetAssembly
        /// repeats this scan at each step.
        /// </summary>
        public CyDisassemblyAssembly GetAssemblyInstr(ulong addr)
        {
            foreach(CyDisassemblyAssembly assembly in m_assembly)
                if (assembly.Address == addr)
                    return assembly;
            return null;
        }

        private List<CyDisassemblyAssembly> m_assembly;
        private List<CyDisassemblySource> m_source;
        private List<CyDisassemblySymbol> m_symbols;
        private List<CyDisassemblyData> m_data;
    }
}
