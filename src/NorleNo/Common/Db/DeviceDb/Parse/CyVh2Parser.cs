/*
 * Reads a hardware-description text through a CyVh2Lex token stream and records what it declares
 * in a CyBuildDB: the entity name, pins, attributes, signals, signal equations, component
 * instances and their port connections. Parse resets the per-run state, then ParseStatementList
 * hands each top-level statement to a recursive-descent method chosen by one token of lookahead.
 * The methods share the token position through LookAhead, NextToken and PushBackToken, which keep
 * a pushback stack and a short history of line numbers so errors can report the current line. Each
 * error is printed to the console and counted, and the eleventh error throws to abandon the pass.
 * An architecture declaration ends the pass, and Parse returns the error count, so 0 means
 * success.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;

using NorleNo.Common.Db.DeviceDb.Arch;

namespace NorleNo.Common.Db.DeviceDb.Parse
{
    /// <summary>
    /// The debugger view shows the line of the last consumed token and the running error count.
    /// </summary>
    [DebuggerDisplay("m_curLine={m_curLine} m_errorCount={m_errorCount}")]
    public class CyVh2Parser
    {
        public CyVh2Parser()
        {
        }

        /// <summary>
        /// Outcome of one top-level statement: CONTINUE keeps the statement loop running, while
        /// FAIL and ABORT_PASS both end it; FAIL also makes sure the error count is non-zero.
        /// </summary>
        private enum Status
        {
            CONTINUE,
            FAIL,
            ABORT_PASS,
        }

        /// <summary>
        /// Resets the lexer, database, error count, pushback stack, line history and current line
        /// before parsing, so one instance can parse several files one after another. Returns the
        /// number of errors reported; for example, a file with two bad statements returns 2.
        /// </summary>
        public int Parse(string file, TextReader r, CyBuildDB db)
        {
            m_file = file;
            m_lexer = new CyVh2Lex(r, db);
            m_db = db;
            m_errorCount = 0;
            // The stack and line queue must exist before the first LookAhead or NextToken, which
            // both touch them.
            m_pushBackStack = new Stack<CyVh2Token>();
            m_prevLineQueue = new LinkedList<int>();
            m_curLine = 0;
            return ParseStatementList();
        }

        /// <summary>
        /// Loops until the lookahead is EOF, dispatching one statement per pass. ABORT_PASS stops
        /// the loop after an architecture; FAIL stops it with at least one counted error. A
        /// YYABORT_Exception, thrown by ReportError after the eleventh error, stops it the same
        /// way. Any other exception is logged as an internal error and counted before the count is
        /// returned.
        /// </summary>
        int ParseStatementList()
        {
            CyVh2Token tok;
            Status s;

            try
            {
                // LookAhead leaves the token pending, so ParseStatement and the method it picks
                // read the same token again.
                while ((tok = LookAhead()) != null && tok.TokenId != CyVh2TokenId.EOF)
                {
                    s = ParseStatement();
                    switch (s)
                    {
                        case Status.ABORT_PASS:
                            goto INVALIDATE;
                        case Status.FAIL:
                            if (m_errorCount == 0)
                                m_errorCount = 1; // just to make sure we get non-zero error count
                            goto INVALIDATE;
                        case Status.CONTINUE:
                            continue;
                        default:
                            Trace.Fail("Internal error: Invalid parser status.");
                            continue;
                    }
                }
            }
            catch (YYABORT_Exception)
            {
                if (m_errorCount == 0)
                    m_errorCount = 1; // just to make sure we get non-zero error count
                goto INVALIDATE;
            }
            catch (Exception e)
            {
                // No token is passed, so the message is tagged with the line of the last consumed
                // token, and the exception text is folded into it.
                ReportError(null, string.Format("Internal error in parser: {0}", e));
            }
            // Every way out of the loop ends here; there is nothing to undo, only the count to
            // return.
            INVALIDATE:;

            return m_errorCount;
        }

        /// <summary>
        /// Readable token descriptions used only to build "Expected ..." messages; keyword and
        /// punctuation entries carry their own quotes so they appear quoted in the message.
        /// </summary>
        readonly string BITLIT = "bit literal";
        readonly string NAME = "identifier";
        readonly string INTEGER = "integer";
        readonly string REAL = "real";
        readonly string STRING = "string";

        readonly string AND = "'and'";
        readonly string ARCHITECTURE = "'architecture'";
        readonly string ATTRIBUTE = "'attribute'";
        readonly string COMPONENT = "'component'";
        readonly string BEGINX = "'begin'";
        readonly string END = "'end'";
        readonly string ENTITY = "'entity'";
        readonly string GENERIC = "'generic'";
        readonly string IN = "'in'";
        readonly string INOUT = "'inout'";
        readonly string IS = "'is'";
        readonly string MAP = "'map'";
        readonly string NOT = "'not'";
        readonly string OF = "'of'";
        readonly string OR = "'or'";
        readonly string OTHERS = "'others'";
        readonly string OUT = "'out'";
        readonly string PACKAGE = "'package'";
        readonly string PORT = "'port'";
        readonly string SIGNAL = "'signal'";
        readonly string TERMINAL = "'terminal'";
        readonly string USE = "'use'";

        readonly string SEMI = "';'";
        readonly string LP = "'('";
        readonly string RP = "')'";
        readonly string COLON = "':'";
        readonly string GOESTO = "'=>'";
        readonly string GETS = "'<='";

        /// <summary>
        /// Chooses a statement form from the lookahead without consuming it; each sub-parser then
        /// reads and checks its own leading keyword. An architecture returns ABORT_PASS whatever
        /// its outcome, so nothing after it in the file is parsed. Any other failed statement is
        /// skipped through its ';', so the next loop pass starts on a fresh statement.
        /// </summary>
        Status ParseStatement()
        {
            bool ok = true;
            CyVh2Token tok = LookAhead();
            switch (tok.TokenId)
            {
                case CyVh2TokenId.ARCHITECTURE:
                    ParseArchDecl();
                    return Status.ABORT_PASS;
                case CyVh2TokenId.ATTRIBUTE:
                    ok = ParseAttrDecl();
                    break;
                case CyVh2TokenId.ENTITY:
                    ok = ParseEntityDecl();
                    break;
                case CyVh2TokenId.PACKAGE:
                    ok = ParsePkgDecl();
                    break;
                case CyVh2TokenId.USE:
                    ok = ParseUseStatement();
                    break;
                default:
                    // Any other leading token is an error that lists the five statement keywords.
                    ReportErrorExpected(tok, USE, ENTITY, ATTRIBUTE, ARCHITECTURE, PACKAGE);
                    ok = false;
                    break;
            }
            if (!ok)
                SyncToSEMI();
            return Status.CONTINUE;
        }

        /// <summary>
        /// Type names accept the same tokens as any other name, including the keywords that
        /// IsKeywordName lets through.
        /// </summary>
        private bool ParseTypeName(out CyNameNode name)
        {
            return ParseKeywordName(out name);
        }


        #region use declaration parsing support methods

        /// <summary>
        /// Accepts "use a.b.c;". The parsed names are dropped, so the database receives nothing
        /// from this statement.
        /// </summary>
        bool ParseUseStatement()
        {
            CyVh2Token tok;
            List<CyNameNode> names;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.USE)
            {
                ReportErrorExpected(tok, USE);
                return false;
            }

            if (!ParseQualifiedName(out names))
                return false;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.SEMI)
            {
                ReportErrorExpected(tok, SEMI);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads one or more names separated by periods and stops at the first token after a name
        /// that is not a period, leaving it pending. For example, "a.b.c;" yields [a, b, c] with
        /// ';' still unread. On failure the list is emptied, so a caller never sees a partial name.
        /// </summary>
        bool ParseQualifiedName(out List<CyNameNode> names)
        {
            CyNameNode name;
            CyVh2Token tok;

            names = new List<CyNameNode>();
            while (true)
            {

                if (!ParseKeywordName(out name))
                {
                    names.Clear();
                    return false;
                }

                names.Add(name);

                tok = LookAhead();
                switch (tok.TokenId)
                {
                    case CyVh2TokenId.PERIOD:
                        tok = NextToken();
                        continue;
                    default:
                        return true;
                }
            }
        }

        #endregion use declaration parsing support methods

        #region Entity declaration parsing support methods

        /// <summary>
        /// Accepts "entity NAME is [port (...);] {attribute ...} end NAME ;". SetEntityName runs
        /// only after the closing ';' is seen, but pins and attributes from the body have already
        /// been sent to the database by then. The name after 'end' is read only to consume it.
        /// </summary>
        bool ParseEntityDecl()
        {
            CyVh2Token tok;
            CyNameNode name, name2;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.ENTITY)
            {
                ReportErrorExpected(tok, ENTITY);
                return false;
            }

            if (!ParseKeywordName(out name))
                return false;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.IS)
            {
                ReportErrorExpected(tok, IS);
                return false;
            }

            if (!ParseEntityBody())
                return false;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.END)
            {
                ReportErrorExpected(tok, END);
                return false;
            }

            if (!ParseKeywordName(out name2))
                return false;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.SEMI)
            {
                ReportErrorExpected(tok, SEMI);
                return false;
            }

            m_db.SetEntityName(new CyName(name));

            return true;
        }

        /// <summary>
        /// Both sections are optional and must come in this order: the port clause first, then any
        /// attribute declarations. ParsePortStatement skips to ';' by itself when it fails.
        /// </summary>
        bool ParseEntityBody()
        {
            CyVh2Token tok;

            tok = LookAhead();
            if (tok.TokenId == CyVh2TokenId.PORT)
            {
                ParsePortStatement();
                tok = LookAhead();
            }

            if (tok.TokenId == CyVh2TokenId.ATTRIBUTE)
            {
                if (!ParseAttrDeclList())
                    return false;
            }

            return true;
        }

        #endregion Entity declaration parsing support methods

        #region port statement parsing support methods

        /// <summary>
        /// Accepts "port ( decl ; decl ... ) ;". Unlike most methods here, it skips ahead through
        /// the next ';' itself on every error before returning false.
        /// </summary>
        private bool ParsePortStatement()
        {
            CyVh2Token tok;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.PORT)
            {
                ReportErrorExpected(tok, PORT);
                SyncToSEMI();
                return false;
            }

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.LP)
            {
                ReportErrorExpected(tok, LP);
                SyncToSEMI();
                return false;
            }

            if (!ParsePortDeclBody())
            {
                SyncToSEMI();
                return false; // already reported the error
            }

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.RP)
            {
                ReportErrorExpected(tok, RP);
                SyncToSEMI();
                return false;
            }

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.SEMI)
            {
                ReportErrorExpected(tok, SEMI);
                SyncToSEMI();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parses port declarations separated by ';' and carries on after a bad one, so every
        /// declaration is checked and each good one still creates a pin; returns false if any
        /// failed. The loop consumes each separator and stops on the first token that is not ';',
        /// normally ')', which is pushed back for the caller. Example: "a : in bit; b : out bit)"
        /// parses a, eats ';', parses b, reads ')' and pushes it back.
        /// </summary>
        private bool ParsePortDeclBody()
        {
            int bad = 0;
            CyVh2Token tok;

            if (!ParsePortDecl())
                bad++;

            while ((tok = NextToken()) != null && tok.TokenId == CyVh2TokenId.SEMI)
            {
                if (!ParsePortDecl())
                    bad++;
            }

            // next was what we expected... push it back.
            PushBackToken(tok);

            return (bad == 0);
        }

        /// <summary>
        /// Accepts "[terminal] NAME : DIRECTION TYPE". A leading 'terminal' makes the pin ANALOG,
        /// otherwise it is DIGITAL. The type name is parsed, but only the name, the direction and
        /// the signal type are passed to CreatePin.
        /// </summary>
        private bool ParsePortDecl()
        {
            CyVh2Token tok;
            CyNameNode sigPortName, typeName;
            CyDirName dirName;
            CySignalType type = CySignalType.DIGITAL;

            tok = LookAhead();
            if (tok.TokenId == CyVh2TokenId.TERMINAL)
            {
                tok = NextToken();
                type = CySignalType.ANALOG;
            }

            if (!ParseSigPortName(out sigPortName))
                return false;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.COLON)
            {
                ReportErrorExpected(tok, COLON);
                return false;
            }

            tok = NextToken();
            // in, out and inout all arrive as one DIRECTION token, so the message lists the three
            // words.
            if (tok.TokenId != CyVh2TokenId.DIRECTION)
            {
                ReportErrorExpected(tok, IN, OUT, INOUT);
                return false;
            }

            // CyBuildDB.GetDirection later turns this parsed direction into the value CreatePin
            // takes.
            dirName = tok.AsDirName;

            if (!ParseTypeName(out typeName))
                return false;

            m_db.CreatePin(new CyName(sigPortName), CyBuildDB.GetDirection(dirName), type);

            return true;
        }

        private bool ParseSigPortName(out CyNameNode name)
        {
            return ParseKeywordName(out name);
        }

        #endregion port statement parsing support methods

        #region attribute declaration parsing support methods

        /// <summary>
        /// Parses zero or more attribute declarations and stops at the first that fails, without
        /// skipping ahead. When the lookahead is not 'attribute' it returns true and leaves that
        /// token pending.
        /// </summary>
        private bool ParseAttrDeclList()
        {
            CyVh2Token tok;

            tok = LookAhead();
            while (tok != null && tok.TokenId == CyVh2TokenId.ATTRIBUTE)
            {
                if (!ParseAttrDecl())
                    return false;
                tok = LookAhead();
            }

            return true;
        }

        /// <summary>
        /// Accepts "attribute NAME of ELEMENT : TYPE is VALUE ;". Unlike the element and type
        /// names, the attribute name must be a plain NAME token, so a keyword is rejected there.
        /// SetAttribute runs only after the closing ';', so a broken declaration records nothing.
        /// </summary>
        private bool ParseAttrDecl()
        {
            CyVh2Token tok;
            CyNameNode attrName, elemName, typeName;
            CyProp prop;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.ATTRIBUTE)
            {
                ReportErrorExpected(tok, ATTRIBUTE);
                return false;
            }

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.NAME)
            {
                ReportErrorExpected(tok, NAME); // should not happen!
                return false;
            }

            attrName = tok.AsName;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.OF)
            {
                ReportErrorExpected(tok, OF);
                return false;
            }

            if (!ParseKeywordName(out elemName))
                return false;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.COLON)
            {
                ReportErrorExpected(tok, COLON);
                return false;
            }

            if (!ParseTypeName(out typeName))
                return false;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.IS)
            {
                ReportErrorExpected(tok, IS);
                return false;
            }

            if (!ParsePropertyValue(out prop))
                return false;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.SEMI)
            {
                ReportErrorExpected(tok, SEMI);
                return false;
            }

            // Got a valid declaration of something
            m_db.SetAttribute(new CyName(attrName), new CyName(elemName), new CyName(typeName), prop);

            return true;
        }

        #endregion attribute declaration parsing - support methods

        /// <summary>
        /// Consumes one value token and wraps it in a property: REAL becomes a real value, INTEGER
        /// and BITLIT an integer read through AsInt, and NAME and QSTRING a name read through
        /// AsName. On failure prop is null and the bad token has been consumed.
        /// </summary>
        private bool ParsePropertyValue(out CyProp prop)
        {
            CyVh2Token tok;

            tok = NextToken();
            switch (tok.TokenId)
            {
                case CyVh2TokenId.REAL:
                    prop = CyBuildDB.CreateProp(tok.AsReal);
                    break;

                case CyVh2TokenId.INTEGER:
                case CyVh2TokenId.BITLIT:
                    prop = CyBuildDB.CreateProp(tok.AsInt);
                    break;

                case CyVh2TokenId.NAME:
                case CyVh2TokenId.QSTRING:
                    prop = CyBuildDB.CreateProp(new CyName(tok.AsName));
                    break;
                
                default:
                    ReportErrorExpected(tok, REAL, INTEGER, BITLIT, STRING, NAME);
                    prop = null;
                    return false;
                }
            return true;
        }

        /// <summary>
        /// Reads one connection value in one of three forms: "others =&gt; X", where X is a bit
        /// literal or a name, which produces a target flagged with true; a bare bit literal; or a
        /// name. Bit-literal targets come from the instance method m_db.ToPortTarget, while the
        /// name after 'others' goes through the static CyBuildDB.ToPortTarget. In the bare-name
        /// case the name is read without reporting, so a token that is not a name is pushed back
        /// and then named in the combined error.
        /// </summary>
        private bool ParsePortValue(out CyPortTarget portVal)
        {
            bool ok = true;
            portVal = null;
            CyVh2Token tok = LookAhead();
            CyNameNode name;

            if (tok.TokenId == CyVh2TokenId.OTHERS)
            {
                // we got an others clause yah!
                NextToken(); // eat the 'others' token

                tok = NextToken(); // eat the '=>'
                if (tok.TokenId != CyVh2TokenId.GOESTO)
                {
                    ReportErrorExpected(tok, GOESTO);
                    return false;
                }

                tok = LookAhead();

                if (tok.TokenId == CyVh2TokenId.BITLIT)
                {
                    NextToken();
                    portVal = m_db.ToPortTarget(tok.AsInt, true);
                }
                else if (IsKeywordName(tok))
                {
                    // IsKeywordName has already accepted the lookahead, so this call consumes it
                    // and fills name.
                    Trace.Assert(ParseKeywordName(out name, false));
                    portVal = CyBuildDB.ToPortTarget(name, true);
                }
                else
                {
                    ok = false; // don't recognize this token
                }

                // The unrecognised token is consumed here, so the error message quotes it and the
                // caller moves on past it.
                if (!ok)
                {
                    tok = NextToken();
                    ReportErrorExpected(tok, BITLIT, NAME);
                    return false;
                }
            }
            else if (tok.TokenId == CyVh2TokenId.BITLIT)
            {
                NextToken(); // eat the bit literal
                portVal = m_db.ToPortTarget(tok.AsInt);
            }
            else if (ParseKeywordName(out name, false))
            {
                portVal = m_db.ToPortTarget(name);
            }
            else
            {
                ReportErrorExpected(tok, OTHERS, BITLIT, NAME);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts "architecture NAME of ENTITY is HEAD begin BODY end NAME ;". It returns FAIL at
        /// the first mismatch without skipping ahead, and ABORT_PASS after a complete declaration.
        /// The architecture and entity names are read but not passed to the database.
        /// </summary>
        private Status ParseArchDecl()
        {
            CyVh2Token tok;
            CyNameNode archName, entName, name;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.ARCHITECTURE)
            {
                ReportErrorExpected(tok, ARCHITECTURE);
                return Status.FAIL;
            }

            if (!ParseKeywordName(out archName))
                return Status.FAIL;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.OF)
            {
                ReportErrorExpected(tok, OF);
                return Status.FAIL;
            }

            if (!ParseKeywordName(out entName))
                return Status.FAIL;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.IS)
            {
                ReportErrorExpected(tok, IS);
                return Status.FAIL;
            }

            if (!ParseArchHead())
                return Status.FAIL;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.BEGINX)
            {
                ReportErrorExpected(tok, BEGINX);
                return Status.FAIL;
            }

            if (!ParseArchBody())
                return Status.FAIL;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.END)
            {
                ReportErrorExpected(tok, END);
                return Status.FAIL;
            }

            if (!ParseKeywordName(out name))
                return Status.FAIL;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.SEMI)
            {
                ReportErrorExpected(tok, SEMI);
                return Status.FAIL;
            }

            return Status.ABORT_PASS;
        }

        /// <summary>
        /// Consumes signal, terminal and attribute declarations in any order and number. It returns
        /// true, without consuming it, on the first other token (normally 'begin') or at EOF, and
        /// returns false at the first declaration that fails.
        /// </summary>
        private bool ParseArchHead()
        {
            CyVh2Token tok;

            while ((tok = LookAhead()) != null && tok.TokenId != CyVh2TokenId.EOF)
            {
                switch (tok.TokenId)
                {
                    case CyVh2TokenId.SIGNAL:
                        if (!ParseSigDecl())
                            return false;
                        break;
                    case CyVh2TokenId.TERMINAL:
                        if (!ParseSigDecl())
                            return false;
                        break;
                    case CyVh2TokenId.ATTRIBUTE:
                        if (!ParseAttrDecl())
                            return false;
                        break;
                    default:
                        return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Accepts "signal|terminal NAME : TYPE ;", where 'terminal' gives an ANALOG signal and
        /// 'signal' a DIGITAL one. The error for a wrong leading word names only 'signal'. The type
        /// name is parsed, but only the name and the signal type reach CreateSignal.
        /// </summary>
        private bool ParseSigDecl()
        {
            CyVh2Token tok;
            CyNameNode sigName, typeName;
            CySignalType type = CySignalType.DIGITAL;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.SIGNAL && tok.TokenId != CyVh2TokenId.TERMINAL)
            {
                ReportErrorExpected(tok, SIGNAL);
                return false;
            }
            if (tok.TokenId == CyVh2TokenId.TERMINAL)
            {
                type = CySignalType.ANALOG;
            }

            if (!ParseKeywordName(out sigName))
                return false;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.COLON)
            {
                ReportErrorExpected(tok, COLON);
                return false;
            }

            if (!ParseTypeName(out typeName))
                return false;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.SEMI)
            {
                ReportErrorExpected(tok, SEMI);
                return false;
            }

            m_db.CreateSignal(new CyName(sigName), type);

            return true;
        }

        /// <summary>
        /// Each body statement starts with a name token, consumed here, and the next token picks
        /// the form: ':' means a component instance, '&lt;=' means a signal assignment. Because
        /// IsKeywordName accepts 'end', the closing 'end' also enters the loop and is caught in the
        /// default branch, then pushed back for ParseArchDecl. A token that is not a name ends the
        /// loop and is pushed back as well. A failed assignment or unexpected token is skipped
        /// through its ';' and parsing goes on, so this method returns true on every path.
        /// </summary>
        private bool ParseArchBody()
        {
            CyVh2Token tok;

            while ((tok = NextToken()) != null && IsKeywordName(tok)) // got an identifier (not a keyword)
            {
                bool ok = true;
                CyVh2Token ahead;
                ahead = LookAhead();
                switch (ahead.TokenId)
                {
                    // An instance statement reads through its own ';', so no skipping is done for
                    // it here.
                    case CyVh2TokenId.COLON: // Comp inst with equals sign
                        ParseCompInstStatement(tok); // reads up to its own ';'
                        break;
                    case CyVh2TokenId.GETS: // LHS assignment
                        ok = ParseSigAssignStatement(tok);
                        break;
                    default:
                        if (tok.TokenId == CyVh2TokenId.END)
                        {
                            // end of body
                            PushBackToken(tok);
                            return true;
                        }
                        ReportErrorExpected(ahead, GETS, COLON);
                        ok = false;
                        break;
                }
                if (!ok)
                    SyncToSEMI();
            }

            // push back that identifier we just ate
            PushBackToken(tok);

            return true;
        }

        /// <summary>
        /// Accepts "NAME &lt;= EQN ;", where the name token was already consumed by the caller.
        /// AssignEqn runs only once the ';' is seen. Example: "y &lt;= a and not b or c;" gives an
        /// equation with two product terms, a·¬b and c.
        /// </summary>
        private bool ParseSigAssignStatement(CyVh2Token tok)
        {
            CyNameNode sigName;
            CyEqn eqn;

            if (!ParseKeywordName(tok, out sigName))
            {
                ReportErrorExpected(tok, NAME);
                return false;
            }

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.GETS)
            {
                ReportErrorExpected(tok, GETS);
                return false;
            }

            if (!ParseEqn(out eqn))
                return false;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.SEMI)
            {
                ReportErrorExpected(tok, SEMI);
                return false;
            }

            m_db.AssignEqn(new CyName(sigName), eqn);
            
            return true;
        }

        /// <summary>
        /// Reads a name, optionally preceded by 'not'. "not a" becomes a negative literal through
        /// CreateNegativeLiteral, and "a" becomes a positive CyLiteral. The name is read without
        /// its own report, so the combined message quotes the lookahead captured at entry, which in
        /// the first branch is the 'not' token.
        /// </summary>
        private bool ParseLiteral(out CyLiteral literal)
        {
            literal = null;
            CyNameNode name;
            CyVh2Token tok = LookAhead();

            if (tok.TokenId == CyVh2TokenId.NOT)
            {
                NextToken(); // eat it!

                if (!ParseKeywordName(out name, false))
                {
                    ReportErrorExpected(tok, NOT, NAME);
                    return false;
                }
                literal = CyBuildDB.CreateNegativeLiteral(name);
            }
            else
            {
                if (!ParseKeywordName(out name, false))
                {
                    ReportErrorExpected(tok, NOT, NAME);
                    return false;
                }
                literal = new CyLiteral(name, CyPolarity.POSITIVE);
            }
            return true;
        }

        /// <summary>
        /// Reads a product term: either a parenthesised product term or one literal, followed by
        /// any number of "and LITERAL", each folded in with AddLiteral. Example: "a and not b and
        /// c" creates the term from a, then adds ¬b, then c. Only the first factor may be
        /// parenthesised; each factor after 'and' must be a plain literal.
        /// </summary>
        private bool ParsePterm(out CyPterm pterm)
        {
            pterm = null;
            CyLiteral literal;
            CyVh2Token tok = LookAhead();

            if (tok.TokenId == CyVh2TokenId.LP)
            {
                NextToken();
                if (!ParsePterm(out pterm))
                    return false;

                tok = NextToken();
                if (tok.TokenId != CyVh2TokenId.RP)
                {
                    ReportErrorExpected(tok, RP);
                    return false;
                }
            }
            else
            {
                if (!ParseLiteral(out literal))
                    return false;

                pterm = m_db.CreatePterm(literal);
            }

            while ((tok = LookAhead()) != null && tok.TokenId == CyVh2TokenId.AND)
            {
                NextToken();

                if (!ParseLiteral(out literal))
                {
                    pterm = null;
                    return false;
                }
                pterm = m_db.AddLiteral(pterm, literal);
            }

            return true;
        }

        /// <summary>
        /// Reads a sum of product terms: a parenthesised equation, a bit literal or a product term,
        /// followed by any number of "or PTERM" added with AddPterm. A constant such as 1 becomes
        /// an equation through CreateEqn(int). Example: "(a or b) or c" builds the inner equation
        /// inside the parentheses, then adds c as one more product term.
        /// </summary>
        private bool ParseEqn(out CyEqn eqn)
        {
            eqn = null;
            CyVh2Token tok = LookAhead();

            CyPterm pterm;

            if (tok.TokenId == CyVh2TokenId.LP)
            {
                NextToken();
                if (!ParseEqn(out eqn))
                    return false;

                tok = NextToken();
                if (tok.TokenId != CyVh2TokenId.RP)
                {
                    ReportErrorExpected(tok, RP);
                    return false;
                }
            }
            else if (tok.TokenId == CyVh2TokenId.BITLIT)
            {
                NextToken(); // eat the bit literal
                eqn = m_db.CreateEqn(tok.AsInt);
            }
            else
            {
                if (!ParsePterm(out pterm))
                    return false;
                
                eqn = m_db.CreateEqn(pterm);
            }

            while ((tok = LookAhead()) != null && tok.TokenId == CyVh2TokenId.OR)
            {
                NextToken(); // eat the or

                if (!ParsePterm(out pterm))
                {
                    eqn = null;
                    return false;
                }
                eqn = CyBuildDB.AddPterm(eqn, pterm);
            }
            return true;
        }
        
        /// <summary>
        /// Accepts "NAME : TYPE [generic map (...)] port map (...) ;" with the instance name
        /// already consumed by the caller. Each clause runs only if everything before it succeeded,
        /// but the closing ';' is checked in every case. After a good ';', ClearCache runs whether
        /// or not the earlier parts succeeded.
        /// </summary>
        private bool ParseCompInstStatement(CyVh2Token kwName)
        {
            bool ok = true;
            CyPropSet propSet;

            if (!ParseCompInstHead(kwName))
                ok = false;

            if (ok && !ParseGenericMapClause(out propSet))
                ok = false;

            if (ok && !ParsePortMapClause())
                ok = false;

            CyVh2Token tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.SEMI)
            {
                ReportErrorExpected(tok, SEMI);
                SyncToSEMI();
                return false;
            }

            // do the component instantiation step
            m_db.ClearCache();
            return ok;
        }

        /// <summary>
        /// Clears the component cache before MakeCacheComp, so each instance starts from an empty
        /// cache. A null result is reported without a token, so the message carries the current
        /// line, and the statement fails.
        /// </summary>
        private bool ParseCompInstHead(CyVh2Token tok)
        {
            CyNameNode instName, typeName;

            if (!ParseKeywordName(tok, out instName))
            {
                ReportErrorExpected(tok, NAME);
                return false;
            }

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.COLON)
            {
                ReportErrorExpected(tok, COLON);
                return false;
            }

            if (!ParseKeywordName(out typeName))
                return false;

            m_db.ClearCache();
        
            if (m_db.MakeCacheComp(new CyName(instName), new CyName(typeName)) == null)
            {
                ReportError(null, string.Format("Unable to create component of type '{0}'", typeName));
                return false;
            }

            return true;
        }

        /// <summary>
        /// The generic map is optional: when it is absent this returns true with propSet null. When
        /// it is present, "generic map ( ... )" is parsed and the resulting set is passed through
        /// MakeCompGeneric.
        /// </summary>
        private bool ParseGenericMapClause(out CyPropSet propSet)
        {
            propSet = null;
            CyVh2Token tok = LookAhead();

            if (tok.TokenId == CyVh2TokenId.GENERIC)
            {
                NextToken(); // eat it

                tok = NextToken();
                if (tok.TokenId != CyVh2TokenId.MAP)
                {
                    ReportErrorExpected(tok, MAP);
                    return false;
                }

                tok = NextToken();
                if (tok.TokenId != CyVh2TokenId.LP)
                {
                    ReportErrorExpected(tok, LP);
                    return false;
                }

                if (!ParseGenericMapBody(out propSet))
                    return false;

                tok = NextToken();
                if (tok.TokenId != CyVh2TokenId.RP)
                {
                    ReportErrorExpected(tok, RP);
                    return false;
                }
                propSet = m_db.MakeCompGeneric(propSet);
            }
            return true;
        }
    
        /// <summary>
        /// Reads one or more comma-separated "NAME =&gt; VALUE" items. The first item creates the
        /// set and each later item is added with InsertFree; propSet is null on failure.
        /// </summary>
        bool ParseGenericMapBody(out CyPropSet propSet)
        {
            CyVh2Token tok;
            CyProp prop;

            propSet = null;

            if (!ParseGenericMapItem(out prop))
                return false;

            propSet = CyBuildDB.CreatePropSet(prop);

            while ((tok = LookAhead()) != null && tok.TokenId == CyVh2TokenId.COMMA)
            {
                NextToken(); // eat the comma
                if (!ParseGenericMapItem(out prop))
                {
                    propSet = null;
                    return false;
                }
                propSet.InsertFree(prop);
            }
            return true;
        }

        /// <summary>
        /// Example: "WIDTH =&gt; 8" parses 8 as an integer property, then names it WIDTH.
        /// </summary>
        private bool ParseGenericMapItem(out CyProp prop)
        {
            prop = null;
            CyNameNode name;
            CyVh2Token tok;

            if (!ParseKeywordName(out name))
                return false;
            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.GOESTO)
            {
                ReportErrorExpected(tok, GOESTO);
                return false;
            }

            if (!ParsePropertyValue(out prop))
                return false;

            prop.Name = new CyName(name);
            return true;
        }

        /// <summary>
        /// Unlike the generic map, the port map must be present: "port map ( ... )".
        /// </summary>
        private bool ParsePortMapClause()
        {
            CyVh2Token tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.PORT)
            {
                ReportErrorExpected(tok, PORT);
                return false;
            }

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.MAP)
            {
                ReportErrorExpected(tok, MAP);
                return false;
            }

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.LP)
            {
                ReportErrorExpected(tok, LP);
                return false;
            }

            if (!ParsePortMapBody())
                return false;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.RP)
            {
                ReportErrorExpected(tok, RP);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads comma-separated port-map items and stops at the first that fails.
        /// </summary>
        private bool ParsePortMapBody()
        {
            CyVh2Token tok;

            if (!ParsePortMapItem())
                return false;

            while ((tok = LookAhead()) != null && tok.TokenId == CyVh2TokenId.COMMA)
            {
                NextToken(); // eat the comma
                if (!ParsePortMapItem())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Each item is "PORT =&gt; TARGET". The target is parsed only after CachePortDef has found
        /// the port, so the database already knows which port the target belongs to.
        /// </summary>
        private bool ParsePortMapItem()
        {
            bool ok;

            if ((ok = ParsePortMapsTo()))
                ParsePortTarget();

            return ok;
        }

        /// <summary>
        /// Looks the port up on the cached component; a port that is not found is reported without
        /// a token position, so the message carries the current line.
        /// </summary>
        private bool ParsePortMapsTo()
        {
            CyNameNode sigPortName;
            CyVh2Token tok;

            if (!ParseSigPortName(out sigPortName))
                return false;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.GOESTO)
            {
                ReportErrorExpected(tok, GOESTO);
                return false;
            }

            if (m_db.CachePortDef(new CyName(sigPortName)) == null)
            {
                ReportError(null, string.Format("Unable to find port name '{0}' on component.", sigPortName));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Three target forms: a quoted string passed to MakePortConst; a parenthesised comma list
        /// of port values; or a single port value. A list is sent to the database in steps:
        /// OpenPortList receives the first target and how many follow, NextPortList receives each
        /// later target in order, and DonePortList closes the list. Example with 3 targets: n = 2,
        /// so OpenPortList(t0, 2) runs, then j = 1 sends t1 and j = 0 sends t2, then DonePortList.
        /// A single target skips the loop and is closed only when IsPortTargetOpen(t0) is false.
        /// </summary>
        private bool ParsePortTarget()
        {
            CyPortTarget portVal;

            CyVh2Token ahead = LookAhead();

            // The quoted string is read with AsName, the same accessor used for names.
            if (ahead.TokenId == CyVh2TokenId.QSTRING)
            {
                NextToken();
                m_db.MakePortConst(new CyName(ahead.AsName));
            }
            else
            {
                List<CyPortTarget> targets = new List<CyPortTarget>();

                if (ahead.TokenId == CyVh2TokenId.LP)
                {
                    NextToken();

                    if (!ParsePortTargetBody(targets))
                        return false;

                    ahead = NextToken();
                    if (ahead.TokenId != CyVh2TokenId.RP)
                    {
                        ReportErrorExpected(ahead, RP);
                        return false;
                    }
                }
                else
                {
                    if (!ParsePortValue(out portVal))
                        return false;
                    targets.Add(portVal);
                }

                int n = targets.Count - 1;
                if (targets.Count >= 1 && !m_db.OpenPortList(targets[0], n)) // needed to pass n-1 as the num items to process
                {
                    ReportError(null, "Problem with the port list");
                    return false;
                }

                // n - j runs from 1 up to n, so the remaining targets go out in source order.
                for (int j = n - 1; j >= 0; j--)
                {
                    if (!m_db.NextPortList(targets[n - j]))
                    {
                        ReportError(null, "Problem with the port list");
                        return false;
                    }
                }

                // If we are looking at a bit string and not yet done, then
                // close it. (There are port lists of one port as well.) Don't
                // quit if we decide we are looking at a bit string and find
                // that we aren't...
                if (targets.Count != 1 || !m_db.IsPortTargetOpen(targets[0]))
                {
                    if (!m_db.DonePortList())
                    {
                        ReportError(null, "Problem with port list.");
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Appends the values in source order and stops at the first failure, leaving the list
        /// partly filled for a caller that then returns false.
        /// </summary>
        private bool ParsePortTargetBody(List<CyPortTarget> portTargets)
        {
            CyPortTarget portVal;

            if (!ParsePortValue(out portVal))
                return false;

            portTargets.Add(portVal);

            CyVh2Token tok;
            while ((tok = LookAhead()) != null && tok.TokenId == CyVh2TokenId.COMMA)
            {
                NextToken(); // eat the comma
                if (!ParsePortValue(out portVal))
                    return false;
                portTargets.Add(portVal);
            }
            return true;
        }

        /// <summary>
        /// Accepts "package NAME is COMPONENT end ;": exactly one component declaration, with 'end'
        /// followed directly by ';' and no repeated name. The package name is only consumed, but
        /// the component's port clause goes through ParsePortDecl, which calls CreatePin just as
        /// entity ports do.
        /// </summary>
        private bool ParsePkgDecl()
        {
            CyVh2Token tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.PACKAGE)
            {
                ReportErrorExpected(tok, PACKAGE);
                return false;
            }

            CyNameNode name;
            if (!ParseKeywordName(out name))
                return false;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.IS)
            {
                ReportErrorExpected(tok, IS);
                return false;
            }

            if (!ParseCompDecl())
                return false;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.END)
            {
                ReportErrorExpected(tok, END);
                return false;
            }

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.SEMI)
            {
                ReportErrorExpected(tok, SEMI);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts "component NAME port (...); {attribute ...} end component ;". The port clause is
        /// required here, unlike in an entity.
        /// </summary>
        bool ParseCompDecl()
        {
            CyNameNode name;
            CyVh2Token tok;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.COMPONENT)
            {
                ReportErrorExpected(tok, COMPONENT);
                return false;
            }

            if (!ParseKeywordName(out name))
                return false;
        
            if (!ParsePortStatement())
                return false;

            if (!ParseAttrDeclList())
                return false;

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.END)
            {
                ReportErrorExpected(tok, END);
                return false;
            }

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.COMPONENT)
            {
                ReportErrorExpected(tok, COMPONENT);
                return false;
            }

            tok = NextToken();
            if (tok.TokenId != CyVh2TokenId.SEMI)
            {
                ReportErrorExpected(tok, SEMI);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Consumes one token and accepts it as a name if IsKeywordName does, reporting a failure.
        /// </summary>
        private bool ParseKeywordName(out CyNameNode name)
        {
            return ParseKeywordName(out name, true);
        }

        /// <summary>
        /// With reportError false, a rejected token is pushed back and no error is counted, so
        /// callers can try another form or report a combined message.
        /// </summary>
        private bool ParseKeywordName(out CyNameNode name, bool reportError)
        {
            CyVh2Token tok = NextToken();
            if (!ParseKeywordName(tok, out name))
            {
                if (reportError)
                    ReportErrorExpected(tok, NAME);
                else
                    PushBackToken(tok);
                name = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks an already-consumed token without consuming or reporting anything, leaving any
        /// report to the caller.
        /// </summary>
        private bool ParseKeywordName(CyVh2Token tok, out CyNameNode name)
        {
            if (!IsKeywordName(tok, out name))
            {
                name = null;
                return false;
            }
            return true;
        }

        private bool IsKeywordName(CyVh2Token tok)
        {
            CyNameNode name;
            return IsKeywordName(tok, out name);
        }

        /// <summary>
        /// Most keywords are accepted as names, so an identifier may be a word such as 'end' or
        /// 'port'. A DIRECTION token yields the name of its direction. Punctuation, literals,
        /// quoted strings, NOT and TERMINAL are among the tokens rejected.
        /// </summary>
        private bool IsKeywordName(CyVh2Token tok, out CyNameNode value)
        {
            switch (tok.TokenId)
            {
                case CyVh2TokenId.ARCHITECTURE:
                case CyVh2TokenId.ATTRIBUTE:
                case CyVh2TokenId.BEGINX:
                case CyVh2TokenId.COMPONENT:
                case CyVh2TokenId.END:
                case CyVh2TokenId.ENTITY:
                case CyVh2TokenId.GENERIC:
                case CyVh2TokenId.IS:
                case CyVh2TokenId.LABEL:
                case CyVh2TokenId.MAP:
                case CyVh2TokenId.OF:
                case CyVh2TokenId.OTHERS:
                case CyVh2TokenId.PACKAGE:
                case CyVh2TokenId.PORT:
                case CyVh2TokenId.SIGNAL:
                case CyVh2TokenId.USE:
                case CyVh2TokenId.NAME:
                case CyVh2TokenId.OR:  // to keep eqn expansion in order 
                case CyVh2TokenId.AND: // to keep eqn expansion in order 
                    value = tok.AsName;
                    break;
                case CyVh2TokenId.DIRECTION:
                    value = tok.AsDirName.Name;
                    break;
                default:
                    value = null;
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Builds "Unexpected token 'x'. Expected A, B, or C", with "or " placed before the last
        /// entry when there are two or more. Example: a ';' token with IN, OUT, INOUT gives
        /// "Unexpected token ';'. Expected 'in', 'out', or 'inout'".
        /// </summary>
        private void ReportErrorExpected(CyVh2Token errTok, params string[] expect)
        {
            StringBuilder sb = new StringBuilder("Unexpected token '");
            sb.Append(errTok.Text);
            sb.Append("'. Expected ");

            for (int i = 0; i < expect.Length; ++i)
            {
                if (i > 0)
                    sb.Append(", ");
                if (expect.Length > 1 && i == expect.Length - 1)
                    sb.Append("or ");

                sb.Append(expect[i]);
            }

            ReportError(errTok, sb.ToString());
        }

        /// <summary>
        /// Prints the file with the token's line and offset, or with m_curLine when no token is
        /// given.
        /// </summary>
        private void ReportError(CyVh2Token errTok, string msg)
        {
            if (errTok != null)
            {
                Console.WriteLine("ERROR: {0}({1},{2}) : {3}", m_file, errTok.Line, errTok.Offset, msg);
            }
            else
            {
                Console.WriteLine("ERROR: {0}({1}) : {2}", m_file, m_curLine, msg);
            }

            // Every call counts one error; the eleventh throws YYABORT_Exception, which unwinds
            // every parse method back to ParseStatementList.
            m_errorCount++;
            if (m_errorCount > 10)
                YYABORT();
        }

        // syncs forward to the next semicolon - thowing away everything and stops with the scanner ready at the semi.
        private void SyncToSEMI()
        {
            // Consumes tokens up to and including the next ';', or up to and including EOF;
            // nothing is pushed back.
            CyVh2Token tok;
            while ((tok = NextToken()) != null && tok.TokenId != CyVh2TokenId.SEMI && tok.TokenId != CyVh2TokenId.EOF) {}
        }

        private void YYABORT()
        {
            // Throwing lets the abort escape any depth of recursion in a single step.
            throw new YYABORT_Exception();
        }

        /// <summary>
        /// Peeks without consuming: it reads from the lexer only when the stack is empty, so
        /// repeated calls return the same token and leave the line history alone.
        /// </summary>
        public CyVh2Token LookAhead()
        {
            if (m_pushBackStack.Count == 0)
                m_pushBackStack.Push(m_lexer.NextToken());

            return m_pushBackStack.Peek();
        }

        /// <summary>
        /// Takes a pushed-back token first and reads from the lexer otherwise.
        /// </summary>
        public CyVh2Token NextToken()
        {
            CyVh2Token retVal;
            if (m_pushBackStack.Count > 0)
                retVal = m_pushBackStack.Pop();
            else
                retVal = m_lexer.NextToken();

            // The old line is saved before m_curLine moves to the new token, keeping at most
            // PUSHBACK_LIMIT (2) entries, so PushBackToken can restore it.
            m_prevLineQueue.AddLast(m_curLine);
            if (m_prevLineQueue.Count > PUSHBACK_LIMIT)
                m_prevLineQueue.RemoveFirst();

            m_curLine = retVal.Line;

            return retVal;
        }

        /// <summary>
        /// Undoes one NextToken: the token goes back on the stack and m_curLine returns to the line
        /// saved when that token was read.
        /// </summary>
        public void PushBackToken(CyVh2Token tok)
        {
            m_pushBackStack.Push(tok);
            m_curLine = m_prevLineQueue.Last.Value;
            m_prevLineQueue.RemoveLast();
        }

        /// <summary>
        /// Number of earlier line numbers NextToken keeps for PushBackToken to restore.
        /// </summary>
        private const int PUSHBACK_LIMIT = 2;

        private string m_file;
        private CyVh2Lex m_lexer;
        private CyBuildDB m_db;
        /// <summary>
        /// Counted by ReportError and returned by Parse; going past 10 aborts the pass.
        /// </summary>
        private int m_errorCount;
        /// <summary>
        /// Last in, first out, so the most recently pushed-back token is the next one read.
        /// </summary>
        private Stack<CyVh2Token> m_pushBackStack;
        private LinkedList<int> m_prevLineQueue;
        /// <summary>
        /// Line of the last consumed token, used for messages that have no token of their own.
        /// </summary>
        private int m_curLine;
    }
}
