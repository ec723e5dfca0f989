using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A path in the form it is saved in project and workspace files: relative to an anchor folder
    /// where it can be, absolute otherwise. CyAbsPath.Convert(perPath, anchor) gives the absolute
    /// path back.
    /// </summary>
    public sealed class CyPerPath : CySysPath
    {
        private CyPerPath(string normalizedPath) : base(normalizedPath) { }

        /// <summary>
        /// The saved text of a path (relative or absolute).
        /// </summary>
        public static new CyRsltOrErr<CyPerPath> Convert(string path)
        {
            CyErr err = VerifyGivenPath(path);
            return err.IsOk ? new CyRsltOrErr<CyPerPath>(new CyPerPath(Normalize(path))) : new CyRsltOrErr<CyPerPath>(err);
        }

        /// <summary>
        /// A path read back from a file.
        /// </summary>
        public static CyRsltOrErr<CyPerPath> Create(string persistent)
        {
            return Convert(persistent);
        }

        public static CyRsltOrErr<CyPerPath> Convert(CyAbsPath path, CyAbsPath anchor)
        {
            return Convert(path, anchor, CyPersistentFlags.Default);
        }

        /// <summary>
        /// path relative to anchor when both have the same root, else path itself. With
        /// DefaultWithinCorral a path outside anchor is taken as the file of that name inside it.
        /// </summary>
        public static CyRsltOrErr<CyPerPath> Convert(CyAbsPath path, CyAbsPath anchor, CyPersistentFlags flags)
        {
            if ((flags & CyPersistentFlags.DefaultWithinCorral) != 0 && !anchor.IsDescendant(path))
            {
                return Convert(Path.GetFileName(path.ToString()));
            }
            CyRelPath rel = path.MakeRelativeTo(anchor);
            return Convert(rel != null ? rel.ToString() : path.ToString());
        }
    }
}
