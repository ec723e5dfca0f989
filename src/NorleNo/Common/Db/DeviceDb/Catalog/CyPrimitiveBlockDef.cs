/*
 * Describes primitive blocks and their terminals as immutable records filled once through
 * constructors. CyPrimitiveBlockDef gathers a block's names, PDL address names, terminals and
 * parameter triples. Its optional arguments default to a null WidthNames and to true for
 * GenerateMapper, GenerateCompDef and HasRequiredTerminal. CyPrimitiveTerminalDef carries one
 * terminal's direction, signal type, width and padding and connection flags.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    using System.Diagnostics;

    using PrimitiveNameMap = Dictionary<string, Tuple<string, string>>;
    using PrimitivePdlParame = Tuple<string, string, string>;
    

    [DebuggerDisplay("{Name}")]
    public class CyPrimitiveBlockDef
    {
        public readonly CyCompName Name;
        public readonly string Category;
        public readonly string PdscGroup;
        public readonly string DisplayName;
        public readonly string FFBType;
        public readonly IEnumerable<Tuple<string, string>> PdlAddressNames;
        public readonly string PdlEnable;
        public readonly string ApiPrefix;
        public readonly IEnumerable<CyPrimitiveTerminalDef> Terminals;
        public readonly IEnumerable<Tuple<string, string, string>> Params;
        public readonly IDictionary<string, string> WidthNames;
        public readonly bool GenerateMapper;
        public readonly bool GenerateCompDef;
        public readonly bool HasRequiredTerminal;

        public CyPrimitiveBlockDef(
            CyCompName name,
            string category,
            string pdscGroup,
            string displayName,
            IEnumerable<Tuple<string, string>> pdlAddressNames,
            string pdlEnable,
            string apiPrefix,
            IEnumerable<CyPrimitiveTerminalDef> terminals,
            string ffbType,
            IEnumerable<PrimitivePdlParame> parameters,
            IDictionary<string, string> widthNames = null,
            bool generateMapper = true,
            bool generateCompDef = true,
            bool hasRequiredTerminal = true)
        {
            Name = name;
            Category = category;
            PdscGroup = pdscGroup;
            DisplayName = displayName;
            PdlAddressNames = pdlAddressNames;
            PdlEnable = pdlEnable;
            ApiPrefix = apiPrefix;
            Terminals = terminals;
            FFBType = ffbType;
            // A null parameter list becomes an empty list, so Params can be enumerated without a
            // null check; WidthNames gets no such default and stays null when omitted.
            Params = parameters ?? new List<PrimitivePdlParame>();
            WidthNames = widthNames;
            GenerateMapper = generateMapper;
            GenerateCompDef = generateCompDef;
            HasRequiredTerminal = hasRequiredTerminal;
        }
    }

    /// <summary>
    /// Derives from MarshalByRefObject, so callers in another application domain get a proxy rather
    /// than a copy.
    /// </summary>
    public class CyPrimitiveTerminalDef : MarshalByRefObject
    {
        public readonly string Name;
        public readonly string PdlName;
        public readonly CyDirection Direction;
        public readonly CySignalType SignalType;
        public readonly uint Width;
        public readonly int MinPaddingWidth;
        public readonly bool IsPermutable;
        public readonly bool PerformAltIDMatch;
        public readonly bool AlwaysGenerateInst;
        public readonly bool NeverPad;
        public readonly bool MustConnect;
        public readonly string ClockFlags;

        public CyPrimitiveTerminalDef(string name, string pdlName, CyDirection direction, CySignalType type, uint width, int minPaddingWidth, bool isPermutable, bool performAltIDMatch, bool alwaysGenerateInst, bool neverPad, bool mustConnect, string clockFlags)
        {
            Name = name;
            Direction = direction;
            SignalType = type;
            Width = width;
            IsPermutable = isPermutable;
            PerformAltIDMatch = performAltIDMatch;
            MinPaddingWidth = minPaddingWidth;
            AlwaysGenerateInst = alwaysGenerateInst;
            PdlName = pdlName;
            NeverPad = neverPad;
            MustConnect = mustConnect;
            ClockFlags = clockFlags;
        }

        public override object InitializeLifetimeService()
        {
            // Returning a null lease makes a remoted instance live without expiry instead of being
            // released after the default lease time.
            return null;
        }
    }
}
