/*
 * Reads an SDF file in two passes. Tokenize first cuts the whole text into a token list. The
 * recursive-descent methods then walk that list through Peek, Next, Expect, At and AtGroup.
 * ParseDelayFile reads the header groups and hands each CELL group to ParseCell, which gathers
 * DELAY and TIMINGCHECK specifications; conditions go through a small expression parser ordered by
 * operator precedence. Any group that is not understood is skipped by counting parentheses. Every
 * syntax problem is thrown as a FormatException from Error, which ReadAndParse turns into a CyErr
 * carrying the file name and line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using NorleNo.Common.Base;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer.Sdf
{
    /// <summary>
    /// Reads Standard Delay Format files: the header, and per cell the delays (IOPATH, COND,
    /// CONDELSE, PORT, INTERCONNECT, DEVICE) and the timing checks. Parts the analyzer doesn't use
    /// (TIMINGENV, INCREMENT delays, PATHPULSE ...) are skipped.
    /// </summary>
    public class CySdfParser : CyStaTextParser
    {
        /// <summary>
        /// The whole text is tokenized before any parsing starts, so a parser instance lives for a
        /// single Parse call.
        /// </summary>
        private CySdfParser(string fileName, string text)
            : base(fileName, Tokenize(text))
        {
        }

        public static CyRsltOrErr<CySdfFile> Parse(string fileName)
        {
            // Read failures and FormatExceptions from parsing both come back as an error result
            // rather than an exception.
            return ReadAndParse(fileName, text => new CySdfParser(fileName, text).ParseDelayFile());
        }

        #region Tokens

        private static List<Token> Tokenize(string text)
        {
            var tokens = new List<Token>();
            int line = 1;
            int i = 0;
            while (i < text.Length)
            {
                if (SkipBlank(text, ref i, ref line)) continue;
                char c = text[i];
                // The quotes are dropped and nothing inside is treated as an escape. A string with
                // no closing quote runs to the end of the text.
                if (c == '"')
                {
                    var sb = new StringBuilder();
                    i++;
                    while (i < text.Length && text[i] != '"')
                    {
                        sb.Append(text[i]);
                        i++;
                    }
                    i++;
                    tokens.Add(new Token(sb.ToString(), line, isString: true));
                    continue;
                }
                // Parentheses and colons are always tokens of their own; the colon splits
                // min:typ:max values.
                if (c == '(' || c == ')' || c == ':')
                {
                    tokens.Add(new Token(c.ToString(), line));
                    i++;
                    continue;
                }
                // Longer operators are tried first so that "~^" and "&&" are not split into
                // "~"/"^" or "&"/"&". Operators are only split off at the start of a token, so
                // inside a word such as a&b they stay part of that word.
                foreach (var op in new[] { "~^", "^~", "&&", "||", "==", "!=", "!", "~", "&", "|", "^" })
                {
                    if (string.CompareOrdinal(text, i, op, 0, op.Length) == 0 && !IsWordChar(c))
                    {
                        tokens.Add(new Token(op, line));
                        i += op.Length;
                        goto next;
                    }
                }
                {
                    // a word: identifier (with escaped characters and hierarchy dividers), number
                    int start = i;
                    while (i < text.Length && !char.IsWhiteSpace(text[i]) && text[i] != '(' && text[i] != ')' &&
                           text[i] != '"' && (text[i] != ':' || (i > start && text[i - 1] == '\\')))
                    {
                        if (text[i] == '\\' && i + 1 < text.Length) i++;
                        i++;
                    }
                    tokens.Add(new Token(text.Substring(start, i - start), line));
                }
            next:;
            }
            return tokens;
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '\\' || c == '.' || c == '/' || c == '[';
        }

        private void Expect(string text)
        {
            var t = Next();
            // Keywords match case-insensitively. A quoted string never matches, even when its text
            // equals the expected keyword.
            if (t.IsString || !string.Equals(t.Text, text, StringComparison.OrdinalIgnoreCase))
            {
                throw Error(string.Format("expected '{0}' but found '{1}'", text, t.Text), t);
            }
        }

        private bool At(string text)
        {
            var t = Peek();
            return t != null && !t.IsString && string.Equals(t.Text, text, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>True when the next tokens are "(" and the keyword.</summary>
        private bool AtGroup(string keyword)
        {
            var t0 = Peek();
            var t1 = Peek(1);
            // Looks two tokens ahead without consuming anything, so callers can choose a branch
            // before reading the group.
            return t0 != null && t1 != null && t0.Text == "(" && !t0.IsString && !t1.IsString &&
                   string.Equals(t1.Text, keyword, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Skips a parenthesized group whose "(" is the next token.</summary>
        private void SkipGroup()
        {
            Expect("(");
            int depth = 1;
            // Quoted strings are ignored when counting depth. Running out of tokens before depth
            // reaches zero throws "unexpected end of file" from Next.
            while (depth > 0)
            {
                var t = Next();
                if (!t.IsString && t.Text == "(") depth++;
                else if (!t.IsString && t.Text == ")") depth--;
            }
        }

        /// <summary>The text of a keyword's group "(KEY value)", or null when it is empty.</summary>
        private string ReadSimpleGroup(string keyword)
        {
            Expect("(");
            Expect(keyword);
            string value = null;
            // Only one token is taken as the value: (DESIGN "top") gives top and (DIVIDER) gives
            // null. A second value token makes the closing Expect throw.
            if (!At(")"))
            {
                value = Next().Text;
            }
            Expect(")");
            return value;
        }

        #endregion

        private CySdfFile ParseDelayFile()
        {
            Expect("(");
            Expect("DELAYFILE");
            string version = null, design = null, date = null, vendor = null, program = null, programVersion = null;
            // These defaults hold when the header has no DIVIDER or TIMESCALE group.
            string divider = "/", process = null, timeScale = "1ns";
            CySdfTriple voltage = null, temperature = null;
            var cells = new List<CySdfCell>();
            while (!At(")"))
            {
                if (AtGroup("CELL"))
                {
                    cells.Add(ParseCell());
                    continue;
                }
                // Header groups may appear in any order. A repeated group overwrites the earlier
                // value.
                var keyword = Peek(1) == null ? string.Empty : Peek(1).Text.ToUpperInvariant();
                switch (keyword)
                {
                    case "SDFVERSION": version = ReadSimpleGroup(keyword); break;
                    case "DESIGN": design = ReadSimpleGroup(keyword); break;
                    case "DATE": date = ReadSimpleGroup(keyword); break;
                    case "VENDOR": vendor = ReadSimpleGroup(keyword); break;
                    case "PROGRAM": program = ReadSimpleGroup(keyword); break;
                    case "VERSION": programVersion = ReadSimpleGroup(keyword); break;
                    // An empty DIVIDER group keeps the previous divider instead of setting null.
                    case "DIVIDER": divider = ReadSimpleGroup(keyword) ?? divider; break;
                    case "PROCESS": process = ReadSimpleGroup(keyword); break;
                    case "VOLTAGE":
                        Expect("("); Expect(keyword); voltage = ParseTripleValue(); Expect(")");
                        break;
                    case "TEMPERATURE":
                        Expect("("); Expect(keyword); temperature = ParseTripleValue(); Expect(")");
                        break;
                    case "TIMESCALE":
                        {
                            Expect("(");
                            Expect(keyword);
                            var sb = new StringBuilder();
                            while (!At(")")) sb.Append(Next().Text);
                            Expect(")");
                            timeScale = sb.ToString();
                            break;
                        }
                    default:
                        SkipGroup();
                        break;
                }
            }
            Expect(")");
            var header = new CySdfHeader(version, design, date, vendor, program, programVersion, divider,
                                         voltage, process, temperature, timeScale);
            return new CySdfFile(header, cells);
        }

        private CySdfCell ParseCell()
        {
            Expect("(");
            Expect("CELL");
            string cellType = ReadSimpleGroup("CELLTYPE");
            Expect("(");
            Expect("INSTANCE");
            var instance = new StringBuilder();
            while (!At(")")) instance.Append(Next().Text);
            Expect(")");
            var specs = new List<ICySdfTimingSpec>();
            // Other cell groups, such as TIMINGENV, are skipped.
            while (!At(")"))
            {
                if (AtGroup("DELAY"))
                {
                    specs.Add(ParseDelay());
                }
                else if (AtGroup("TIMINGCHECK"))
                {
                    specs.Add(ParseTimingChecks());
                }
                else
                {
                    SkipGroup();
                }
            }
            Expect(")");
            return new CySdfCell(cellType, instance.ToString(), specs);
        }

        private CySdfDelayTypeList ParseDelay()
        {
            Expect("(");
            Expect("DELAY");
            var types = new List<CySdfDelayType>();
            while (!At(")"))
            {
                Expect("(");
                // The delay type keyword, for example ABSOLUTE or INCREMENT, is upper-cased and
                // kept whatever it is. CyVerilogModel only uses ABSOLUTE.
                var type = Next().Text.ToUpperInvariant();
                var defs = new List<ICySdfDelayDef>();
                while (!At(")"))
                {
                    var def = ParseDelayDef();
                    // ParseDelayDef returns null for delay kinds that are skipped, and those are
                    // not stored.
                    if (def != null)
                    {
                        defs.Add(def);
                    }
                }
                Expect(")");
                types.Add(new CySdfDelayType(type, defs));
            }
            Expect(")");
            return new CySdfDelayTypeList(types);
        }

        private ICySdfDelayDef ParseDelayDef()
        {
            Expect("(");
            var keyword = Next().Text.ToUpperInvariant();
            ICySdfDelayDef def;
            switch (keyword)
            {
                case "IOPATH":
                    def = new CySdfDelayDefIoPath(ParseIoPathBody(), null);
                    break;
                case "COND":
                    {
                        // A quoted condition name is read and discarded. The IOPATH then follows
                        // as a nested group; its ")" is read below, and the COND group's own ")"
                        // is read at the end of the method.
                        if (Peek().IsString) Next(); // optional name
                        var condition = ParseExpr();
                        Expect("(");
                        Expect("IOPATH");
                        def = new CySdfDelayDefIoPath(ParseIoPathBody(), condition);
                        Expect(")");
                        break;
                    }
                case "CONDELSE":
                    Expect("(");
                    Expect("IOPATH");
                    // CONDELSE carries no condition of its own; the true argument is what marks
                    // it.
                    def = new CySdfDelayDefIoPath(ParseIoPathBody(), null, true);
                    Expect(")");
                    break;
                case "PORT":
                    {
                        var port = ParsePortName();
                        def = new CySdfDelayDefPort(port, ParseValueList());
                        break;
                    }
                case "INTERCONNECT":
                    {
                        var port1 = ParsePortName();
                        var port2 = ParsePortName();
                        def = new CySdfDelayDefInterconnect(port1, port2, ParseValueList());
                        break;
                    }
                case "DEVICE":
                    {
                        // The DEVICE port is optional. When the next token is "(" the value list
                        // starts right away.
                        string port = At("(") ? null : ParsePortName();
                        def = new CySdfDelayDefDevice(port, ParseValueList());
                        break;
                    }
                default:
                    // PATHPULSE and other delay kinds are not used
                    int depth = 1;
                    // The "(" and the keyword are already consumed, so depth starts at 1. The loop
                    // also consumes the closing ")", which is why this case returns before the
                    // final Expect.
                    while (depth > 0)
                    {
                        var t = Next();
                        if (t.Text == "(") depth++;
                        else if (t.Text == ")") depth--;
                    }
                    return null;
            }
            Expect(")");
            return def;
        }

        /// <summary>Reads "input output values..." of an IOPATH whose keyword was read.</summary>
        private CySdfIoPath ParseIoPathBody()
        {
            // The input may be written as (posedge p) or (negedge p), but only the port name is
            // kept for the path.
            var input = ParsePortSpec().Port;
            var output = ParsePortName();
            return new CySdfIoPath(input, output, ParseValueList());
        }

        private string ParsePortName()
        {
            var t = Next();
            // Any token other than a parenthesis is accepted as a port, including a quoted string.
            if (t.Text == "(" || t.Text == ")")
            {
                throw Error(string.Format("expected a port but found '{0}'", t.Text), t);
            }
            return t.Text;
        }

        /// <summary>Reads "port" or "(posedge port)" / "(negedge port)".</summary>
        private CySdfPortSpec ParsePortSpec()
        {
            if (AtGroup("posedge") || AtGroup("negedge"))
            {
                Expect("(");
                var edge = Next().Text.Equals("posedge", StringComparison.OrdinalIgnoreCase) ? CySdfEdge.POSEDGE : CySdfEdge.NEGEDGE;
                var port = ParsePortName();
                Expect(")");
                return new CySdfPortSpec(edge, port);
            }
            return new CySdfPortSpec(CySdfEdge.NONE, ParsePortName());
        }

        /// <summary>Reads the delay values "(v) (v) ..." up to the closing parenthesis.</summary>
        private IList<CySdfTriple> ParseValueList()
        {
            var values = new List<CySdfTriple>();
            while (At("("))
            {
                Expect("(");
                // An empty "()" gives a triple of three nulls. For example, "(1:2:3) ()" gives two
                // triples, the second all null.
                values.Add(At(")") ? new CySdfTriple(null, null, null) : ParseTripleValue());
                Expect(")");
            }
            return values;
        }

        /// <summary>Reads "v", "min:typ:max" (parts may be empty).</summary>
        private CySdfTriple ParseTripleValue()
        {
            // A single value fills all three parts: 2.5 gives (2.5, 2.5, 2.5). Otherwise exactly
            // three parts are needed, each of which may be empty: "::3" gives (null, null, 3) and
            // "1::3" gives (1, null, 3). A two-part form such as "1:2" throws at the second
            // Expect(":").
            double? first = At(":") ? null : ParseNumber();
            if (!At(":"))
            {
                return new CySdfTriple(first, first, first);
            }
            Expect(":");
            double? typ = At(":") ? null : ParseNumber();
            Expect(":");
            double? max = At(")") ? null : ParseNumber();
            return new CySdfTriple(first, typ, max);
        }

        private double ParseNumber()
        {
            var t = Next();
            double value;
            // Invariant culture with Float style, so "1e-3" is accepted and a comma decimal
            // separator is not.
            if (!double.TryParse(t.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw Error(string.Format("expected a number but found '{0}'", t.Text), t);
            }
            return value;
        }

        private CySdfDelayTchkList ParseTimingChecks()
        {
            Expect("(");
            Expect("TIMINGCHECK");
            var checks = new List<CySdfTimingCheck>();
            while (!At(")"))
            {
                Expect("(");
                var keyword = Next().Text.ToUpperInvariant();
                CySdfTimingCheckType type;
                // The upper-cased keyword is matched against the check type names. Unknown checks
                // are skipped by depth counting, with the "(" and keyword already consumed.
                if (!Enum.TryParse(keyword, out type))
                {
                    int depth = 1;
                    while (depth > 0)
                    {
                        var t = Next();
                        if (t.Text == "(") depth++;
                        else if (t.Text == ")") depth--;
                    }
                    continue;
                }
                var port1 = ParsePortTchk();
                CySdfPortTchk port2 = null;
                // WIDTH and PERIOD name only one port; every other check reads a data port
                // followed by a reference port.
                if (type != CySdfTimingCheckType.WIDTH && type != CySdfTimingCheckType.PERIOD)
                {
                    port2 = ParsePortTchk();
                }
                var values = ParseValueList();
                // SETUPHOLD and RECREM may end with SCOND/CCOND groups that are not used
                while (At("("))
                {
                    SkipGroup();
                }
                Expect(")");
                // The first value becomes Value1 and the second Value2, with null when a value is
                // missing. SETUPHOLD and RECREM read both as setup/hold or recovery/removal.
                checks.Add(new CySdfTimingCheck(type.ToString(), port1, port2,
                    values.Count > 0 ? values[0] : null, values.Count > 1 ? values[1] : null));
            }
            Expect(")");
            return new CySdfDelayTchkList(checks);
        }

        private CySdfPortTchk ParsePortTchk()
        {
            if (AtGroup("COND"))
            {
                Expect("(");
                Expect("COND");
                // A quoted condition name is discarded. The condition expression comes before the
                // port it guards.
                if (Peek().IsString) Next();
                var condition = ParseExpr();
                var port = ParsePortSpec();
                Expect(")");
                return new CySdfPortTchk(condition, port);
            }
            return new CySdfPortTchk(null, ParsePortSpec());
        }

        #region Conditions

        /// <summary>
        /// Precedence runs from lowest to highest: OR, AND, XOR/XNOR, ==/!=, then unary and
        /// parentheses. Every level is left-associative, so "a &amp; b | c" becomes OR(AND(a, b),
        /// c). "|" and "||" build the same node.
        /// </summary>
        private ICySdfExpr ParseExpr()
        {
            var lhs = ParseAnd();
            while (At("|") || At("||"))
            {
                Next();
                lhs = new CySdfBinaryExpr(CySdfBinaryOp.OR, lhs, ParseAnd());
            }
            return lhs;
        }

        private ICySdfExpr ParseAnd()
        {
            var lhs = ParseXor();
            while (At("&") || At("&&"))
            {
                Next();
                lhs = new CySdfBinaryExpr(CySdfBinaryOp.AND, lhs, ParseXor());
            }
            return lhs;
        }

        private ICySdfExpr ParseXor()
        {
            var lhs = ParseCompare();
            while (At("^") || At("~^") || At("^~"))
            {
                // Both "~^" and "^~" map to NXOR.
                var op = Next().Text == "^" ? CySdfBinaryOp.XOR : CySdfBinaryOp.NXOR;
                lhs = new CySdfBinaryExpr(op, lhs, ParseCompare());
            }
            return lhs;
        }

        /// <summary>"a == 1" is a, "a == 0" is !a (and "!=" the other way round).</summary>
        private ICySdfExpr ParseCompare()
        {
            var lhs = ParseUnary();
            while (At("==") || At("!="))
            {
                bool equal = Next().Text == "==";
                // The right side must be a literal. Comparing against a name throws instead of
                // building an equality node.
                var rhs = ParseUnary() as CySdfLiteral;
                if (rhs == null)
                {
                    throw Error("only comparisons with 0 or 1 are supported");
                }
                // Any nonzero literal counts as one. For example, "a == 0" becomes NOT a while "a
                // != 0" stays a. Further comparisons apply the same rule again to the result.
                bool isOne = rhs.Value != 0;
                if (equal != isOne)
                {
                    lhs = new CySdfUnaryExpr(CySdfUnaryOp.NOT, lhs);
                }
            }
            return lhs;
        }

        private ICySdfExpr ParseUnary()
        {
            if (At("!") || At("~"))
            {
                Next();
                return new CySdfUnaryExpr(CySdfUnaryOp.NOT, ParseUnary());
            }
            if (At("("))
            {
                Next();
                var inner = ParseExpr();
                Expect(")");
                return inner;
            }
            var t = Next();
            var text = t.Text;
            int tick = text.IndexOf('\'');
            // A sized literal such as 1'b1 is read from the character two places after the tick,
            // skipping the base letter, so 1'b1 gives 1. A plain token starting with a digit is
            // parsed whole.
            if (tick >= 0 || char.IsDigit(text[0]))
            {
                var digits = tick >= 0 ? text.Substring(tick + 2) : text;
                int value;
                if (!int.TryParse(digits, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                {
                    throw Error(string.Format("'{0}' is not a valid literal", text), t);
                }
                // 0 and 1 reuse the shared Zero and One instances. Other values get a new literal.
                return value == 0 ? CySdfLiteral.Zero : value == 1 ? CySdfLiteral.One : new CySdfLiteral(value);
            }
            // Anything else is taken as a name, which CyVerilogModel later looks up among the
            // cell's constrained ports.
            return new CySdfIdentifier(text);
        }

        #endregion
    }
}
