// A stand-in for the Actipro library's SyntaxEditor.Addons.Dynamic namespace (DynamicSyntaxLanguage,
// DynamicOutliningSyntaxLanguage), written from this program's callers. A dynamic language is read
// from an XML definition file and lexes text with the states and patterns it defines.
//
// The definition format this stand-in reads:
//   <SyntaxLanguage Key="C" SyntaxLanguageTypeName="Namespace.Class, Assembly">   (type optional)
//     <Properties><Property Key="LineCommentDelimiter" Value="//"/></Properties>
//     <Macros><Macro Key="NonWord" Value="\W"/></Macros>          ({NonWord} in patterns)
//     <Styles><Style Key="CommentStyle" Name="Comment" ForeColor="Green" BackColor="Default"
//                    Bold="False" Italic="False"/></Styles>
//     <States>
//       <State Key="DefaultState" TokenKey="DefaultToken" Style="DefaultStyle">
//         <Scopes><Scope>                                        (how the state is entered/left)
//           <ExplicitPatternGroup Type="StartScope" TokenKey="CommentStartToken" Style="CommentStyle" PatternValue="/*"/>
//           <RegexPatternGroup Type="EndScope" TokenKey="CommentEndToken" Style="CommentStyle" PatternValue="\*/"/>
//         </Scope></Scopes>
//         <PatternGroups>
//           <ExplicitPatternGroup TokenKey="ReservedWordToken" Style="ReservedWordStyle"
//                                 LookAhead="{NonWord}|\z" CaseSensitivity="Sensitive"
//                                 PatternValue="if else while"/>   (or <ExplicitPatterns> text)
//           <RegexPatternGroup TokenKey="NumberToken" Style="NumberStyle" PatternValue="\d+"/>
//         </PatternGroups>
//         <ChildStates><ChildState Key="CommentState"/></ChildStates>
//       </State>
//     </States>
//   </SyntaxLanguage>
// The first state is the root. In a state, the lexer tries its end scope, then the start scopes of
// its child states, then its pattern groups in order; other text becomes the state's default token.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using ActiproSoftware.ComponentModel;

namespace ActiproSoftware.SyntaxEditor.Addons.Dynamic
{
    [Flags]
    public enum XmlLoadOptions { None = 0 }

    public class DynamicSyntaxLanguage : SyntaxLanguage
    {
        private readonly List<DynamicLexicalState> m_states = new List<DynamicLexicalState>();
        private readonly Dictionary<string, string> m_macros = new Dictionary<string, string>();
        private readonly Dictionary<string, int> m_tokenIds = new Dictionary<string, int>();

        public DynamicSyntaxLanguage() : this("Dynamic", false) { }
        public DynamicSyntaxLanguage(string key, bool secure) : base(key, secure) { }

        internal DynamicLexicalState DefaultLexicalState { get { return m_states.Count > 0 ? m_states[0] : null; } }

        /// <summary>Reads a language definition file; the language object is of the type the file names (a DynamicSyntaxLanguage by default).</summary>
        public static DynamicSyntaxLanguage LoadFromXml(string path, XmlLoadOptions options)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            return LoadFromXml(doc, options);
        }

        public static DynamicSyntaxLanguage LoadFromXml(string path, int options) { return LoadFromXml(path, (XmlLoadOptions)options); }

        public static DynamicSyntaxLanguage LoadFromXml(Stream stream, XmlLoadOptions options)
        {
            var doc = new XmlDocument();
            doc.Load(stream);
            return LoadFromXml(doc, options);
        }

        private static DynamicSyntaxLanguage LoadFromXml(XmlDocument doc, XmlLoadOptions options)
        {
            var root = doc.DocumentElement;
            string typeName = root.GetAttribute("SyntaxLanguageTypeName");
            DynamicSyntaxLanguage lang = null;
            if (!string.IsNullOrEmpty(typeName))
            {
                var type = Type.GetType(typeName, false) ?? FindType(typeName);
                if (type == null) throw new TypeLoadException("Language type not found: " + typeName);
                lang = (DynamicSyntaxLanguage)Activator.CreateInstance(type, true);
            }
            lang = lang ?? new DynamicSyntaxLanguage();
            lang.Read(root);
            return lang;
        }

