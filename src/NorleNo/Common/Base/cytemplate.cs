using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
namespace NorleNo.Common.Base
{
    #region Class CyTemplateImplementation
    /// <summary>
    /// Encapsulates a simple string template, for which duplicates can be created from various sources.
    /// </summary>
    public class CyTemplate
    {
        #region Class Variables

        private const char BACK_TICK = '`';
        private const char AT = '@';
        private const char DOLLAR = '$';
        private const char HASH = '#';    
        private const char CR = '\r';
        private const char LF = '\n';
        private const string BACKTICK_HASH = "`#";

        private const int MIN_SIZE = 3;
        private const int KEY_START_OFFSET = 2;
        private ICyTryGet<string, string> m_dict;
            
        #endregion

        #region Class Methods

        /// <summary>
        /// Replaces `#cy_declare_enum ...` and `#declare_enum ...` directives with their definitions from the dictionary.
        /// </summary>
        private static string ExpandEnum(string contents, ICyTryGet<string, string> dict)
        {
            var enumEnd = 0;
            StringBuilder strBuilder = new StringBuilder(contents.Length);
            // Each pass copies the text before a match into the builder and drops it from
            // contents, so IndexOf always searches the unprocessed remainder from its start.
            while ((enumEnd = contents.IndexOf(BACKTICK_HASH, StringComparison.Ordinal)) >= 0)
            {
                // MIN_SIZE means at least a backtick, the hash, one key character and a closing
                // backtick must fit, so the check is that index enumEnd + 3 exists.
                if (enumEnd + MIN_SIZE < contents.Length && contents[enumEnd + 1] == HASH)
                {
                    var enumClose = contents.IndexOf(BACK_TICK, enumEnd + MIN_SIZE);
                    if (enumClose > 0)
                    {
                        var enumStart = enumEnd + KEY_START_OFFSET;
                        // The key is lowercased, so dictionary keys for enum declarations must be
                        // stored in lowercase to be found.
                        var key = contents.Substring(enumStart, enumClose - enumStart).ToLowerInvariant();
                        var cyDeclareEnum = "cy_declare_enum";
                        var declareEnum = "declare_enum";
                        string declaration = null;
                        if (key.StartsWith(cyDeclareEnum, StringComparison.Ordinal))
                        {
                            declaration = cyDeclareEnum;
                        }
                        else if (key.StartsWith(declareEnum, StringComparison.Ordinal))
                        {
                            declaration = declareEnum;
                        }

                        if (declaration != null)
                        {
                            //collapse the whitespace after the declaration keyword to a single space
                            var shift = declaration.Length;
                            // For example "`#Declare_Enum   Foo`" gives the key "declare_enum
                            // foo", which becomes "declare_enum foo". A key with no whitespace
                            // after the keyword is left as it is.
                            if (shift < key.Length && char.IsWhiteSpace(key[shift]))
                            {
                                while (shift < key.Length && char.IsWhiteSpace(key[shift]))
                                {
                                    shift++;
                                }
                                key = declaration + " " + key.Substring(shift);
                            }

                            strBuilder.Append(contents, 0, enumEnd);
                            string expansion;
                            // When the key is not in the dictionary the directive is removed and
                            // nothing is written in its place.
                            if (dict.TryGetValue(key, out expansion))
                            {
                                strBuilder.Append(expansion);
                            }

                            contents = contents.Substring(enumClose + 1);
                            continue;
                        }
                    }
                }

                // This is not a recognised directive, so the text is copied through the backtick
                // and scanning resumes just after it. Without the increment the same backtick
                // would be found again and the loop would never end.
                enumEnd++;
                strBuilder.Append(contents, 0, enumEnd);
                contents = contents.Substring(enumEnd);
            }
            
            strBuilder.Append(contents);
            return strBuilder.ToString();
        }

        /// <summary>
        /// Expands the given (possibly empty) literal string, replacing parameters specified by `@xxx` or `$xxx`
        /// with the values found in the backing dictionary, and interpolates the result.
        /// </summary>
        /// <param name="contents"></param>
        /// <param name="dict"></param>
        /// <returns></returns>
        public static string ExpandString(string contents, ICyTryGet<string, string> dict)
        {
            return ExpandString(contents, dict, null);
        }

