/*
 * Models the lines of a control file and parses text into them. CyControlFileParser pulls tokens
 * from CyControlFileLexer and records every comment token as a CyControlFileComment on the spot.
 * It turns each statement into a CyControlFileAttributeLine holding a name, pattern, class, match
 * mode and one typed value. A statement it cannot read is skipped to its ';' and kept as a
 * CyControlFileUnknownLine with the raw text. Attribute lines compile their pattern into a Regex
 * at construction for Case and NoCase, and Text writes a line back in statement form.
 * CyControlFileLogStd sends errors and warnings to standard error.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using NorleNo.Common.Base;
using NorleNo.Common.Db;
using System.IO;
using System.Xml.Schema;
using CD = NorleNo.Common.Base.ZalroVio;

#endregion

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// One attribute statement. Name and class are stored lower-cased and the pattern as given; the
    /// type of the single value is set by whichever value property was assigned last.
    /// </summary>
    [DebuggerDisplay("{Pattern}:{Name}:{AttrType == AttrTypes.Integer ? m_nValue.ToString() : m_value}")]
    public class CyControlFileAttributeLine : CyControlFileLine, ICloneable
    {
        /// <summary>
        /// Class used by the parser when a statement names none.
        /// </summary>
        public const string DefaultClassName = "signal";
        /// <summary>
        /// Exact compares the pattern to a name as plain strings; Case and NoCase go through the
        /// compiled regex, NoCase with IgnoreCase.
        /// </summary>
        public enum MatchType
        {
            Exact,
            Case,
            NoCase
        }
        /// <summary>
        /// Integer and Boolean share the int field, while Enum and String share the string field. A
        /// line whose value was never set reports Enum, the field's default, with a null string.
        /// </summary>
        public enum AttrType
        {
            Enum,
            Integer,
            String,
            Boolean
        }

        /// <summary>
        /// originalMatchType is read only by Text, so output repeats the keyword as written even
        /// when the parser has promoted matchType from NoCase to Case. name and mclass must not be
        /// null, since they are lower-cased here.
        /// </summary>
        public CyControlFileAttributeLine(uint nLine, MatchType matchType,
             MatchType originalMatchType, string name, string pattern, string mclass)
        {
            m_nLine = nLine;
            m_matchType = matchType;
            m_originalMatchType = originalMatchType;
            m_name = name.ToLowerInvariant();//this is to avoid case sensitive compares
            m_pattern = pattern;
            m_class = mclass.ToLowerInvariant();

            // Must come after m_pattern and m_matchType are set, because the translation reads
            // both.
            UpdateSearchPattern();                   //sets up m_matcher for RegEx search
        }
        /// <summary>
        /// Used when the effective and the written match type are the same.
        /// </summary>
        public CyControlFileAttributeLine(uint nLine, MatchType matchType,
             string name, string pattern, string mclass)
            : this(nLine, matchType, matchType, name, pattern, mclass)
        {
        }

        /// <summary>
        /// Gets the name of the attribute.
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Gets the search pattern.
        /// </summary>
        public string Pattern
        {
            get { return (m_pattern); }
        }

        /// <summary>
        /// Gets the class of the attribute.
        /// </summary>
        public string Class
        {
            get { return m_class; }
        }

        /// <summary>
        /// Gets a value indicating how the matching of this attribute line will be handled.
        /// </summary>
        public MatchType Match
        {
            get { return m_matchType; }
        }

        /// <summary>
        /// Gets a value indicating the type of the attribute.
        /// </summary>
        public AttrType Attr
        {
            get { return m_attrType; }
        }

        /// <summary>
        /// A null argument matches anything. Name and class are compared case-insensitively and the
        /// pattern exactly; unlike ==, the value is not compared. For example, IsEqual("Foo", null,
        /// null) is true for a line named "foo".
        /// </summary>
        public bool IsEqual(string name, string pattern, string mclass)
        {
            if (name != null)
            {
                if (Name.ToLowerInvariant().CompareTo(name.ToLowerInvariant()) != 0)
                    return false;
            }
            if (pattern != null)
            {
                if (Pattern != pattern)
                    return false;
            }
            if (mclass != null)
            {
                if (Class.ToLowerInvariant().CompareTo(mclass.ToLowerInvariant()) != 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Check to see if the attribute line as the passed in object and name
        /// </summary>
        /// <param name="mclass"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool Matches(string mclass, string name)
        {
            // The class test uses ordinal ==, and Class is stored lower-cased, so mclass must be
            // passed in lower case. For a Case line with pattern "a*", the regex is "^a.*$", which
            // matches "abc" but not "Abc".
            bool bMatches = false;

            //my logic to filter out unmatching classes
            if (Class != mclass)
                return false;
            else if (Match == MatchType.Exact)
            {
                if (Pattern == name)
                    bMatches = true;
            }
            else
                bMatches = m_matcher.IsMatch(name); //check the search string

            return bMatches;
        }

        /// <summary>
        /// Copies only the value belonging to the source's type and gives this line that type;
        /// name, pattern and class are left unchanged.
        /// </summary>
        public void SetValue(CyControlFileAttributeLine srcAttr)
        {
            switch (srcAttr.Attr)
            {
                case AttrType.String:
                    StringValue = srcAttr.StringValue;
                    break;

                case AttrType.Enum:
                    EnumValue = srcAttr.EnumValue;
                    break;

                case AttrType.Integer:
                    IntValue = srcAttr.IntValue;
                    break;

                case AttrType.Boolean:
                    BooleanValue = srcAttr.BooleanValue;
                    break;
            }
        }

        /// <summary>
        /// Defers to ==, which compares name, pattern, class and value.
        /// </summary>
        public override bool Equals(object obj)
        {
            // If parameter is null return false.
            var p = obj as CyControlFileAttributeLine;
            if (p == null)
            {
                return false;
            }

            // Return true if the fields match:
            return (this == p);
        }

        /// <summary>
        /// Built only from name, pattern and class, so lines that are equal under == (which also
        /// requires equal values) always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode() ^ Pattern.GetHashCode() ^ Class.GetHashCode();
        }

        /// <summary>
        /// Two null references are equal and one null is unequal; otherwise name, pattern and class
        /// must match exactly before the values are compared.
        /// </summary>
        public static bool operator ==(CyControlFileAttributeLine a, CyControlFileAttributeLine b)
        {
            if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
            {
                return true;
            }
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }
            if (a.Name != b.Name)
            {
                return false;
            }
            if (a.Pattern != b.Pattern)
            {
                return false;
            }
            if (a.Class != b.Class)
            {
                return false;
            }
            return IsValueEqual(a, b);
        }

        public static bool operator !=(CyControlFileAttributeLine a, CyControlFileAttributeLine b)
        {
            return !(a == b);
        }

        /// <summary>
        /// The types must agree first. An Integer 1 and a Boolean true are therefore unequal even
        /// though both store 1 in the same field.
        /// </summary>
        public static bool IsValueEqual(CyControlFileAttributeLine a, CyControlFileAttributeLine b)
        {
            if (a.Attr != b.Attr)
            {
                return false;
            }

            switch (a.Attr)
            {
                case AttrType.String:
                    if (a.StringValue == b.StringValue)
                    {
                        return true;
                    }
                    break;

                case AttrType.Enum:
                    if (a.EnumValue == b.EnumValue)
                    {
                        return true;
                    }
                    break;

                case AttrType.Integer:
                    if (a.IntValue == b.IntValue)
                    {
                        return true;
                    }
                    break;

                case AttrType.Boolean:
                    if (a.BooleanValue == b.BooleanValue)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Gets or sets the value of a string attribute.
        /// </summary>
        public string StringValue
        {
            get { return m_value; }
            set
            {
                // Assigning any value property also sets Attr, so the setter used last decides how
                // Text and equality read the shared fields.
                m_attrType = AttrType.String;
                m_value = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of an enum attribute.
        /// </summary>
        public string EnumValue
        {
            get { return m_value; }
            set
            {
                m_attrType = AttrType.Enum;
                m_value = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of an integer attribute.
        /// </summary>
        public int IntValue
        {
            get { return m_nValue; }
            set
            {
                m_attrType = AttrType.Integer;
                m_nValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of a boolean attribute.
        /// </summary>
        public bool BooleanValue
        {
            // Any non-zero number counts as true, so after IntValue = 5 this reads true.
            get { return !(m_nValue == 0); }
            set
            {
                m_attrType = AttrType.Boolean;
                m_nValue = value ? 1 : 0;
            }
        }

        /// <summary>
        /// Only these eight characters get special handling in HandleRegexpTranslation; every other
        /// character is copied unchanged.
        /// </summary>
        private static bool IsRegExSpecialChar(char c)
        {
            return (c == '*' || c == '[' || c == ']' || c == '-' || c == '?' || c == '\\' || c == '(' || c == ')');
        }

        /// <summary>
        /// Update the serach pattern based on name and pattern in this class.
        /// This is called by the constructor and should also be called by name or pattern
        /// properties.
        /// </summary>
        protected void UpdateSearchPattern()
        {
            // Builds an anchored regex from m_pattern. Example: "top/u1.q*" becomes
            // "^top_u1_q.*$". The '/' turns into '_', the '.' after the slash becomes '_', and '*'
            // becomes ".*".
            StringBuilder origPattern = new StringBuilder(m_pattern);
            StringBuilder sbNewPattern = new StringBuilder();

            // According to the PrivoNo Designer arch.doc file, patterns are allowed to
            // contain wildcards (*), literal characters (including _), and
            //  hierarchy separators (/). Patterns do not support character ranges
            // ([a-z]) or single-character wildcards (?).

            // Translate the string into a regex. Hierarchy seperator will be replaced
            // with an underbar. Non-alphanumeric characters will be translated to
            // "_".

            sbNewPattern.Append('^');                   // match beginning of string

            // Once a '/' has been seen, each later character that is neither a letter or digit nor
            // in the special set becomes '_'. Before that point, every character goes through
            // HandleRegexpTranslation.
            bool bSeenHierarchy = false;

            for (int i = 0; i < origPattern.Length; i++)
            {
                if (origPattern[i] == '/')
                {
                    sbNewPattern.Append('_');           // always replace a slash
                    bSeenHierarchy = true;
                }
                else if (bSeenHierarchy)                // converting a hierarchy path
                {
                    if (char.IsLetterOrDigit(origPattern[i]) || IsRegExSpecialChar(origPattern[i]))
                    {
                        HandleRegexpTranslation(origPattern, i, sbNewPattern);
                    }
                    else
                    {
                        sbNewPattern.Append('_');
                    }
                }
                else
                {
                    HandleRegexpTranslation(origPattern, i, sbNewPattern);
                }
            }

            // Removes one trailing underscore, whether it came from a '/', a replaced character or
            // the pattern itself. For example, "a/b/" gives "^a_b$" and "x_" gives "^x$". An empty
            // pattern leaves "^" here and ends as "^$".
            if (sbNewPattern[sbNewPattern.Length - 1] == '_')
            {
                sbNewPattern.Length--;                // strip off last underbar
            }

            sbNewPattern.Append('$');                   // match end of string

            string pattern = sbNewPattern.ToString();
            // Exact builds no regex and leaves m_matcher as it was; Matches never reads it for
            // Exact lines.
            switch (m_matchType)
            {
                case MatchType.NoCase:
                    m_matcher = new Regex(pattern, RegexOptions.IgnoreCase);
                    break;
                case MatchType.Case:
                    m_matcher = new Regex(pattern);
                    break;
                case MatchType.Exact:
                default:
                    break;
            }
        }

        /// <summary>
        /// '*' becomes ".*" and '?' becomes ".?". Parentheses and backslash are escaped. '[', ']'
        /// and '-' are copied unchanged, so they keep their regex meaning.
        /// </summary>
        private static void HandleRegexpTranslation(StringBuilder patsb, int p, StringBuilder result)
        {
            if (IsRegExSpecialChar(patsb[p]))
            {
                if (patsb[p] == '*')
                {
                    result.Append(".*");
                }
                else if (patsb[p] == '?')
                {
                    result.Append(".?");
                }
                else if (patsb[p] == '(')
                {
                    result.Append("\\(");
                }
                else if (patsb[p] == ')')
                {
                    result.Append("\\)");
                }
                else if (patsb[p] == '\\')
                {
                    result.Append("\\\\");
                }
                else
                {
                    result.Append(patsb[p]);
                }
            }
            else
            {
                result.Append(patsb[p]);
            }
        }

        /// <summary>
        /// Creates a clone of this object.
        /// </summary>
        /// <returns>A clone of this object.</returns>
        public object Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the same Regex and string instances;
            // neither is changed in place by this class.
            return (MemberwiseClone());
        }

        internal int GetIntEnumValue(CyControlFile cf)
        {
            return cf.Checker.GetIntEnumValue(this);
        }

        /// <summary>
        /// Writes the line back in statement form. A NoCase line named "speed", with pattern "u1",
        /// class "signal" and Integer 3, gives "attribute speed of u1 : signal is 3;" followed by a
        /// newline.
        /// </summary>
        public override string Text
        {
            get
            {
                string rstrAttrValue;
                switch (m_attrType)
                {
                    case AttrType.Enum:
                        rstrAttrValue = EnumValue;
                        break;
                    case AttrType.Integer:
                        int i = IntValue;
                        rstrAttrValue = i.ToString();
                        break;
                    case AttrType.Boolean:
                        rstrAttrValue = BooleanValue ? "true" : "false";
                        break;                        
                    case AttrType.String:
                        // String values are wrapped in double quotes, with the value inserted as
                        // it is.
                        rstrAttrValue = string.Format("\"{0}\"", StringValue);
                        break;
                    default:
                        rstrAttrValue = StringValue;
                        break;
                }

                string matchStr;
                // "cs" or "fixed" is placed directly before "attribute" with no space. The choice
                // follows the written match type, not the effective one.
                switch (m_originalMatchType)
                {
                    case MatchType.Case:
                        matchStr = "cs";
                        break;
                    case MatchType.Exact:
                        matchStr = "fixed";
                        break;
                    default:
                        matchStr = "";
                        break;
                }
                return string.Format("{0}attribute {1} of {2} : {3} is {4};{5}", matchStr, m_name, m_pattern, m_class, rstrAttrValue, Environment.NewLine);
            }
        }


        private uint m_nLine;
        private string m_name;
        private string m_pattern;
        private string m_class;
        private MatchType m_matchType;
        /// <summary>
        /// Kept only so that Text can reproduce the written keyword.
        /// </summary>
        private MatchType m_originalMatchType;
        private AttrType m_attrType;
        /// <summary>
        /// Shared by Integer and Boolean values; a Boolean is stored as 1 or 0.
        /// </summary>
        private int m_nValue;
        /// <summary>
        /// Shared by String and Enum values.
        /// </summary>
        private string m_value;
        /// <summary>
        /// Set only for Case and NoCase lines.
        /// </summary>
        private Regex m_matcher;
    }


    /// <summary>
    /// Holds one comment token's text, which Text returns unchanged.
    /// </summary>
    public class CyControlFileComment : CyControlFileLine
    {
        public CyControlFileComment(string text)
        {
            m_text = text;
        }


        public override string Text
        {
            get { return m_text; }
        }


        private string m_text;
    }


    /// <summary>
    /// Holds the raw text of a statement the parser could not read as an attribute line, so the
    /// statement is kept in order and can be written back.
    /// </summary>
    public class CyControlFileUnknownLine : CyControlFileLine
    {
        public CyControlFileUnknownLine(string text)
        {
            m_text = text;
        }


        public override string Text
        {
            get { return m_text; }
        }


        private string m_text;
    }


    /// <summary>
    /// Each method prints the error's message to standard error and returns the same error object,
    /// so a call can serve directly as a return value.
    /// </summary>
    public class CyControlFileLogStd : ICyControlFileLog
    {
        public CyErr LogError(CyErr err)
        {
            Console.Error.WriteLine(err.Message);
            return err;
        }


        public CyErr LogWarning(CyErr err)
        {
            Console.Error.WriteLine(err.Message);
            return err;
        }
    }



    /// <summary>
    /// This class parses the control file.
    /// </summary>
    public class CyControlFileParser
    {
        private TextReader m_input;
        private CyControlFile m_controlFile;

        public CyControlFileParser(TextReader input, CyControlFile cf)
        {
            m_input = input;
            m_controlFile = cf;
        }

        /// <summary>
        /// Reads statements until end of input. A statement that cannot be read becomes an unknown
        /// line and does not stop the parse, so on reaching Eof the result is CyErr.Ok.
        /// </summary>
        public CyErr Parse()
        {
            var lexer = new CyControlFileLexer(m_input);
            while (true)
            {
                lexer.NewStatement();
                CyControlFileLine line;
                // Read before GetNextToken, which may first consume and record comments, so the
                // statement takes the line number from the lexer's position at this point.
                var nLine = lexer.LineNumber;
                var token = GetNextToken(lexer);
                if (token == CyControlFileLexer.TokenType.Eof)
                {
                    break;
                }

                // A plain "attribute" keyword means case-insensitive matching; "cs" and "fixed"
                // forms set Case or Exact below.
                CyControlFileAttributeLine.MatchType matchType = CyControlFileAttributeLine.MatchType.NoCase;
                line = null;
                switch (token)
                {
                    case CyControlFileLexer.TokenType.CAttribute:
                        matchType = CyControlFileAttributeLine.MatchType.Case;
                        break;

                    case CyControlFileLexer.TokenType.FAttribute:
                        matchType = CyControlFileAttributeLine.MatchType.Exact;
                        break;

                    case CyControlFileLexer.TokenType.Attribute:
                        break;

                    // A statement that starts with anything else is skipped up to its ';' and kept
                    // as raw text.
                    default:
                        ReadToToken(lexer, CyControlFileLexer.TokenType.Semi);
                        line = new CyControlFileUnknownLine(lexer.StatementText);
                        break;
                }

                if (line == null)
                {
                    line = ParseAttributeStmt(matchType, lexer);
                    if (!(line is CyControlFileAttributeLine) && !(line is CyControlFileUnknownLine))
                    {
                        return new CyErr(11, "Syntax error");
                    }
                }
                // Comments met while reading a statement have already been added, so they come
                // before that statement's line in the control file.
                line.Number = nLine;
                m_controlFile.AddLine(line);
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Every Comment token becomes a comment line with the lexer's current line number and is
        /// added at once, keeping comments in source order among statements. The first non-comment
        /// token is returned.
        /// </summary>
        protected CyControlFileLexer.TokenType GetNextToken(CyControlFileLexer lexer)
        {
            CyControlFileLexer.TokenType token;

            while (true)
            {
                token = lexer.GetToken();
                if (token != CyControlFileLexer.TokenType.Comment)
                {
                    break;
                }

                var cmt = new CyControlFileComment(lexer.TokenText);
                cmt.Number = lexer.LineNumber;
                m_controlFile.AddLine(cmt);
                lexer.NewStatement();
            }

            return token;
        }

        /// <summary>
        /// Parses an attribute line.
        /// </summary>
        /// <param name="matchType">the match type.</param>
        /// <param name="lexer">The lexer.</param>
        /// <returns>an attribute line or an unknown line if the parse failed.</returns>
        protected CyControlFileLine ParseAttributeStmt(CyControlFileAttributeLine.MatchType matchType, CyControlFileLexer lexer)
        {
            // Accepts name [of] pattern [:], then one of these: "is value;", a bare integer or
            // string with ';', "value;" (an enum with the default class), "class is value;" or
            // "class value;". For example, "speed of u1 : signal is 3" reads class "signal" and
            // then the Integer 3.
            string name, pattern, mclass;
            var saveMatchType = matchType;
            try
            {
                var token = GetNextToken(lexer);
                if (token != CyControlFileLexer.TokenType.Ident)
                {
                    throw new Exception("badattr");
                }

                name = lexer.TokenText.ToLowerInvariant();
                token = GetNextToken(lexer);
                if (token == CyControlFileLexer.TokenType.Of)
                {
                    token = GetNextToken(lexer);
                }

                if (token != CyControlFileLexer.TokenType.Ident && token != CyControlFileLexer.TokenType.Extended)
                {
                    throw new Exception("badattr");
                }

                pattern = lexer.TokenText;
                // An Extended pattern under a plain "attribute" is matched case-sensitively;
                // saveMatchType keeps the written form for Text.
                if (token == CyControlFileLexer.TokenType.Extended && matchType == CyControlFileAttributeLine.MatchType.NoCase)
                {
                    matchType = CyControlFileAttributeLine.MatchType.Case;
                }

                mclass = CyControlFileAttributeLine.DefaultClassName;
                token = GetNextToken(lexer);
                if (token == CyControlFileLexer.TokenType.Colon)
                {
                    token = GetNextToken(lexer);
                }

                // For the Is case this text is discarded, because passing Eof makes
                // ParseAttributeValue read the value token itself.
                var tokenText = lexer.TokenText;
                if (token == CyControlFileLexer.TokenType.Is)
                {
                    return ParseAttributeValue(lexer, CyControlFileLexer.TokenType.Eof,
                        tokenText, matchType, saveMatchType, name, pattern, mclass, true);
                }

                if (token == CyControlFileLexer.TokenType.Integer || token == CyControlFileLexer.TokenType.String)
                {
                    return ParseAttributeValue(lexer, token, tokenText,
                        matchType, saveMatchType, name, pattern, mclass, true);
                }

                // A lone identifier followed by ';' is the enum value, with the class left as
                // "signal"; the ';' is already consumed, so semiNeeded is false.
                var lastToken = lexer.TokenText;
                token = GetNextToken(lexer);
                tokenText = lexer.TokenText;
                if (token == CyControlFileLexer.TokenType.Semi)
                    return ParseAttributeValue(lexer, CyControlFileLexer.TokenType.Ident, lastToken,
                        matchType, saveMatchType, name, pattern, mclass, false);

                if (token == CyControlFileLexer.TokenType.Is)
                    return ParseAttributeValue(lexer, CyControlFileLexer.TokenType.Eof, tokenText,
                        matchType, saveMatchType, name, pattern, lastToken, true);

                return ParseAttributeValue(lexer, token, tokenText,
                    matchType, saveMatchType, name, pattern, lastToken, true);
            }
            catch (Exception)
            {
                ReadToToken(lexer, CyControlFileLexer.TokenType.Semi);
                return new CyControlFileUnknownLine(lexer.StatementText);
            }
        }

        protected CyControlFileLine ParseAttributeValue(CyControlFileLexer lexer,
            CyControlFileLexer.TokenType tok,
            string token,
            CyControlFileAttributeLine.MatchType matchType,
            CyControlFileAttributeLine.MatchType originalMatchType,
            string name, string pattern, string mclass, bool semiNeeded)
        {
            // Eof is used as a marker meaning the value has not been read yet, so the next token
            // is taken as the value.
            if (tok == CyControlFileLexer.TokenType.Eof)
            {
                tok = GetNextToken(lexer);
                token = lexer.TokenText;
            }

            // The line's own number is the lexer's line where the value is read. Parse separately
            // sets Number to the statement's starting line.
            var line = new CyControlFileAttributeLine(lexer.LineNumber, matchType, originalMatchType, name, pattern, mclass);
            var bError = false;
            if (tok == CyControlFileLexer.TokenType.Integer)
            {
                // int.Parse throws on text it cannot convert; the exception reaches the catch in
                // ParseAttributeStmt.
                line.IntValue = int.Parse(token);
            }
            else if (tok == CyControlFileLexer.TokenType.String)
            {
                line.StringValue = token;
            }
            else if (tok == CyControlFileLexer.TokenType.Ident)
            {
                line.EnumValue = token;
            }
            else
            {
                bError = true;
            }

            // When semiNeeded is false, the caller has already consumed the ';'.
            if (!bError && semiNeeded)
            {
                tok = GetNextToken(lexer);
                if (tok != CyControlFileLexer.TokenType.Semi)
                {
                    bError = true;
                }
            }

            if (bError)
            {
                ReadToToken(lexer, CyControlFileLexer.TokenType.Semi);
                return new CyControlFileUnknownLine(lexer.StatementText);
            }

            return line;
        }

        /// <summary>
        /// Stops at the wanted token, an Error token or Eof, and returns true only when the wanted
        /// token was found. Comments passed over are still recorded through GetNextToken.
        /// </summary>
        protected bool ReadToToken(CyControlFileLexer lexer, CyControlFileLexer.TokenType tok)
        {
            CyControlFileLexer.TokenType token;
            do
            {
                token = GetNextToken(lexer);
            }
            while (token != CyControlFileLexer.TokenType.Error && token != CyControlFileLexer.TokenType.Eof && token != tok);

            return (token == tok);
        }
    }
}
