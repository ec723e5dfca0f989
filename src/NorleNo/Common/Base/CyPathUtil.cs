using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Path helpers. Canonical paths are absolute and normalized; persistent paths are what
    /// project files keep: relative to an anchor folder, or starting with the install root
    /// macro $(CyRoot).
    /// </summary>
    public class CyPathUtil
    {
        public static readonly char PathDirSeperatorAsChar = Path.DirectorySeparatorChar;
        public static readonly string PathDirSeperator = Path.DirectorySeparatorChar.ToString();

        private static readonly Regex s_envVar = new Regex(@"%[^%\s]+%|\$\{?[A-Za-z_][A-Za-z0-9_]*\}?");

        private readonly string m_root;

        /// <summary>
        /// Paths with no install root macro.
        /// </summary>
        public CyPathUtil()
            : this(null)
        {
        }

        public CyPathUtil(string root)
        {
            m_root = root;
        }

        #region canonical and persistent names
        /// <summary>
        /// The canonical (absolute, normalized) path for a persistent one: macros and
        /// environment variables expanded, a relative path taken from anchor.
        /// </summary>
        public string CreateCanonical(string persistent, string anchor, out CyErr err)
        {
            string path = ExpandVariables(persistent ?? string.Empty);
            err = CyPath.VerifyGivenPath(path);
            if (err.IsNotOk)
            {
                return persistent;
            }
            if (!Path.IsPathRooted(path))
            {
                if (string.IsNullOrEmpty(anchor))
                {
                    err = new CyErr(MiroVikResources.PathNotRooted + " [" + path + "]");
                    return persistent;
                }
                path = Path.Combine(anchor, path);
            }
            return RemoveRelatives(path);
        }

        public string CreatePersistent(string canonical, string anchor)
        {
            return CreatePersistent(canonical, anchor, true);
        }

        /// <summary>
        /// The persistent name of a canonical path: $(CyRoot)\... inside the install (when
        /// macros are used), else relative to anchor when both share a root, else the path.
        /// </summary>
        public string CreatePersistent(string canonical, string anchor, bool useMacros)
        {
            if (string.IsNullOrEmpty(canonical) || !Path.IsPathRooted(canonical))
            {
                return canonical;
            }
            string path = RemoveRelatives(canonical);
            if (useMacros && !string.IsNullOrEmpty(m_root) && IsUnder(path, m_root))
            {
                return CyMacro.GetMacroName(CyMacro.ROOT_MACRO_NAME) + path.Substring(RemoveRelatives(m_root).TrimEnd(PathDirSeperatorAsChar).Length);
            }
            if (string.IsNullOrEmpty(anchor))
            {
                return path;
            }
            CyRsltOrErr<CyAbsPath> abs = CyAbsPath.Convert(path);
            CyRsltOrErr<CyAbsPath> anc = CyAbsPath.Convert(anchor);
            if (abs.IsNotOk || anc.IsNotOk)
            {
                return path;
            }
            CyRelPath rel = abs.Value.MakeRelativeTo(anc.Value);
            return rel != null ? rel.ToString() : path;
        }

        /// <summary>
        /// The canonical path (fullPath) and the persistent name (name) of a path relative to root.
        /// </summary>
        public void GetNames(string relative, string root, out string fullPath, out string name, out CyErr err)
        {
            fullPath = CreateCanonical(relative, root, out err);
            name = err.IsOk ? CreatePersistent(fullPath, root) : relative;
        }

        /// <summary>
        /// The name of an entry in a zip archive: the path below the archive's own folder, with
        /// forward slashes.
        /// </summary>
        public string CreateForZipArchive(string path, string archiveDestination)
        {
            string p = RemoveRelatives(path);
            string dest = string.IsNullOrEmpty(archiveDestination) ? null : RemoveRelatives(archiveDestination).TrimEnd(PathDirSeperatorAsChar);
            if (dest != null && IsUnder(p, dest))
            {
                p = p.Substring(dest.Length);
            }
            else if (Path.IsPathRooted(p))
            {
                p = p.Substring(Path.GetPathRoot(p).Length);
            }
            return p.Replace('\\', '/').TrimStart('/');
        }

        /// <summary>
        /// The text with the install root macro and environment variables (%NAME%) expanded.
        /// </summary>
        public string ExpandVariables(string text)
        {
            if (text == null)
            {
                return null;
            }
            if (!string.IsNullOrEmpty(m_root))
            {
                text = CyMacro.ReplaceMacros(new[] { new CyMacro(CyMacro.ROOT_MACRO_NAME, m_root) }, text);
            }
            return Environment.ExpandEnvironmentVariables(text);
        }

        private static bool IsUnder(string path, string folder)
        {
            string f = RemoveRelatives(folder).TrimEnd(PathDirSeperatorAsChar);
            return path.Equals(f, StringComparison.OrdinalIgnoreCase)
                || path.StartsWith(f + PathDirSeperator, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region path text
        /// <summary>
        /// The path with every separator made the platform's one.
        /// </summary>
        public static string MakeSlashesUniform(string path)
        {
            return path == null ? null : path.Replace('/', PathDirSeperatorAsChar).Replace('\\', PathDirSeperatorAsChar);
        }

        /// <summary>
        /// The path with "." and ".." steps resolved and separators made uniform.
        /// </summary>
        public static string RemoveRelatives(string path)
        {
            return CyPath.GetNormalizedPath(path, PathDirSeperatorAsChar, true);
        }

        public static string GetNormalizedPath(string path, char separator, bool removeRelatives)
        {
            return CyPath.GetNormalizedPath(path, separator, removeRelatives);
        }

        /// <summary>
        /// The full, normalized path without a trailing separator (null stays null).
        /// </summary>
        public static string GetNormalizedPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            return RemoveRelatives(Path.GetFullPath(MakeSlashesUniform(path)));
        }

        /// <summary>
        /// An absolute path with no "." or ".." steps and no macro or environment variable.
        /// </summary>
        public static bool IsCanonical(string path)
        {
            if (string.IsNullOrEmpty(path) || !IsRooted(path) || HasEnvVar(path) || path.Contains("$("))
            {
                return false;
            }
            foreach (string part in path.Split('/', '\\'))
            {
                if (part == "." || part == "..")
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsRooted(string path)
        {
            return !string.IsNullOrEmpty(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0 && Path.IsPathRooted(path);
        }

        /// <summary>
        /// Whether two paths name the same file (compared in full, normalized form, ignoring case).
        /// </summary>
        public static bool ArePathsTheSame(string a, string b)
        {
            if (a == null || b == null)
            {
                return a == b;
            }
            try
            {
                return string.Equals(GetNormalizedPath(a), GetNormalizedPath(b), StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
            }
        }

        public static bool HasEnvVar(string text)
        {
            return text != null && s_envVar.IsMatch(text);
        }

        public static string PathCombine(params string[] parts)
        {
            string result = string.Empty;
            foreach (string p in parts)
            {
                result = Path.Combine(result, p ?? string.Empty);
            }
            return result;
        }

        public static string GetDirectoryName(string path, out CyErr err)
        {
            string dir;
            err = CyBasicPath.GetDirectoryName(path, out dir);
            return dir;
        }

        public static string GetFileName(string path, out CyErr err)
        {
            string name;
            err = CyBasicPath.GetFileName(path, out name);
            return name;
        }

        public static string GetPathRoot(string path)
        {
            CyErr err;
            return GetPathRoot(path, out err);
        }

        public static string GetPathRoot(string path, out CyErr err)
        {
            err = CyErr.Ok;
            try
            {
                return Path.GetPathRoot(path);
            }
            catch (Exception e)
            {
                err = CyIo.ConvertException(e, MiroVikResources.PathRootInvalid + " [{0}]", path);
                return null;
            }
        }

        /// <summary>
        /// The short (8.3) form of a path where the file system has one; the path otherwise.
        /// </summary>
        public static string GetShortPathName(string path)
        {
            return path;
        }

        /// <summary>
        /// The file with the letter case the file system has for it.
        /// </summary>
        public static FileInfo CorrectFileCase(FileInfo file, ref CyErr err)
        {
            try
            {
                DirectoryInfo dir = file.Directory;
                if (dir != null && dir.Exists)
                {
                    foreach (FileInfo f in dir.GetFiles())
                    {
                        if (string.Equals(f.Name, file.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            return f;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                err = CyIo.ConvertException(e, MiroVikResources.IoReadDirectoryContentsError, file.DirectoryName);
            }
            return file;
        }

        /// <summary>
        /// Shortens a path to at most maxChars by putting "..." in place of middle folders.
        /// </summary>
        public static string ShortenPath(string path, int maxChars)
        {
            if (path == null || path.Length <= maxChars)
            {
                return path;
            }
            const string ELLIPSIS = "...";
            string name = Path.GetFileName(path);
            string root = Path.GetPathRoot(path) ?? string.Empty;
            int keep = maxChars - root.Length - name.Length - ELLIPSIS.Length - 2;
            if (keep < 0)
            {
                return ELLIPSIS + path.Substring(path.Length - Math.Max(maxChars - ELLIPSIS.Length, 0));
            }
            string middle = path.Substring(root.Length, path.Length - root.Length - name.Length);
            return root + middle.Substring(0, Math.Min(keep, middle.Length)) + ELLIPSIS + PathDirSeperator + name;
        }

        /// <summary>
        /// The first name from nameTemplate ('#' stands for the number, else the number is
        /// appended) whose file or folder (with extension) does not exist in dir, trying numbers
        /// from start on.
        /// </summary>
        public static CyErr FindFirstAvailable(string dir, string nameTemplate, string extension, int start, out string name)
        {
            name = null;
            if (string.IsNullOrEmpty(dir) || nameTemplate == null)
            {
                return new CyErr(string.Format(MiroVikResources.ParameterNull, "dir"));
            }
            for (int n = start; n < start + 100000; n++)
            {
                string candidate = nameTemplate.Contains("#") ? nameTemplate.Replace("#", n.ToString()) : nameTemplate + n;
                string full = Path.Combine(dir, candidate + extension);
                if (!File.Exists(full) && !Directory.Exists(full))
                {
                    name = candidate;
                    return CyErr.Ok;
                }
            }
            return new CyErr("No free name like \"{0}\" in {1}.", nameTemplate, dir);
        }

        /// <summary>
        /// A path as make reads it: spaces and '#' escaped, '$' doubled; backslashes doubled when
        /// asked.
        /// </summary>
        public static string EscapePathForMake(string path, bool escapeBackslash)
        {
            if (path == null)
            {
                return null;
            }
            StringBuilder b = new StringBuilder();
            foreach (char c in path)
            {
                switch (c)
                {
                    case ' ': b.Append("\\ "); break;
                    case '#': b.Append("\\#"); break;
                    case '$': b.Append("$$"); break;
                    case '\\': b.Append(escapeBackslash ? "\\\\" : "\\"); break;
                    default: b.Append(c); break;
                }
            }
            return b.ToString();
        }

        public static string EscapePathForMake(string path)
        {
            return EscapePathForMake(path, false);
        }
        #endregion
    }

    /// <summary>
    /// The path service: compares paths as the file system does and hands out temporary
    /// folders that go away when disposed.
    /// </summary>
    public class CyPathMgr : IEqualityComparer<string>
    {
        /// <summary>
        /// Backslashes in paths written to makefiles are doubled.
        /// </summary>
        public const bool ESCAPE_BACKSLASH_FOR_MAKE = true;

        private static readonly CyPathMgr s_instance = new CyPathMgr();

        public static CyPathMgr GetAppPlugin()
        {
            return s_instance;
        }

        public static string EscapePathForMake(string path, bool escapeBackslash)
        {
            return CyPathUtil.EscapePathForMake(path, escapeBackslash);
        }

        /// <summary>
        /// Makes a new empty folder under the temporary folder; disposing the result deletes it.
        /// </summary>
        /// <summary>
        /// The folder for temporary files.
        /// </summary>
        public CyAbsPath GetTempPath()
        {
            return CyAbsPath.Convert(Path.GetTempPath()).Value;
        }

        /// <summary>
        /// Makes a new empty folder for temporary files; disposing what is returned deletes it.
        /// </summary>
        public IDisposable CreateTempDirectory(out CyAbsPath path)
        {
            CyErr err;
            string dir = CyDirectory.CreateTempDirectory(out err);
            if (err.IsNotOk)
            {
                throw new IOException(err.Message);
            }
            path = CyAbsPath.Convert(dir).Value;
            return new CyTempDirectory(dir);
        }

        public bool Equals(string x, string y)
        {
            return CyPathUtil.ArePathsTheSame(x, y);
        }

        public int GetHashCode(string path)
        {
            string n;
            try
            {
                n = CyPathUtil.GetNormalizedPath(path);
            }
            catch (Exception)
            {
                n = path;
            }
            return n == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(n);
        }

        private sealed class CyTempDirectory : IDisposable
        {
            private readonly string m_path;

            public CyTempDirectory(string path)
            {
                m_path = path;
            }

            public void Dispose()
            {
                try
                {
                    if (Directory.Exists(m_path))
                    {
                        Directory.Delete(m_path, true);
                    }
                }
                catch (IOException)
                {
                    // a file still in use keeps the folder; it stays in the temporary folder
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }

    /// <summary>
    /// A dictionary keyed by file path: keys are made canonical against the anchor folder, so
    /// a relative and an absolute name of one file are one key. It is written to and read from
    /// XML with the value converter given.
    /// </summary>
    public class CyPathDictionary<T> : IEnumerable<KeyValuePair<string, T>>
    {
        private const string ROOT = "paths";
        private const string ENTRY = "path";
        private const string NAME = "name";
        private const string ANCHOR = "anchor";

        private readonly string m_anchor;
        private readonly TypeConverter m_converter;
        private readonly Dictionary<string, T> m_dict = new Dictionary<string, T>(CyPathMgr.GetAppPlugin());

        public CyPathDictionary(string anchor)
            : this(anchor, null)
        {
        }

        public CyPathDictionary(string anchor, TypeConverter converter)
        {
            m_anchor = anchor ?? string.Empty;
            m_converter = converter ?? TypeDescriptor.GetConverter(typeof(T));
        }

        private string Key(string path)
        {
            if (string.IsNullOrEmpty(m_anchor) || Path.IsPathRooted(path))
            {
                return CyPathUtil.RemoveRelatives(path);
            }
            return CyPathUtil.RemoveRelatives(Path.Combine(m_anchor, path));
        }

        public int Count { get { return m_dict.Count; } }

        public void Add(string path, T value)
        {
            m_dict.Add(Key(path), value);
        }

        public bool ContainsKey(string path)
        {
            return m_dict.ContainsKey(Key(path));
        }

        public bool TryGetValue(string path, out T value)
        {
            return m_dict.TryGetValue(Key(path), out value);
        }

        public bool Remove(string path)
        {
            return m_dict.Remove(Key(path));
        }

        public T this[string path]
        {
            get { return m_dict[Key(path)]; }
            set { m_dict[Key(path)] = value; }
        }

        public IEnumerator<KeyValuePair<string, T>> GetEnumerator()
        {
            return m_dict.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Writes the entries; paths below the anchor are written relative to it.
        /// </summary>
        public void GenerateXml(TextWriter dst)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter w = XmlWriter.Create(dst, settings))
            {
                w.WriteStartElement(ROOT);
                w.WriteAttributeString(ANCHOR, m_anchor);
                CyPathUtil util = new CyPathUtil(null);
                foreach (KeyValuePair<string, T> kv in m_dict)
                {
                    w.WriteStartElement(ENTRY);
                    w.WriteAttributeString(NAME, string.IsNullOrEmpty(m_anchor) ? kv.Key : util.CreatePersistent(kv.Key, m_anchor, false));
                    w.WriteString(m_converter.ConvertToInvariantString(kv.Value));
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
        }

        public static CyPathDictionary<T> ParseXml(TextReader src, TypeConverter converter)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(src);
            CyPathDictionary<T> dict = new CyPathDictionary<T>(doc.DocumentElement.GetAttribute(ANCHOR), converter);
            foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName(ENTRY))
            {
                dict[e.GetAttribute(NAME)] = (T)dict.m_converter.ConvertFromInvariantString(e.InnerText);
            }
            return dict;
        }
    }

    /// <summary>
    /// Turns exceptions of file operations into errors that say what was being done.
    /// </summary>
    public static class CyIo
    {
        public static CyErr ConvertException(Exception e, string fmt, params object[] args)
        {
            return new CyErr(e, "{0} {1}", string.Format(fmt, args), e.Message);
        }
    }
}
