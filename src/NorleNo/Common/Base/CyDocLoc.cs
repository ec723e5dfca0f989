using System;
using System.Diagnostics;
using System.Globalization;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A location inside a document: the file, a name space that tells the document how to read
    /// the location ("linecol" for "line.column" in text files, "shape" for a shape name ...),
    /// the location itself and a text for people. The handler GUID picks who opens it: the
    /// document manager by default, the system shell for external files, the browser for web
    /// pages.
    /// </summary>
    [DebuggerDisplay("URI={URI}")]
    public class CyDocLoc : IEquatable<CyDocLoc>
    {
        public static readonly Guid DOCMGR_DOCLOC_HANDLER_GUID = new Guid("6F0C2E43-11C1-4C4B-9E9D-2A4B51D40C01");
        public static readonly Guid EXTERNAL_DOCLOC_HANDLER_GUID = new Guid("6F0C2E43-11C1-4C4B-9E9D-2A4B51D40C02");
        public static readonly Guid WEBPAGE_DOCLOC_HANDLER_GUID = new Guid("6F0C2E43-11C1-4C4B-9E9D-2A4B51D40C03");

        /// <summary>
        /// No location.
        /// </summary>
        public static readonly CyDocLoc NONE = new CyDocLoc(string.Empty);

        /// <summary>
        /// The name space of text file locations.
        /// </summary>
        public const string LINECOL_NAMESPACE = "linecol";

        private const string URI_SCHEME = "cydocloc:";

        public CyDocLoc()
            : this(string.Empty)
        {
        }

        public CyDocLoc(string fileName)
            : this(fileName, string.Empty, string.Empty, fileName)
        {
        }

        public CyDocLoc(string fileName, string nameSpace, string fileLoc, string humanReadable)
            : this(fileName, nameSpace, fileLoc, humanReadable, DOCMGR_DOCLOC_HANDLER_GUID)
        {
        }

        public CyDocLoc(string fileName, string nameSpace, string fileLoc, string humanReadable, Guid handlerGuid)
        {
            FileName = fileName ?? string.Empty;
            NameSpace = nameSpace ?? string.Empty;
            FileLoc = fileLoc ?? string.Empty;
            HumanReadable = humanReadable ?? string.Empty;
            HandlerGuid = handlerGuid;
        }

        public string FileName { get; private set; }
        public string NameSpace { get; private set; }
        public string FileLoc { get; set; }
        public string HumanReadable { get; private set; }
        public Guid HandlerGuid { get; private set; }

        /// <summary>
        /// Whether the location is shown highlighted in its document.
        /// </summary>
        public bool HighLight { get; set; }

        /// <summary>
        /// The location as one string; FromUri reads it back.
        /// </summary>
        public string URI
        {
            get
            {
                return URI_SCHEME + string.Join("|", new string[] {
                    Uri.EscapeDataString(FileName), Uri.EscapeDataString(NameSpace), Uri.EscapeDataString(FileLoc),
                    Uri.EscapeDataString(HumanReadable), HandlerGuid.ToString("D") });
            }
        }

        /// <summary>
        /// The location a URI stands for, or null when the text is not a location URI.
        /// </summary>
        public static CyDocLoc FromUri(string uri)
        {
            if (uri == null || !uri.StartsWith(URI_SCHEME, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string[] parts = uri.Substring(URI_SCHEME.Length).Split('|');
            Guid handler;
            if (parts.Length != 5 || !Guid.TryParse(parts[4], out handler))
            {
                return null;
            }
            return new CyDocLoc(Uri.UnescapeDataString(parts[0]), Uri.UnescapeDataString(parts[1]),
                Uri.UnescapeDataString(parts[2]), Uri.UnescapeDataString(parts[3]), handler);
        }

        /// <summary>
        /// A copy; clearHumanReadable leaves the text for people out so that copies of one place
        /// compare equal whatever they were called.
        /// </summary>
        public static CyDocLoc DeepCopy(CyDocLoc loc, bool clearHumanReadable)
        {
            CyDocLoc copy = new CyDocLoc(loc.FileName, loc.NameSpace, loc.FileLoc,
                clearHumanReadable ? string.Empty : loc.HumanReadable, loc.HandlerGuid);
            copy.HighLight = loc.HighLight;
            return copy;
        }

        #region text file locations
        /// <summary>
        /// The text file location: "line.column" with a one-based line and a zero-based column; an
        /// unknown line gives line 0 (the file opens without moving the caret).
        /// </summary>
        public static CyDocLoc CreateFileEditorDocLoc(CyFileLocation0 loc)
        {
            int line = loc.Line < 0 ? 0 : loc.Line + 1;
            int col = Math.Max(loc.Column, 0);
            string human = line > 0 ? string.Format("Line {0}", line) : loc.File;
            return new CyDocLoc(loc.File, LINECOL_NAMESPACE, line.ToString(CultureInfo.InvariantCulture) + "." +
                col.ToString(CultureInfo.InvariantCulture), human);
        }

        public static CyDocLoc CreateFileEditorDocLoc(CyFileLocation1 loc)
        {
            return CreateFileEditorDocLoc(loc.ConvertToBase0());
        }

        public static bool IsFileLineDocLoc(CyDocLoc loc)
        {
            return loc != null && loc.NameSpace == LINECOL_NAMESPACE;
        }

        /// <summary>
        /// Reads "line.offset" as written; a missing or unreadable part gives 0.
        /// </summary>
        public static void ParseTextFileDocLoc(CyDocLoc loc, out int line, out int offset)
        {
            line = 0;
            offset = 0;
            string[] parts = (loc.FileLoc ?? string.Empty).Split('.');
            if (parts.Length > 0)
            {
                int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out line);
            }
            if (parts.Length > 1)
            {
                int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out offset);
            }
        }

        /// <summary>
        /// The zero-based place a text file location names; line 0 (not known) gives -1.
        /// </summary>
        public static CyFileLocation0 ParseFileEditorDocLoc(CyDocLoc loc)
        {
            int line, offset;
            ParseTextFileDocLoc(loc, out line, out offset);
            return new CyFileLocation0(loc.FileName, line - 1, offset);
        }
        #endregion

        #region equality
        public bool Equals(CyDocLoc other)
        {
            return !ReferenceEquals(other, null) && URI == other.URI;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CyDocLoc);
        }

        public override int GetHashCode()
        {
            return URI.GetHashCode();
        }
        #endregion

        public override string ToString()
        {
            return string.IsNullOrEmpty(HumanReadable) ? FileName : FileName + ": " + HumanReadable;
        }
    }
}
