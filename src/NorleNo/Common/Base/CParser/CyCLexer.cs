/*
 * Reads the whole source once in Reset and walks it by index, producing one token per next_token
 * call. next_token first calls SkipBlanks, records the token's line and column, then picks a
 * scanner from the first character: word, number, quoted literal or operator. The position, line,
 * start-of-line index and the flag that says whether a token has been seen on the current line are
 * shared by every helper. Only Advance moves across newlines, so it alone updates the line count
 * and resets the flag.
 */
using System.Collections.Generic;
using System.IO;
using TUVienna.CS_CUP.Runtime;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// The C scanner of the parsers: gives CyCSymbol tokens numbered by CyCParserSyms, skipping
    /// blanks, comments and preprocessor lines. A name the scope manager knows as a typedef name
    /// is TYPEDEF_NAME, any other name IDENTIFIER; this is decided when the parser asks for the
    /// token, so a typedef counts from the token after its declaration. After the end it gives EOF
    /// on every call.
    /// </summary>
    public class CyCLexer : Scanner
    {
        /// <summary>
        /// Words are checked here before the scope manager is asked, so a keyword is never reported
        /// as a typedef name. The default comparer is case-sensitive, so "While" is an identifier.
        /// </summary>
        private static readonly Dictionary<string, int> s_keywords = new Dictionary<string, int>
        {
            { "auto", CyCParserSyms.AUTO }, { "_Bool", CyCParserSyms.BOOL }, { "break", CyCParserSyms.BREAK },
            { "case", CyCParserSyms.CASE }, { "char", CyCParserSyms.CHAR }, { "_Complex", CyCParserSyms.COMPLEX },
            { "const", CyCParserSyms.CONST }, { "continue", CyCParserSyms.CONTINUE }, { "default", CyCParserSyms.DEFAULT },
            { "do", CyCParserSyms.DO }, { "double", CyCParserSyms.DOUBLE }, { "else", CyCParserSyms.ELSE },
            { "enum", CyCParserSyms.ENUM }, { "extern", CyCParserSyms.EXTERN }, { "float", CyCParserSyms.FLOAT },
            { "for", CyCParserSyms.FOR }, { "goto", CyCParserSyms.GOTO }, { "if", CyCParserSyms.IF },
            { "_Imaginary", CyCParserSyms.IMAGINARY }, { "inline", CyCParserSyms.INLINE }, { "int", CyCParserSyms.INT },
            { "long", CyCParserSyms.LONG }, { "register", CyCParserSyms.REGISTER }, { "restrict", CyCParserSyms.RESTRICT },
            { "return", CyCParserSyms.RETURN }, { "short", CyCParserSyms.SHORT }, { "signed", CyCParserSyms.SIGNED },
            { "sizeof", CyCParserSyms.SIZEOF }, { "static", CyCParserSyms.STATIC }, { "struct", CyCParserSyms.STRUCT },
            { "switch", CyCParserSyms.SWITCH }, { "typedef", CyCParserSyms.TYPEDEF }, { "union", CyCParserSyms.UNION },
            { "unsigned", CyCParserSyms.UNSIGNED }, { "void", CyCParserSyms.VOID }, { "volatile", CyCParserSyms.VOLATILE },
            { "while", CyCParserSyms.WHILE },
        };

        /// <summary>
        /// Entries are at most three characters long, which matches the longest length Operator
        /// tries.
        /// </summary>
        private static readonly Dictionary<string, int> s_operators = new Dictionary<string, int>
        {
            { "...", CyCParserSyms.ELLIPSIS }, { ">>=", CyCParserSyms.RIGHT_ASSIGN }, { "<<=", CyCParserSyms.LEFT_ASSIGN },
            { "+=", CyCParserSyms.ADD_ASSIGN }, { "-=", CyCParserSyms.SUB_ASSIGN }, { "*=", CyCParserSyms.MUL_ASSIGN },
            { "/=", CyCParserSyms.DIV_ASSIGN }, { "%=", CyCParserSyms.MOD_ASSIGN }, { "&=", CyCParserSyms.AND_ASSIGN },
            { "^=", CyCParserSyms.XOR_ASSIGN }, { "|=", CyCParserSyms.OR_ASSIGN }, { ">>", CyCParserSyms.RIGHT_OP },
            { "<<", CyCParserSyms.LEFT_OP }, { "++", CyCParserSyms.INC_OP }, { "--", CyCParserSyms.DEC_OP },
            { "->", CyCParserSyms.PTR_OP }, { "&&", CyCParserSyms.AND_OP }, { "||", CyCParserSyms.OR_OP },
            { "<=", CyCParserSyms.LE_OP }, { ">=", CyCParserSyms.GE_OP }, { "==", CyCParserSyms.EQ_OP },
            { "!=", CyCParserSyms.NE_OP }, { ";", CyCParserSyms.SEMI }, { "{", CyCParserSyms.OPEN_BRACE },
            { "}", CyCParserSyms.CLOSE_BRACE }, { ",", CyCParserSyms.COMMA }, { ":", CyCParserSyms.COLON },
            { "=", CyCParserSyms.EQUALS }, { "(", CyCParserSyms.OPEN_PAREN }, { ")", CyCParserSyms.CLOSE_PAREN },
            { "[", CyCParserSyms.OPEN_SQUARE }, { "]", CyCParserSyms.CLOSE_SQUARE }, { ".", CyCParserSyms.PERIOD },
            { "&", CyCParserSyms.AMPR }, { "!", CyCParserSyms.EXCLAIM }, { "~", CyCParserSyms.TILDE },
            { "-", CyCParserSyms.MINUS }, { "+", CyCParserSyms.PLUS }, { "*", CyCParserSyms.ASTERISK },
            { "/", CyCParserSyms.FWD_SLASH }, { "%", CyCParserSyms.PERCENT }, { "<", CyCParserSyms.LT },
            { ">", CyCParserSyms.GT }, { "^", CyCParserSyms.CARET }, { "|", CyCParserSyms.PIPE },
            { "?", CyCParserSyms.QMARK },
        };

        private CyCScopeMgr m_scopeMgr;
        /// <summary>
        /// Filled by Reset and never changed afterwards; tokens are cut from it by index.
        /// </summary>
        private string m_text;
        private int m_pos;
        private int m_line;
        /// <summary>
        /// Index of the first character of the current line; a token's column is its index minus
        /// this.
        /// </summary>
        private int m_lineStart;
        /// <summary>
        /// True once a token has been produced on the current line; a '#' starts a preprocessor
        /// line only while this is false.
        /// </summary>
        private bool m_tokenOnLine;

        public CyCLexer(TextReader src, CyCScopeMgr scopeMgr)
        {
            m_scopeMgr = scopeMgr;
            Reset(src);
        }

        /// <summary>
        /// Starts over on new source; the whole source is read here.
        /// </summary>
        public void Reset(TextReader src)
        {
            // The whole source is loaded into memory here.
            m_text = src.ReadToEnd();
            m_pos = 0;
            m_line = 1;
            m_lineStart = 0;
            m_tokenOnLine = false;
        }

        public Symbol next_token()
        {
            // Blanks are skipped first so that start, line and offset describe the token itself.
            SkipBlanks();
            int start = m_pos;
            int line = m_line;
            int offset = m_pos - m_lineStart;
            int sym;

            // m_pos is not moved at the end of the text, so every later call returns EOF again,
            // with empty text.
            if (m_pos >= m_text.Length)
            {
                sym = CyCParserSyms.EOF;
            }
            else
            {
                char c = m_text[m_pos];
                // A wide literal such as L"ab": the L is stepped over and Quoted scans from the
                // quote, but the token text starts at start and keeps the L. "L" followed by
                // anything else is scanned as a word.
                if (c == 'L' && (At(1) == '\'' || At(1) == '"'))
                {
                    m_pos++;
                    sym = Quoted(At(0));
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (char.IsLetterOrDigit(At(0)) || At(0) == '_') m_pos++;
                    string word = m_text.Substring(start, m_pos - start);
                    if (!s_keywords.TryGetValue(word, out sym))
                    {
                        // The lookup happens when the token is produced, so it reflects the
                        // typedefs the scope manager knows at that moment.
                        sym = m_scopeMgr.IsTypeDefType(word) ? CyCParserSyms.TYPEDEF_NAME : CyCParserSyms.IDENTIFIER;
                    }
                }
                else if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(1))))
                {
                    // a preprocessing number: digits, letters, '_', '.', and a sign after an exponent
                    for (m_pos++; char.IsLetterOrDigit(At(0)) || At(0) == '_' || At(0) == '.'
                        || ((At(0) == '+' || At(0) == '-') && "eEpP".IndexOf(At(-1)) >= 0); m_pos++) { }
                    // The loop above takes every number form as one CONSTANT, valid or not:
                    // "1.5e+3" keeps its "+" because the character before it is 'e', "0x1F" is one
                    // token, and "1+2" stops before "+" because the character before it is '1'.
                    sym = CyCParserSyms.CONSTANT;
                }
                else if (c == '\'' || c == '"')
                {
                    // Character constants and string literals share Quoted; the opening quote
                    // decides the token kind.
                    sym = Quoted(c);
                }
                else
                {
                    sym = Operator();
                }
                // Once a token is produced, a later '#' on the same line is not treated as a
                // preprocessor line.
                m_tokenOnLine = true;
            }
            // The text is the exact slice that was consumed, and the position is the one recorded
            // before scanning.
            return new CyCSymbol(sym, m_text.Substring(start, m_pos - start), line, offset);
        }

        private char At(int ahead)
        {
            int i = m_pos + ahead;
            // Returns '\0' outside the text, so lookahead near either end needs no bounds checks;
            // the number scan depends on this when it reads At(-1).
            return (i >= 0 && i < m_text.Length) ? m_text[i] : '\0';
        }

        /// <summary>
        /// Moves on one character, counting lines.
        /// </summary>
        private void Advance()
        {
            // Every other place that moves m_pos directly steps only over characters that cannot
            // be a newline, so lines are counted here alone.
            if (m_text[m_pos++] == '\n')
            {
                m_line++;
                m_lineStart = m_pos;
                m_tokenOnLine = false;
            }
        }

        private void SkipBlanks()
        {
            while (m_pos < m_text.Length)
            {
                char c = m_text[m_pos];
                if (char.IsWhiteSpace(c))
                {
                    // Newlines are whitespace too, so they go through Advance and are counted.
                    Advance();
                }
                else if (c == '/' && At(1) == '/')
                {
                    while (m_pos < m_text.Length && m_text[m_pos] != '\n') Advance();
                }
                else if (c == '/' && At(1) == '*')
                {
                    m_pos += 2;
                    while (m_pos < m_text.Length && !(m_text[m_pos] == '*' && At(1) == '/')) Advance();
                    m_pos = System.Math.Min(m_pos + 2, m_text.Length);
                }
                else if (c == '#' && !m_tokenOnLine)
                {
                    // a preprocessor line, with its backslash-newline continuations
                    while (m_pos < m_text.Length && m_text[m_pos] != '\n')
                    {
                        // A backslash and the character after it are consumed together, so a
                        // backslash followed by a newline continues the directive; that newline
                        // still goes through Advance and is counted.
                        if (m_text[m_pos] == '\\') Advance();
                        // Guards against a backslash that is the last character of the text.
                        if (m_pos < m_text.Length) Advance();
                    }
                }
                else
                {
                    // Reached at the first character that starts a token.
                    break;
                }
            }
        }

        /// <summary>
        /// A character constant or string literal from its opening quote; UNKNOWN when the line
        /// ends before the closing quote.
        /// </summary>
        private int Quoted(char quote)
        {
            // Steps over the opening quote.
            m_pos++;
            while (m_pos < m_text.Length && m_text[m_pos] != quote && m_text[m_pos] != '\n')
            {
                // An escape consumes the backslash and the next character, so "a\"b" stays one
                // literal.
                if (m_text[m_pos] == '\\' && m_pos + 1 < m_text.Length) Advance();
                Advance();
            }
            // Reached when the line or the text ends first; m_pos then stays on the newline or at
            // the end, so the token text has no closing quote.
            if (At(0) != quote)
            {
                return CyCParserSyms.UNKNOWN;
            }
            m_pos++;
            // A double quote gives STRING_LITERAL; a single quote gives a character constant,
            // reported as CONSTANT.
            return (quote == '"') ? CyCParserSyms.STRING_LITERAL : CyCParserSyms.CONSTANT;
        }

        /// <summary>
        /// The longest operator or punctuator at the current position, else one UNKNOWN character.
        /// </summary>
        private int Operator()
        {
            int sym;
            // Longest match first: ">>=" is taken before ">>" and ">". The length check keeps
            // Substring within the text near its end.
            for (int len = 3; len > 0; len--)
            {
                if (m_pos + len <= m_text.Length && s_operators.TryGetValue(m_text.Substring(m_pos, len), out sym))
                {
                    m_pos += len;
                    return sym;
                }
            }
            // An unknown character such as '@', or a '#' after a token on the same line, becomes a
            // one-character UNKNOWN token.
            m_pos++;
            return CyCParserSyms.UNKNOWN;
        }
    }
}
