using System;
using System.IO;

namespace NorleNo.Common.Base {
    /// <summary>
    /// Thin wrappers over System.IO.Path that return errors instead of throwing. Empty input is
    /// reported with one shared message before the platform is called.
    /// </summary>
    public static class CyBasicPath {
        /// <summary>
        /// Concatenates two paths.
        /// </summary>
        /// <param name="path1">Path 1</param>
        /// <param name="path2">Path 2 (It will be concatenated to path 1)</param>
        /// <param name="output">Result</param>
        /// <returns>Error if any</returns>
        public static CyErr Combine(string path1, string path2, out string output) {
            try {
                // If path2 is rooted, Path.Combine returns path2 alone and path1 is dropped.
                output = Path.Combine(path1, path2);
                return CyErr.Ok;
            } catch(Exception e) {
                output = string.Empty;
                return CyIo.ConvertException(e, MiroVikResources.IoCombinePathsError, path1, path2);
            }
        }

        /// <summary>
        /// Returns the file name and extension of a specified path.
        /// </summary>
        /// <param name="path">The file path from which to get the file name.</param>
        /// <param name="fileName">Result</param>
        /// <returns>Error if any</returns>
        public static CyErr GetFileName(string path, out string fileName) {
            fileName = null;
            CyErr err = CyErr.Ok;

            if(string.IsNullOrEmpty(path)) {
                err = CreateEmptyPathError();
            } else {
                try {
                    // A path ending in a separator yields an empty name, not an error.
                    fileName = Path.GetFileName(path);
                } catch(Exception ex) {
                    err = CyIo.ConvertException(ex, MiroVikResources.IoGetFileNameError, path);
                }
            }

            return err;
        }

        /// <summary>
        /// Returns the absolute path for the specified path string.
        /// </summary>
        /// <param name="path">The file or directory for which to obtain absolute path information.</param>
        /// <param name="fullPath">Result</param>
        /// <returns>Error if any</returns>
        public static CyErr GetFullPath(string path, out string fullPath) {
            fullPath = null;
            CyErr err = CyErr.Ok;

            if(string.IsNullOrEmpty(path)) {
                err = CreateEmptyPathError();
            } else {
                try {
                    // Relative paths are resolved against the current working directory, so the
                    // result depends on process state.
                    fullPath = Path.GetFullPath(path);
                } catch(PathTooLongException ex) {
                    err = CyIo.ConvertException(ex, MiroVikResources.IOPathTooLongError, path);
                } catch(Exception ex) {
                    err = CyIo.ConvertException(ex, MiroVikResources.IoGetFullPathError, path);
                }
            }

            return err;
        }

        /// <summary>
        /// Returns the directory information for the specified path string.
        /// </summary>
        /// <param name="path">The path of a file or directory.</param>
        /// <param name="directoryName">Result</param>
        /// <returns>Error if any</returns>
        public static CyErr GetDirectoryName(string path, out string directoryName) {
            directoryName = null;
            CyErr err = CyErr.Ok;

            if(string.IsNullOrEmpty(path)) {
                err = CreateEmptyPathError();
            } else {
                try {
                    // For a root such as "C:\" the result is null with no error.
                    directoryName = Path.GetDirectoryName(path);
                } catch(PathTooLongException ex) {
                    err = CyIo.ConvertException(ex, MiroVikResources.IOPathTooLongError, path);
                } catch(Exception ex) {
                    err = CyIo.ConvertException(ex, MiroVikResources.IoGetParentDirectoryError, path);
                }
            }

            return err;
        }

        /// <summary>
        /// Creates a CyErr with the appropriate message when attempting to do a file operation with an empty path.
        /// </summary>
        private static CyErr CreateEmptyPathError() {
            return new CyErr("Invalid filename or path.");
        }
    }
}