        private static Type FindType(string typeName)
        {
            string name = typeName.Split(',')[0].Trim();
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = asm.GetType(name, false);
                if (t != null) return t;
            }
            return null;
        }

        private static IEnumerable<XmlElement> Children(XmlElement e, string name)
        {
            if (e == null) yield break;
            foreach (XmlNode n in e.ChildNodes) if (n is XmlElement c && c.Name == name) yield return c;
        }

        private static XmlElement Child(XmlElement e, string name) { return Children(e, name).FirstOrDefault(); }

        private void Read(XmlElement root)
        {
            if (root.HasAttribute("Key")) Key = root.GetAttribute("Key");
            foreach (var p in Children(Child(root, "Properties"), "Property"))
                if (p.GetAttribute("Key") == "LineCommentDelimiter") LineCommentDelimiter = p.GetAttribute("Value");
            foreach (var m in Children(Child(root, "Macros"), "Macro")) m_macros[m.GetAttribute("Key")] = m.GetAttribute("Value");
            foreach (var s in Children(Child(root, "Styles"), "Style"))
            {
                var style = new HighlightingStyle(s.GetAttribute("Key"), s.HasAttribute("Name") ? s.GetAttribute("Name") : s.GetAttribute("Key"),
                    ParseColor(s.GetAttribute("ForeColor")), ParseColor(s.GetAttribute("BackColor")),
                    ParseBool(s.GetAttribute("Bold")), ParseBool(s.GetAttribute("Italic")),
                    s.GetAttribute("Underline") == "True" ? HighlightingStyleLineStyle.Solid : HighlightingStyleLineStyle.Default);
                if (s.HasAttribute("FontFamilyName")) style.FontFamilyName = s.GetAttribute("FontFamilyName");
                HighlightingStyles.Add(style);
            }
            var stateElements = Children(Child(root, "States"), "State").ToList();
            foreach (var se in stateElements)
                m_states.Add(new DynamicLexicalState(m_states.Count, se.GetAttribute("Key"), StyleOrDefault(se.GetAttribute("Style")), se.GetAttribute("TokenKey")));
            for (int i = 0; i < stateElements.Count; i++)
            {
                var se = stateElements[i];
                var st = m_states[i];
                foreach (var scope in Children(Child(se, "Scopes"), "Scope"))
                    foreach (XmlNode n in scope.ChildNodes)
                        if (n is XmlElement g)
                        {
                            var group = ReadGroup(g);
                            if (g.GetAttribute("Type") == "EndScope") st.EndScopes.Add(group);
                            else st.StartScopes.Add(group);
                        }
                var groups = Child(se, "PatternGroups");
                if (groups != null)
                    foreach (XmlNode n in groups.ChildNodes)
                        if (n is XmlElement g) st.PatternGroups.Add(ReadGroup(g));
                foreach (var c in Children(Child(se, "ChildStates"), "ChildState"))
                {
                    var child = m_states.Find(x => x.Key == c.GetAttribute("Key"));
                    if (child != null) st.ChildStates.Add(child);
                }
            }
        }

        private HighlightingStyle StyleOrDefault(string key)
        {
            return (string.IsNullOrEmpty(key) ? null : HighlightingStyles[key]) ?? DefaultHighlightingStyle;
        }

        private string ExpandMacros(string pattern)
        {
            foreach (var m in m_macros) pattern = pattern.Replace("{" + m.Key + "}", m.Value);
            return pattern;
        }

        private int TokenId(string key)
        {
            if (string.IsNullOrEmpty(key)) return 0;
            if (!m_tokenIds.TryGetValue(key, out int id)) m_tokenIds[key] = id = m_tokenIds.Count + 1;
            return id;
        }

        private PatternGroup ReadGroup(XmlElement g)
        {
            var group = new PatternGroup
            {
                TokenKey = g.GetAttribute("TokenKey"),
                Style = StyleOrDefault(g.GetAttribute("Style")),
                CaseSensitive = g.GetAttribute("CaseSensitivity") != "Insensitive" && g.GetAttribute("CaseSensitivity") != "AutoCorrect",
            };
            group.TokenId = TokenId(group.TokenKey);
            string lookAhead = g.GetAttribute("LookAhead");
            if (!string.IsNullOrEmpty(lookAhead)) group.LookAhead = new Regex(@"\G(?:" + ExpandMacros(lookAhead) + ")", RegexOptions.CultureInvariant);
            var values = new List<string>();
            if (g.HasAttribute("PatternValue")) values.Add(g.GetAttribute("PatternValue"));
            foreach (var p in Children(g, "RegexPattern").Concat(Children(g, "ExplicitPattern"))) values.Add(p.HasAttribute("Value") ? p.GetAttribute("Value") : p.InnerText);
            var listed = Child(g, "ExplicitPatterns");
            if (listed != null) values.AddRange(listed.InnerText.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            if (g.Name == "RegexPatternGroup")
            {
                var opts = RegexOptions.CultureInvariant | (group.CaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
                foreach (var v in values) group.Regexes.Add(new Regex(@"\G(?:" + ExpandMacros(v) + ")", opts));
            }
            else
            {
                var words = values.SelectMany(v => v.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
                group.Explicit.AddRange(words.OrderByDescending(w => w.Length));
            }
            return group;
        }

        private static Color ParseColor(string s)
        {
            if (string.IsNullOrEmpty(s) || s == "Default") return Color.Empty;
            if (s.StartsWith("#")) return Color.FromArgb(int.Parse(s.Substring(1), NumberStyles.HexNumber) | (s.Length <= 7 ? unchecked((int)0xFF000000) : 0));
            return Color.FromName(s);
        }

        private static DefaultableBoolean ParseBool(string s)
        {
            return s == "True" ? DefaultableBoolean.True : s == "False" ? DefaultableBoolean.False : DefaultableBoolean.Default;
        }

        // ---- definitions made in code (for built-in languages) ----

        internal HighlightingStyle DefineStyle(string key, string name, Color fore, bool bold)
        {
            var style = new HighlightingStyle(key, name, fore, Color.Empty, bold ? DefaultableBoolean.True : DefaultableBoolean.Default, DefaultableBoolean.Default, HighlightingStyleLineStyle.Default);
            HighlightingStyles.Add(style);
            return style;
        }

        internal DynamicLexicalState DefineState(string key, HighlightingStyle style)
        {
            var st = new DynamicLexicalState(m_states.Count, key, style ?? DefaultHighlightingStyle, key + "DefaultToken");
            m_states.Add(st);
            return st;
        }

        internal static PatternGroup Group(DynamicSyntaxLanguage lang, string tokenKey, HighlightingStyle style, string regex, string lookAhead)
        {
            var g = new PatternGroup { TokenKey = tokenKey, Style = style, TokenId = lang.TokenId(tokenKey) };
            g.Regexes.Add(new Regex(@"\G(?:" + regex + ")", RegexOptions.CultureInvariant));
            if (lookAhead != null) g.LookAhead = new Regex(@"\G(?:" + lookAhead + ")", RegexOptions.CultureInvariant);
            return g;
        }

        // ---- lexing ----

        public override TextRange PerformLexicalParse(Document document, TextRange parseTextRange, ILexicalParseTarget parseTarget)
        {
            string text = document.Text;
            var stack = new Stack<DynamicLexicalState>();
            var state = DefaultLexicalState;
            // The range is lexed from a line start before it where the text was lexed in the default state.
            int pos = state == null ? 0 : parseTextRange.StartOffset, defaultStart = -1;
            for (IToken t; pos > 0 && ((t = document.Tokens.GetTokenAtOffset(pos)) == null || t.StartOffset != pos || t.LexicalState != state); )
                pos = document.Lines[document.Lines.IndexOf(pos - 1)].StartOffset;
            int start = pos;
            parseTarget.OnPreParse(start);
            if (state == null)
            {
                if (text.Length > 0) parseTarget.OnTokenParsed(new DynamicToken(this, null, "DefaultToken", 0, 0, text.Length, null), text.Length);
                parseTarget.OnPostParse();
                return new TextRange(0, text.Length);
            }
            while (pos < text.Length)
            {
                // Past the range, at a line start in the default state, the text on is lexed as before.
                if (pos >= parseTextRange.EndOffset && pos > 0 && text[pos - 1] == '\n' && stack.Count == 0 && !parseTarget.HasStateChangedAtOffset(pos, state)) break;
                int len;
                PatternGroup hit = null;
                DynamicLexicalState next = null;
                bool pop = false;
                if (stack.Count > 0 && (len = MatchAny(state.EndScopes, text, pos, out hit)) > 0) pop = true;
                else
                {
                    len = 0;
                    foreach (var child in state.ChildStates)
                        if ((len = MatchAny(child.StartScopes, text, pos, out hit)) > 0) { next = child; break; }
                    if (next == null) len = MatchAny(state.PatternGroups, text, pos, out hit);
                }
                if (len <= 0)
                {
                    if (defaultStart < 0) defaultStart = pos;
                    pos++;
                    if (text[pos - 1] == '\n') Flush(parseTarget, state, ref defaultStart, pos);
                    continue;
                }
                Flush(parseTarget, state, ref defaultStart, pos);
                var tokenState = next ?? state;
                parseTarget.OnTokenParsed(new DynamicToken(this, tokenState, hit.TokenKey, hit.TokenId, pos, len, hit.Style) { AutoCaseCorrectText = text.Substring(pos, len) }, len);
                pos += len;
                if (pop) state = stack.Pop();
                else if (next != null) { stack.Push(state); state = next; }
            }
            Flush(parseTarget, state, ref defaultStart, pos);
            parseTarget.OnPostParse();
            return new TextRange(start, pos);
        }

        private void Flush(ILexicalParseTarget target, DynamicLexicalState state, ref int start, int end)
        {
            if (start < 0 || end <= start) { start = -1; return; }
            target.OnTokenParsed(new DynamicToken(this, state, state.DefaultTokenKey, TokenId(state.DefaultTokenKey), start, end - start, state.DefaultHighlightingStyle), end - start);
            start = -1;
        }

        private static int MatchAny(List<PatternGroup> groups, string text, int pos, out PatternGroup hit)
        {
            foreach (var g in groups)
            {
                int len = g.Match(text, pos);
                if (len > 0) { hit = g; return len; }
            }
            hit = null;
            return 0;
        }

        public override IToken CreateDocumentEndToken(int startOffset, ILexicalState lexicalState)
        {
            return new DynamicToken(this, lexicalState as DynamicLexicalState, "DocumentEndToken", -1, startOffset, 0, null);
        }

        public override IToken CreateInvalidToken(int startOffset, int length, ILexicalState lexicalState)
        {
            return new DynamicToken(this, lexicalState as DynamicLexicalState, "InvalidToken", -2, startOffset, length, null);
        }

        internal sealed class PatternGroup
        {
            public string TokenKey;
            public int TokenId;
            public HighlightingStyle Style;
            public bool CaseSensitive = true;
            public Regex LookAhead;
            public readonly List<string> Explicit = new List<string>();
            public readonly List<Regex> Regexes = new List<Regex>();

            public int Match(string text, int pos)
            {
                foreach (var w in Explicit)
                {
                    if (pos + w.Length > text.Length) continue;
                    if (string.Compare(text, pos, w, 0, w.Length, CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) != 0) continue;
                    if (LookAhead == null || LookAhead.IsMatch(text, pos + w.Length)) return w.Length;
                }
                foreach (var r in Regexes)
                {
                    var m = r.Match(text, pos);
                    if (m.Success && m.Length > 0 && (LookAhead == null || LookAhead.IsMatch(text, pos + m.Length))) return m.Length;
                }
                return 0;
            }
        }
    }

    /// <summary>A dynamic language whose subclasses give outlining through GetTokenOutliningAction.</summary>
    public class DynamicOutliningSyntaxLanguage : DynamicSyntaxLanguage
    {
        public DynamicOutliningSyntaxLanguage() { }
        public DynamicOutliningSyntaxLanguage(string key, bool secure) : base(key, secure) { }
    }

    public class DynamicLexicalState : ILexicalState
    {
        internal DynamicLexicalState(int id, string key, HighlightingStyle style, string defaultTokenKey)
        {
            ID = id; Key = key; DefaultHighlightingStyle = style;
            DefaultTokenKey = string.IsNullOrEmpty(defaultTokenKey) ? key + "DefaultToken" : defaultTokenKey;
        }
        public int ID { get; }
        public string Key { get; }
        public string DefaultTokenKey { get; }
        public HighlightingStyle DefaultHighlightingStyle { get; }
        internal readonly List<DynamicSyntaxLanguage.PatternGroup> StartScopes = new List<DynamicSyntaxLanguage.PatternGroup>();
        internal readonly List<DynamicSyntaxLanguage.PatternGroup> EndScopes = new List<DynamicSyntaxLanguage.PatternGroup>();
        internal readonly List<DynamicSyntaxLanguage.PatternGroup> PatternGroups = new List<DynamicSyntaxLanguage.PatternGroup>();
        internal readonly List<DynamicLexicalState> ChildStates = new List<DynamicLexicalState>();
        public override string ToString() { return Key; }
    }

    public class DynamicToken : IToken
    {
        private readonly DynamicSyntaxLanguage m_language;
        internal DynamicToken(DynamicSyntaxLanguage language, DynamicLexicalState state, string key, int id, int start, int length, HighlightingStyle style)
        {
            m_language = language; LexicalState = state; Key = key; ID = id; StartOffset = start; Length = length; HighlightingStyle = style;
        }
        public int ID { get; }
        public string Key { get; }
        public int StartOffset { get; set; }
        public int Length { get; set; }
        public int EndOffset { get { return StartOffset + Length; } }
        public TextRange TextRange { get { return new TextRange(StartOffset, EndOffset); } }
        public ILexicalState LexicalState { get; }
        public IToken ParentToken { get { return null; } }
        /// <summary>The word the pattern matched (null for default text).</summary>
        public string AutoCaseCorrectText { get; internal set; }
        public HighlightingStyle HighlightingStyle { get; }
        public IToken Clone(int startOffset, int length) { return new DynamicToken(m_language, (DynamicLexicalState)LexicalState, Key, ID, startOffset, length, HighlightingStyle) { AutoCaseCorrectText = AutoCaseCorrectText }; }
        public bool ParseDataEquals(IToken token) { return token is DynamicToken t && t.Key == Key && t.LexicalState == LexicalState; }
        public override string ToString() { return Key + TextRange; }
    }
}
