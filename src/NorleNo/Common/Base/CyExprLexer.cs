/*
 * Turns an expression string into the ANTLR token stream that the expression parser reads. It
 * scans one token at a time with the generated scanner and maps each scanner token to the parser's
 * token constants. Some scanner tokens become two parser tokens, so mapped tokens wait in a queue,
 * and nextToken only scans again once the queue is empty. The evaluator calls resetState before
 * parsing each expression, which swaps in a new scanner and drops any queued tokens left from the
 * previous input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The token stream of CyExprEvalInternal, over the expression scanner CyExprLexerNew. The
    /// parser takes two-character operators as two tokens ("||" is PIPE PIPE, "==" is EQUAL
    /// EQUAL, "!=" is EXLM EQUAL), reads integers and floats as NUMBER, a "$name" as EXT_IDENT
    /// with the text "$name" (as the contexts look parameters up) and a quoted string as QSTRING
    /// with its quotes and escapes removed.
    /// Text the scanner cannot match is reported as a NoViableAltForCharException.
    /// </summary>
    public class CyExprLexer : antlr.TokenStream
    {
        /// <summary>
        /// Replaced on every resetState, so no scanner position carries over between expressions.
        /// </summary>
        CyExprLexerNew m_scanner;
        /// <summary>
        /// Holds tokens already mapped but not yet handed out; a single "||" puts two PIPE tokens
        /// here, and the next call returns the second one.
        /// </summary>
        readonly Queue<antlr.IToken> m_pending = new Queue<antlr.IToken>();
        readonly antlr.LexerSharedInputState m_inputState = new antlr.LexerSharedInputState();

        public CyExprLexer(TextReader reader)
        {
            resetState(reader);
        }

        public antlr.LexerSharedInputState getInputState()
        {
            return m_inputState;
        }

        public void resetState(TextReader reader)
        {
            m_scanner = new CyExprLexerNew(reader);
            // Without clearing, the second half of a pair from an expression that failed mid-parse
            // would become the first token of the next one.
            m_pending.Clear();
        }

        public antlr.IToken nextToken()
        {
            // Scan queues at least one token unless it throws, so the Dequeue below never meets an
            // empty queue.
            if (m_pending.Count == 0) {
                Scan();
            }
            return m_pending.Dequeue();
        }

        void Add(int type, string text, int column)
        {
            m_pending.Enqueue(new antlr.CommonToken(type, text, 1, column));
        }

        void Scan()
        {
            yytokentype t;
            try {
                t = (yytokentype)m_scanner.token();
            }
            catch (Exception e) {
                // Scanner exceptions become a plain TokenStreamException, which none of the
                // evaluator's specific ANTLR handlers match, so they end in its general "Internal
                // expression evaluation error" message.
                throw new antlr.TokenStreamException(e.Message, e);
            }
            string text = m_scanner.yytext();
            // columns count from 1, as the parser's messages expect
            int col = m_scanner.yyloc().begin.column + 1;
            switch (t) {
                case yytokentype.EOF: Add(CyExprEvalInternal.EOF, string.Empty, col); break;
                // The second half of a pair sits one column to the right: for "a||b" the scanner
                // reports OR at 0-based column 1, so the PIPE tokens get columns 2 and 3.
                case yytokentype.OR: Add(CyExprEvalInternal.PIPE, "|", col); Add(CyExprEvalInternal.PIPE, "|", col + 1); break;
                case yytokentype.AND: Add(CyExprEvalInternal.AMPR, "&", col); Add(CyExprEvalInternal.AMPR, "&", col + 1); break;
                case yytokentype.EQUAL: Add(CyExprEvalInternal.EQUAL, "=", col); Add(CyExprEvalInternal.EQUAL, "=", col + 1); break;
                case yytokentype.NOTEQUAL: Add(CyExprEvalInternal.EXLM, "!", col); Add(CyExprEvalInternal.EQUAL, "=", col + 1); break;
                // Increment and decrement are split as well, so "a--b" parses as binary minus
                // followed by unary minus on b, giving a - (-b). "--1" on its own fails, because a
                // unary operator applies only to a term.
                case yytokentype.INC: Add(CyExprEvalInternal.PLUS, "+", col); Add(CyExprEvalInternal.PLUS, "+", col + 1); break;
                case yytokentype.DEC: Add(CyExprEvalInternal.MINUS, "-", col); Add(CyExprEvalInternal.MINUS, "-", col + 1); break;
                case yytokentype.INTEGER:
                case yytokentype.FLOAT: Add(CyExprEvalInternal.NUMBER, text, col); break;
                case yytokentype.IDENT: Add(CyExprEvalInternal.BASE_IDENT, text, col); break;
                case yytokentype.EXT_IDENT: Add(CyExprEvalInternal.EXT_IDENT, text, col); break;
                // Quotes and escapes are stripped here, so the string item the parser builds holds
                // the bare text.
                case yytokentype.QSTRING: Add(CyExprEvalInternal.QSTRING, Unquote(text), col); break;
                case yytokentype.ERROR:
                    // The reported character is the first one of the unmatched text, or a space
                    // when that text is empty; the evaluator quotes it along with this column in
                    // its message.
                    throw new antlr.TokenStreamRecognitionException(
                        new antlr.NoViableAltForCharException(text.Length > 0 ? text[0] : ' ', null, 1, col));
                default:
                    int type;
                    // A scanner token with no parser counterpart is reported the same way as
                    // unmatched text.
                    if (false == s_sameName.TryGetValue(t, out type)) {
                        throw new antlr.TokenStreamRecognitionException(
                            new antlr.NoViableAltForCharException(text.Length > 0 ? text[0] : ' ', null, 1, col));
                    }
                    Add(type, text, col);
                    break;
            }
        }

        /// <summary>
        /// Drops the first and last characters as quotes without checking them, so text of two
        /// characters or fewer gives an empty string.
        /// </summary>
        static string Unquote(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            for (int i = 1; i < text.Length - 1; i++) {
                char c = text[i];
                // \n, \t and \r become control characters, and any other escaped character stands
                // for itself, so \" gives ". A backslash just before the closing quote is kept as
                // it is.
                if (c == '\\' && i + 1 < text.Length - 1) {
                    c = text[++i];
                    switch (c) {
                        case 'n': c = '\n'; break;
                        case 't': c = '\t'; break;
                        case 'r': c = '\r'; break;
                    }
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>Scanner tokens that the parser knows under the same name.</summary>
        static readonly Dictionary<yytokentype, int> s_sameName = new Dictionary<yytokentype, int> {
            { yytokentype.TRUE, CyExprEvalInternal.TRUE }, { yytokentype.FALSE, CyExprEvalInternal.FALSE },
            { yytokentype.STR_EQ, CyExprEvalInternal.STR_EQ }, { yytokentype.STR_NE, CyExprEvalInternal.STR_NE },
            { yytokentype.STR_LT, CyExprEvalInternal.STR_LT }, { yytokentype.STR_GT, CyExprEvalInternal.STR_GT },
            { yytokentype.STR_LE, CyExprEvalInternal.STR_LE }, { yytokentype.STR_GE, CyExprEvalInternal.STR_GE },
            { yytokentype.CAST, CyExprEvalInternal.CAST }, { yytokentype.QMARK, CyExprEvalInternal.QMARK },
            { yytokentype.COLON, CyExprEvalInternal.COLON }, { yytokentype.PIPE, CyExprEvalInternal.PIPE },
            { yytokentype.AMPR, CyExprEvalInternal.AMPR }, { yytokentype.EXLM, CyExprEvalInternal.EXLM },
            { yytokentype.LTHAN, CyExprEvalInternal.LTHAN }, { yytokentype.GTHAN, CyExprEvalInternal.GTHAN },
            { yytokentype.LT_EQ, CyExprEvalInternal.LT_EQ }, { yytokentype.GT_EQ, CyExprEvalInternal.GT_EQ },
            { yytokentype.LSH, CyExprEvalInternal.LSH }, { yytokentype.RSH, CyExprEvalInternal.RSH },
            { yytokentype.PLUS, CyExprEvalInternal.PLUS }, { yytokentype.MINUS, CyExprEvalInternal.MINUS },
            { yytokentype.STRCAT, CyExprEvalInternal.STRCAT }, { yytokentype.STAR, CyExprEvalInternal.STAR },
            { yytokentype.FSLASH, CyExprEvalInternal.FSLASH }, { yytokentype.PERCENT, CyExprEvalInternal.PERCENT },
            { yytokentype.COMMA, CyExprEvalInternal.COMMA }, { yytokentype.LPAREN, CyExprEvalInternal.LPAREN },
            { yytokentype.RPAREN, CyExprEvalInternal.RPAREN }, { yytokentype.DOLLAR, CyExprEvalInternal.DOLLAR },
            { yytokentype.USCORE, CyExprEvalInternal.USCORE }, { yytokentype.CARET, CyExprEvalInternal.CARAT },
            { yytokentype.TILDE, CyExprEvalInternal.TILDE }, { yytokentype.SEMI, CyExprEvalInternal.SEMI },
        };
    }
}