        /// <summary>
        /// Expands the given (possibly empty) literal string, replacing parameters specified by `@xxx` or `$xxx`
        /// with the values found in the backing dictionary, and interpolates the result.
        /// </summary>
        /// <param name="contents"></param>
        /// <param name="dict"></param>
        /// <param name="ctx">optional context used to evaluate values obtained from backing dictionary(or null)</param>
        /// <returns></returns>
        public static string ExpandString(string contents, ICyTryGet<string, string> dict, ICyExprContext ctx)
        {
            CyTemplate template = new CyTemplate();
            return template.ExpandStringWithDict(contents, dict, ctx);
        }

        /// <summary>
        /// Expands the given (possibly empty) literal string, replacing parameters specified by `@xxx` or `$xxx`
        /// with the values found in the backing dictionary, and interpolates the result.
        /// </summary>
        /// <param name="contents"></param>
        /// <param name="dict"></param>
        /// <returns></returns>
        public string ExpandStringWithDict(string contents, ICyTryGet<string, string> dict)
        {
            return ExpandStringWithDict(contents, dict, null);
        }

        /// <summary>
        /// Expands the given (possibly empty) literal string, replacing parameters specified by `@xxx` or `$xxx`
        /// with the values found in the backing dictionary, and interpolates the result.
        /// </summary>
        /// <param name="contents"></param>
        /// <param name="dict"></param>
        /// <param name="ctx">optional context used to evaluate values obtained from backing dictionary(or null)</param>
        /// <returns></returns>
        public string ExpandStringWithDict(string contents, ICyTryGet<string, string> dict, ICyExprContext ctx)
        {
            m_dict = dict;
            return ExpandStringImpl(contents, ctx);
        }

        /// <summary>
        ///     INTERNAL USE.
        /// </summary>
        protected string ExpandStringImpl(string contents, ICyExprContext ctx)
        {
            var paramEnd = 0;
            StringBuilder builder = new StringBuilder(contents.Length);
            // Text before each parameter is moved to the builder and dropped from contents, so
            // every search starts at the unprocessed remainder.
            while ((paramEnd = contents.IndexOf(BACK_TICK)) >= 0)
            {
                // A parameter needs a backtick, a marker, at least one name character and a
                // closing backtick. For example "`@a`" is the shortest form that matches.
                if (paramEnd + MIN_SIZE < contents.Length)
                {
                    if (contents[paramEnd + 1] == AT || contents[paramEnd + 1] == DOLLAR)
                    {
                        var paramStart = paramEnd + KEY_START_OFFSET;
                        int paramLeftClose;
                        // The search for the closing backtick starts at paramEnd + 3, so the name
                        // always has at least one character.
                        if ((paramLeftClose = contents.IndexOf(BACK_TICK, paramEnd + MIN_SIZE)) > 0)
                        {
                            var paramName = contents.Substring(paramStart, paramLeftClose - paramStart);
                            builder.Append(contents, 0, paramEnd);
                            var lookup = Lookup(paramName);
                            // Lookup returns null for unknown names, and appending null adds
                            // nothing, so unknown parameters drop out of the output.
                            builder.Append(lookup);
                            contents = contents.Substring(paramLeftClose + 1);
                            continue;                        
                        }                        
                    }
                }

                // This is not a parameter, so the text is copied through the backtick and scanning
                // continues after it. This step also keeps the loop moving forward.
                paramEnd++;
                builder.Append(contents, 0, paramEnd);
                contents = contents.Substring(paramEnd);
            }            

            builder.Append(contents);
            // Interpolation runs once on the fully substituted text, so substituted values are
            // themselves interpolated.
            return Evaluate(builder.ToString(),ctx);
        }

        /// <summary>
        /// INTERNAL USE.
        /// </summary>
        protected virtual string Lookup(string paramName)
        {
            string found;
            if(!m_dict.TryGetValue(paramName, out found))
            {
                found = null;
            }
            return found;
        }

        /// <summary>
        /// INTERNAL USE.
        /// </summary>
        protected virtual string Evaluate(string contents)
        {
            return Evaluate(contents, null);
        }

        /// <summary>
        /// INTERNAL USE.
        /// </summary>
        protected string Evaluate(string contents, ICyExprContext ctx)
        {
            var eval = CyExprEval.Create(new CyExprTypeMgr("CyTemplate"));
            return eval.Interpolate(contents, ctx);
        }


