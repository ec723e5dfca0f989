/*
 * Finds the map file in the output directory of the project's last build context and reads its
 * lines, reporting a missing file or any exception as a CyErr instead of throwing. Parse skips
 * everything before the memory-map heading. A section name that stands alone on one line is
 * carried over to the next line, which holds that section's address and size. Each nonzero input
 * section is sorted by its name prefix into the flash list, the SRAM list or both, keyed by object
 * file name, and the totals grow as it goes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;

namespace NorleNo.Device.FitLib.DesignWideResources.Resources
{
    /// <summary>
    /// Flash and SRAM use of the last build of a project, read from the linker's map file: per
    /// object file, the input sections and their sizes. Code and constants (.text, .rodata) and
    /// initialized data (.data) count as flash; .data and .bss count as SRAM.
    /// </summary>
    public class CyMemoryUsageData
    {
        private const string UNKNOWN_FILE = "<Unknown>";

        // " .text.main    0x00000120       0x24 obj/main.o" (the name may be on the line before)
        private static readonly Regex SectionLine = new Regex(
            @"^\s(?<sect>\.[\w.$]+)?\s+0x(?<addr>[0-9a-fA-F]+)\s+0x(?<size>[0-9a-fA-F]+)\s+(?<file>\S.*)$", RegexOptions.Compiled);
        /// <summary>
        /// Long section names sit alone on their own line. This is checked before SectionLine so
        /// that the name is kept for the line that follows.
        /// </summary>
        private static readonly Regex LoneSectionName = new Regex(@"^\s(?<sect>\.[\w.$]+)\s*$", RegexOptions.Compiled);

        public readonly IDictionary<string, IList<KeyValuePair<string, uint>>> FlashUsage = new SortedDictionary<string, IList<KeyValuePair<string, uint>>>();
        public readonly IDictionary<string, IList<KeyValuePair<string, uint>>> SramUsage = new SortedDictionary<string, IList<KeyValuePair<string, uint>>>();

        public long TotalFlashUsed { get; private set; }
        public long TotalSramUsed { get; private set; }

        /// <summary>Reads the map file of the project's last build.</summary>
        public static CyRsltOrErr<CyMemoryUsageData> CollectUsageData(CyPrjMgmtProjectPrivoNoExe project)
        {
            try
            {
                var tc = CyToolchainMgr.GetAppPlugin().GetToolchain(project.GetCurrentToolchain().Guid);
                var outDir = tc.GetExpandedOutputDir(project, project.GetBuildContexts().Last(), string.Empty);
                // Only the first .map file that GetFiles returns is read.
                var mapFile = Directory.Exists(outDir) ? Directory.GetFiles(outDir, "*.map").FirstOrDefault() : null;
                if (mapFile == null)
                {
                    return new CyRsltOrErr<CyMemoryUsageData>(new CyErr("No map file in '{0}'. Build the project first.", outDir));
                }
                return new CyRsltOrErr<CyMemoryUsageData>(Parse(File.ReadAllLines(mapFile)));
            }
            catch (Exception ex)
            {
                // This also catches an OverflowException from Parse when a size has more than
                // eight hex digits.
                return new CyRsltOrErr<CyMemoryUsageData>(new CyErr(ex, "Unable to read the memory usage: {0}", ex.Message));
            }
        }

        /// <summary>Reads the "Linker script and memory map" part of a GNU linker map.</summary>
        public static CyMemoryUsageData Parse(IEnumerable<string> lines)
        {
            var data = new CyMemoryUsageData();
            bool inMap = false;
            string pendingSection = null;
            foreach (var line in lines)
            {
                if (!inMap)
                {
                    // The heading line itself is consumed, so the parsing of entries starts on the
                    // line after it.
                    inMap = line.StartsWith("Linker script and memory map", StringComparison.Ordinal);
                    continue;
                }
                var lone = LoneSectionName.Match(line);
                if (lone.Success)
                {
                    pendingSection = lone.Groups["sect"].Value;
                    continue;
                }
                var m = SectionLine.Match(line);
                if (!m.Success)
                {
                    // Other lines, such as symbol lines with a single hex number, clear the
                    // pending name so that it can't attach to a later, unrelated entry.
                    pendingSection = null;
                    continue;
                }
                // Example: " .text.main" on one line, then "    0x00000120  0x24 obj/main.o" on
                // the next. This gives section .text.main with size 36, counted as flash for
                // main.o.
                var section = m.Groups["sect"].Success ? m.Groups["sect"].Value : pendingSection;
                pendingSection = null;
                uint size = uint.Parse(m.Groups["size"].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                if (section == null || size == 0)
                {
                    continue;
                }
                var file = m.Groups["file"].Value.Trim();
                // Output-section lines end in "load address 0x…" rather than a file. Skipping them
                // keeps their sizes from being counted a second time.
                if (file.StartsWith("load address", StringComparison.Ordinal))
                {
                    continue;
                }
                // .data is counted in both lists because its initial values are stored in flash
                // and copied into SRAM.
                bool flash = IsKind(section, ".text") || IsKind(section, ".rodata") || IsKind(section, ".data");
                bool sram = IsKind(section, ".data") || IsKind(section, ".bss");
                if (flash)
                {
                    data.Add(data.FlashUsage, file, section, size);
                    data.TotalFlashUsed += size;
                }
                if (sram)
                {
                    data.Add(data.SramUsage, file, section, size);
                    data.TotalSramUsed += size;
                }
            }
            return data;
        }

        private static bool IsKind(string section, string kind)
        {
            // The dot is required, so ".text.main" matches ".text" but ".textual" does not.
            return section == kind || section.StartsWith(kind + ".", StringComparison.Ordinal);
        }

        private void Add(IDictionary<string, IList<KeyValuePair<string, uint>>> usage, string file, string section, uint size)
        {
            // Only the file name is kept, so objects with the same name in different directories
            // share one entry.
            var key = string.IsNullOrEmpty(file) ? UNKNOWN_FILE : Path.GetFileName(file);
            IList<KeyValuePair<string, uint>> list;
            // A file's list is created with its first section. Sections keep the order they have
            // in the map, and repeated names are kept as separate entries.
            if (!usage.TryGetValue(key, out list))
            {
                list = new List<KeyValuePair<string, uint>>();
                usage[key] = list;
            }
            list.Add(new KeyValuePair<string, uint>(section, size));
        }
    }
}
