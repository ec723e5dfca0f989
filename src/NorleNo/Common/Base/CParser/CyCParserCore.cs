/*
 * Turns the scanner's token stream into syntax-tree nodes by recursive descent, with one method
 * per grammar rule and the token tables below deciding which rule applies. Tokens are pulled on
 * demand into a lookahead buffer by Peek and consumed by Next, which also keeps a running brace
 * count for Recover. A rule that meets an unexpected token records a message in Errors through
 * report_error and throws CyCSyntaxException, which ParseWhole catches and turns into a null
 * result. Declarations, compound statements and for loops keep ScopeMgr in step with the source,
 * so ScopeMgr must be set before ParseWhole runs. Start resets the buffer and brace count for each
 * run, but Errors is cleared only by its owner.
 */
using System;
using System.Collections.Generic;
using TUVienna.CS_CUP.Runtime;
using S = NorleNo.Common.Base.CParser.CyCParserSyms;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// The C99 grammar (declarations, declarators, statements, expressions, type names) as a
    /// recursive-descent parser over the tokens of the scanner. The four parsers differ only in the
    /// start symbol their parse() reads. A syntax error goes into Errors and ends the rule being
    /// read (the whole-file parser skips on and reads the next declaration). Every declaration is
    /// passed to OnDeclaration once its ';' is read, so a typedef name is a type from the next token
    /// on; compound statements open a scope in ScopeMgr.
    /// </summary>
    public abstract class CyCParserCore : lr_parser
    {
        /// <summary>
        /// Unwinds the rules being read after a syntax error was reported.
        /// </summary>
        protected class CyCSyntaxException : Exception
        {
        }

        /// <summary>
        /// Storage-class keywords. Specifiers reads them only when it is reading a declaration, and
        /// StartsDecl uses them to tell a declaration from a statement.
        /// </summary>
        private static readonly Dictionary<int, CyCStorageClassSpecifierFlavor> s_storage = new Dictionary<int, CyCStorageClassSpecifierFlavor>
        {
            { S.TYPEDEF, CyCStorageClassSpecifierFlavor.TYPEDEF }, { S.EXTERN, CyCStorageClassSpecifierFlavor.EXTERN },
            { S.STATIC, CyCStorageClassSpecifierFlavor.STATIC }, { S.AUTO, CyCStorageClassSpecifierFlavor.AUTO },
            { S.REGISTER, CyCStorageClassSpecifierFlavor.REGISTER },
        };

        /// <summary>
        /// Qualifier keywords, shared by Specifiers, TypeQuals, StartsTypeName and the lookahead in
        /// ParamDecl.
        /// </summary>
        private static readonly Dictionary<int, CyCTypeQualFlavor> s_quals = new Dictionary<int, CyCTypeQualFlavor>
        {
            { S.CONST, CyCTypeQualFlavor.CONST }, { S.VOLATILE, CyCTypeQualFlavor.VOLATILE }, { S.RESTRICT, CyCTypeQualFlavor.RESTRICT },
        };

        /// <summary>
        /// Basic type keywords. StartsTypeName checks these so that CastExpr and sizeof can tell
        /// "(int)x" from "(x)".
        /// </summary>
        private static readonly Dictionary<int, CyCTypeSpecifierFlavor> s_types = new Dictionary<int, CyCTypeSpecifierFlavor>
        {
            { S.VOID, CyCTypeSpecifierFlavor.VOID }, { S.CHAR, CyCTypeSpecifierFlavor.CHAR }, { S.SHORT, CyCTypeSpecifierFlavor.SHORT },
            { S.INT, CyCTypeSpecifierFlavor.INT }, { S.LONG, CyCTypeSpecifierFlavor.LONG }, { S.FLOAT, CyCTypeSpecifierFlavor.FLOAT },
            { S.DOUBLE, CyCTypeSpecifierFlavor.DOUBLE }, { S.SIGNED, CyCTypeSpecifierFlavor.SIGNED },
            { S.UNSIGNED, CyCTypeSpecifierFlavor.UNSIGNED }, { S.BOOL, CyCTypeSpecifierFlavor.BOOL },
            { S.COMPLEX, CyCTypeSpecifierFlavor.COMPLEX }, { S.IMAGINARY, CyCTypeSpecifierFlavor.IMAGINARY },
        };

        /// <summary>
        /// AMPR, ASTERISK, PLUS and MINUS are also keys of s_binary. Position picks the table:
        /// UnaryExpr consults this one only where an operand begins, and BinaryExpr consults
        /// s_binary only after an operand has been read.
        /// </summary>
        private static readonly Dictionary<int, CyCUnaryOpFlavor> s_unary = new Dictionary<int, CyCUnaryOpFlavor>
        {
            { S.AMPR, CyCUnaryOpFlavor.ADDRESS_OF }, { S.ASTERISK, CyCUnaryOpFlavor.DEREFERENCE }, { S.PLUS, CyCUnaryOpFlavor.PLUS },
            { S.MINUS, CyCUnaryOpFlavor.NEGATE }, { S.TILDE, CyCUnaryOpFlavor.BIT_COMPLEMENT }, { S.EXCLAIM, CyCUnaryOpFlavor.LOG_COMPLEMENT },
        };

        /// <summary>
        /// AssignExpr consults this only after a whole conditional expression has been read.
        /// </summary>
        private static readonly Dictionary<int, CyCAssignOpFlavor> s_assign = new Dictionary<int, CyCAssignOpFlavor>
        {
            { S.EQUALS, CyCAssignOpFlavor.ASSIGN }, { S.MUL_ASSIGN, CyCAssignOpFlavor.MUL_ASSIGN }, { S.DIV_ASSIGN, CyCAssignOpFlavor.DIV_ASSIGN },
            { S.MOD_ASSIGN, CyCAssignOpFlavor.MOD_ASSIGN }, { S.ADD_ASSIGN, CyCAssignOpFlavor.ADD_ASSIGN },
            { S.SUB_ASSIGN, CyCAssignOpFlavor.SUB_ASSIGN }, { S.LEFT_ASSIGN, CyCAssignOpFlavor.LEFT_ASSIGN },
            { S.RIGHT_ASSIGN, CyCAssignOpFlavor.RIGHT_ASSIGN }, { S.AND_ASSIGN, CyCAssignOpFlavor.AND_ASSIGN },
            { S.XOR_ASSIGN, CyCAssignOpFlavor.XOR_ASSIGN }, { S.OR_ASSIGN, CyCAssignOpFlavor.OR_ASSIGN },
        };

        // binary operators by precedence level, 0 binding loosest
        private const int BINARY_LEVELS = 10;
        /// <summary>
        /// Each token maps to a precedence level paired with its operator. Levels run from 0 to
        /// BINARY_LEVELS - 1, and at BINARY_LEVELS BinaryExpr passes control to CastExpr. Tokens on
        /// the same level, such as PLUS and MINUS, associate left to right.
        /// </summary>
        private static readonly Dictionary<int, KeyValuePair<int, CyCBinaryOpFlavor>> s_binary = new Dictionary<int, KeyValuePair<int, CyCBinaryOpFlavor>>
        {
            { S.OR_OP, Level(0, CyCBinaryOpFlavor.LOG_OR) }, { S.AND_OP, Level(1, CyCBinaryOpFlavor.LOG_AND) },
            { S.PIPE, Level(2, CyCBinaryOpFlavor.BIT_OR) }, { S.CARET, Level(3, CyCBinaryOpFlavor.BIT_XOR) },
            { S.AMPR, Level(4, CyCBinaryOpFlavor.BIT_AND) }, { S.EQ_OP, Level(5, CyCBinaryOpFlavor.EQ) },
            { S.NE_OP, Level(5, CyCBinaryOpFlavor.NE) }, { S.LT, Level(6, CyCBinaryOpFlavor.LT) }, { S.GT, Level(6, CyCBinaryOpFlavor.GT) },
            { S.LE_OP, Level(6, CyCBinaryOpFlavor.LE) }, { S.GE_OP, Level(6, CyCBinaryOpFlavor.GE) },
            { S.LEFT_OP, Level(7, CyCBinaryOpFlavor.SHIFT_L) }, { S.RIGHT_OP, Level(7, CyCBinaryOpFlavor.SHIFT_R) },
            { S.PLUS, Level(8, CyCBinaryOpFlavor.ADD) }, { S.MINUS, Level(8, CyCBinaryOpFlavor.SUB) },
            { S.ASTERISK, Level(9, CyCBinaryOpFlavor.MUL) }, { S.FWD_SLASH, Level(9, CyCBinaryOpFlavor.DIV) },
            { S.PERCENT, Level(9, CyCBinaryOpFlavor.MOD) },
        };

        private static KeyValuePair<int, CyCBinaryOpFlavor> Level(int level, CyCBinaryOpFlavor flavor)
        {
            return new KeyValuePair<int, CyCBinaryOpFlavor>(level, flavor);
        }

        /// <summary>
        /// Lookahead buffer, where index 0 is the next unconsumed token. It grows only as far as
        /// Peek asks and is emptied by Start.
        /// </summary>
        private List<CyCSymbol> m_ahead = new List<CyCSymbol>();
        /// <summary>
        /// Errors collects messages from report_error across a run. Nothing in this class clears
        /// it; CyCParser clears it before it reuses a parser.
        /// </summary>
        private List<CyCError> m_errors = new List<CyCError>();
        /// <summary>
        /// Net count of '{' minus '}' consumed by Next since Start. Recover uses it to tell a ';'
        /// or '}' at file level from one nested inside braces.
        /// </summary>
        private int m_braces;
        /// <summary>
        /// Must be assigned before parsing, because Declaration, EnumSpecifier, ExternalDecl,
        /// CompoundStmt, the for statement and Recover all call into it.
        /// </summary>
        private CyCScopeMgr m_scopeMgr;

        public CyCScopeMgr ScopeMgr
        {
            get { return m_scopeMgr; }
            set { m_scopeMgr = value; }
        }

        public List<CyCError> Errors { get { return m_errors; } }

        /// <summary>
        /// Collects the message instead of printing it. Error passes the offending token as info,
        /// so each entry carries its position.
        /// </summary>
        public override void report_error(string message, object info)
        {
            m_errors.Add(new CyCError(message, info));
        }

        /// <summary>
        /// The action of the declaration rule, once its ';' is read.
        /// </summary>
        protected virtual void OnDeclaration(CyCDeclSpecifiers s, CyCInitDeclaratorList i)
        {
        }

        /// <summary>
        /// Reads startRule and then the end of input; null after a syntax error.
        /// </summary>
        protected Symbol ParseWhole(Func<ICyCASTNode> startRule)
        {
            // Clears lookahead and brace count, so no tokens or counts left over from an earlier
            // run are read.
            Start();
            try
            {
                ICyCASTNode tree = startRule();
                // Requiring EOF makes any trailing tokens a syntax error, so a parse that stops
                // early never yields a tree.
                Expect(S.EOF);
                // CyCParser reads the tree from the value of this symbol; the EOF kind only marks
                // a complete parse.
                return new Symbol(S.EOF, tree);
            }
            catch (CyCSyntaxException)
            {
                // The error was already recorded in Errors by Error, so a null tree is the only
                // signal the caller needs.
                return null;
            }
        }

        protected void Start()
        {
            m_ahead.Clear();
            m_braces = 0;
        }

        #region tokens

        protected CyCSymbol Peek(int k)
        {
            // scan() is called only as far as k needs: with an empty buffer, Peek(2) scans three
            // tokens. Peeking never consumes a token, so lookahead can look ahead freely.
            while (m_ahead.Count <= k)
            {
                m_ahead.Add((CyCSymbol)scan());
            }
            return m_ahead[k];
        }

        protected int La(int k) { return Peek(k).sym; }
        protected bool Is(int sym) { return La(0) == sym; }

        protected CyCSymbol Next()
        {
            CyCSymbol s = Peek(0);
            m_ahead.RemoveAt(0);
            // Braces are counted when consumed, not when peeked, so lookahead does not disturb the
            // count.
            if (s.sym == S.OPEN_BRACE) m_braces++;
            if (s.sym == S.CLOSE_BRACE) m_braces--;
            return s;
        }

        protected CyCSymbol Opt(int sym)
        {
            return Is(sym) ? Next() : null;
        }

        protected CyCSymbol Expect(int sym)
        {
            // Error has already reported the message; throwing unwinds every rule being read, up
            // to ParseWhole or the caller of Recover.
            if (!Is(sym)) throw Error();
            return Next();
        }

        // an identifier where a typedef name of an outer scope may be redeclared or named: a
        // member, a tag, a label
        protected CyCSymbol ExpectName()
        {
            // Also accepts TYPEDEF_NAME, so a member, tag or label that reuses a typedef's
            // spelling is still read as a name.
            return Is(S.TYPEDEF_NAME) ? Next() : Expect(S.IDENTIFIER);
        }

        /// <summary>
        /// Reports a syntax error at the next token and returns the exception that unwinds.
        /// </summary>
        protected Exception Error()
        {
            CyCSymbol at = Peek(0);
            // The message quotes the token text, or names the end of input when the scanner is at
            // EOF.
            report_error(at.sym == S.EOF ? "Syntax error at end of input" : "Syntax error at '" + at.Text + "'", at);
            return new CyCSyntaxException();
        }

        /// <summary>
        /// After an error at file level: skips past the ';' or '}' that ends the broken
        /// declaration or function, and goes back to the file scope.
        /// </summary>
        protected void Recover()
        {
            // Starts as EOF, so that if input is already at its end the optional ';' after a '}'
            // is not sought.
            int sym = S.EOF;
            while (!Is(S.EOF))
            {
                sym = Next().sym;
                // Stops only at a ';' or '}' outside every brace consumed since Start. For
                // example, after an error inside "int f() { x = ; }", the count is 1 at the inner
                // ';', so skipping goes on until the final '}' brings it to 0.
                if (m_braces <= 0 && (sym == S.SEMI || sym == S.CLOSE_BRACE)) break;
            }
            // The count is reset because skipping may leave it negative. Scopes that CompoundStmt
            // or a for statement entered stay open when an exception skips their ExitScope, so
            // every scope above the file scope is then popped.
            m_braces = 0;
            while (ScopeMgr.Depth > 1) ScopeMgr.ExitScope();
            // After a broken "struct s { ... };" the ';' that follows the '}' is also consumed, so
            // the next declaration starts cleanly.
            if (sym == S.CLOSE_BRACE) Opt(S.SEMI);
        }

        /// <summary>
        /// Tests the token k ahead without consuming anything. A typedef name counts because the
        /// scanner delivers it as its own token kind.
        /// </summary>
        private bool StartsTypeName(int k)
        {
            int s = La(k);
            return s_types.ContainsKey(s) || s_quals.ContainsKey(s) || s == S.STRUCT || s == S.UNION || s == S.ENUM || s == S.TYPEDEF_NAME;
        }

        /// <summary>
        /// Adds storage classes and inline to type-name starts; CompoundStmt, ExternalDecl and the
        /// for statement use this to choose between a declaration and a statement.
        /// </summary>
        private bool StartsDecl(int k)
        {
            return StartsTypeName(k) || s_storage.ContainsKey(La(k)) || La(k) == S.INLINE;
        }

        #endregion

        #region expressions

        protected CyCExpr Expression()
        {
            // The loop makes commas left-associative, so "a, b, c" becomes ((a, b), c).
            CyCExpr e = AssignExpr();
            while (Is(S.COMMA))
            {
                CyCSymbol comma = Next();
                e = new CyCCommaExpr(e, comma, AssignExpr());
            }
            return e;
        }

        protected CyCAssignExpr AssignExpr()
        {
            CyCAssignExpr left = CondExpr();
            CyCAssignOpFlavor flavor;
            // The parser first reads a conditional expression and then checks for an assignment
            // operator. A conditional, binary or cast expression cannot be assigned to, so "a + b
            // = c" reports its error at the '='.
            if (!s_assign.TryGetValue(La(0), out flavor)) return left;
            // the left side is a unary expression
            if (left is CyCCondExpr || left is CyCBinaryWithOpExpr || left is CyCCastExpr) throw Error();
            // Recursing for the right side makes assignment right-associative: "a = b = c" becomes
            // a = (b = c).
            CyCOp<CyCAssignOpFlavor> op = new CyCOp<CyCAssignOpFlavor>(flavor, Next());
            return new CyCAssignWithOpExpr(left, op, AssignExpr());
        }

        private CyCAssignExpr CondExpr()
        {
            CyCAssignExpr cond = BinaryExpr(0);
            if (!Is(S.QMARK)) return cond;
            CyCSymbol qmark = Next();
            // Between '?' and ':' a full expression is allowed, commas included, whereas the third
            // operand is only a conditional expression.
            CyCExpr trueExpr = Expression();
            CyCSymbol colon = Expect(S.COLON);
            // Recursing on the third operand nests to the right: "a ? b : c ? d : e" becomes a ? b
            // : (c ? d : e).
            return new CyCCondExpr(cond, qmark, trueExpr, colon, CondExpr());
        }

        private CyCConstExpr ConstExpr()
        {
            return new CyCConstExpr(CondExpr());
        }

        /// <summary>
        /// Each call reads operands one level tighter and then loops over operators of exactly its
        /// own level. In "a - b * c", level 8 first reads "a" from level 9, where the '-' stops the
        /// loop. It then takes the '-' and calls level 9, which reads "b * c", so the result is a -
        /// (b * c).
        /// </summary>
        private CyCAssignExpr BinaryExpr(int level)
        {
            if (level == BINARY_LEVELS) return CastExpr();
            CyCAssignExpr e = BinaryExpr(level + 1);
            KeyValuePair<int, CyCBinaryOpFlavor> op;
            // The level check makes a looser operator end this loop and return to the caller whose
            // level matches it.
            while (s_binary.TryGetValue(La(0), out op) && op.Key == level)
            {
                CyCOp<CyCBinaryOpFlavor> sym = new CyCOp<CyCBinaryOpFlavor>(op.Value, Next());
                e = new CyCBinaryWithOpExpr(e, sym, BinaryExpr(level + 1));
            }
            return e;
        }

        private CyCAssignExpr CastExpr()
        {
            // A '(' is read as a cast only when the token after it can start a type name;
            // otherwise the parenthesis goes to PrimaryExpr.
            if (Is(S.OPEN_PAREN) && StartsTypeName(1))
            {
                CyCSymbol open = Next();
                CyCTypeName typeName = TypeName();
                CyCSymbol close = Expect(S.CLOSE_PAREN);
                // A brace after "(type)" makes a compound literal. It is followed by postfix
                // operators, as in "(int[]){1, 2}[0]".
                if (Is(S.OPEN_BRACE)) return Postfix(CastedInitList(open, typeName, close));
                // The operand is itself a cast expression, so "(a)(b)x" chains casts.
                return new CyCCastExpr(open, typeName, close, CastExpr());
            }
            return UnaryExpr();
        }

        private CyCAssignExpr UnaryExpr()
        {
            CyCUnaryOpFlavor flavor;
            if (Is(S.INC_OP) || Is(S.DEC_OP))
            {
                CyCOp<CyCUnaryOpFlavor> op = new CyCOp<CyCUnaryOpFlavor>(Is(S.INC_OP) ? CyCUnaryOpFlavor.PRE_INC : CyCUnaryOpFlavor.PRE_DEC, Next());
                // The operand of prefix ++ or -- is a unary expression, so a cast directly after
                // ++ is not accepted.
                return new CyCPreIncDecSizeofExpr(op, UnaryExpr());
            }
            if (Is(S.SIZEOF))
            {
                CyCSymbol kwd = Next();
                // "sizeof (T)" takes the type form only when a type name follows the '('. "sizeof
                // (x)" falls through to the expression form, where (x) is a parenthesized primary.
                if (Is(S.OPEN_PAREN) && StartsTypeName(1))
                {
                    CyCSymbol open = Next();
                    CyCTypeName typeName = TypeName();
                    CyCSymbol close = Expect(S.CLOSE_PAREN);
                    if (!Is(S.OPEN_BRACE)) return new CyCSizeofTypeExpr(kwd, open, typeName, close);
                    // sizeof of a compound literal
                    return new CyCPreIncDecSizeofExpr(new CyCOp<CyCUnaryOpFlavor>(CyCUnaryOpFlavor.SIZEOF, kwd),
                        Postfix(CastedInitList(open, typeName, close)));
                }
                // Without a parenthesized type name, sizeof applies to a unary expression, so
                // "sizeof x + 1" takes the size of x only.
                return new CyCPreIncDecSizeofExpr(new CyCOp<CyCUnaryOpFlavor>(CyCUnaryOpFlavor.SIZEOF, kwd), UnaryExpr());
            }
            if (s_unary.TryGetValue(La(0), out flavor))
            {
                CyCOp<CyCUnaryOpFlavor> op = new CyCOp<CyCUnaryOpFlavor>(flavor, Next());
                // The operand of a unary operator is a cast expression, so "-(int)x" is accepted.
                return new CyCUnaryToCastExpr(op, CastExpr());
            }
            return Postfix(PrimaryExpr());
        }

        private CyCAssignExpr PrimaryExpr()
        {
            switch (La(0))
            {
                case S.IDENTIFIER:
                    return new CyCLiteralExpr(CyCLiteralExprFlavor.IDENTIFIER, Next());
                case S.CONSTANT:
                    return new CyCLiteralExpr(CyCLiteralExprFlavor.CONSTANT, Next());
                case S.STRING_LITERAL:
                    // adjacent string literals are one literal
                    CyCSymbol first = Next();
                    string text = first.Text;
                    while (Is(S.STRING_LITERAL)) text += " " + Next().Text;
                    // Adjacent literals become one literal, their texts joined by a single space,
                    // at the first literal's line and offset.
                    return new CyCLiteralExpr(CyCLiteralExprFlavor.STRING, new CyCSymbol(S.STRING_LITERAL, text, first.Line, first.LineOffset));
                case S.OPEN_PAREN:
                    CyCSymbol open = Next();
                    CyCExpr e = Expression();
                    return new CyCParenExpr(open, e, Expect(S.CLOSE_PAREN));
            }
            // Any other token, such as a keyword or a stray ')', cannot start an operand.
            throw Error();
        }

        /// <summary>
        /// The loop applies postfix operators left to right, so "f(x)[i].m++" becomes a call, then
        /// a subscript, then a member access, then a post-increment.
        /// </summary>
        private CyCAssignExpr Postfix(CyCAssignExpr e)
        {
            for (;;)
            {
                switch (La(0))
                {
                    case S.OPEN_SQUARE:
                        CyCSymbol openSquare = Next();
                        CyCExpr index = Expression();
                        e = new CyCSubscriptExpr(e, openSquare, index, Expect(S.CLOSE_SQUARE));
                        break;
                    case S.OPEN_PAREN:
                        CyCSymbol openParen = Next();
                        // Left null for "f()", so an empty call holds no argument list rather than
                        // an empty one.
                        CyCArgExprList args = null;
                        if (!Is(S.CLOSE_PAREN))
                        {
                            args = new CyCArgExprList();
                            // Arguments are assignment expressions, so commas separate arguments
                            // instead of forming comma expressions.
                            do args.Add(AssignExpr()); while (Opt(S.COMMA) != null);
                        }
                        e = new CyCFunctionCallExpr(e, openParen, args, Expect(S.CLOSE_PAREN));
                        break;
                    case S.PERIOD:
                    case S.PTR_OP:
                        CyCMemberSelectorFlavor selector = Is(S.PERIOD) ? CyCMemberSelectorFlavor.PERIOD : CyCMemberSelectorFlavor.ARROW;
                        CyCOp<CyCMemberSelectorFlavor> sel = new CyCOp<CyCMemberSelectorFlavor>(selector, Next());
                        // ExpectName lets a member be named like a typedef.
                        e = new CyCMemberSelectExpr(e, sel, ExpectName());
                        break;
                    case S.INC_OP:
                    case S.DEC_OP:
                        CyCUnaryOpFlavor flavor = Is(S.INC_OP) ? CyCUnaryOpFlavor.POST_INC : CyCUnaryOpFlavor.POST_DEC;
                        e = new CyCPostIncDecExpr(e, new CyCOp<CyCUnaryOpFlavor>(flavor, Next()));
                        break;
                    default:
                        return e;
                }
            }
        }

        private CyCAssignExpr CastedInitList(CyCSymbol open, CyCTypeName typeName, CyCSymbol close)
        {
            CyCSymbol openBrace = Expect(S.OPEN_BRACE);
            CyCInitializerList list = InitializerList();
            // The optional comma before the '}' relies on InitializerList leaving a trailing comma
            // unconsumed.
            CyCSymbol comma = Opt(S.COMMA);
            return new CyCCastedInitListExpr(open, typeName, close, openBrace, list, comma, Expect(S.CLOSE_BRACE));
        }

        private CyCInitializer Initializer()
        {
            // Without a brace, the initializer is a single assignment expression, so a comma ends
            // it.
            if (!Is(S.OPEN_BRACE)) return new CyCSingleInitializer(AssignExpr());
            CyCSymbol openBrace = Next();
            CyCInitializerList list = InitializerList();
            CyCSymbol comma = Opt(S.COMMA);
            return new CyCMultiInitializer(openBrace, list, comma, Expect(S.CLOSE_BRACE));
        }

        // items with optional designations, leaving a trailing ',' to the caller
        private CyCInitializerList InitializerList()
        {
            CyCInitializerList list = new CyCInitializerList();
            do
            {
                CyCDesignation designation = null;
                if (Is(S.OPEN_SQUARE) || Is(S.PERIOD))
                {
                    CyCDesignatorList designators = new CyCDesignatorList();
                    while (Is(S.OPEN_SQUARE) || Is(S.PERIOD))
                    {
                        if (Is(S.PERIOD))
                        {
                            CyCSymbol period = Next();
                            designators.Add(new CyCMemberDesignator(period, ExpectName()));
                            continue;
                        }
                        CyCSymbol open = Next();
                        CyCConstExpr index = ConstExpr();
                        designators.Add(new CyCArrayDesignator(open, index, Expect(S.CLOSE_SQUARE)));
                    }
                    // One '=' ends a run of designators, as in ".a[2].b = 1".
                    designation = new CyCDesignation(designators, Expect(S.EQUALS));
                }
                CyCInitializer item = Initializer();
                // The designation is attached after the item is built, because Initializer does
                // not read designations itself.
                item.m_designation = designation;
                list.Add(item);
            }
            while (Is(S.COMMA) && La(1) != S.CLOSE_BRACE && Next() != null);
            return list;
        }

        #endregion

        #region declarations

        /// <summary>
        /// Specifiers and qualifiers in source order (with storage classes and inline for a
        /// declaration). A typedef name is a specifier only while no type specifier was read;
        /// after one it is the name being declared.
        /// </summary>
        private List<CyCDeclSpecifiers> Specifiers(bool declaration)
        {
            List<CyCDeclSpecifiers> items = new List<CyCDeclSpecifiers>();
            bool typeSeen = false;
            for (;;)
            {
                int s = La(0);
                CyCStorageClassSpecifierFlavor storage;
                CyCTypeQualFlavor qual;
                CyCTypeSpecifierFlavor type;
                // Qualifiers never set typeSeen, so in "const T x" T is still a specifier. Any
                // type specifier does set it, so in "int T;" with T a typedef the loop stops at T,
                // and T becomes the declarator.
                if (declaration && s_storage.TryGetValue(s, out storage)) items.Add(new CyCStorageClassSpecifier(storage, Next()));
                else if (declaration && s == S.INLINE) items.Add(new CyCFunctionSpecifier(Next()));
                else if (s_quals.TryGetValue(s, out qual)) items.Add(new CyCTypeQual(qual, Next()));
                else if (typeSeen && s == S.TYPEDEF_NAME) break;
                else
                {
                    if (s_types.TryGetValue(s, out type)) items.Add(new CyCSimpleTypeSpecifier(type, Next()));
                    else if (s == S.STRUCT || s == S.UNION) items.Add(StructOrUnion());
                    else if (s == S.ENUM) items.Add(EnumSpecifier());
                    else if (s == S.TYPEDEF_NAME) items.Add(new CyCTypeNameSpecifier(Next()));
                    else break;
                    // Struct, union, enum and typedef-name specifiers also count as a type having
                    // been seen.
                    typeSeen = true;
                }
            }
            // Nothing read means the token cannot start a declaration or type name; for example,
            // an empty struct body fails here.
            if (items.Count == 0) throw Error();
            return items;
        }

        private CyCDeclSpecifiers DeclSpecifiers()
        {
            List<CyCDeclSpecifiers> items = Specifiers(true);
            // Links the items in source order through m_next and returns the head. Specifiers
            // guarantees at least one item, so items[0] exists.
            for (int i = 1; i < items.Count; i++)
            {
                items[i - 1].m_next = items[i];
            }
            return items[0];
        }

        private CyCTypeSpecQualList SpecQualList()
        {
            CyCTypeSpecQualList list = new CyCTypeSpecQualList();
            foreach (CyCDeclSpecifiers item in Specifiers(false))
            {
                // With declaration false, Specifiers yields no storage-class or inline items, only
                // type specifiers and qualifiers.
                list.Add((CyCTypeSpecQual)item);
            }
            return list;
        }

        private CyCStructUnionSpecifier StructOrUnion()
        {
            CyCSymbol kwd = Next();
            // Tags are read with either identifier kind, so a tag may share a typedef's spelling.
            CyCSymbol name = (Is(S.IDENTIFIER) || Is(S.TYPEDEF_NAME)) ? Next() : null;
            if (!Is(S.OPEN_BRACE))
            {
                // The tag may be left out only when a body follows, so "struct;" is an error.
                if (name == null) throw Error();
                return new CyCStructUnionSpecifier(kwd, name);
            }
            CyCSymbol openBrace = Next();
            CyCStructDeclList decls = new CyCStructDeclList();
            // The do-loop requires at least one member declaration before the '}'.
            do
            {
                CyCTypeSpecQualList specs = SpecQualList();
                CyCStructDeclaratorList declarators = new CyCStructDeclaratorList();
                do
                {
                    // A member that starts with ':' is an unnamed bit-field, such as ": 3", so its
                    // declarator is null.
                    CyCDeclarator declarator = Is(S.COLON) ? null : Declarator();
                    if (Is(S.COLON))
                    {
                        CyCSymbol colon = Next();
                        declarators.Add(new CyCStructDeclarator(declarator, colon, ConstExpr()));
                    }
                    else
                    {
                        declarators.Add(new CyCStructDeclarator(declarator));
                    }
                }
                while (Opt(S.COMMA) != null);
                decls.Add(new CyCStructDecl(specs, declarators, Expect(S.SEMI)));
            }
            while (!Is(S.CLOSE_BRACE));
            // The loop condition has already seen the '}', so Next consumes it.
            return new CyCStructUnionSpecifier(kwd, name, openBrace, decls, Next());
        }

        private CyCEnumSpecifier EnumSpecifier()
        {
            CyCSymbol kwd = Next();
            CyCSymbol name = (Is(S.IDENTIFIER) || Is(S.TYPEDEF_NAME)) ? Next() : null;
            if (!Is(S.OPEN_BRACE))
            {
                if (name == null) throw Error();
                return new CyCEnumSpecifier(kwd, name);
            }
            CyCSymbol openBrace = Next();
            CyCEnumeratorList enums = new CyCEnumeratorList();
            CyCSymbol comma = null;
            do
            {
                CyCSymbol constant = ExpectName();
                // Each enumerator enters the current scope as soon as its name is read, before its
                // value or the rest of the enum.
                ScopeMgr.AddIdentifier(constant.Text);
                CyCSymbol equals = Opt(S.EQUALS);
                enums.Add(equals == null ? new CyCEnumerator(constant) : new CyCEnumerator(constant, equals, ConstExpr()));
                comma = Opt(S.COMMA);
            }
            while (comma != null && !Is(S.CLOSE_BRACE));
            return new CyCEnumSpecifier(kwd, name, openBrace, enums, comma, Expect(S.CLOSE_BRACE));
        }

        /// <summary>
        /// Reads an optional pointer, then a name or a parenthesized inner declarator, then array
        /// and function suffixes. In "(*fp)(int)" the group holds "*fp" and the "(int)" suffix is
        /// attached to the group.
        /// </summary>
        protected CyCDeclarator Declarator()
        {
            CyCPointer pointer = Is(S.ASTERISK) ? Pointer() : null;
            CyCDirectDeclarator head;
            if (Is(S.OPEN_PAREN))
            {
                CyCSymbol open = Next();
                CyCDeclarator inner = Declarator();
                head = new CyCGroupedDirectDeclarator(open, inner, Expect(S.CLOSE_PAREN));
            }
            else
            {
                // ExpectName lets a declarator redeclare a typedef's spelling; Specifiers has
                // already stopped before such a name once a type was read.
                head = new CyCIdentifierDirectDeclarator(ExpectName());
            }
            while (Is(S.OPEN_SQUARE) || Is(S.OPEN_PAREN))
            {
                // Suffixes are appended in order, so "a[2][3]" gets two array suffixes on the same
                // head.
                head.Append(Is(S.OPEN_SQUARE) ? ArrayDeclarator() : FunctionDeclarator());
            }
            return new CyCDeclarator(pointer, head);
        }

        // [ [static] [type-qualifier-list] [static] [assignment-expression | *] ]
        private CyCArrayDirectDeclarator ArrayDeclarator()
        {
            CyCSymbol open = Next();
            CyCSymbol staticKwd = Opt(S.STATIC);
            CyCTypeQualList quals = TypeQuals();
            // 'static' may come before or after the qualifiers, as in "[static const 3]" or
            // "[const static 3]".
            if (staticKwd == null) staticKwd = Opt(S.STATIC);
            if (staticKwd != null)
            {
                // With 'static' the size is required.
                CyCAssignExpr size = AssignExpr();
                return new CyCArrayDirectDeclarator(open, staticKwd, quals, size, Expect(S.CLOSE_SQUARE));
            }
            // "[*]" is recognized only when ']' follows the '*' directly; "[*p]" is parsed as a
            // size expression.
            if (Is(S.ASTERISK) && La(1) == S.CLOSE_SQUARE)
            {
                CyCSymbol asterisk = Next();
                // Consumes the ']' just seen in lookahead.
                return new CyCArrayDirectDeclarator(open, quals, asterisk, Next());
            }
            CyCAssignExpr sizeExpr = Is(S.CLOSE_SQUARE) ? null : AssignExpr();
            return new CyCArrayDirectDeclarator(open, quals, sizeExpr, Expect(S.CLOSE_SQUARE));
        }

        // ( [parameter-type-list | identifier-list] )
        private CyCFunctionDirectDeclarator FunctionDeclarator()
        {
            CyCSymbol open = Next();
            // "()" has neither parameters nor identifiers.
            if (Is(S.CLOSE_PAREN)) return new CyCFunctionDirectDeclarator(open, Next());
            // Only a plain identifier starts an old-style identifier list. A typedef name or a
            // keyword, as in "f(T)" or "f(int a)", starts a parameter-type list.
            if (!Is(S.IDENTIFIER))
            {
                CyCParamTypeList paramTypes = ParamTypeList();
                return new CyCFunctionDirectDeclarator(open, paramTypes, Expect(S.CLOSE_PAREN));
            }
            CyCSymbolList identifiers = new CyCSymbolList();
            do identifiers.Add(Expect(S.IDENTIFIER)); while (Opt(S.COMMA) != null);
            return new CyCFunctionDirectDeclarator(open, identifiers, Expect(S.CLOSE_PAREN));
        }

        private CyCPointer Pointer()
        {
            CyCSymbol asterisk = Next();
            CyCTypeQualList quals = TypeQuals();
            CyCPointer inner = Is(S.ASTERISK) ? Pointer() : null;
            // Four node shapes, chosen by whether qualifiers follow this '*' and whether another
            // '*' follows. "* const *" gives a qualified pointer that wraps a plain one.
            if (quals == null) return (inner == null) ? new CyCPointer(asterisk) : new CyCPointerPointer(asterisk, inner);
            return (inner == null) ? new CyCPointerTypeQualList(asterisk, quals) : new CyCPointerTypeQualListPointer(asterisk, quals, inner);
        }

        // null when no qualifier follows
        private CyCTypeQualList TypeQuals()
        {
            // Left null rather than empty when no qualifier follows, so callers test for null.
            CyCTypeQualList list = null;
            CyCTypeQualFlavor flavor;
            while (s_quals.TryGetValue(La(0), out flavor))
            {
                if (list == null) list = new CyCTypeQualList();
                list.Add(new CyCTypeQual(flavor, Next()));
            }
            return list;
        }

        private CyCParamTypeList ParamTypeList()
        {
            CyCParamDeclList list = new CyCParamDeclList();
            list.Add(ParamDecl());
            while (Is(S.COMMA))
            {
                // "..." is accepted only after a comma and always ends the list.
                if (La(1) == S.ELLIPSIS)
                {
                    CyCSymbol comma = Next();
                    return new CyCParamTypeList(list, comma, Next());
                }
                Next();
                list.Add(ParamDecl());
            }
            return new CyCParamTypeList(list);
        }

        private CyCParamDecl ParamDecl()
        {
            CyCDeclSpecifiers specifiers = DeclSpecifiers();
            if (Is(S.COMMA) || Is(S.CLOSE_PAREN)) return new CyCParamDecl(specifiers);
            // a declarator names something: past its '*', qualifiers and '(' comes a name (a typedef
            // name right after '(' starts a parameter list instead)
            int k = 0;
            while (La(k) == S.ASTERISK || La(k) == S.OPEN_PAREN || s_quals.ContainsKey(La(k))) k++;
            // The scan skips '*', '(' and qualifiers to find a name. "int (*f)(void)" reaches f
            // and is named, "int (*)(void)" reaches ')' and is abstract, and "int (T)" with T a
            // typedef is abstract: a function taking T.
            bool named = La(k) == S.IDENTIFIER || (La(k) == S.TYPEDEF_NAME && (k == 0 || La(k - 1) != S.OPEN_PAREN));
            return named ? new CyCParamDecl(specifiers, Declarator()) : new CyCParamDecl(specifiers, AbstractDeclarator());
        }

        protected CyCTypeName TypeName()
        {
            CyCTypeSpecQualList specs = SpecQualList();
            // An abstract declarator is read only when '*', '(' or '[' follows the specifiers.
            if (Is(S.ASTERISK) || Is(S.OPEN_PAREN) || Is(S.OPEN_SQUARE)) return new CyCTypeName(specs, AbstractDeclarator());
            return new CyCTypeName(specs);
        }

        private CyCAbstractDeclarator AbstractDeclarator()
        {
            CyCPointer pointer = Is(S.ASTERISK) ? Pointer() : null;
            CyCDirectAbstractDeclarator head = null;
            // A '(' groups only when '*', '(' or '[' follows it. In "int (int)" the '(' starts a
            // function suffix, while in "int (*)(int)" it groups "*".
            if (Is(S.OPEN_PAREN) && (La(1) == S.ASTERISK || La(1) == S.OPEN_PAREN || La(1) == S.OPEN_SQUARE))
            {
                CyCSymbol open = Next();
                CyCAbstractDeclarator inner = AbstractDeclarator();
                head = new CyCGroupedAbstractDeclarator(open, inner, Expect(S.CLOSE_PAREN));
            }
            while (Is(S.OPEN_SQUARE) || Is(S.OPEN_PAREN))
            {
                CyCDirectAbstractDeclarator suffix;
                CyCSymbol open = Next();
                if (open.sym == S.OPEN_PAREN)
                {
                    // "()" leaves the parameter list null.
                    CyCParamTypeList paramTypes = Is(S.CLOSE_PAREN) ? null : ParamTypeList();
                    suffix = new CyCFunctionAbstractDeclarator(open, paramTypes, Expect(S.CLOSE_PAREN));
                }
                else
                {
                    // The '*' is taken as "[*]" only when ']' follows it at once.
                    CyCSymbol asterisk = (Is(S.ASTERISK) && La(1) == S.CLOSE_SQUARE) ? Next() : null;
                    CyCAssignExpr size = (asterisk != null || Is(S.CLOSE_SQUARE)) ? null : AssignExpr();
                    suffix = new CyCArrayAbstractDeclarator(open, size, asterisk, Expect(S.CLOSE_SQUARE));
                }
                // The first suffix becomes the head, and later ones are appended to it.
                if (head == null) head = suffix;
                else head.Append(suffix);
            }
            if (head == null)
            {
                // With no pointer and no suffix nothing was declared, and the error points at the
                // current token.
                if (pointer == null) throw Error();
                return pointer;
            }
            // A pointer with suffixes is wrapped; one part alone is returned by itself.
            return (pointer == null) ? head : new CyCPointerToDirectAbstractDeclarator(pointer, head);
        }

        /// <summary>
        /// declaration-specifiers [init-declarator-list] ; with the specifiers, and the first
        /// declarator if any, already read. The declared names enter the current scope.
        /// </summary>
        private CyCDecl Declaration(CyCDeclSpecifiers specifiers, CyCDeclarator declarator)
        {
            CyCInitDeclaratorList list = null;
            // A declaration with no declarator, such as "struct s;", leaves the list null.
            if (declarator != null || !Is(S.SEMI))
            {
                list = new CyCInitDeclaratorList();
                // The first declarator is read here only when ExternalDecl has not already read
                // it.
                if (declarator == null) declarator = Declarator();
                for (;;)
                {
                    CyCSymbol equals = Opt(S.EQUALS);
                    list.Add(equals == null ? new CyCInitDeclarator(declarator) : new CyCInitDeclarator(declarator, equals, Initializer()));
                    if (Opt(S.COMMA) == null) break;
                    declarator = Declarator();
                }
            }
            CyCDecl decl = new CyCDecl(specifiers, list, Expect(S.SEMI));
            if (list != null)
            {
                foreach (CyCInitDeclarator init in list)
                {
                    // Names enter the scope only after the ';'. A name is therefore not yet known
                    // while its own initializer, or a later declarator in the same declaration, is
                    // being read.
                    ScopeMgr.AddIdentifier(NameOf(init.m_declarator));
                }
            }
            // Runs after the names are added; the list is null when there is no declarator.
            OnDeclaration(specifiers, list);
            return decl;
        }

        private static string NameOf(CyCDeclarator declarator)
        {
            CyCGroupedDirectDeclarator grouped = declarator.m_directDeclarator as CyCGroupedDirectDeclarator;
            // Unwraps groups down to the name, so "(*(fp))" yields fp.
            if (grouped != null) return NameOf(grouped.m_declarator);
            return ((CyCIdentifierDirectDeclarator)declarator.m_directDeclarator).m_identifier.Text;
        }

        /// <summary>
        /// The parameter list right after the name a function declarator declares.
        /// </summary>
        private static CyCParamTypeList ParamsOf(CyCDeclarator declarator)
        {
            CyCDirectDeclarator d = declarator.m_directDeclarator;
            CyCGroupedDirectDeclarator grouped = d as CyCGroupedDirectDeclarator;
            CyCParamTypeList inner = (grouped != null) ? ParamsOf(grouped.m_declarator) : null;
            // A name found inside a group wins. In "int (*f(int a))(char)" the inner f gives "(int
            // a)", not "(char)". Otherwise only a function suffix directly after the name counts,
            // so "int a[3]" gives null.
            if (inner != null || d.m_next == null || !(d.m_next is CyCFunctionDirectDeclarator)) return inner;
            return ((CyCFunctionDirectDeclarator)d.m_next).m_paramTypes;
        }

        /// <summary>
        /// function-definition or declaration
        /// </summary>
        protected CyCExternalDecl ExternalDecl()
        {
            CyCDeclSpecifiers specifiers = DeclSpecifiers();
            if (Is(S.SEMI)) return Declaration(specifiers, null);
            CyCDeclarator declarator = Declarator();
            // A function definition is taken when '{' or a declaration start follows the
            // declarator; the second case covers old-style parameter declarations. Anything else
            // makes it a declaration whose first declarator is already read.
            if (!Is(S.OPEN_BRACE) && !StartsDecl(0)) return Declaration(specifiers, declarator);

            // The function's name enters the current scope before the body's scope is opened.
            ScopeMgr.AddIdentifier(NameOf(declarator));
            CyCDeclList declList = null;
            while (!Is(S.OPEN_BRACE))
            {
                // old-style parameter declarations
                if (declList == null) declList = new CyCDeclList();
                // Each old-style parameter declaration runs through Declaration and enters the
                // current scope.
                declList.Add(Declaration(DeclSpecifiers(), null));
            }
            return new CyCFunctionDef(specifiers, declarator, declList, CompoundStmt(ParamsOf(declarator)));
        }

        #endregion

        #region statements

        /// <summary>
        /// { [block-item-list] } in a new scope; a function body's scope holds its parameters.
        /// </summary>
        private CyCCompoundStmt CompoundStmt(CyCParamTypeList parameters)
        {
            // The new scope opens after '{' and receives the parameters. Unnamed ones, such as
            // "int (char)", add nothing.
            CyCSymbol openBrace = Expect(S.OPEN_BRACE);
            ScopeMgr.EnterScope();
            if (parameters != null)
            {
                foreach (CyCParamDecl param in parameters.m_paramDecls)
                {
                    if (param.m_declarator != null) ScopeMgr.AddIdentifier(NameOf(param.m_declarator));
                }
            }
            CyCBlockItemList items = new CyCBlockItemList();
            while (!Is(S.CLOSE_BRACE))
            {
                // a declaration, unless a typedef name labels a statement
                if (StartsDecl(0) && !(Is(S.TYPEDEF_NAME) && La(1) == S.COLON)) items.Add(Declaration(DeclSpecifiers(), null));
                else items.Add(Statement());
            }
            // An error inside the braces skips the ExitScope below; Recover pops scopes left open.
            CyCSymbol closeBrace = Next();
            ScopeMgr.ExitScope();
            return new CyCCompoundStmt(openBrace, items, closeBrace);
        }

        protected CyCStmt Statement()
        {
            CyCSymbol kwd, open, close, colon;
            CyCExpr e;
            switch (La(0))
            {
                case S.IDENTIFIER:
                case S.TYPEDEF_NAME:
                    // An identifier without a ':' after it is left to the expression statement
                    // below.
                    if (La(1) != S.COLON) break;
                    CyCSymbol label = Next();
                    colon = Next();
                    return new CyCLabelTgtStmt(label, colon, Statement());
                case S.CASE:
                    kwd = Next();
                    CyCConstExpr value = ConstExpr();
                    colon = Expect(S.COLON);
                    return new CyCCaseStmt(kwd, value, colon, Statement());
                case S.DEFAULT:
                    kwd = Next();
                    colon = Expect(S.COLON);
                    return new CyCDefaultStmt(kwd, colon, Statement());
                case S.OPEN_BRACE:
                    return CompoundStmt(null);
                case S.IF:
                    kwd = Next();
                    open = Expect(S.OPEN_PAREN);
                    e = Expression();
                    close = Expect(S.CLOSE_PAREN);
                    CyCStmt thenStmt = Statement();
                    CyCSymbol elseKwd = Opt(S.ELSE);
                    // The nested Statement call meets an 'else' first, so each else binds to the
                    // nearest if.
                    return new CyCIfStmt(kwd, open, e, close, thenStmt, elseKwd, (elseKwd == null) ? null : Statement());
                case S.SWITCH:
                case S.WHILE:
                    kwd = Next();
                    open = Expect(S.OPEN_PAREN);
                    e = Expression();
                    close = Expect(S.CLOSE_PAREN);
                    // switch and while share the same head and differ only in the node built.
                    if (kwd.sym == S.SWITCH) return new CyCSwitchStmt(kwd, open, e, close, Statement());
                    return new CyCWhileStmt(kwd, open, e, close, Statement());
                case S.DO:
                    kwd = Next();
                    CyCStmt body = Statement();
                    CyCSymbol whileKwd = Expect(S.WHILE);
                    open = Expect(S.OPEN_PAREN);
                    e = Expression();
                    close = Expect(S.CLOSE_PAREN);
                    return new CyCDoWhileStmt(kwd, body, whileKwd, open, e, close, Expect(S.SEMI));
                case S.FOR:
                    kwd = Next();
                    open = Expect(S.OPEN_PAREN);
                    // a declaration here is scoped to the loop
                    ScopeMgr.EnterScope();
                    // Either branch consumes the first ';'. The scope opened above also covers the
                    // condition, the step and the body.
                    CyCBlockItem init = StartsDecl(0) ? Declaration(DeclSpecifiers(), null) : ExprStmt();
                    // An empty condition, as in "for (;;)", is read as an expression statement
                    // with a null expression.
                    CyCExprStmt cond = ExprStmt();
                    e = Is(S.CLOSE_PAREN) ? null : Expression();
                    close = Expect(S.CLOSE_PAREN);
                    CyCForStmt loop = new CyCForStmt(kwd, open, init, cond, e, close, Statement());
                    // Closed only after the body, so a name declared in the loop head is visible
                    // in the body; an error skips this step.
                    ScopeMgr.ExitScope();
                    return loop;
                case S.GOTO:
                    kwd = Next();
                    CyCSymbol target = ExpectName();
                    return new CyCGotoStmt(kwd, target, Expect(S.SEMI));
                case S.CONTINUE:
                    kwd = Next();
                    return new CyCContinueStmt(kwd, Expect(S.SEMI));
                case S.BREAK:
                    kwd = Next();
                    return new CyCBreakStmt(kwd, Expect(S.SEMI));
                case S.RETURN:
                    kwd = Next();
                    e = Is(S.SEMI) ? null : Expression();
                    return new CyCReturnStmt(kwd, e, Expect(S.SEMI));
            }
            // Any other token starts an expression statement, and an unexpected token is reported
            // from PrimaryExpr.
            return ExprStmt();
        }

        private CyCExprStmt ExprStmt()
        {
            // A lone ';' gives a null expression.
            CyCExpr e = Is(S.SEMI) ? null : Expression();
            return new CyCExprStmt(e, Expect(S.SEMI));
        }

        #endregion
    }
}
