/*
 * Device catalog queries: top-level lists of architectures, dies, families, series and part
 * numbers, then lookups that narrow from one level to the next or read facts about one part
 * number. Every lookup returns a CyAutoErr and hands data back through out parameters. C# forces
 * each out argument to be assigned before a normal return, so a value arrives even on failure, and
 * the interface does not say what it holds then; check the CyAutoErr first. Most methods take a
 * part number as their key.
 */
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoPmDevCat
    {
        IEnumerable<string>     Architectures                                               { get; }
        IEnumerable<string>     BaseDies                                                    { get; }
        IEnumerable<string>     Families                                                    { get; }
        IEnumerable<string>     Series                                                      { get; }
        IEnumerable<string>     PartNumbers                                                 { get; }

        CyAutoErr               GetDiesForArchitecture(string archName, out IEnumerable<string> dies);
        CyAutoErr               GetSeriesForFamily(string familyName, out IEnumerable<string> series);
        CyAutoErr               GetPartNumbersForArchitecture(string archName, out IEnumerable<string> partNumbers);
        CyAutoErr               GetPartNumbersForDie(string dieName, out IEnumerable<string> partNumbers);
        CyAutoErr               GetPartNumbersForFamily(string familyName, out IEnumerable<string> partNumbers);
        CyAutoErr               GetPartNumbersForSeries(string seriesName, out IEnumerable<string> partNumbers);
        CyAutoErr               GetDefaultPartNumberForFamily(string familyName, out string partNumber);
        CyAutoErr               GetDefaultPartNumberForSeries(string seriesName, out string partNumber);
        /// <summary>
        /// Walks upward from one part to its family, series, architecture and die in a single call,
        /// the reverse direction of the GetPartNumbersFor... lookups.
        /// </summary>
        CyAutoErr               GetHierarcyForPart(string partNumber, out string family, out string series, out string arch, out string die);
        CyAutoErr               GetRscNamesForPartNumber(string partNumber, out IEnumerable<string> rscNames);
        /// <summary>
        /// Takes the resource name first and the part number second, the reverse of the
        /// GetRscValueAs... methods below; both are strings, so a swapped call still compiles.
        /// </summary>
        CyAutoErr               GetRscValueType(string rscName, string partNumber, out CyAutoPmRscValueType valueType);
        /// <summary>
        /// The five typed readers share one shape; GetRscValueType above is how a caller learns a
        /// resource's value type before choosing among them.
        /// </summary>
        CyAutoErr               GetRscValueAsBool(string partNumber, string rscName, out bool value);
        CyAutoErr               GetRscValueAsInt(string partNumber, string rscName, out int value);
        CyAutoErr               GetRscValueAsUInt(string partNumber, string rscName, out uint value);
        CyAutoErr               GetRscValueAsDouble(string partNumber, string rscName, out double value);
        CyAutoErr               GetRscValueAsString(string partNumber, string rscName, out string value);
        CyAutoErr               GetMatchingPartNumbers(CyAutoPmPartFilterDelegate filter, out IEnumerable<string> partNumbers);
        CyAutoErr               IsTargetDeviceCompatibleWithPart(string partNumber, string targetPartNumber, out bool compatible);
        CyAutoErr               GetSupportedToolchainNames(string partNumber, out IEnumerable<string> toolchainNames);
        /// <summary>
        /// Toolchains come back both as names and as IDs; ICyAutoPmPrjMgr.GetToolchainName and
        /// GetToolchainID map one form to the other.
        /// </summary>
        CyAutoErr               GetSupportedToolchainIDs(string partNumber, out IEnumerable<string> toolchainIDs);
        CyAutoErr               GetSupportedProcessor(string partNumber, out string processor);
        CyAutoErr               GetProcessorRevision(string partNumber, out string processorRevision);
        CyAutoErr               GetProcessorMpuSupport(string partNumber, out bool supported);
        CyAutoErr               GetProcessorFpuSupport(string partNumber, out bool supported);
        /// <summary>
        /// Each space method gives a start address and a byte size as uint; the last byte is start
        /// + size - 1, so start 0x1000 with size 0x400 ends at 0x13FF, and a sum past the uint
        /// range wraps in unchecked code.
        /// </summary>
        CyAutoErr               GetFlashSpace(string partNumber, out uint start, out uint size_in_bytes);
        CyAutoErr               GetSramSpace(string partNumber, out uint start, out uint size_in_bytes);
        CyAutoErr               GetEccSpace(string partNumber, out uint start, out uint size_in_bytes);
        CyAutoErr               GetNvlSpace(string partNumber, out uint start, out uint size_in_bytes);
        CyAutoErr               GetEepromSpace(string partNumber, out uint start, out uint size_in_bytes);
        CyAutoErr               GetFlashProtSpace(string partNumber, out uint start, out uint size_in_bytes);
        CyAutoErr               GetWoNvlSpace(string partNumber, out uint start, out uint size_in_bytes);
    }
}
