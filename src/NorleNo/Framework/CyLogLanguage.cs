/*
 * Colors log text in the Actipro SyntaxEditor by lexing whole lines. Each line is tested against
 * an ordered list of regular expressions, and on the first match the entire line becomes one token
 * whose ID points back to that rule's style. AddColoringRule keeps m_customStyles and m_regex in
 * step, so rule index j owns token ID TOKEN_CUSTOM_START + j, and GetHighlightingStyle undoes that
 * offset. Lines that match no rule emit no token.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;

using ActiproSoftware.SyntaxEditor;
using NorleNo.Common.Base;

using ERRRegex = System.Text.RegularExpressions.Regex;

namespace NorleNo.Framework
{
    public class CyLogLanguage : SyntaxLanguage
    {
        private readonly HighlightingStyle m_defaultStyle;
        /// <summary>
        /// Parallel to m_regex: the style at index j belongs to the pattern at index j.
        /// </summary>
        private readonly CyVector<HighlightingStyle> m_customStyles;
        private readonly CyVector<ERRRegex> m_regex;
    
        public CyLogLanguage()
            : base("CyLogLanguage")
        {
            m_defaultStyle = new HighlightingStyle("default", "default", SystemColors.WindowText, SystemColors.Window);
            m_customStyles = new CyVector<HighlightingStyle>();
            m_regex = new CyVector<ERRRegex>();
        }

        public void AddColoringRule(Color color, string name, string pattern, bool bold)
        {
            ActiproSoftware.ComponentModel.DefaultableBoolean b = bold ? ActiproSoftware.ComponentModel.DefaultableBoolean.True : ActiproSoftware.ComponentModel.DefaultableBoolean.False;
            HighlightingStyle style = new HighlightingStyle(name, name, color, SystemColors.Window, b, ActiproSoftware.ComponentModel.DefaultableBoolean.False, HighlightingStyleLineStyle.Solid);
            // Compiled because every pattern may be run against every lexed line.
            ERRRegex rg = new ERRRegex(pattern, RegexOptions.Compiled);

            m_customStyles.Add(style);
            m_regex.Add(rg);
        }

        /// <summary>
        /// Each default pattern needs a term followed either by an optional run of dashes or
        /// spaces, one character, digits, a colon and text, or directly by bracketed text. For
        /// example, "Error: x", "warning E12: x" and "Note[x]" match, but "Error x" does not.
        /// IsMatch is unanchored, so the term can sit anywhere in the line. Error is added first,
        /// so a line that fits both the error and the warning pattern is colored red.
        /// </summary>
        public void AddDefaultColoringRules()
        {
            // The localized resource term is appended as one more alternative, so the English
            // spellings and the resource text are both recognized.
            string err_term = "Error|ERROR|error|" + Resource1.error;

            string warn_term = "Warning|WARNING|warning|" + Resource1.warning;

            string note_term = "Note|NOTE|note|" + Resource1.info;

            AddColoringRule(Color.Red, "Error", "(" + err_term + ")" + "((((-|\\s)+.[0-9]+)?:.+)|(\\[.+\\]))", true);

            AddColoringRule(Color.Blue, "Warning", "(" + warn_term + ")" + "((((-|\\s)+.[0-9]+)?:.+)|(\\[.+\\]))", true);

            AddColoringRule(Color.Green, "Information", "(" + note_term + ")" + "((((-|\\s)+.[0-9]+)?:.+)|(\\[.+\\]))", false);
        }

        public override IToken CreateDocumentEndToken(int startOffset, ILexicalState lexicalState)
        {
            return new CyLogLanguageToken(CyLogLanguageToken.TOKEN_DOCUMENT_END, startOffset, 0);
        }

        public override IToken CreateInvalidToken(int startOffset, int length, ILexicalState lexicalState)
        {
            return new CyLogLanguageToken(CyLogLanguageToken.TOKEN_INVALID, startOffset, length);
        }

        public override HighlightingStyle GetHighlightingStyle(IToken token)
        {
            // IDs below TOKEN_CUSTOM_START or past the last rule, such as the invalid and
            // document-end tokens, get the default style. For example, ID 4 maps to style index 1,
            // the second rule added.
            if (token.ID >= CyLogLanguageToken.TOKEN_CUSTOM_START && token.ID - CyLogLanguageToken.TOKEN_CUSTOM_START < m_customStyles.Count)
                return m_customStyles[token.ID - CyLogLanguageToken.TOKEN_CUSTOM_START];
            return m_defaultStyle;
        }

        public override TextRange PerformLexicalParse(Document document, TextRange parseTextRange, ILexicalParseTarget parseTarget)
        {
            parseTarget.OnPreParse(parseTextRange.StartOffset);

            int endLine = document.Lines.IndexOf(parseTextRange.EndOffset);

            // If the end line already contains the start offset, the range lies within one line
            // and the start line is the end line; otherwise the start offset is looked up on its
            // own.
            int startLine = document.Lines[endLine].Contains(parseTextRange.StartOffset) ?
                Math.Max(0, endLine) :
                Math.Max(0, document.Lines.IndexOf(parseTextRange.StartOffset));

            DocumentLine line;
            CyLogLanguageToken token;
            // The end line is included, so a range that starts and ends on one line still emits
            // its tokens.
            for (int i = startLine; i <= endLine; ++i)
            {
                line = document.Lines[i];
                for (int j = 0; j < m_regex.Count; ++j)
                {
                    if (m_regex[j].IsMatch(line.Text))
                    {
                        // The token spans the whole line plus one character for the line break.
                        // Breaking out after the first matching rule means later rules cannot
                        // recolor the line.
                        token = new CyLogLanguageToken(CyLogLanguageToken.TOKEN_CUSTOM_START + j, line.StartOffset, line.Length + 1);
                        // The last line has no line break after it, so the extra character would
                        // run past the document end; it is dropped here.
                        if (token.StartOffset + token.Length > document.Length)
                        {
                            token.Length -= 1;
                        }
                        parseTarget.OnTokenParsed(token, token.Length);
                        break;
                    }
                }
            }

            parseTarget.OnPostParse();

            // Reports the full lines that were parsed, which can reach beyond the requested range
            // when that range starts or ends mid-line.
            return new TextRange(document.Lines[startLine].StartOffset, document.Lines[endLine].EndOffset);
        }

        /// <summary>
        /// We have to override
        /// because the Actipro WordBreakFinder has poor performance on long lines
        /// as in the PrivoNo build log, so we use an adapted one that is faster but good enough 
        /// </summary>
        public override IWordBreakFinder WordBreakFinder
        {
            get
            {
                // A new finder is created on each read.
                return new CyLineBreakFinder();
            }
        }

        /// <summary>
        /// Tokens carry only an ID. ParseDataEquals returns false, so no two tokens ever compare
        /// equal by parse data.
        /// </summary>
        private class CyLogLanguageToken : NonMergableTokenBase
        {
            public const int TOKEN_INVALID = 0;
            public const int TOKEN_DOCUMENT_END = 1;
            public const int TOKEN_DEFAULT = 2;
            public const int TOKEN_CUSTOM_START = 3;

            private readonly int m_id;

            public CyLogLanguageToken (int id, int startOffset, int length)
                : base(startOffset, length)
            {
                m_id = id;
            }

            public override IToken Clone(int startOffset, int length)
            {
                return new CyLogLanguageToken(m_id, startOffset, length);
            }

            public override int ID
            {
                get { return m_id; }
            }

            public override bool ParseDataEquals(IToken token)
            {
                return false;
            }
        }
    }
}