        /// <summary>
        /// Given a template file, expand its `@xxx` parameters passing them to the specified dictionary, writing results to the
        /// output.
        /// </summary>
        /// <param name="src">source of template text</param>
        /// <param name="dst">where expanded results should be written</param>
        /// <param name="dict">provides parameter keys and values</param>
        public static void Expand(TextReader src, TextWriter dst, ICyTryGet<string, string> dict)
        {
            Expand(src, dst, dict, null);
        }

        /// <summary>
        /// Given a template file, expand its `@xxx` parameters passing them to the specified dictionary, writing results to the
        /// output.
        /// </summary>
        /// <param name="src">source of template text</param>
        /// <param name="dst">where expanded results should be written</param>
        /// <param name="dict">provides parameter keys and values</param>
        /// <param name="ctx">used to evaluate expressions</param>
        public static void Expand(TextReader src, TextWriter dst, ICyTryGet<string, string> dict, ICyExprContext ctx)
        {
            string src_contents = src.ReadToEnd();
            // Enum directives are expanded before parameters. An enum expansion may contain `@xxx`
            // parameters, and those are then substituted too.
            var expandEnum = ExpandEnum(src_contents, dict);
            string expansion = ExpandString(expandEnum, dict, ctx);
            dst.Write(expansion);
        }

        private static readonly Regex SectionStartPattern = new Regex("`#start([^`]+)`",
                                                                      RegexOptions.IgnoreCase | RegexOptions.Compiled |
                                                                      RegexOptions.CultureInvariant);

        private static readonly Regex SectionEndPattern = new Regex("`#end([^`]*)`", 
                                                                      RegexOptions.IgnoreCase | RegexOptions.Compiled |
                                                                      RegexOptions.CultureInvariant);

        /// <summary>
        /// Find the next named-section-start at or after loc in contents, returning the end of the section start
        /// line and the name of the section
        /// </summary>
        /// <param name="contents"></param>
        /// <param name="loc"></param>
        /// <param name="sectionName"></param>
        /// <returns>end of the matched section start line</returns>
        private static int FindSectionStart(string contents, int loc, out string sectionName)
        {
            var sectionMatch = SectionStartPattern.Match(contents, loc);
            // When no start marker is found, the method returns contents.Length. Callers use that
            // value to mean no further section.
            if (sectionMatch == Match.Empty || sectionMatch.Groups.Count < 2)
            {
                sectionName = null;
                return contents.Length;
            }

            sectionName = sectionMatch.Groups[1].Value;
            sectionName = sectionName.Trim();
            // The returned offset is past the end of the start line and its line break ("\r\n",
            // "\r" or "\n"), so section contents begin on the following line.
            loc = sectionMatch.Index + sectionMatch.Length;

            //advance until we see the end of the line, or the end of the string.
            while (contents.Length > loc && contents[loc] != CR && contents[loc] != LF)
            {
                loc++;
            }

            if (contents.Length > loc && contents[loc] == CR) loc++;
            if (contents.Length > loc && contents[loc] == LF) loc++;

            return loc;
        }

        /// <summary>
        /// Find the start of the next section-end, may be contents.length
        /// </summary>
        /// <param name="contents"></param>
        /// <param name="loc"></param>
        /// <returns>offset of start of matched end line</returns>
        private static int FindSectionEnd(string contents, int loc)
        {
            var match = SectionEndPattern.Match(contents, loc);

            if (match == Match.Empty)
            {
                return contents.Length;
            }
            loc = match.Index;

            //back up until we see the start of the line, or the start of the string.
            while (loc >= 0 && contents[loc] != CR && contents[loc] != LF)
            {
                loc--;
            }
            return loc;
        }

        private static int GetSectionContents(string contents, int loc, out string sectionContents)
        {
            // When there is no end marker, contents.Length comes back and the section is reported
            // as null.
            var endOfSect = FindSectionEnd(contents, loc);
            if (contents.Length <= endOfSect)
            {
                sectionContents = null;
                return endOfSect;
            }
            // The + 1 keeps the line break at endOfSect, so the stored contents end with the break
            // that precedes the end line.
            sectionContents = contents.Substring(loc, endOfSect - loc + 1);
            return endOfSect;
        }

