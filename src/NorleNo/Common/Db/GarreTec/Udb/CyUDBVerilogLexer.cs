/*
 * Reads the whole input once and hands out Verilog tokens on demand. get_token skips white space,
 * calls ReadToken for the token kind, then records the token's text and place. ReadToken picks a
 * branch by the first character: ReadNumber handles decimal and based numbers, and the two
 * parallel operator tables handle the rest.
 */
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>
    /// Splits a UDB Verilog expression into the tokens of yytokentype: identifiers (escaped ones
    /// too, "\name "), plain decimal numbers, based literals ("8'hFF", "'b1010", "4'b1x0z"), and
    /// operators. get_token returns EOF (0) at the end and ERROR for a character that starts no
    /// token.
    /// </summary>
    public class CyUDBVerilogLexer : yyInput
    {
        /// <summary>
        /// Tried in this order and the first match wins, so three-character operators come before
        /// two-character ones, and those before single characters; "===" is never read as "==" then
        /// "=".
        /// </summary>
        private static readonly string[] Operators =
        {
            "===", "!==", "==", "!=", "<=", ">=", "<<", ">>", "&&", "||", "~&", "~|", "~^", "^~",
            "(", ")", "[", "]", "{", "}", ",", "?", ":", "!", "~", "&", "|", "^", "<", ">", "+", "-", "*", "/", "%", "=",
        };

        /// <summary>
        /// Gives, index for index, the token of each entry in Operators. Both "~^" and "^~" give
        /// VL_BIT_RED_XNOR, and "&lt;=" gives VL_LEFT_ARROW.
        /// </summary>
        private static readonly yytokentype[] OperatorTokens =
        {
            yytokentype.VL_CASE_EQUAL, yytokentype.VL_CASE_NOT_EQUAL, yytokentype.VL_LOGICAL_EQUAL,
            yytokentype.VL_LOGICAL_NOT_EQUAL, yytokentype.VL_LEFT_ARROW, yytokentype.VL_GREATER_THAN_OR_EQUALS,
            yytokentype.VL_LEFT_SHIFT, yytokentype.VL_RIGHT_SHIFT, yytokentype.VL_LOGICAL_AND, yytokentype.VL_LOGICAL_OR,
            yytokentype.VL_RED_NAND, yytokentype.VL_RED_NOR, yytokentype.VL_BIT_RED_XNOR, yytokentype.VL_BIT_RED_XNOR,
            yytokentype.LPAREN, yytokentype.RPAREN, yytokentype.LBRACKET, yytokentype.RBRACKET,
            yytokentype.LBRACE, yytokentype.RBRACE, yytokentype.COMMA, yytokentype.QUESTION, yytokentype.COLON,
            yytokentype.VL_LOGICAL_NOT, yytokentype.VL_BIT_NOT, yytokentype.VL_BIT_RED_AND, yytokentype.VL_BIT_RED_OR,
            yytokentype.VL_BIT_RED_XOR, yytokentype.VL_LT, yytokentype.VL_GT, yytokentype.PLUS, yytokentype.MINUS,
            yytokentype.STAR, yytokentype.FSLASH, yytokentype.PERCENT, yytokentype.EQUALS,
        };

        private readonly string m_text;
        private int m_pos;
        private string m_tokenText = string.Empty;
        private location m_location = new location();

        public CyUDBVerilogLexer(TextReader reader)
        {
            // The reader is consumed whole here, so every later position is an offset into this
            // one string.
            m_text = reader.ReadToEnd();
        }

        /// <summary>
        /// The text of the last token read.
        /// </summary>
        public string yytext()
        {
            return m_tokenText;
        }

        public int token()
        {
            // Advances the lexer: each call reads the next token.
            return (int)get_token();
        }

        public object yyval()
        {
            return m_tokenText;
        }

        public location yyloc()
        {
            return m_location;
        }

        public yytokentype get_token()
        {
            while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos]))
            {
                m_pos++;
            }
            int start = m_pos;
            yytokentype token = ReadToken();
            m_tokenText = m_text.Substring(start, m_pos - start);
            m_location = new location();
            m_location.begin.line = m_location.end.line = 1;
            m_location.begin.column = start + 1;
            m_location.end.column = m_pos + 1;
            return token;
        }

        private yytokentype ReadToken()
        {
            if (m_pos >= m_text.Length)
            {
                // At the end the token text is empty, and every further call returns EOF again.
                return yytokentype.EOF;
            }
            char c = m_text[m_pos];
            if (char.IsLetter(c) || c == '_')
            {
                // Letters, digits, '_' and '$' continue an identifier, but only a letter or '_'
                // can start one.
                while (m_pos < m_text.Length && (char.IsLetterOrDigit(m_text[m_pos]) || m_text[m_pos] == '_' || m_text[m_pos] == '$'))
                {
                    m_pos++;
                }
                return yytokentype.VL_IDENTIFIER;
            }
            if (c == '\\')
            {
                // An escaped identifier runs from the backslash to the next white space or the
                // end. A lone backslash gives ERROR, with the backslash consumed.
                int start = m_pos++;
                while (m_pos < m_text.Length && !char.IsWhiteSpace(m_text[m_pos]))
                {
                    m_pos++;
                }
                return m_pos > start + 1 ? yytokentype.VL_ESC_IDENTIFIER : yytokentype.ERROR;
            }
            if (char.IsDigit(c) || c == '\'')
            {
                return ReadNumber();
            }
            for (int i = 0; i < Operators.Length; i++)
            {
                if (string.CompareOrdinal(m_text, m_pos, Operators[i], 0, Operators[i].Length) == 0)
                {
                    m_pos += Operators[i].Length;
                    return OperatorTokens[i];
                }
            }
            // An unknown character is consumed as a one-character ERROR token, so the next call
            // moves on.
            m_pos++;
            return yytokentype.ERROR;
        }

        /// <summary>
        /// A decimal number, or a based literal: optional size, quote, optional 's', base letter,
        /// then digits of the base (with x, z, ? and _), spaces allowed after the base letter.
        /// </summary>
        private yytokentype ReadNumber()
        {
            // A leading quote, as in 'b1010, skips this loop, so the size is optional. For "8'hFF"
            // the loop takes 8, the quote and h are consumed, and FF makes VL_BIT_STRING; "12" has
            // no quote and stops here as VL_INTEGER_NUM.
            while (m_pos < m_text.Length && (char.IsDigit(m_text[m_pos]) || m_text[m_pos] == '_'))
            {
                m_pos++;
            }
            if (m_pos >= m_text.Length || m_text[m_pos] != '\'')
            {
                return yytokentype.VL_INTEGER_NUM;
            }
            m_pos++;
            if (m_pos < m_text.Length && (m_text[m_pos] == 's' || m_text[m_pos] == 'S'))
            {
                m_pos++;
            }
            // A base letter must follow the quote and optional sign letter; "4'q", or "4'" at the
            // end, gives ERROR.
            if (m_pos >= m_text.Length || "bBoOdDhH".IndexOf(m_text[m_pos]) < 0)
            {
                return yytokentype.ERROR;
            }
            m_pos++;
            while (m_pos < m_text.Length && (m_text[m_pos] == ' ' || m_text[m_pos] == '\t'))
            {
                m_pos++;
            }
            int digits = m_pos;
            // Letters, digits, '_' and '?' are taken without regard to the base, so "4'b1x0z" ends
            // as one VL_BIT_STRING; an empty digit run gives ERROR.
            while (m_pos < m_text.Length && (char.IsLetterOrDigit(m_text[m_pos]) || m_text[m_pos] == '_' || m_text[m_pos] == '?'))
            {
                m_pos++;
            }
            return m_pos > digits ? yytokentype.VL_BIT_STRING : yytokentype.ERROR;
        }
    }
}
