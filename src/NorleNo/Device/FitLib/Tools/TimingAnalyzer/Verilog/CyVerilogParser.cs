/*
 * Turns Verilog text into a CyVerilogFile of modules and user-defined primitives. The whole text
 * is tokenized first, and recursive-descent methods then walk that token list. The base class owns
 * the read position through Peek, Next and Error; At, Accept, Expect and ExpectIdent are the small
 * helpers every other method uses to test or consume one token. ParseFile hands each top-level
 * keyword to ParseModule or ParsePrimitive, which read declarations, instances, specify blocks or
 * tables through to their end keyword. Header ports are matched with their directions only after
 * the body is read, so a direction declared anywhere in the body still applies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;
using NorleNo.Common.Db.GarreTec.Udb;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer.Verilog
{
    /// <summary>
    /// Reads the structural Verilog the timing analyzer works on: modules with their ports, wires
    /// and regs, module and gate instances (named or positional connections), specify blocks with
    /// (conditional) path delays, and user-defined primitives with their tables. Behavioral code
    /// (always, initial, assign ...) is skipped. Compiler directives (`timescale ...) are ignored.
    /// </summary>
    public class CyVerilogParser : CyStaTextParser
    {
        /// <summary>
        /// Maps each gate keyword to its gate type. A module-body statement whose first token is
        /// one of these keys is read as gate instances rather than as a module instance.
        /// </summary>
        private static readonly Dictionary<string, CyVerilogPrimitiveGateInst.GateType> Gates =
            new Dictionary<string, CyVerilogPrimitiveGateInst.GateType>
            {
                { "and", CyVerilogPrimitiveGateInst.GateType.AND },
                { "or", CyVerilogPrimitiveGateInst.GateType.OR },
                { "not", CyVerilogPrimitiveGateInst.GateType.NOT },
                { "xor", CyVerilogPrimitiveGateInst.GateType.XOR },
                { "nand", CyVerilogPrimitiveGateInst.GateType.NAND },
                { "nor", CyVerilogPrimitiveGateInst.GateType.NOR },
                { "xnor", CyVerilogPrimitiveGateInst.GateType.XNOR },
                { "buf", CyVerilogPrimitiveGateInst.GateType.BUF },
            };

        /// <summary>
        /// Keywords whose whole statement is consumed by SkipStatement and adds nothing to the
        /// module. They are checked before the gate and instance cases, so none of them is ever
        /// taken as a module type name.
        /// </summary>
        private static readonly HashSet<string> SkippedBlocks = new HashSet<string>
        {
            "always", "initial", "assign", "function", "task", "parameter", "localparam", "defparam",
            "integer", "real", "time", "event", "genvar", "supply0", "supply1", "tri", "wand", "wor",
        };

        /// <summary>
        /// The whole text is tokenized before parsing starts, and the resulting list is handed to
        /// the base class.
        /// </summary>
        private CyVerilogParser(string fileName, string text)
            : base(fileName, Tokenize(text))
        {
        }

        /// <summary>Reads a Verilog file.</summary>
        public static CyRsltOrErr<CyVerilogFile> Parse(string fileName)
        {
            // ReadAndParse supplies the file text to the lambda, which builds a new parser each
            // time, so token lists and read positions are never shared between files.
            return ReadAndParse(fileName, text => new CyVerilogParser(fileName, text).ParseFile());
        }

        #region Tokens

        /// <summary>
        /// The checks run in a fixed order: directives, escaped names, plain names, numbers,
        /// multi-character operators, and finally any other single character as its own token.
        /// </summary>
        private static List<Token> Tokenize(string text)
        {
            var tokens = new List<Token>();
            // Each token records the line it starts on; SkipBlank advances this through its ref
            // argument as it passes line breaks.
            int line = 1;
            int i = 0;
            while (i < text.Length)
            {
                // When SkipBlank reports that it consumed something, the loop restarts at the new
                // position.
                if (SkipBlank(text, ref i, ref line)) continue;
                char c = text[i];
                if (c == '`')
                {
                    // compiler directive: skip the rest of the line
                    while (i < text.Length && text[i] != '\n') i++;
                    // The newline itself is left for the next iteration, so line counting still
                    // sees it.
                    continue;
                }
                if (c == '\\')
                {
                    // escaped identifier, up to white space
                    int start = i;
                    while (i < text.Length && !char.IsWhiteSpace(text[i])) i++;
                    // The backslash is kept in the token text, so "\a+b " becomes the single name
                    // token "\a+b".
                    tokens.Add(new Token(text.Substring(start, i - start), line, isIdent: true));
                    continue;
                }
                // Because '$' is allowed, "$setup" or "$hold" is one name token, and ParseSpecify
                // can skip a timing check by its first token.
                if (char.IsLetter(c) || c == '_' || c == '$')
                {
                    int start = i;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '$')) i++;
                    tokens.Add(new Token(text.Substring(start, i - start), line, isIdent: true));
                    continue;
                }
                // A leading tick counts as a number only when a letter follows, as in 'hFF; a tick
                // followed by anything else falls through to a one-character token.
                if (char.IsDigit(c) || (c == '\'' && i + 1 < text.Length && char.IsLetter(text[i + 1])))
                {
                    // number, with an optional size and base: 4'b0101, 'hFF, 12, 1.5
                    int start = i;
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.' || text[i] == '_')) i++;
                    // After the size digits, a tick starts the base part: an optional 's', one
                    // base letter, then digits, letters, '_' or '?'. For example, "4'b01?1" and
                    // "8'sh7F" each stay one token.
                    if (i < text.Length && text[i] == '\'')
                    {
                        i++;
                        if (i < text.Length && (text[i] == 's' || text[i] == 'S')) i++;
                        // Any character is taken as the base letter here; ParseNumber decides
                        // which radix it means.
                        if (i < text.Length) i++; // base letter
                        while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '?')) i++;
                    }
                    tokens.Add(new Token(text.Substring(start, i - start), line));
                    continue;
                }
                // Operators are tried in list order at the current position. Anything unmatched
                // becomes a single-character token, so "<=" yields "<" and "=".
                foreach (var op in new[] { "+=>", "-=>", "+*>", "-*>", "=>", "*>", "==", "!=", "&&", "||" })
                {
                    if (string.CompareOrdinal(text, i, op, 0, op.Length) == 0)
                    {
                        tokens.Add(new Token(op, line));
                        i += op.Length;
                        // The goto skips the single-character fallback after a match; a continue
                        // here would only advance the inner foreach.
                        goto next;
                    }
                }
                tokens.Add(new Token(c.ToString(), line));
                i++;
            next:;
            }
            return tokens;
        }

        /// <summary>
        /// Returns false at the end of the tokens instead of failing, so callers can test the next
        /// token without consuming it.
        /// </summary>
        private bool At(string text)
        {
            var t = Peek();
            return t != null && t.Text == text;
        }

        /// <summary>
        /// The token is consumed even on a mismatch, and it is passed to Error so the message can
        /// point at it.
        /// </summary>
        private Token Expect(string text)
        {
            var t = Next();
            if (t.Text != text)
            {
                throw Error(string.Format("expected '{0}' but found '{1}'", text, t.Text), t);
            }
            return t;
        }

        /// <summary>
        /// Consumes the token only on a match; used for optional keywords and separators.
        /// </summary>
        private bool Accept(string text)
        {
            if (At(text))
            {
                Next();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keywords are identifier tokens too, so this accepts "input" as well as a user name; only
        /// numbers and punctuation are rejected.
        /// </summary>
        private string ExpectIdent()
        {
            var t = Next();
            if (!t.IsIdent)
            {
                throw Error(string.Format("expected a name but found '{0}'", t.Text), t);
            }
            return t.Text;
        }

        #endregion

        #region File, modules, primitives

        /// <summary>
        /// Each iteration consumes one top-level keyword, and the called method reads through the
        /// matching end keyword. Any other token at file level throws.
        /// </summary>
        private CyVerilogFile ParseFile()
        {
            var modules = new List<CyVerilogModule>();
            var primitives = new List<CyVerilogUDP>();
            while (Peek() != null)
            {
                var t = Next();
                if (t.Text == "module" || t.Text == "macromodule")
                {
                    modules.Add(ParseModule());
                }
                else if (t.Text == "primitive")
                {
                    primitives.Add(ParsePrimitive());
                }
                else
                {
                    throw Error(string.Format("unexpected '{0}' outside a module", t.Text), t);
                }
            }
            return new CyVerilogFile(modules, primitives);
        }

        /// <summary>
        /// Runs after "module" has been consumed. Any parameter list "#( ... )" is skipped whole.
        /// portOrder keeps the header's order, while declared maps each name to its port and is
        /// filled from ANSI headers and body declarations.
        /// </summary>
        private CyVerilogModule ParseModule()
        {
            var module = new CyVerilogModule { Name = ExpectIdent() };
            var portOrder = new List<string>();
            var declared = new Dictionary<string, CyVerilogPort>();
            if (Accept("#"))
            {
                SkipParens();
            }
            if (Accept("("))
            {
                // either a list of names or ANSI declarations
                CyDirection? dir = null;
                // dir and range persist until the next direction keyword. In "(input [3:0] a, b,
                // output c)", b is also an input [3:0]. In a plain name list, dir stays null and
                // nothing is declared here.
                Tuple<uint, uint> range = null;
                while (!Accept(")"))
                {
                    var t = Peek();
                    if (t.Text == "input" || t.Text == "output" || t.Text == "inout")
                    {
                        Next();
                        dir = ToDirection(t.Text);
                        Accept("wire");
                        Accept("reg");
                        // The range is reset at each direction keyword, so "output c" gets a null
                        // range even after an earlier ranged input.
                        range = ParseOptionalRange();
                    }
                    var name = ExpectIdent();
                    portOrder.Add(name);
                    if (dir.HasValue)
                    {
                        declared[name] = new CyVerilogPort(name, dir.Value, range);
                    }
                    // The comma is optional; the loop ends only at ')'.
                    Accept(",");
                }
            }
            Expect(";");

            // Each case consumes one whole statement, including its semicolon, before the loop
            // looks for "endmodule" again.
            while (!Accept("endmodule"))
            {
                var t = Next();
                switch (t.Text)
                {
                    case "input":
                    case "output":
                    case "inout":
                        {
                            var dir = ToDirection(t.Text);
                            Accept("wire");
                            // "wire" is accepted and dropped. "output reg [7:0] q;" records both a
                            // port and a register with the same range.
                            bool isReg = Accept("reg");
                            var range = ParseOptionalRange();
                            foreach (var name in ParseNameList())
                            {
                                // Redeclaring a name replaces the earlier entry, so the last
                                // declaration wins.
                                declared[name] = new CyVerilogPort(name, dir, range);
                                if (isReg)
                                {
                                    module.Registers.Add(new CyVerilogReg(name, range));
                                }
                            }
                            break;
                        }
                    case "wire":
                        {
                            var range = ParseOptionalRange();
                            foreach (var name in ParseNameList())
                            {
                                // Any initializer, as in "wire a = b;", has already been consumed
                                // and discarded by ParseNameList.
                                module.Wires.Add(new CyVerilogWire(name, range));
                            }
                            break;
                        }
                    case "reg":
                        {
                            var range = ParseOptionalRange();
                            foreach (var name in ParseNameList())
                            {
                                module.Registers.Add(new CyVerilogReg(name, range));
                            }
                            break;
                        }
                    case "specify":
                        ParseSpecify(module);
                        break;
                    // Any identifier that is neither a skipped keyword nor a gate is read as the
                    // type name of module instances.
                    default:
                        if (SkippedBlocks.Contains(t.Text))
                        {
                            SkipStatement(t.Text);
                        }
                        else if (Gates.ContainsKey(t.Text))
                        {
                            ParseGateInstances(module, Gates[t.Text]);
                        }
                        else if (t.IsIdent)
                        {
                            ParseModuleInstances(module, t.Text);
                        }
                        else
                        {
                            throw Error(string.Format("unexpected '{0}'", t.Text), t);
                        }
                        break;
                }
            }

            // Ports are added in header order, and a header name without a direction throws. A
            // direction declared for a name absent from the header adds no port.
            foreach (var name in portOrder)
            {
                CyVerilogPort port;
                if (!declared.TryGetValue(name, out port))
                {
                    throw Error(string.Format("port '{0}' of module '{1}' has no direction", name, module.Name));
                }
                module.Ports.Add(port);
            }
            return module;
        }

        /// <summary>
        /// Any text other than "input" or "output" maps to INOUT; callers pass only the three
        /// direction keywords.
        /// </summary>
        private static CyDirection ToDirection(string text)
        {
            return text == "input" ? CyDirection.IN : text == "output" ? CyDirection.OUT : CyDirection.INOUT;
        }

        /// <summary>
        /// Reads "a, b = expr, c ;" including the final semicolon. Initializer expressions are
        /// parsed only to move past them and are then dropped.
        /// </summary>
        private List<string> ParseNameList()
        {
            var names = new List<string>();
            do
            {
                names.Add(ExpectIdent());
                if (Accept("="))
                {
                    ParseExpression();
                }
            } while (Accept(","));
            Expect(";");
            return names;
        }

        /// <summary>
        /// Accepts only "[msb:lsb]" with plain unsigned numbers and returns null when no bracket
        /// follows. The pair keeps the written order, so [0:7] gives (0, 7).
        /// </summary>
        private Tuple<uint, uint> ParseOptionalRange()
        {
            if (!Accept("["))
            {
                return null;
            }
            uint msb = ParseUInt();
            Expect(":");
            uint lsb = ParseUInt();
            Expect("]");
            return Tuple.Create(msb, lsb);
        }

        private uint ParseUInt()
        {
            var t = Next();
            uint value;
            // Underscores are removed first, so "1_000" reads as 1000. A sized or based literal
            // such as 4'd3 fails and raises the error.
            if (!uint.TryParse(t.Text.Replace("_", string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                throw Error(string.Format("expected a number but found '{0}'", t.Text), t);
            }
            return value;
        }

        /// <summary>
        /// Consumes a balanced group including the outer pair, counting nested parentheses, as in
        /// "#(.W(8))".
        /// </summary>
        private void SkipParens()
        {
            Expect("(");
            int depth = 1;
            while (depth > 0)
            {
                var t = Next();
                if (t.Text == "(") depth++;
                else if (t.Text == ")") depth--;
            }
        }

        /// <summary>Skips a behavioral statement or block the analyzer doesn't use.</summary>
        private void SkipStatement(string keyword)
        {
            // Function and task bodies are skipped up to the first exact "endfunction" or
            // "endtask" token.
            if (keyword == "function" || keyword == "task")
            {
                var end = "end" + keyword;
                while (Next().Text != end) { }
                return;
            }
            // depth pairs begin/case/fork with end/endcase/join. The statement ends at ';' at
            // depth 0 or when a block closes back to 0, unless "else" follows. For example, in "if
            // (a) x=1; else x=0;" the first ';' continues and the second ends the statement.
            int depth = 0;
            while (true)
            {
                var t = Next();
                if (t.Text == "begin" || t.Text == "case" || t.Text == "fork") depth++;
                else if (t.Text == "end" || t.Text == "endcase" || t.Text == "join")
                {
                    depth--;
                    if (depth <= 0 && !At("else")) return;
                }
                else if (t.Text == ";" && depth == 0 && !At("else")) return;
            }
        }

        /// <summary>
        /// Gate instances have an optional name and array range, both discarded, and terminals
        /// stored under the positional keys "0", "1" and so on. Several instances may share one
        /// statement, separated by commas.
        /// </summary>
        private void ParseGateInstances(CyVerilogModule module, CyVerilogPrimitiveGateInst.GateType gate)
        {
            // "#(" skips a parenthesized delay; otherwise the one token after '#' is skipped, as
            // in "#5".
            if (At("#")) { Next(); if (At("(")) SkipParens(); else Next(); }
            do
            {
                // A name is present only when an identifier comes next; otherwise '(' follows at
                // once, as in "and (y, a, b);".
                if (Peek().IsIdent)
                {
                    Next(); // the instance name is not kept for gates
                    ParseOptionalRange();
                }
                Expect("(");
                var connections = new List<CyVerilogPortConnection>();
                int index = 0;
                do
                {
                    connections.Add(new CyVerilogPortConnection(index.ToString(CultureInfo.InvariantCulture), ParseExpression()));
                    index++;
                } while (Accept(","));
                Expect(")");
                module.Instances.Add(new CyVerilogPrimitiveGateInst(gate, connections));
            } while (Accept(","));
            Expect(";");
        }

        /// <summary>
        /// Named connections ".p(expr)" are keyed by port name and positional ones by their index.
        /// Parameter overrides "#( ... )" are skipped, and every instance needs a name.
        /// </summary>
        private void ParseModuleInstances(CyVerilogModule module, string moduleName)
        {
            if (Accept("#"))
            {
                SkipParens();
            }
            do
            {
                string instName = ExpectIdent();
                ParseOptionalRange();
                Expect("(");
                var connections = new List<CyVerilogPortConnection>();
                int index = 0;
                // An empty "()" leaves the connection list empty.
                if (!At(")"))
                {
                    do
                    {
                        if (Accept("."))
                        {
                            string port = ExpectIdent();
                            Expect("(");
                            // An empty ".p()" is read but stored as no connection.
                            ICyVerilogExpr expr = At(")") ? null : ParseExpression();
                            Expect(")");
                            if (expr != null)
                            {
                                connections.Add(new CyVerilogPortConnection(port, expr));
                            }
                        }
                        else
                        {
                            connections.Add(new CyVerilogPortConnection(index.ToString(CultureInfo.InvariantCulture), ParseExpression()));
                        }
                        // index counts every entry, named or not, so a positional entry after two
                        // named ones gets the key "2".
                        index++;
                    } while (Accept(","));
                }
                Expect(")");
                module.Instances.Add(new CyVerilogNamedModuleInst(instName, connections, moduleName));
            } while (Accept(","));
            Expect(";");
        }

        /// <summary>
        /// Each path has the form "[if (cond) | ifnone] ( [edge] input arrow output ) = delays ;".
        /// specparam statements and timing checks are skipped.
        /// </summary>
        private void ParseSpecify(CyVerilogModule module)
        {
            while (!Accept("endspecify"))
            {
                if (Accept("specparam"))
                {
                    SkipStatement("specparam");
                    continue;
                }
                ICyVerilogExpr condition = null;
                // After ifnone, condition stays null, so the path is stored as an ordinary
                // unconditional specify.
                if (Accept("ifnone"))
                {
                    // unconditional path for when no condition holds
                }
                else if (Accept("if"))
                {
                    Expect("(");
                    condition = ParseExpression();
                    Expect(")");
                }
                // A statement such as "$setup(d, posedge clk, 2);" is skipped to its semicolon;
                // SkipStatement ignores parentheses, so the commas and brackets inside do not
                // matter.
                if (!At("("))
                {
                    // timing checks ($setup, $hold ...) are not used
                    SkipStatement(Next().Text);
                    continue;
                }
                Expect("(");
                // optional edge of the input
                Accept("posedge");
                Accept("negedge");
                string input = ParseTerminal();
                bool isPlus = false;
                // The tokenizer delivers "=>", "*>" and their '+' or '-' prefixed forms as one
                // token; a token starting with '+' marks a positive path.
                var conn = Next();
                if (conn.Text.StartsWith("+", StringComparison.Ordinal))
                {
                    isPlus = true;
                }
                else if (conn.Text == "+" || conn.Text == "-")
                {
                    // A separate '-' before the arrow is stepped over so the arrow itself is read
                    // next.
                    conn = Next();
                }
                // Any token ending in '>' is accepted, so full (*>) and parallel (=>) paths are
                // stored alike.
                if (!conn.Text.EndsWith(">", StringComparison.Ordinal))
                {
                    throw Error(string.Format("expected '=>' but found '{0}'", conn.Text), conn);
                }
                string output;
                // In an edge-sensitive path, only the first terminal inside the inner parentheses
                // is kept; the rest, such as "+: d", is discarded up to ')'.
                if (Accept("("))
                {
                    // edge-sensitive path: (clk => (q +: d))
                    output = ParseTerminal();
                    while (!Accept(")")) Next();
                }
                else
                {
                    output = ParseTerminal();
                }
                Expect(")");
                Expect("=");
                CyVerilogInt rise, fall;
                ParseDelays(out rise, out fall);
                Expect(";");
                var specify = new CyVerilogSpecify(input, output, isPlus, rise, fall);
                // A conditional path wraps the plain specify together with its condition.
                module.Specifies.Add(condition == null ? specify : new CyVerilogConditionalSpecify(specify, condition));
            }
        }

        /// <summary>
        /// The terminal text is rebuilt as written, for example "q[3]" or "d[7:0]"; tokens inside
        /// the brackets are appended without being parsed as numbers.
        /// </summary>
        private string ParseTerminal()
        {
            var sb = new StringBuilder(ExpectIdent());
            if (Accept("["))
            {
                sb.Append('[').Append(Next().Text);
                if (Accept(":"))
                {
                    sb.Append(':').Append(Next().Text);
                }
                Expect("]");
                sb.Append(']');
            }
            return sb.ToString();
        }

        /// <summary>Reads "(rise, fall)", "(delay)" or "delay"; min:typ:max values give typ.</summary>
        private void ParseDelays(out CyVerilogInt rise, out CyVerilogInt fall)
        {
            // Only a parenthesized form may hold a list. "(2, 3)" gives rise 2 and fall 3; "(4)"
            // or "4" gives 4 for both. Values past the second are read but unused.
            var values = new List<uint>();
            bool paren = Accept("(");
            do
            {
                values.Add(ParseDelayValue());
            } while (paren && Accept(","));
            if (paren)
            {
                Expect(")");
            }
            // values has at least one entry because the loop body runs once; both delays are
            // 32-bit.
            rise = new CyVerilogInt(32, values[0]);
            fall = new CyVerilogInt(32, values.Count > 1 ? values[1] : values[0]);
        }

        /// <summary>
        /// In min:typ:max form the middle value is kept, so "1:2.6:4" gives 2.6 and then 3.
        /// Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        private uint ParseDelayValue()
        {
            double first = ParseReal();
            double value = first;
            if (Accept(":"))
            {
                value = ParseReal();
                Expect(":");
                ParseReal();
            }
            return (uint)Math.Round(value);
        }

        private double ParseReal()
        {
            var t = Next();
            double value;
            // Float style accepts a decimal point and an exponent, so "1.5" and "2e1" both parse.
            if (!double.TryParse(t.Text.Replace("_", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw Error(string.Format("expected a number but found '{0}'", t.Text), t);
            }
            return value;
        }

        /// <summary>
        /// The header may list plain names or ANSI "output q, input a" entries without ranges.
        /// order keeps the header order, and ParseTable is told that all header ports but one are
        /// inputs.
        /// </summary>
        private CyVerilogUDP ParsePrimitive()
        {
            var udp = new CyVerilogUDP { Name = ExpectIdent() };
            var order = new List<string>();
            var declared = new Dictionary<string, CyVerilogPort>();
            Expect("(");
            while (!Accept(")"))
            {
                var t = Peek();
                if (t.Text == "input" || t.Text == "output")
                {
                    Next();
                    var dir = ToDirection(t.Text);
                    Accept("reg");
                    var ansiName = ExpectIdent();
                    declared[ansiName] = new CyVerilogPort(ansiName, dir, null);
                    order.Add(ansiName);
                }
                else
                {
                    order.Add(ExpectIdent());
                }
                Accept(",");
            }
            Expect(";");
            // sequential turns true once a body "reg" declaration lists a name. It must come
            // before "table", because ParseTable receives the value at the moment the table is
            // read.
            bool sequential = false;
            while (!Accept("endprimitive"))
            {
                var t = Next();
                switch (t.Text)
                {
                    case "input":
                    case "output":
                        {
                            var dir = ToDirection(t.Text);
                            foreach (var name in ParseNameList())
                            {
                                declared[name] = new CyVerilogPort(name, dir, null);
                            }
                            break;
                        }
                    case "reg":
                        foreach (var name in ParseNameList())
                        {
                            udp.Registers.Add(new CyVerilogReg(name));
                            sequential = true;
                        }
                        break;
                    case "initial":
                        // The state's initial value is skipped.
                        SkipStatement("initial");
                        break;
                    case "table":
                        ParseTable(udp, order.Count - 1, sequential);
                        break;
                    default:
                        throw Error(string.Format("unexpected '{0}' in primitive", t.Text), t);
                }
            }
            // As with modules, ports follow the header order, and a header name without a
            // direction throws.
            foreach (var name in order)
            {
                CyVerilogPort port;
                if (!declared.TryGetValue(name, out port))
                {
                    throw Error(string.Format("port '{0}' of primitive '{1}' has no direction", name, udp.Name));
                }
                udp.Ports.Add(port);
            }
            return udp;
        }

        /// <summary>
        /// Reads the rows of a UDP table: inputs, then ": state" for sequential primitives, then
        /// ": output ;". Symbols are read one character at a time, edges as (vw) or r f p n *.
        /// </summary>
        private void ParseTable(CyVerilogUDP udp, int inputCount, bool sequential)
        {
            // For example, the row "r 0 : ? : 1 ;" yields r, 0, ?, 1 once the ':' symbols are
            // dropped: two inputs, state ?, and output 1.
            while (!Accept("endtable"))
            {
                var symbols = new List<string>();
                while (!At(";"))
                {
                    var t = Next();
                    if (t.Text == "(")
                    {
                        var sb = new StringBuilder("(");
                        while (!At(")")) sb.Append(Next().Text);
                        Expect(")");
                        symbols.Add(sb.Append(')').ToString());
                    }
                    else
                    {
                        // "01" may come as one token; split it into single symbols
                        foreach (char c in t.Text)
                        {
                            symbols.Add(c.ToString());
                        }
                    }
                }
                Expect(";");
                symbols.RemoveAll(s => s == ":");
                // A row needs one symbol per input plus the output, and one more for the state
                // when the primitive is sequential: three combinational inputs need four symbols.
                if (symbols.Count != inputCount + (sequential ? 2 : 1))
                {
                    throw Error(string.Format("table row of primitive '{0}' has {1} symbols", udp.Name, symbols.Count));
                }
                // The first inputCount symbols are the inputs. For sequential rows, the symbol at
                // inputCount is the current state. The last symbol is always the output.
                var inputs = symbols.Take(inputCount).Select(ToTableInput).ToList();
                var output = ToTableOutput(symbols[symbols.Count - 1]);
                udp.TruthTable.Add(sequential
                    ? new CyVerilogTableRowSequential(inputs, ToTableInput(symbols[inputCount]), output)
                    : new CyVerilogTableRow(inputs, output));
            }
        }

        /// <summary>
        /// The values are combined with '|', so 'b' is the union of ZERO and ONE. An unknown
        /// character throws a FormatException, not a positioned parse error.
        /// </summary>
        private static CyVerilogTableInputValues ToLevel(char c)
        {
            switch (char.ToLowerInvariant(c))
            {
                case '0': return CyVerilogTableInputValues.ZERO;
                case '1': return CyVerilogTableInputValues.ONE;
                case 'x': return CyVerilogTableInputValues.DONTCARE;
                case 'b': return CyVerilogTableInputValues.ZERO | CyVerilogTableInputValues.ONE;
                case '?': return CyVerilogTableInputValues.ANY;
                default: throw new FormatException(string.Format("unknown table symbol '{0}'", c));
            }
        }

        private ICyVerilogTableInput ToTableInput(string symbol)
        {
            if (symbol.StartsWith("(", StringComparison.Ordinal))
            {
                var s = symbol.Trim('(', ')');
                // The first and last characters inside the parentheses give the from and to
                // levels, so "(01)" is ZERO to ONE.
                return new CyVerilogTableSequentialInput(ToLevel(s[0]), ToLevel(s[s.Length - 1]));
            }
            switch (char.ToLowerInvariant(symbol[0]))
            {
                case 'r': return new CyVerilogTableSequentialInput(CyVerilogTableInputValues.ZERO, CyVerilogTableInputValues.ONE);
                case 'f': return new CyVerilogTableSequentialInput(CyVerilogTableInputValues.ONE, CyVerilogTableInputValues.ZERO);
                // 'p' and 'n' widen both ends with DONTCARE, so for example 0-to-x and x-to-1 also
                // match 'p'.
                case 'p': return new CyVerilogTableSequentialInput(CyVerilogTableInputValues.ZERO | CyVerilogTableInputValues.DONTCARE, CyVerilogTableInputValues.ONE | CyVerilogTableInputValues.DONTCARE);
                case 'n': return new CyVerilogTableSequentialInput(CyVerilogTableInputValues.ONE | CyVerilogTableInputValues.DONTCARE, CyVerilogTableInputValues.ZERO | CyVerilogTableInputValues.DONTCARE);
                case '*': return new CyVerilogTableSequentialInput(CyVerilogTableInputValues.ANY, CyVerilogTableInputValues.ANY);
                default: return new CyVerilogTableInput(ToLevel(symbol[0]));
            }
        }

        /// <summary>
        /// '-' means the state is kept; any symbol other than 0, 1 or '-', such as 'x', becomes
        /// UNKNOWN.
        /// </summary>
        private static CyVerilogTableOutputValue ToTableOutput(string symbol)
        {
            switch (char.ToLowerInvariant(symbol[0]))
            {
                case '0': return CyVerilogTableOutputValue.ZERO;
                case '1': return CyVerilogTableOutputValue.ONE;
                case '-': return CyVerilogTableOutputValue.UNCHANGED;
                default: return CyVerilogTableOutputValue.UNKNOWN;
            }
        }

        #endregion

        #region Expressions

        /// <summary>
        /// '|' and '||' bind loosest and both build BITWISE_OR; ParseTerm handles '&amp;' and
        /// '&amp;&amp;' one level tighter. Chains are left-associative: "a | b &amp; c" gives a |
        /// (b &amp; c), and "a | b | c" gives (a | b) | c.
        /// </summary>
        private ICyVerilogExpr ParseExpression()
        {
            var lhs = ParseTerm();
            while (At("|") || At("||"))
            {
                Next();
                lhs = new CyVerilogBinaryExpr(lhs, CyVerilogBinaryOperator.BITWISE_OR, ParseTerm());
            }
            return lhs;
        }

        private ICyVerilogExpr ParseTerm()
        {
            var lhs = ParseUnary();
            while (At("&") || At("&&"))
            {
                Next();
                lhs = new CyVerilogBinaryExpr(lhs, CyVerilogBinaryOperator.BITWISE_AND, ParseUnary());
            }
            return lhs;
        }

        private ICyVerilogExpr ParseUnary()
        {
            // '~' and '!' both become NOT and nest, so "~~a" gives two NOT nodes.
            if (Accept("~") || Accept("!"))
            {
                return new CyVerilogUnaryExpr(CyVerilogUnaryOperator.NOT, ParseUnary());
            }
            if (Accept("("))
            {
                // Parentheses only group; they add no node of their own.
                var inner = ParseExpression();
                Expect(")");
                return inner;
            }
            if (Accept("{"))
            {
                var parts = new List<ICyVerilogExpr>();
                do
                {
                    parts.Add(ParseExpression());
                } while (Accept(","));
                Expect("}");
                return CyVerilogExprConcat.TryUnpackSingleConcat(new CyVerilogExprConcat(parts.ToArray()));
            }
            var t = Next();
            // An identifier may carry "[i]" or "[msb:lsb]". A single index gives the same bound
            // twice, so a[3] has the range (3, 3); without brackets the range is null.
            if (t.IsIdent)
            {
                Tuple<uint, uint> range = null;
                if (Accept("["))
                {
                    uint first = ParseUInt();
                    uint second = first;
                    if (Accept(":"))
                    {
                        second = ParseUInt();
                    }
                    Expect("]");
                    range = Tuple.Create(first, second);
                }
                return new CyVerilogExprSlice(t.Text, range);
            }
            // Any other token is taken as a number; punctuation here ends in ParseNumber's error.
            return CyVerilogExprConst.Create(ParseNumber(t));
        }

        /// <summary>Reads 4'b0101, 8'hFF, 'd3 or 5 (32 bits wide when no size is given).</summary>
        private CyVerilogInt ParseNumber(Token t)
        {
            // For example, "4'b01x1" gives tick 1, width 4 and digits "0101", so the value is 5.
            // "'hFF" is 32 bits wide with value 255, "8'sd12" skips the 's' and reads 12, and x, z
            // and ? digits all count as 0.
            var text = t.Text.Replace("_", string.Empty);
            int tick = text.IndexOf('\'');
            try
            {
                if (tick < 0)
                {
                    return new CyVerilogInt(32, uint.Parse(text, CultureInfo.InvariantCulture));
                }
                uint width = tick == 0 ? 32 : uint.Parse(text.Substring(0, tick), CultureInfo.InvariantCulture);
                int b = tick + 1;
                if (char.ToLowerInvariant(text[b]) == 's') b++;
                char radixChar = char.ToLowerInvariant(text[b]);
                string digits = text.Substring(b + 1).ToLowerInvariant().Replace('x', '0').Replace('z', '0').Replace('?', '0');
                // An unrecognized base letter falls back to radix 10.
                int radix = radixChar == 'b' ? 2 : radixChar == 'o' ? 8 : radixChar == 'h' ? 16 : 10;
                uint value = radix == 10 ? uint.Parse(digits, CultureInfo.InvariantCulture) : Convert.ToUInt32(digits, radix);
                return new CyVerilogInt(width, value);
            }
            catch (Exception ex)
            {
                throw Error(string.Format("'{0}' is not a valid number ({1})", t.Text, ex.Message), t);
            }
        }

        #endregion
    }
}
