using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>
    /// What the timing analyzer's readers of SDF and Verilog share: the file read, its text cut
    /// into tokens that know their line (white space and comments left out), the reading position,
    /// and errors that name the file and the line.
    /// </summary>
    public abstract class CyStaTextParser
    {
        /// <summary>A token: its text and line; a quoted string (SDF) or a name (Verilog).</summary>
        protected class Token
        {
            public readonly string Text;
            public readonly int Line;
            public readonly bool IsString;
            public readonly bool IsIdent;

            public Token(string text, int line, bool isString = false, bool isIdent = false)
            {
                Text = text;
                Line = line;
                IsString = isString;
                IsIdent = isIdent;
            }
        }

        private readonly List<Token> m_tokens;
        private readonly string m_fileName;
        private int m_pos;

        protected CyStaTextParser(string fileName, List<Token> tokens)
        {
            m_fileName = fileName;
            m_tokens = tokens;
        }

        /// <summary>
        /// What parse reads from the file's text; a file that can't be read, or text parse can't
        /// read, is an error.
        /// </summary>
        protected static CyRsltOrErr<T> ReadAndParse<T>(string fileName, Func<string, T> parse)
        {
            string text;
            try
            {
                text = File.ReadAllText(fileName);
            }
            catch (Exception ex)
            {
                return new CyRsltOrErr<T>(new CyErr(ex, "\"{0}\": {1}", fileName, ex.Message));
            }
            try
            {
                return new CyRsltOrErr<T>(parse(text));
            }
            catch (FormatException ex)
            {
                return new CyRsltOrErr<T>(new CyErr(ex.Message));
            }
        }

        /// <summary>
        /// Steps over the white space or the // or /* */ comment at i, counting the lines; false
        /// when there is none.
        /// </summary>
        protected static bool SkipBlank(string text, ref int i, ref int line)
        {
            char c = text[i];
            if (c == '\n') { line++; i++; return true; }
            if (char.IsWhiteSpace(c)) { i++; return true; }
            if (c == '/' && i + 1 < text.Length && text[i + 1] == '/')
            {
                while (i < text.Length && text[i] != '\n') i++;
                return true;
            }
            if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
            {
                i += 2;
                while (i + 1 < text.Length && !(text[i] == '*' && text[i + 1] == '/'))
                {
                    if (text[i] == '\n') line++;
                    i++;
                }
                i += 2;
                return true;
            }
            return false;
        }

        protected Token Peek(int ahead = 0)
        {
            return m_pos + ahead < m_tokens.Count ? m_tokens[m_pos + ahead] : null;
        }

        protected Token Next()
        {
            if (m_pos >= m_tokens.Count)
            {
                throw Error("unexpected end of file");
            }
            return m_tokens[m_pos++];
        }

        protected FormatException Error(string msg, Token at = null)
        {
            var t = at ?? Peek();
            return new FormatException(string.Format("\"{0}\" line {1}: {2}", m_fileName, t == null ? 0 : t.Line, msg));
        }
    }
}