        private static CyDictionary<string, string> FindNamedSections(string contents)
        {
            var loc = 0;
            string sectionName;
            string sectionContents;

            CyDictionary<string, string> namedSections = new CyDictionary<string, string>();
            while ((loc = FindSectionStart(contents, loc, out sectionName)) < contents.Length)
            {
                loc = GetSectionContents(contents, loc, out sectionContents);
                // An unterminated section stops the scan, and any sections after it are ignored.
                if (contents.Length <= loc)
                {
                    break;
                }
                // If a name appears more than once, the later section replaces the earlier one.
                namedSections[sectionName] = sectionContents;

            }
            return namedSections;
        }

        public static void Merge(TextReader srcTmpl, TextReader srcPrev, TextWriter dst, CyCommentStyle commentStyle)
        {
            var newContents = srcTmpl.ReadToEnd();
            string sectionName;
            CyDictionary<string, string> prevSections = null;
            SortedDictionary<string, bool> outputSections = new SortedDictionary<string, bool>();
            if (srcPrev != null)
            {
                var prevContents = srcPrev.ReadToEnd();
                prevSections = FindNamedSections(prevContents);
            }

            var prevEnd = 0;
            while (newContents.Length > prevEnd)
            {
                // When no start marker remains, endOfStart is the length. FindSectionEnd then also
                // returns the length, prevEnd becomes length + 1, and the loop ends.
                var endOfStart = FindSectionStart(newContents, prevEnd, out sectionName);
                if (endOfStart < newContents.Length)
                {
                    // The template is copied up to and including the section start line.
                    dst.Write(newContents.Substring(prevEnd, endOfStart - prevEnd));

                    //see if we have an old version of the contents for the new section to use
                    if (prevSections != null && prevSections.ContainsKey(sectionName))
                    {
                        // This records the sections that were reused, so the rest can be written
                        // out as disabled code after the template.
                        outputSections[sectionName] = true;
                        dst.Write(prevSections[sectionName]);
                    }
                    else
                    {
                        // A section not found in the previous file gets a single empty line in
                        // place of its body.
                        dst.Write(Environment.NewLine);
                    }
                }
                else
                {
                    var advancement = (newContents.Substring(prevEnd, newContents.Length - prevEnd));
                    dst.Write(advancement);
                }
                // This skips the template's own body for the section and resumes at the line break
                // before its end line, so the end marker line is copied next.
                prevEnd = FindSectionEnd(newContents, endOfStart) + 1;
            }

            if (prevSections != null)
            {
                foreach (var sectionKey in prevSections.Keys)
                {
                    // Leftover sections from the previous file that hold only whitespace are
                    // dropped rather than written as disabled code.
                    if (!outputSections.ContainsKey(sectionKey) && prevSections[sectionKey].Trim().Length > 0)
                        WriteDisabledRegion(commentStyle, dst,
                                            GetSectionStart(sectionKey) + prevSections[sectionKey] +
                                            GetSectionEnd(sectionKey));
                }
            }
        }

        public static void Merge(string tmpl, string prev, TextWriter dst, CyCommentStyle commentStyle)
        {
            StringReader srcTmpl = new StringReader(tmpl);
            StringReader srcPrev = (prev != null) ? new StringReader(prev) : null;
            Merge(srcTmpl, srcPrev, dst, commentStyle);
        }

        private static object GetSectionEnd(string name)
        {
            ZalroVio.SuppressUnused(name);
            return string.Format("`#end`{0}", Environment.NewLine);
        }

        private static string GetSectionStart(string name)
        {
            return string.Format("`#start {0}` -- section removed from template{1}", name, Environment.NewLine);
        }

        public static void ExpandAndMerge(TextReader srcTmpl, TextReader srcPrev, TextWriter dst,
                                          CyCommentStyle commentStyle, ICyTryGet<string, string> dict,
                                          ICyExprContext ctx = null)
        {
            var tmpl = new StringWriter();
            Expand(srcTmpl, tmpl, dict, ctx);
            // Expansion happens before the merge, so the section markers in the template are
            // matched after parameter substitution.
            Merge(new StringReader(tmpl.GetStringBuilder().ToString()), srcPrev, dst, commentStyle);
        }

