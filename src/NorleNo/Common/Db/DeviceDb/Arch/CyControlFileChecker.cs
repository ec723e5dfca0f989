/*
 * Validates the attributes of a loaded control file against an attribute table read from a
 * separate text file. Check first loads the table through the nested reader, which turns each
 * table line into calls to AddAttrType and AddAttrValue, building one entry per attribute name
 * with its kind and legal values. Check then looks up each control file attribute by name,
 * case-insensitively, and compares its kind against that entry, and for enum and boolean entries
 * its value too. Errors go to the control file's log; Check returns the first one but keeps
 * checking, so every bad attribute is logged.
 */
using System.IO;
using System.Text;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    public class CyControlFileChecker
    {
        private enum AttrFileState
        {
            LoadOk,
            NotYetLoaded,
            LoadFailed
        }

        /// <summary>
        /// One attribute from the table: its name, its kind, and a list of accepted values in table
        /// order, whose positions also serve as the integer value of an enum or boolean.
        /// </summary>
        protected class CyControlFileChkEntry
        {
            public enum CEType
            {
                Error,
                Integer,
                String,
                Enum,
                Boolean
            }

            public CyControlFileChkEntry(string name, string type)
            {
                m_name = name;
                m_type = StrToType(type);
            }

            /// <summary>
            /// Appends without checking for duplicates; a repeated value keeps the offset of its
            /// first occurrence, because CheckValueOffset returns the first match.
            /// </summary>
            public CyErr AddLegalValue(string value)
            {
                m_values.Add(value);
                return CyErr.Ok;
            }

            public CyErr VerifyType(string type)
            {
                CEType t = StrToType(type);
                // An unknown kind string always fails, and so does a kind different from the one
                // the entry was created with, e.g. a table listing Speed as enum and later as
                // integer. The error is returned here, not logged.
                if (t == CEType.Error || t != m_type) return new CyErr((int)CyErr.ERRORS.E_BADATTRIBUTEFILE, "Type mismatch");
                return CyErr.Ok;
            }

            public bool CheckValue(string value)
            {
                return CheckValueOffset(value) != -1;
            }

            public int CheckValueOffset(string value)
            {
                // Boolean entries get their legal values the first time they are checked, so false
                // has offset 0 and true has offset 1. An entry that already has values keeps only
                // those.
                if (m_type == CEType.Boolean && m_values.Count == 0)
                {
                    m_values.Add("false");
                    m_values.Add("true");
                }

                // Both sides are lowercased, so the match ignores case; e.g. TRUE against [false,
                // true] gives 1, and a value not in the list gives -1.
                int i = m_values.FindIndex(delegate(string v) { return 0 == v.ToLowerInvariant().CompareTo(value.ToLowerInvariant()); });

                return i;
            }

            public string Name { get { return m_name; } }
            public CEType Type { get { return m_type; } }

            /// <summary>
            /// Matching is exact and case-sensitive, so only the lowercase spellings map to a kind;
            /// anything else yields Error.
            /// </summary>
            protected static CEType StrToType(string s)
            {
                if (0 == s.CompareTo("integer")) return CEType.Integer;
                if (0 == s.CompareTo("string")) return CEType.String;
                if (0 == s.CompareTo("enum")) return CEType.Enum;
                if (0 == s.CompareTo("boolean")) return CEType.Boolean;
                return CEType.Error;
            }

            private string m_name;
            private CEType m_type;
            private CyVector<string> m_values = new CyVector<string>();
        }

        /// <summary>
        /// Parses the attribute table text and feeds each non-comment line into the owning checker.
        /// The file name and line counter it keeps are used only in error messages.
        /// </summary>
        protected class AttrTableReader
        {
            public AttrTableReader(CyControlFileChecker chk)
            {
                m_checker = chk;
                m_log = m_checker.ControlFile.Log;
            }

            public CyErr Read(string filename)
            {
                FileStream inp;

                // FileNotFoundException derives from IOException, so it must be caught before the
                // IOException handler. Each failure to open is logged and returned with its own
                // error code.
                try
                {
                    inp = new FileStream(filename, FileMode.Open, FileAccess.Read);
                }
                catch (FileNotFoundException e)
                {
                    return m_log.LogError(new CyErr(2, e));
                }
                catch (System.Security.SecurityException e)
                {
                    return m_log.LogError(new CyErr(4, e));
                }
                catch (IOException e)
                {
                    return m_log.LogError(new CyErr((int)CyErr.ERRORS.E_READFAIL, e));
                }
                catch (System.Exception e)
                {
                    return m_log.LogError(new CyErr((int)CyErr.ERRORS.E_FAIL, e));
                }

                // Set only once the file has opened, because the messages from ProcessLine use
                // them.
                m_filename = filename;
                m_nLineNumber = 1;

                return ReadDataFile(inp);
            }

            protected CyErr ReadDataFile(FileStream inp)
            {
                using (System.IO.TextReader reader = new StreamReader(inp)) // dispose will close the underlying stream
                {
                    StringBuilder line = new StringBuilder();

                    try
                    {
                        for (; ; )
                        {
                            string s = reader.ReadLine();

                            if (s == null) break;
                            if (0 == s.Length) continue;

                            line.Length = 0;
                            line.Append(s);

                            int i;
                            // Finds the first non-blank character; lines that are all whitespace,
                            // or whose first non-blank character is '#', are comments and are
                            // skipped.
                            for (i = 0; i < line.Length && char.IsWhiteSpace(line[i]); ++i);
                            if (i >= line.Length || '#' == line[i]) continue;

                            // ProcessLine receives the line with its leading whitespace removed.
                            line.Remove(0, i);
                            CyErr err = ProcessLine(line);
                            // The first bad line stops reading, so later lines are never
                            // processed.
                            if (err.IsNotOk) return err;
                            m_nLineNumber++;
                        }
                    }
                    catch (System.Exception e)
                    {
                        // Any exception thrown while reading or processing becomes an E_FAIL error
                        // carrying that exception.
                        return new CyErr((int)CyErr.ERRORS.E_FAIL, e);
                    }
                }

                return CyErr.Ok;
            }

            /// <summary>
            /// Returns the index just past the word found from p, and gives an empty word when only
            /// whitespace remains. E.g. on "Speed enum fast", starting at 0 yields Speed and 5,
            /// then starting at 5 yields enum and 10.
            /// </summary>
            protected static int ExtractWord(StringBuilder sb, int p, out string word)
            {
                StringBuilder wb = new StringBuilder();

                // move past whitespace
                for (; p < sb.Length && char.IsWhiteSpace(sb[p]); ++p);
                // copy non-whitespace
                for (; p < sb.Length && !char.IsWhiteSpace(sb[p]); ) wb.Append(sb[p++]);

                word = wb.ToString();
                return p;
            }

            /// <summary>
            /// A table line is an attribute name, then its kind, then kind-specific text. The local
            /// type receives the attribute name, and name receives the kind.
            /// </summary>
            protected CyErr ProcessLine(StringBuilder line)
            {
                string type;
                string name;
                string dummy;
                CyErr err;

                // get the type and name
                int p = ExtractWord(line, 0, out type);
                p = ExtractWord(line, p, out dummy);
                if (type.Length == 0 || dummy.Length == 0)
                    return m_log.LogError(new CyErr((int)CyErr.ERRORS.E_BADATTRIBUTEFILE,
                        "{0}: {1}: syntax error reading attribute file",
                        m_filename, m_nLineNumber));

                // Everything from the first '/' on is dropped from the kind, so enum/x dispatches
                // as enum.
                int n = dummy.IndexOf('/');
                if (n == -1) name = dummy; // no operator - pass through
                else
                {
                    name = dummy.Substring(0, n);
                }

                // The kind is lowercased before comparison, so ENUM and Enum are accepted as well.
                name = name.ToLowerInvariant();

                // p points just past the kind word, which is where the enum and string handlers
                // read their value. natural is accepted as an integer kind.
                if (0 == name.CompareTo("enum"))
                    err = ProcessEnum(type, line, p);
                else if (0 == name.CompareTo("boolean"))
                    err = ProcessBoolean(type);
                else if (0 == name.CompareTo("string"))
                    err = ProcessString(type, line, p);
                else if (0 == name.CompareTo("integer") ||
                         0 == name.CompareTo("natural"))
                    err = ProcessInteger(type);
                else
                {
                    return m_log.LogError(new CyErr((int)CyErr.ERRORS.E_BADATTRIBUTEFILE,
                        "{0}: {1}: syntax error reading attribute file",
                        m_filename, m_nLineNumber));
                }

                return err;

            }

            protected CyErr ProcessInteger(string name)
            {
                return m_checker.AddAttrType(name, "integer");
            }

            /// <summary>
            /// Registers a string attribute. When a double-quoted value follows, the text between
            /// the quotes is recorded as a legal value; a missing or unterminated quote adds
            /// nothing and is not an error. CheckAttribute checks string attributes by kind only.
            /// </summary>
            protected CyErr ProcessString(string name, StringBuilder line, int p)
            {
                CyErr err = m_checker.AddAttrType(name, "string");
                if (err.IsNotOk) return err;

                for (; p < line.Length && char.IsWhiteSpace(line[p]); ++p);
                if (p >= line.Length || '"' != line[p]) return CyErr.Ok;

                StringBuilder regexpsb = new StringBuilder();

                for (++p; p < line.Length && '"' != line[p]; ) regexpsb.Append(line[p++]);

                if (p >= line.Length || '"' != line[p]) return CyErr.Ok;

                m_checker.AddAttrValue(name, regexpsb.ToString());

                return CyErr.Ok;
            }

            protected CyErr ProcessBoolean(string name)
            {
                return m_checker.AddAttrType(name, "boolean");
            }

            /// <summary>
            /// Each enum line adds one legal value: the word after the kind. An enum with values
            /// fast and slow therefore needs two lines, "Speed enum fast" and "Speed enum slow",
            /// which give offsets 0 and 1. Any words after that value are ignored.
            /// </summary>
            protected CyErr ProcessEnum(string name, StringBuilder line, int p)
            {
                CyErr err = m_checker.AddAttrType(name, "enum");
                if (err.IsNotOk) return err;

                for (; p < line.Length && char.IsWhiteSpace(line[p]); ++p);

                StringBuilder namesb = new StringBuilder();

                for (; p < line.Length && !char.IsWhiteSpace(line[p]); ) namesb.Append(line[p++]);

                if (namesb.Length == 0)
                    return m_log.LogError(new CyErr((int)CyErr.ERRORS.E_BADATTRIBUTEFILE,
                        "{0}: {1}: syntax error reading attribute file",
                        m_filename, m_nLineNumber));

                m_checker.AddAttrValue(name, namesb.ToString());

                return CyErr.Ok;
            }

            private CyControlFileChecker m_checker;
            private ICyControlFileLog m_log;
            private string m_filename;
            private int m_nLineNumber;

        }

        public CyControlFileChecker(CyControlFile cf, string attributeTableFilename)
        {
            m_controlFile = cf;
            m_attrTabFilename = attributeTableFilename;
        }

        public CyErr Check()
        {
            // The table is read on the first call only; later calls reuse the loaded entries or
            // fail at once.
            CyErr err = ReadDataFile();
            if (err.IsNotOk) return err;

            int line;
            for (line = 0; line < m_controlFile.AttributeCount; ++line)
            {
                CyErr terr = CheckAttribute(m_controlFile[line]);
                // Only the first error is kept as the result; later ones have already been logged
                // by CheckAttribute.
                if (terr.IsNotOk && err.IsOk) err = terr;
            }

            return err;
        }

        public CyControlFile ControlFile { get { return m_controlFile; } }
        internal string AttrTabFilename { get { return m_attrTabFilename; } }

        protected CyErr ReadDataFile()
        {
            if (AttrFileState.LoadOk == m_attrFileState) return CyErr.Ok;

            if (AttrFileState.LoadFailed == m_attrFileState)
                return new CyErr((int)CyErr.ERRORS.E_FAIL, "Already failed to load data file.");

            // The state is set to LoadFailed before reading, so a read that fails or throws leaves
            // it failed and the table is never read a second time. The state becomes LoadOk only
            // on success.
            m_attrFileState = AttrFileState.LoadFailed;

            AttrTableReader reader = new AttrTableReader(this);

            CyErr err = reader.Read(m_attrTabFilename);
            if (err.IsOk) m_attrFileState = AttrFileState.LoadOk;

            return err;
        }

        /// <summary>
        /// Logs and returns a control-file error giving the file, the line number, the attribute
        /// and the kind the table expects.
        /// </summary>
        private static CyErr HandleBadAttrType(CyControlFile cf, CyControlFileAttributeLine attr, string type)
        {
            return cf.Log.LogError(new CyErr((int)CyErr.ERRORS.E_BADCONTROLFILE,
                        "{0}: {1}: bad attribute type for '{2}' - expected type '{3}'",
                        cf.Filename, attr.Number, attr.Name, type));
        }

        /// <summary>
        /// Logs and returns a bad-value error for an attribute whose value is not in its entry's
        /// list.
        /// </summary>
        private static CyErr HandleBadAttrValue(CyControlFile cf, CyControlFileAttributeLine attr)
        {
            return cf.Log.LogError(new CyErr(19,
                        "{0}: {1}: bad attribute value for '{2}'", cf.Filename, attr.Number,
                        attr.Name));
        }

        protected CyErr CheckAttribute(CyControlFileAttributeLine attr)
        {
            CyErr err = CyErr.Ok;

            // Unknown names are logged as invalid attributes, and no kind check follows.
            CyControlFileChkEntry ce = FindAttrType(attr.Name);

            if (null == ce)
            {
                err = m_controlFile.Log.LogError(new CyErr(CyErr.E_CONTROLFILE_INVALIDATTRIB,
                    "{0}: invalid attribute {1}", m_controlFile.Filename, attr.Name));
                return err;
            }

            switch (ce.Type)
            {
                case CyControlFileChkEntry.CEType.Integer:
                    if (attr.Attr != CyControlFileAttributeLine.AttrType.Integer) err = HandleBadAttrType(m_controlFile, attr, "integer");
                    break;
                case CyControlFileChkEntry.CEType.Boolean:
                    // Boolean attributes must appear in the control file with kind Enum, and their
                    // value must be false or true, in any case.
                    if (attr.Attr != CyControlFileAttributeLine.AttrType.Enum) err = HandleBadAttrType(m_controlFile, attr, "boolean");
                    else if (!ce.CheckValue(attr.EnumValue)) err = HandleBadAttrValue(m_controlFile, attr);
                    break;
                case CyControlFileChkEntry.CEType.String:
                    if (attr.Attr != CyControlFileAttributeLine.AttrType.String) err = HandleBadAttrType(m_controlFile, attr, "string");
                    break;
                case CyControlFileChkEntry.CEType.Enum:
                    if (attr.Attr != CyControlFileAttributeLine.AttrType.Enum) err = HandleBadAttrType(m_controlFile, attr, "enum");
                    else if (!ce.CheckValue(attr.EnumValue)) err = HandleBadAttrValue(m_controlFile, attr);
                    break;
            }

            return err;
        }

        /// <summary>
        /// The entry is created the first time a name appears. Later lines with the same name,
        /// matched case-insensitively, reuse that entry and must repeat its kind, or VerifyType
        /// fails.
        /// </summary>
        protected CyErr AddAttrType(string name, string type)
        {
            CyControlFileChkEntry ce = FindAttrType(name);
            if (null == ce)
            {
                ce = new CyControlFileChkEntry(name, type);
                // A kind string that StrToType does not know is logged, and no entry is added.
                if (CyControlFileChkEntry.CEType.Error == ce.Type)
                    return m_controlFile.Log.LogError(new CyErr((int)CyErr.ERRORS.E_BADATTRIBUTEFILE,
                        "Error in attribute table {0}: type {1} is not valid",
                        m_attrTabFilename, type));
                m_entries.Add(ce);
            }

            return ce.VerifyType(type);
        }

        protected CyErr AddAttrValue(string name, string value)
        {
            CyControlFileChkEntry ce = FindAttrType(name);
            // Fails when no entry has that name; the reader's enum and string handlers call
            // AddAttrType first and stop if it fails.
            if (null == ce) return m_controlFile.Log.LogError(new CyErr((int)CyErr.ERRORS.E_BADATTRIBUTEFILE,
                        "Error in attribute table {0}: type {1} does not exist", m_attrTabFilename, name));

            ce.AddLegalValue(value);
            return CyErr.Ok;
        }

        protected CyControlFileChkEntry FindAttrType(string name)
        {
            // Linear, case-insensitive search by name; callers treat null as "no entry".
            return m_entries.Find(delegate(CyControlFileChkEntry e) { return 0 == e.Name.ToLowerInvariant().CompareTo(name.ToLowerInvariant()); });
        }

        /// <summary>
        /// Gives an enum or boolean attribute's integer value as its position in the entry's list,
        /// e.g. false is 0 and true is 1. Returns -1 for unknown names, for other kinds, and for
        /// values not in the list.
        /// </summary>
        internal int GetIntEnumValue(CyControlFileAttributeLine attr)
        {
            CyControlFileChkEntry ce = FindAttrType(attr.Name);
            if (null == ce) return -1;
            if (ce.Type != CyControlFileChkEntry.CEType.Enum && ce.Type != CyControlFileChkEntry.CEType.Boolean) return -1;

            return ce.CheckValueOffset(attr.EnumValue);
        }

        private CyControlFile m_controlFile;
        private string m_attrTabFilename;
        /// <summary>
        /// Entries in the order their names first appear in the table.
        /// </summary>
        private readonly CyVector<CyControlFileChkEntry> m_entries = new CyVector<CyControlFileChkEntry>();
        private AttrFileState m_attrFileState = AttrFileState.NotYetLoaded;
    }
}
