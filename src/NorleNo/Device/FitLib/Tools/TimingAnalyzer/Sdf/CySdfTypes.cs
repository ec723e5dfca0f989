/*
 * Holds parsed Standard Delay Format data in readonly fields. A file has a header and its cells
 * keyed by instance name, and each cell's timing specs are either delay lists or timing-check
 * lists. Delay entries are IOPATH (optionally COND or CONDELSE), PORT, INTERCONNECT or DEVICE
 * definitions, and min:typ:max values are CySdfTriple instances. Condition expressions form a tree
 * of literal, identifier, unary and binary nodes whose ToString prints fully parenthesized text.
 * The constructors check only a few inputs: a header, distinct cell instances, a convertible
 * TIMESCALE, a parsable timing-check type, and a triple with at least one value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer.Sdf
{
    public class CySdfFile
    {
        public readonly CySdfHeader Header;
        public readonly IDictionary<string, CySdfCell> Cells;

        public CySdfFile(CySdfHeader header, IList<CySdfCell> cells)
        {
            if (header == null)
                throw new ArgumentNullException("header");
            Header = header;

            var list = new List<CySdfCell>(cells);
            list.Sort((a, b) => a.Instance.CompareTo(b.Instance));

            // A duplicate Instance makes ToDictionary throw ArgumentException and a null one
            // throws ArgumentNullException, so every cell needs a distinct, non-null instance
            // name.
            Cells = cells.ToDictionary(c => c.Instance);
        }

        public override string ToString()
        {
            return Header.Design;
        }
    }

    public class CySdfHeader
    {
        public readonly string SdfVersion;
        public readonly string Design;
        public readonly string Date;
        public readonly string Vendor;
        public readonly string Program;
        public readonly string ProgramVersion;
        public readonly char Divider;
        public readonly CySdfTriple Voltage;
        public readonly string Process;
        public readonly CySdfTriple Temperature;
        /// <summary>
        /// Stored in picoseconds.
        /// </summary>
        public readonly int TimeScale;

        public CySdfHeader(
            string sdfVersion,
            string design,
            string date,
            string vendor,
            string program,
            string programVersion,
            string divider,
            CySdfTriple voltage,
            string process,
            CySdfTriple temperature,
            string timeScale)
        {
            SdfVersion = sdfVersion;
            Design = design;
            Date = date;
            Vendor = vendor;
            Program = program;
            ProgramVersion = programVersion;
            // Only the first character of the divider string is kept; an empty string throws.
            Divider = divider[0];
            Voltage = voltage;
            Process = process;
            Temperature = temperature;

            // Accepts an integer, an optional ".0", optional whitespace, then a lowercase unit.
            // Examples: "1ns" gives 1000, "10 ps" gives 10 and "1.0us" gives 1000000, while
            // "0.5ns", "100fs" and "1 NS" throw ArgumentException.
            var m = Regex.Match(timeScale, @"^(\d+)(?:\.0)?\s*(us|ns|ps)$");
            if (m.Success)
            {
                TimeScale = int.Parse(m.Groups[1].Value, NumberFormatInfo.InvariantInfo);
                switch (m.Groups[2].Value)
                {
                    case "us":
                        TimeScale *= 1000000;
                        break;
                    case "ns":
                        TimeScale *= 1000;
                        break;
                    case "ps":
                        break;
                }
            }
            else
                throw new ArgumentException("Unrecognized TIMESCALE");
        }
    }

    public class CySdfCell
    {
        public readonly string CellType;
        public readonly string Instance;
        public readonly IList<ICySdfTimingSpec> TimingSpecs;

        public CySdfCell(string cellType, string instance, IList<ICySdfTimingSpec> timingSpecs)
        {
            CellType = cellType;
            Instance = instance;
            TimingSpecs = timingSpecs;
        }
    }

    public class CySdfDelayTypeList : ICySdfTimingSpec
    {
        public readonly IList<CySdfDelayType> DelayTypes;
        public CySdfDelayTypeList(IList<CySdfDelayType> delayTypes)
        {
            DelayTypes = delayTypes;
        }
    }

    public class CySdfDelayTchkList : ICySdfTimingSpec
    {
        public readonly IList<CySdfTimingCheck> TimingChecks;
        public CySdfDelayTchkList(IList<CySdfTimingCheck> timingChecks)
        {
            TimingChecks = timingChecks;
        }
    }

    public class CySdfDelayType
    {
        public readonly string Type;
        public readonly IList<ICySdfDelayDef> DelayDefs;
        public CySdfDelayType(string type, IList<ICySdfDelayDef> delayDefs)
        {
            Type = type;
            DelayDefs = delayDefs;
        }
    }

    public class CySdfDelayDefIoPath : ICySdfDelayDef 
    {
        public readonly CySdfIoPath IoPath;
        public readonly ICySdfExpr Condition;
        public readonly bool IsCondElse;

        /// <summary>
        /// Condition takes precedence: a non-null Condition reports COND even when IsCondElse is
        /// true, and with neither set the path is a plain IOPATH.
        /// </summary>
        public CySdfDelayDefType Type 
        { 
            get
            {
                if (Condition != null)
                    return CySdfDelayDefType.COND;
                if (IsCondElse)
                    return CySdfDelayDefType.CONDELSE;
                return CySdfDelayDefType.IOPATH;
            }
        }

        public CySdfDelayDefIoPath(CySdfIoPath ioPath, ICySdfExpr condition, bool isCondElse = false)
        {
            IoPath = ioPath;
            Condition = condition;
            IsCondElse = isCondElse;
        }
    }

    public class CySdfDelayDefPort : ICySdfDelayDef 
    {
        public readonly string Port;
        public readonly IList<CySdfTriple> DelValList;

        public CySdfDelayDefType Type 
        { 
            get { return CySdfDelayDefType.PORT; }
        }

        public CySdfDelayDefPort ( string portInst , IList<CySdfTriple> delValList )
        {
            Port = portInst;
            DelValList = delValList; 
        }
    }

    public class CySdfDelayDefInterconnect : ICySdfDelayDef 
    {
        public readonly string Port1;
        public readonly string Port2;
        public readonly IList<CySdfTriple> DelValList;

        public CySdfDelayDefType Type 
        { 
            get { return CySdfDelayDefType.INTERCONNECT; }
        }

        public CySdfDelayDefInterconnect ( string port1, string port2, IList<CySdfTriple> delValList )
        {
            Port1 = port1;
            Port2 = port2;
            DelValList = delValList; 
        }
    }

    public class CySdfDelayDefDevice : ICySdfDelayDef 
    {
        public readonly string Port;
        public readonly IList<CySdfTriple> DelValList;

        public CySdfDelayDefType Type 
        { 
            get { return CySdfDelayDefType.DEVICE; }
        }

        public CySdfDelayDefDevice ( string portInst , IList<CySdfTriple> delValList )
        {
            Port = portInst;
            DelValList = delValList; 
        }
    }

    public class CySdfIoPath
    {
        public readonly string PortSpec;
        public readonly string PortInst;
        public readonly IList<CySdfTriple> DelValList;

        public CySdfIoPath(string portSpec, string portInst, IList<CySdfTriple> delValList)
        {
            PortSpec = portSpec;
            PortInst = portInst;
            DelValList = delValList;
        }
    }

    public class CySdfTimingCheck
    {
        public readonly CySdfTimingCheckType Type;
        public readonly CySdfPortTchk Port1;
        public readonly CySdfPortTchk Port2;
        public readonly CySdfTriple Value1;
        public readonly CySdfTriple Value2;

        /// <summary>
        /// Internal, so only code in this assembly builds timing checks.
        /// </summary>
        internal CySdfTimingCheck(string type, CySdfPortTchk port1, CySdfPortTchk port2, CySdfTriple value1, CySdfTriple value2)
        {
            // type is matched case-sensitively against CySdfTimingCheckType member names; an
            // unmatched name makes Enum.Parse throw ArgumentException.
            Type = (CySdfTimingCheckType)Enum.Parse(typeof(CySdfTimingCheckType), type);
            Port1 = port1;
            Port2 = port2;
            Value1 = value1;
            Value2 = value2;
        }
    }

    public class CySdfPortTchk
    {
        public readonly ICySdfExpr Condition;
        public readonly CySdfPortSpec Port;
        public CySdfPortTchk(ICySdfExpr condition, CySdfPortSpec port)
        {
            Condition = condition;
            Port = port;
        }
    }

    public class CySdfPortSpec
    {
        public readonly CySdfEdge Edge;
        public readonly string Port;
        public CySdfPortSpec(CySdfEdge edge, string port)
        {
            Edge = edge;
            Port = port;
        }
    }

    public class CySdfLiteral : ICySdfExpr 
    {
        /// <summary>
        /// Shared instances that Create returns for every accepted spelling of 0 and 1; a literal
        /// built with new is a separate object.
        /// </summary>
        public static readonly CySdfLiteral Zero = new CySdfLiteral(0);
        public static readonly CySdfLiteral One = new CySdfLiteral(1);
        public readonly int Value;

        public CySdfExprType Type { get { return CySdfExprType.LITERAL; } }

        public CySdfLiteral(int value)
        {
            Value = value;
        }

        public static CySdfLiteral Create(string value)
        {
            // Matching ignores case, so "1'b0", "B0" and "0" return Zero and "1'b1" returns One.
            // Anything else goes to int.Parse with invariant culture: "-3" gives a new literal of
            // -3, and "1'bx" throws FormatException.
            switch (value.ToUpperInvariant())
            {
                case "1'B0":
                case "B0":
                case "0":
                    return Zero;
                case "1'B1":
                case "B1":
                case "1":
                    return One;
                default:
                    return new CySdfLiteral(int.Parse(value, NumberStyles.Integer, NumberFormatInfo.InvariantInfo));
            }
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    public class CySdfIdentifier : ICySdfExpr
    {
        public readonly string Name;

        public CySdfExprType Type { get { return CySdfExprType.IDENTIFIER; } }

        public CySdfIdentifier(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class CySdfUnaryExpr : ICySdfExpr
    {
        public readonly CySdfUnaryOp Operator;
        public readonly ICySdfExpr SubExpr;

        public CySdfExprType Type { get { return CySdfExprType.UNARY; } }

        public CySdfUnaryExpr(CySdfUnaryOp op, ICySdfExpr subExpr)
        {
            Operator = op;
            SubExpr = subExpr;
        }

        public override string ToString()
        {
            // Always prints the operand as ~(operand), whatever Operator holds.
            return string.Format(CultureInfo.InvariantCulture, "~({0})", SubExpr);
        }
    }

    public class CySdfBinaryExpr : ICySdfExpr
    {
        public readonly ICySdfExpr Lhs;
        public readonly CySdfBinaryOp Operator;
        public readonly ICySdfExpr Rhs;

        public CySdfExprType Type { get { return CySdfExprType.BINARY; } }

        public CySdfBinaryExpr(CySdfBinaryOp op, ICySdfExpr lhs, ICySdfExpr rhs)
        {
            Operator = op;
            Lhs = lhs;
            Rhs = rhs;
        }

        public override string ToString()
        {
            // An operator outside the four handled ones prints as ???. Example: AND of identifier
            // a and One prints ((a) & (1)).
            var op = "???";
            switch (Operator)
            {
                case CySdfBinaryOp.AND:
                    op = "&";
                    break;
                case CySdfBinaryOp.OR:
                    op = "|";
                    break;
                case CySdfBinaryOp.XOR:
                    op = "^";
                    break;
                case CySdfBinaryOp.NXOR:
                    op = "~^";
                    break;
            }
            return string.Format(CultureInfo.InvariantCulture, "(({0}) {1} ({2}))", Lhs, op, Rhs);
        }
    }

    public class CySdfTriple
    {
        public readonly double? Min;
        public readonly double? Typ;
        public readonly double? Max;

        /// <summary>
        /// The single-value form fills only Typ, leaving Min and Max null.
        /// </summary>
        public CySdfTriple(double value)
        {
            Typ = value;
        }

        public CySdfTriple(double? min, double? typ, double? max)
        {
            // At least one of the three values must be present.
            if (!min.HasValue && !typ.HasValue && !max.HasValue)
                throw new ArgumentException("triple must contain at least one value");
            Min = min;
            Typ = typ;
            Max = max;
        }

        /// <summary>
        /// Smallest of the values present and not NaN. If none qualify, as with a triple holding
        /// only NaN, the result is positive infinity. Example: 1.2::3.4 gives 1.2.
        /// </summary>
        public double GetMinimum()
        {
            var min = double.PositiveInfinity;
            if (Min.HasValue && !double.IsNaN(Min.Value)) 
                min = Math.Min(min, Min.Value);
            if (Typ.HasValue && !double.IsNaN(Typ.Value)) 
                min = Math.Min(min, Typ.Value);
            if (Max.HasValue && !double.IsNaN(Max.Value)) 
                min = Math.Min(min, Max.Value);
            return min;
        }

        /// <summary>
        /// Largest of the values present and not NaN, or negative infinity if none qualify.
        /// Example: 1.2::3.4 gives 3.4.
        /// </summary>
        public double GetMaximum()
        {
            var max = double.NegativeInfinity;
            if (Min.HasValue && !double.IsNaN(Min.Value))
                max = Math.Max(max, Min.Value);
            if (Typ.HasValue && !double.IsNaN(Typ.Value))
                max = Math.Max(max, Typ.Value);
            if (Max.HasValue && !double.IsNaN(Max.Value))
                max = Math.Max(max, Max.Value);
            return max;
        }

        public override string ToString()
        {
            // Missing values print as empty fields, so (1.2, null, 3.4) prints 1.2::3.4. The
            // invariant format keeps '.' as the decimal point.
            return string.Format(NumberFormatInfo.InvariantInfo, "{0}:{1}:{2}", Min, Typ, Max);
        }
    }
}