        public static void ExpandAndMerge(string tmpl, string prev, TextWriter dst, CyCommentStyle commentStyle,
                                          ICyTryGet<string, string> dict, ICyExprContext ctx = null)
        {
            StringReader srcTmpl = new StringReader(tmpl);
            StringReader srcPrev = (prev != null) ? new StringReader(prev) : null;
            ExpandAndMerge(srcTmpl, srcPrev, dst, commentStyle, dict, ctx);
        }

        internal static void WriteDisabledRegion(CyCommentStyle commentStyle, TextWriter dst, string text)
        {
            //break the string into sections
            var commentToWriteBeforeSection = "";
            // C_STYLE disables the block with #if 0 and UNKNOWN uses bracket lines, so neither
            // puts a prefix on individual lines.
            switch (commentStyle)
            {
                case CyCommentStyle.C_STYLE:
                    dst.WriteLine("#if 0 /* {0} */", "begin disabled code");
                    break;
                case CyCommentStyle.LEADING_DOUBLE_SLASH:
                    dst.WriteLine("// {0}", "begin disabled code");
                    commentToWriteBeforeSection = "// ";
                    break;
                case CyCommentStyle.LEADING_HASH:
                    dst.WriteLine("# {0}", "begin disabled code");
                    commentToWriteBeforeSection = "# ";
                    break;
                case CyCommentStyle.LEADING_SEMICOLON:
                    dst.WriteLine("; {0}", "begin disabled code");
                    commentToWriteBeforeSection = "; ";
                    break;
                case CyCommentStyle.UNKNOWN:
                    dst.WriteLine("-- {0} --", "begin disabled code");
                    break;
            }
            var start = 0;
            var pos = 0;
            char[] newLines = { CR, LF };
            ICollection<char> lookaside = newLines;
            // Output is written one line at a time, with the prefix in front of each line. A run
            // of CR and LF characters, including blank lines, stays with the line before it. Text
            // after the final line break is not written.
            while (pos < text.Length && (pos = text.IndexOfAny(newLines, pos)) > -1)
            {
                while (pos < text.Length && lookaside.Contains(text[pos]))
                {                    
                    pos++;
                }
                dst.Write(commentToWriteBeforeSection);
                string line = text.Substring(start, pos - start);
                dst.Write("{0}", line);
                start = pos;
            }
            switch (commentStyle)
            {
                case CyCommentStyle.C_STYLE:
                    dst.WriteLine();
                    dst.WriteLine("#endif /* {0} */", "end disabled code");
                    break;
                case CyCommentStyle.LEADING_SEMICOLON:
                case CyCommentStyle.LEADING_HASH:
                case CyCommentStyle.LEADING_DOUBLE_SLASH:
                    dst.WriteLine("{0}{1}", commentToWriteBeforeSection, "end disabled code");
                    break;
                case CyCommentStyle.UNKNOWN:
                    dst.WriteLine("-- {0} --", "end disabled code");
                    break;
            }
        }

        #endregion
    }
    /// <summary>
    /// Encapsulates a simple string template, for which duplicates can be created from various sources.
    /// </summary>
    public class CyTemplateWithExpr : CyTemplate
    {
        CyExprTypeMgr m_mgr;
        ICyExprContext m_ctx;

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Messageid is a proper number/")]
        public string ExpandStringWithExpr(string contents, CyExprTypeMgr mgr, ICyExprContext ctx)
        {
            m_mgr = mgr;
            m_ctx = ctx;
            return ExpandStringImpl(contents, ctx);
        }

        protected override string Lookup(string paramName)
        {
            // Parameter names are looked up in the expression context with a "$" prefix.
            var name = "$" + paramName;
            ICyExprContext exprCtx;
            var exprItem = m_ctx.Lookup(name, m_mgr, out exprCtx);
            if (exprItem == null)
            {
                return null;
            }
            if (exprItem.ExprType.IsErrorType)
            {
                // An error value is written into the output as its message text instead of a
                // value.
                return exprItem.GetValueAsError().Message;
            }
            else
            {
                return exprItem.GetValueAsString();
            }
        }

         protected override string Evaluate(string contents)
        {
            var eval = CyExprEval.Create(new CyExprTypeMgr("CyTemplate"));
            return eval.Interpolate(contents, m_ctx);
        }
    }

    #endregion
}
