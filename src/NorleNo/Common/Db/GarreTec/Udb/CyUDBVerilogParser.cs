/*
 * Recognizes an expression by recursive descent: parse primes the first token, reads one
 * Expression and then requires EOF. Expression handles the conditional, Binary climbs the
 * precedence levels of BinaryLevels, Unary takes prefix operators, and Primary takes operands and
 * brackets. They all share the one-token lookahead in m_token. Once Error sets m_failed, the loops
 * and Primary stop consuming, so only the first error is reported.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>
    /// Checks the syntax of a UDB Verilog expression read from YYLexer: operators with the
    /// Verilog precedences, conditional, unary reductions, bit and part selects, concatenations
    /// and replications. A syntax error is reported through error_fct with its place, and parse
    /// returns false.
    /// </summary>
    public class CyUDBVerilogParser
    {
        /// <summary>
        /// Lowest precedence first: level 0 is || and the last level is *, / and %. So * binds
        /// tighter than +, and + tighter than &lt;&lt;.
        /// </summary>
        private static readonly yytokentype[][] BinaryLevels =
        {
            new[] { yytokentype.VL_LOGICAL_OR },
            new[] { yytokentype.VL_LOGICAL_AND },
            new[] { yytokentype.VL_BIT_RED_OR, yytokentype.VL_RED_NOR },
            new[] { yytokentype.VL_BIT_RED_XOR, yytokentype.VL_BIT_RED_XNOR },
            new[] { yytokentype.VL_BIT_RED_AND, yytokentype.VL_RED_NAND },
            new[] { yytokentype.VL_LOGICAL_EQUAL, yytokentype.VL_LOGICAL_NOT_EQUAL, yytokentype.VL_CASE_EQUAL, yytokentype.VL_CASE_NOT_EQUAL },
            new[] { yytokentype.VL_LT, yytokentype.VL_LEFT_ARROW, yytokentype.VL_GT, yytokentype.VL_GREATER_THAN_OR_EQUALS },
            new[] { yytokentype.VL_LEFT_SHIFT, yytokentype.VL_RIGHT_SHIFT },
            new[] { yytokentype.PLUS, yytokentype.MINUS },
            new[] { yytokentype.STAR, yytokentype.FSLASH, yytokentype.PERCENT },
        };

        /// <summary>
        /// The current lookahead; each method leaves it on the first token it did not consume.
        /// </summary>
        private yytokentype m_token;
        private bool m_failed;

        public yyInput YYLexer { get; set; }

        /// <summary>
        /// May be null; errors still make parse return false, only without a report.
        /// </summary>
        public PrintErrorDelegate error_fct;

        /// <summary>
        /// Reads one whole expression; false after a syntax error.
        /// </summary>
        public bool parse()
        {
            // Reset per call, so an earlier failure does not carry over.
            m_failed = false;
            Next();
            Expression();
            // Tokens left after a complete expression, as in "a b", are a syntax error.
            if (!m_failed && m_token != yytokentype.EOF)
            {
                Error();
            }
            return !m_failed;
        }

        private void Next()
        {
            m_token = (yytokentype)YYLexer.token();
        }

        private void Error()
        {
            // Only the first error is reported; the message shows the text and place of the token
            // the lexer last read.
            if (!m_failed)
            {
                m_failed = true;
                if (error_fct != null)
                {
                    error_fct(YYLexer.yyloc(), "syntax error, unexpected '" + YYLexer.yyval() + "'");
                }
            }
        }

        private void Expect(yytokentype token)
        {
            // On a mismatch the token is not consumed.
            if (m_token == token)
            {
                Next();
            }
            else
            {
                Error();
            }
        }

        private void Expression()
        {
            Binary(0);
            // The branches are full Expressions, so "a ? b : c ? d : e" nests to the right.
            if (!m_failed && m_token == yytokentype.QUESTION)
            {
                Next();
                Expression();
                Expect(yytokentype.COLON);
                Expression();
            }
        }

        private void Binary(int level)
        {
            // Past the last level, the operand is a unary expression.
            if (level == BinaryLevels.Length)
            {
                Unary();
                return;
            }
            Binary(level + 1);
            // Looping here instead of recursing on the same level groups operators of one level
            // left to right: "a - b - c" is (a - b) - c.
            while (!m_failed && System.Array.IndexOf(BinaryLevels[level], m_token) >= 0)
            {
                Next();
                Binary(level + 1);
            }
        }

        private void Unary()
        {
            // Prefix operators can repeat, as in "!~a"; &, |, ^ and their negations act as
            // reductions here, the same tokens Binary takes as binary operators.
            switch (m_token)
            {
                case yytokentype.VL_LOGICAL_NOT:
                case yytokentype.VL_BIT_NOT:
                case yytokentype.VL_BIT_RED_AND:
                case yytokentype.VL_BIT_RED_OR:
                case yytokentype.VL_BIT_RED_XOR:
                case yytokentype.VL_RED_NAND:
                case yytokentype.VL_RED_NOR:
                case yytokentype.VL_BIT_RED_XNOR:
                case yytokentype.PLUS:
                case yytokentype.MINUS:
                    Next();
                    Unary();
                    break;
                default:
                    Primary();
                    break;
            }
        }

        private void Primary()
        {
            // Returns at once after a failure, so no later token is consumed or reported.
            if (m_failed)
            {
                return;
            }
            switch (m_token)
            {
                case yytokentype.VL_INTEGER_NUM:
                case yytokentype.VL_BIT_STRING:
                    Next();
                    break;
                case yytokentype.VL_IDENTIFIER:
                case yytokentype.VL_ESC_IDENTIFIER:
                    Next();
                    // A bit select name[3] or a part select name[7:0] may follow an identifier;
                    // each bound is a full Expression.
                    if (m_token == yytokentype.LBRACKET)
                    {
                        Next();
                        Expression();
                        if (m_token == yytokentype.COLON)
                        {
                            Next();
                            Expression();
                        }
                        Expect(yytokentype.RBRACKET);
                    }
                    break;
                case yytokentype.LPAREN:
                    Next();
                    Expression();
                    Expect(yytokentype.RPAREN);
                    break;
                case yytokentype.LBRACE:
                    Next();
                    Expression();
                    // A second '{' after the first expression means replication. For "{2{a,b}}", 2
                    // is the count and a, b the list; the Expect just below closes the inner brace
                    // and the one after the if closes the outer one.
                    if (m_token == yytokentype.LBRACE)
                    {
                        // replication: {count{a, b}}
                        Next();
                        ExpressionList();
                        Expect(yytokentype.RBRACE);
                    }
                    else
                    {
                        // Otherwise the braces hold a concatenation such as {a, b, c}, closed by
                        // the Expect after the if.
                        while (!m_failed && m_token == yytokentype.COMMA)
                        {
                            Next();
                            Expression();
                        }
                    }
                    Expect(yytokentype.RBRACE);
                    break;
                default:
                    Error();
                    break;
            }
        }

        /// <summary>
        /// One or more comma-separated expressions, as inside a replication.
        /// </summary>
        private void ExpressionList()
        {
            Expression();
            while (!m_failed && m_token == yytokentype.COMMA)
            {
                Next();
                Expression();
            }
        }
    }
}
