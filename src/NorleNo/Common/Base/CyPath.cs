/*
 * Keeps a path as text that is already normalized and compares it by type and by text, ignoring
 * case. Static helpers normalize text and check it against the file system's rules.
 * CySysPath.Convert checks the text first, normalizes it, and then picks CyAbsPath or CyRelPath by
 * whether the text is rooted; the constructors are not public, so other code gets instances
 * through these Convert methods. CyAbsPath adds computing of relative paths and file operations
 * that turn exceptions into CyErr results instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A path held in normal form: separators made uniform and "." / ".." steps resolved. Paths
    /// compare without regard to case.
    /// </summary>
    public abstract class CyPath : IEquatable<CyPath>
    {
        /// <summary>
        /// The constructor stores this text as given, so callers must pass the output of
        /// GetNormalizedPath (for example from CySysPath.Normalize); FileName passes one bare name,
        /// which has nothing to normalize.
        /// </summary>
        private readonly string m_path;

        protected CyPath(string normalizedPath)
        {
            m_path = normalizedPath;
        }

        /// <summary>
        /// The last part of the path.
        /// </summary>
        public CyRelPath FileName
        {
            get { return new CyRelPath(Path.GetFileName(m_path)); }
        }

        public string FileNameWithoutExtension { get { return Path.GetFileNameWithoutExtension(m_path); } }
        public string Extension { get { return Path.GetExtension(m_path); } }

        public override string ToString()
        {
            return m_path;
        }

        public static implicit operator string(CyPath path)
        {
            // A null path converts to null instead of throwing.
            return path == null ? null : path.m_path;
        }

        public bool Equals(CyPath other)
        {
            // The type test keeps a CyAbsPath and a CyRelPath with the same text apart; case is
            // ignored, so "C:\A" equals "c:\a".
            return !ReferenceEquals(other, null) && GetType() == other.GetType()
                && string.Equals(m_path, other.m_path, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CyPath);
        }

        public override int GetHashCode()
        {
            // Uses the same case-ignoring comparer as Equals, so paths that are equal also hash
            // alike.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(m_path);
        }

        public static bool operator ==(CyPath left, CyPath right)
        {
            // ReferenceEquals avoids calling this operator again; two nulls are equal, and a null
            // and a non-null are not.
            return ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        }

        public static bool operator !=(CyPath left, CyPath right)
        {
            return !(left == right);
        }

        #region checks on path text
        /// <summary>
        /// The path with every separator turned into separator, doubled separators collapsed and
        /// (when removeRelatives) "." and ".." steps resolved.
        /// </summary>
        public static string GetNormalizedPath(string path, char separator, bool removeRelatives)
        {
            if (path == null)
            {
                return null;
            }
            // Only a leading slash or backslash counts as a root here; in "C:\x" the drive "C:" is
            // kept as an ordinary part.
            bool rooted = path.StartsWith("/") || path.StartsWith("\\");
            string prefix = rooted ? separator.ToString() : string.Empty;
            // Two leading separators, as in "\\server\share", keep both so the network-share form
            // survives.
            if (rooted && path.Length > 1 && (path[1] == '/' || path[1] == '\\'))
            {
                prefix += separator;    // keep a UNC start
            }
            List<string> parts = new List<string>();
            // Splitting on both kinds of separator makes mixed text uniform; the empty parts that
            // doubled, leading or trailing separators produce are dropped, so a trailing separator
            // goes away and "" gives "".
            foreach (string part in path.Split('/', '\\'))
            {
                if (part.Length == 0 || (removeRelatives && part == "."))
                {
                    continue;
                }
                // A ".." removes the part before it, except when there is no such part, when that
                // part is itself "..", or when the only part is a drive; so "a\b\..\..\..\c"
                // becomes "..\c", and "C:\.." stays at "C:".
                if (removeRelatives && part == ".." && parts.Count > 0 && parts[parts.Count - 1] != ".."
                    && !(parts.Count == 1 && parts[0].EndsWith(":")))
                {
                    parts.RemoveAt(parts.Count - 1);
                    continue;
                }
                parts.Add(part);
            }
            string result = prefix + string.Join(separator.ToString(), parts.ToArray());
            // A lone drive gets a separator again: "C:\." becomes "C:" in parts and then "C:\".
            if (parts.Count == 1 && parts[0].EndsWith(":"))
            {
                result += separator;
            }
            return result;
        }

        /// <summary>
        /// A path the file system accepts: not empty, no character paths cannot hold, not too long.
        /// </summary>
        public static CyErr VerifyGivenPath(string path)
        {
            // Null or empty text is rejected first, so the later checks never see null.
            if (string.IsNullOrEmpty(path))
            {
                return new CyErr(MiroVikResources.StringCannotBeEmpty);
            }
            if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return new CyErr(string.Format(MiroVikResources.PathInvalid, path));
            }
            // Any text of 260 characters or more fails, with the text itself in the message.
            if (path.Length >= 260)
            {
                return new CyErr(MiroVikResources.PathTooLong + " [" + path + "]");
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Every step of a normalized path is a valid file name; the ".." steps a normalized
        /// relative path keeps at its start (as makefiles name sources) are allowed.
        /// </summary>
        public static CyErr VerifyNormalizedPath(string path, char separator)
        {
            CyErr err = VerifyGivenPath(path);
            if (err.IsNotOk)
            {
                return err;
            }
            // The split uses only the given separator, so the text should already be normalized
            // with it; empty parts, drive parts ending in ':' and ".." steps are skipped, and the
            // first part that CyFile.IsValidName rejects ends the loop with its error.
            foreach (string part in path.Split(separator))
            {
                if (part.Length == 0 || part.EndsWith(":") || part == "..")
                {
                    continue;
                }
                err = CyFile.IsValidName(part);
                if (err.IsNotOk)
                {
                    return err;
                }
            }
            return CyErr.Ok;
        }
        #endregion
    }

    /// <summary>
    /// A file system path, absolute (CyAbsPath) or relative (CyRelPath).
    /// </summary>
    public abstract class CySysPath : CyPath
    {
        protected CySysPath(string normalizedPath) : base(normalizedPath) { }

        internal static string Normalize(string path)
        {
            // Always uses the platform separator and resolves "." and ".." steps.
            return GetNormalizedPath(path, Path.DirectorySeparatorChar, true);
        }

        /// <summary>
        /// The absolute or relative path the text names.
        /// </summary>
        public static CyRsltOrErr<CySysPath> Convert(string path)
        {
            CyErr err = VerifyGivenPath(path);
            if (err.IsNotOk)
            {
                return new CyRsltOrErr<CySysPath>(err);
            }
            // Whether the path is absolute is decided by Path.IsPathRooted on the text as given,
            // before it is normalized.
            if (Path.IsPathRooted(path))
            {
                return new CyRsltOrErr<CySysPath>(new CyAbsPath(Normalize(path)));
            }
            return new CyRsltOrErr<CySysPath>(new CyRelPath(Normalize(path)));
        }

        /// <summary>
        /// path relative to anchor when both have the same root; path itself otherwise.
        /// </summary>
        public static CyRsltOrErr<CySysPath> TryMakeRelative(CyAbsPath path, CyAbsPath anchor)
        {
            CyRelPath rel = path.MakeRelativeTo(anchor);
            // When the roots differ, MakeRelativeTo gives null and the absolute path itself is the
            // result, so this result is never an error.
            return new CyRsltOrErr<CySysPath>(rel != null ? rel : path);
        }

        /// <summary>
        /// This path with a relative one added at its end.
        /// </summary>
        public CyRsltOrErr<CySysPath> Append(string relative)
        {
            // Path.Combine drops this path when relative is itself rooted; the combined text is
            // then checked and classed again by Convert.
            return Convert(Path.Combine(ToString(), relative));
        }

        /// <summary>
        /// The folder the path is in.
        /// </summary>
        public CySysPath DirectoryName
        {
            get
            {
                string dir = Path.GetDirectoryName(ToString());
                // A root or a bare name has no folder, so the path itself is returned; "a" gives
                // "a".
                return string.IsNullOrEmpty(dir) ? this : Convert(dir).Value;
            }
        }

        public bool FileExists { get { return File.Exists(ToString()); } }
        public bool DirectoryExists { get { return Directory.Exists(ToString()); } }
    }

    /// <summary>
    /// An absolute path.
    /// </summary>
    public sealed class CyAbsPath : CySysPath
    {
        internal CyAbsPath(string normalizedPath) : base(normalizedPath) { }

        public static new CyRsltOrErr<CyAbsPath> Convert(string path)
        {
            CyErr err = VerifyGivenPath(path);
            if (err.IsOk && !Path.IsPathRooted(path))
            {
                err = new CyErr(MiroVikResources.PathNotRooted + " [" + path + "]");
            }
            // A valid text that is not rooted fails with PathNotRooted naming it; only text that
            // passes is normalized.
            return err.IsOk ? new CyRsltOrErr<CyAbsPath>(new CyAbsPath(Normalize(path))) : new CyRsltOrErr<CyAbsPath>(err);
        }

        /// <summary>
        /// path, taken relative to anchor when it is not absolute.
        /// </summary>
        public static CyRsltOrErr<CyAbsPath> Convert(string path, CyAbsPath anchor)
        {
            CyErr err = VerifyGivenPath(path);
            if (err.IsNotOk)
            {
                return new CyRsltOrErr<CyAbsPath>(err);
            }
            // anchor is used only for relative text; the combined text is checked again by
            // Convert(string).
            return Convert(Path.IsPathRooted(path) ? path : Path.Combine(anchor.ToString(), path));
        }

        /// <summary>
        /// The folder the path is in.
        /// </summary>
        public new CyAbsPath DirectoryName
        {
            get
            {
                string dir = Path.GetDirectoryName(ToString());
                // Path.GetDirectoryName gives null for a root such as "C:\", and the root itself
                // is then returned.
                return dir == null ? this : new CyAbsPath(dir);
            }
        }

        public new CyRsltOrErr<CyAbsPath> Append(string relative)
        {
            // Unlike CySysPath.Append, this goes through Convert(path, anchor), so the result is
            // always absolute or an error.
            return Convert(relative, this);
        }

        public CyRsltOrErr<CyAbsPath> GetAbsolutePath()
        {
            return new CyRsltOrErr<CyAbsPath>(this);
        }

        public CyRsltOrErr<CyAbsPath> Append(CyRelPath relative)
        {
            return Convert(relative.ToString(), this);
        }

        /// <summary>
        /// Whether other lies inside this folder (a path is not its own descendant).
        /// </summary>
        public bool IsDescendant(CyAbsPath other)
        {
            // Adding one separator keeps "C:\ab" from counting as inside "C:\a", and makes the
            // path equal to this one not count as its own descendant; a root "C:\" is trimmed to
            // "C:" and then becomes "C:\" again.
            string me = ToString().TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return other != null && other.ToString().StartsWith(me, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The path relative to anchor, or null when they have different roots.
        /// </summary>
        internal CyRelPath MakeRelativeTo(CyAbsPath anchor)
        {
            // Empty entries are removed so that root separators yield no empty parts to compare.
            string[] from = anchor.ToString().Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            string[] to = ToString().Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            // Roots are compared ignoring case; paths on different drives cannot be made relative.
            if (!string.Equals(Path.GetPathRoot(anchor.ToString()), Path.GetPathRoot(ToString()), StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            int common = 0;
            while (common < from.Length && common < to.Length && string.Equals(from[common], to[common], StringComparison.OrdinalIgnoreCase))
            {
                common++;
            }
            List<string> parts = new List<string>();
            // One ".." for each anchor part past the common ones, then the rest of this path:
            // anchor C:\a\b and path C:\a\c\d share C: and a, giving "..\c\d"; equal paths give
            // ".".
            for (int i = common; i < from.Length; i++)
            {
                parts.Add("..");
            }
            for (int i = common; i < to.Length; i++)
            {
                parts.Add(to[i]);
            }
            return new CyRelPath(parts.Count == 0 ? "." : string.Join(Path.DirectorySeparatorChar.ToString(), parts.ToArray()));
        }

        public CyErr CreateDirectory(CyCreateFlags flags)
        {
            try
            {
                // With PathOnly the folder that holds this path is created, not the path itself.
                string dir = (flags & CyCreateFlags.PathOnly) != 0 ? Path.GetDirectoryName(ToString()) : ToString();
                // Directory.CreateDirectory would also create every missing parent, so without
                // CreateParents the parent must already exist.
                if ((flags & CyCreateFlags.CreateParents) == 0 && !Directory.Exists(Path.GetDirectoryName(dir)))
                {
                    return new CyErr(MiroVikResources.RootDoesNotExist + " [" + dir + "]");
                }
                Directory.CreateDirectory(dir);
                return CyErr.Ok;
            }
            catch (Exception e)
            {
                // Failures come back as a CyErr naming this path, so callers test the result
                // rather than catch.
                return CyIo.ConvertException(e, MiroVikResources.IoCreateDirectoryError, ToString());
            }
        }

        /// <summary>
        /// Copies the file to dest (flags: make the folders, overwrite, make the copy writable).
        /// </summary>
        public CyErr Copy(CyAbsPath dest, CyCopyFlags flags)
        {
            try
            {
                // The destination folder and all its missing parents are created before copying.
                if ((flags & CyCopyFlags.CREATE_DIRS) != 0)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(dest.ToString()));
                }
                // Either OVERWRITE or Replace allows an existing destination to be replaced; with
                // neither, an existing destination makes File.Copy throw, which is returned as
                // IoCopyError naming both paths.
                File.Copy(ToString(), dest.ToString(), (flags & (CyCopyFlags.OVERWRITE | CyCopyFlags.Replace)) != 0);
                if ((flags & CyCopyFlags.MAKE_WRITEABLE) != 0)
                {
                    // The copy stays in place even when clearing its read-only flag fails; that
                    // error becomes the result.
                    return dest.MakeWriteable();
                }
                return CyErr.Ok;
            }
            catch (Exception e)
            {
                return CyIo.ConvertException(e, MiroVikResources.IoCopyError, ToString(), dest.ToString());
            }
        }

        public CyErr MakeWriteable()
        {
            try
            {
                FileAttributes a = File.GetAttributes(ToString());
                // Only the ReadOnly bit is cleared; every other attribute is kept.
                File.SetAttributes(ToString(), a & ~FileAttributes.ReadOnly);
                return CyErr.Ok;
            }
            catch (Exception e)
            {
                return CyIo.ConvertException(e, MiroVikResources.IoSetAttributesError, ToString());
            }
        }

        public CyErr SetLastWriteTimeUtc(DateTime time)
        {
            try
            {
                // time is taken as UTC.
                File.SetLastWriteTimeUtc(ToString(), time);
                return CyErr.Ok;
            }
            catch (Exception e)
            {
                return CyIo.ConvertException(e, MiroVikResources.IoSetWriteTimeError, ToString());
            }
        }
    }

    /// <summary>
    /// A relative path.
    /// </summary>
    public sealed class CyRelPath : CySysPath
    {
        internal CyRelPath(string normalizedPath) : base(normalizedPath) { }

        public static new CyRsltOrErr<CyRelPath> Convert(string path)
        {
            CyErr err = VerifyGivenPath(path);
            if (err.IsOk && Path.IsPathRooted(path))
            {
                err = new CyErr(string.Format(MiroVikResources.PathInvalid, path));
            }
            // Rooted text is rejected with PathInvalid; only relative text that passes is
            // normalized.
            return err.IsOk ? new CyRsltOrErr<CyRelPath>(new CyRelPath(Normalize(path))) : new CyRsltOrErr<CyRelPath>(err);
        }
    }
}
