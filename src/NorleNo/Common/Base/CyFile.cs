using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace NorleNo.Common.Base {
    /// <summary>
    /// Class for performing file operations.
    /// </summary>
    public static class CyFile {
        #region Members
        /// <summary>
        /// Matches device names that the platform reserves whatever the extension or case, so
        /// "con", "Com1" and "LPT9.txt" all match while "COM0" and "CONSOLE" do not.
        /// </summary>
        internal static readonly Regex ReservedNames = new Regex(
            @"^(CON|PRN|AUX|NUL|COM[1-9]|LPT[1-9])(\..*)?$",
            RegexOptions.IgnoreCase |
            RegexOptions.ExplicitCapture |
            RegexOptions.Compiled |
            RegexOptions.CultureInvariant);
        #endregion

        #region Public Methods
        /// <summary>
        /// Determines whether a file name is a valid file or directory name.
        /// </summary>
        /// <param name="filename">The file name to be tested.</param>
        public static CyErr IsValidName(string filename) {
            // An empty or null name is rejected first, which lets the checks below index the first
            // and last characters without a bounds check.
            if(string.IsNullOrEmpty(filename)) {
                return new CyErr(MiroVikResources.CannotBeEmptyString);
            }

            // Only the first character is checked for leading whitespace; whitespace inside the
            // name is allowed.
            if(char.IsWhiteSpace(filename[0])) {
                return new CyErr(MiroVikResources.IllegalStartingChar + " [" + filename[0] + "]");
            }

            // A trailing dot or trailing whitespace is rejected because the file system strips it
            // on create, so "a." and "a " would end up as "a".
            char lastChar = filename[filename.Length - 1];
            if(lastChar == '.' || char.IsWhiteSpace(lastChar)) {
                // This reports the same invalid-character message as the check below, with the
                // offending last character in brackets.
                return new CyErr(MiroVikResources.ContainsInvaidChar + " [" + filename[filename.Length - 1] + "]");
            }

            // The characters are tested one at a time so the message can name the first invalid
            // character found, in the order the platform lists them.
            foreach(char c in Path.GetInvalidFileNameChars()) {
                if(filename.Contains(c.ToString())) {
                    return new CyErr(MiroVikResources.ContainsInvaidChar + " [" + c + "]");
                }
            }

            // Only the part before the last dot is matched, so "aux.h" and "aux.tar.gz" are tested
            // as "aux" and "aux.tar"; the second one does not match.
            string name = Path.GetFileNameWithoutExtension(filename);
            if(ReservedNames.IsMatch(name)) {
                return new CyErr(MiroVikResources.ReservedName);
            } else {
                return CyErr.Ok;
            }
        }

        /// <summary>
        /// Determines whether a file's new extention is valid.
        /// </summary>
        /// <param name="extention">The file extention to be tested.</param>
        public static CyErr IsValidNewItemExtention(string extention) {
            // These four extensions are refused for new items, compared case-insensitively, so
            // ".CYSCH" is refused too. A null argument throws instead of returning an error.
            if(extention.Equals(".cysch", StringComparison.OrdinalIgnoreCase)
                || extention.Equals(".cysym", StringComparison.OrdinalIgnoreCase)
                || extention.Equals(".cywrk", StringComparison.OrdinalIgnoreCase)
                || extention.Equals(".cyproj", StringComparison.OrdinalIgnoreCase)) {
                return new CyErr(MiroVikResources.InvalidNewItemExtention);
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Helper function, reads the FileStream to determine if the
        /// file encoding (i.e. Ascii or Unicode) is valid UTF8.
        /// </summary>
        public static Encoding GetEncoding(FileStream stream) {
            // Detects whether the stream is UTF-8 by trying a strict decode; if the decode fails
            // it falls back to the system ANSI code page. The stream must be seekable and is left
            // positioned wherever the read ended.
            Encoding result;
            bool utf8;
            byte[] preamble = Encoding.UTF8.GetPreamble();
            byte[] actual = new byte[preamble.Length];
            // A file shorter than the preamble (three bytes for UTF-8) is treated as having no
            // byte order mark.
            if(preamble.Length == stream.Read(
                    actual, 0, preamble.Length)) {
                utf8 = true;
                for(int j = 0; j < preamble.Length; j++) {
                    if(actual[j] != preamble[j]) {
                        utf8 = false;
                    }
                }
            } else {
                utf8 = false;
            }
            // Rewinding is required so that the decode pass below reads the whole file, including
            // any byte order mark.
            stream.Seek(0, SeekOrigin.Begin);

            try {
                // The second argument makes invalid byte sequences throw DecoderFallbackException
                // instead of being replaced, which is what turns decoding into a validity test.
                Encoding test = new UTF8Encoding(utf8, true);
                // The reader is not disposed, because disposing it would also close the caller's
                // stream.
                StreamReader r = new StreamReader(stream, test, true);
                char[] tmp = new char[4096];
                // The whole file is read and discarded only to force every byte through the strict
                // decoder.
                do {
                } while(r.Read(tmp, 0, tmp.Length) != 0);
                // Because byte order mark detection is on, this can report a UTF-16 or UTF-32
                // encoding if the file begins with one of their marks.
                result = r.CurrentEncoding;
            } catch(DecoderFallbackException) {
                // On invalid UTF-8 the result is the machine's ANSI code page, not a detected
                // encoding.
                result = Encoding.Default;
            }

            return result;
        }

        /// <summary>
        /// Determines if the contents of the two files are the same.
        /// </summary>
        public static CyRsltOrErr<bool> Compare(string file1, string file2) {
            // Paths are compared only after the slashes are made uniform, so "a/b" and "a\b" count
            // as the same file with no I/O. Differences in case or relative form are not treated
            // as the same path.
            string unifiedFile1 = CyPathUtil.MakeSlashesUniform(file1);
            string unifiedFile2 = CyPathUtil.MakeSlashesUniform(file2);
            // Check to see if they are the same path.
            if(unifiedFile1 != unifiedFile2) {
                // Check to see if they are the same size.
                try {
                    // Each stream is opened for reading only, and both are disposed on every
                    // return path.
                    using(FileStream f1 = new FileStream(unifiedFile1, FileMode.Open, FileAccess.Read))
                    using(FileStream f2 = new FileStream(unifiedFile2, FileMode.Open, FileAccess.Read)) {
                        long file1Length = f1.Length;
                        if(file1Length != f2.Length) {
                            return new CyRsltOrErr<bool>(false);
                        }

                        // Check if their contents are the same.
                        for(long i = 0; i < file1Length; i++) {
                            int file1Byte = f1.ReadByte();
                            int file2Byte = f2.ReadByte();

                            if(file1Byte != file2Byte) {
                                return new CyRsltOrErr<bool>(false);
                            }
                        }
                        return new CyRsltOrErr<bool>(true);
                    }
                } catch(Exception e) {
                    // Any failure, such as a missing file or a locked file, comes back as an error
                    // rather than as false.
                    return new CyRsltOrErr<bool>(new CyErr(e));
                }
            } else {
                // Identical paths report true without checking whether the file exists.
                return new CyRsltOrErr<bool>(true);
            }
        }

        /// <summary>
        /// Copies a file to a destination with default file attributes, ensuring path existence.
        /// </summary>
        public static CyErr Copy(string file1, string file2) {
            return Copy(file1, file2, false);
        }

        /// <summary>
        /// Copies without overwriting and then applies the given attributes to the destination.
        /// </summary>
        public static CyErr Copy(string file1, string file2, FileAttributes attrs) {
            return Copy(file1, file2, false, attrs);
        }

        /// <summary>
        /// Copies a file to a destination with default file attributes, ensuring path existence.
        /// </summary>
        /// <param name="file2">Destination to copy to; will be created if it does not exist.</param>
        /// <param name="overwrite">Whether to overwrite if the destination file already exists.</param>
        /// <param name="file1">Path to the file to copy.</param>
        public static CyErr Copy(string file1, string file2, bool overwrite) {
            return Copy(file1, file2, overwrite, FileAttributes.Normal);
        }

        /// <summary>
        /// If the destination folder cannot be created, the copy is skipped silently, and the
        /// attribute step below then works on whatever is already at file2, or fails on it.
        /// </summary>
        public static CyErr Copy(string file1, string file2, bool overwrite, FileAttributes attrs) {
            try {
                if(EnsurePathExists(file2)) {
                    File.Copy(file1, file2, overwrite);
                }
            } catch(Exception ex) {
                return CyIo.ConvertException(ex, MiroVikResources.IoCopyError, file1, file2);
            }

            try {
                // Attributes are set after the copy, replacing the attributes carried over from
                // the source. The default, Normal, clears read-only and hidden.
                File.SetAttributes(file2, attrs);
            } catch(Exception ex) {
                // A failure here leaves the copied file in place while still returning an error.
                return CyIo.ConvertException(ex, MiroVikResources.IoSetAttributesError, file2);
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Moves the specified file to a new location.
        /// </summary>
        /// <param name="source">String. The name of the file to move. Can include a relative or absolute path.</param>
        /// <param name="destination">String. The new path and name for the file.</param>
        public static CyErr Move(string source, string destination) {
            try {
                // When the destination folder cannot be created, nothing is moved and an error is
                // returned.
                if(EnsurePathExists(destination)) {
                    File.Move(source, destination);
                } else {
                    throw new IOException("The destination folder could not be created.");
                }
            } catch(Exception ex) {
                return CyIo.ConvertException(ex, MiroVikResources.IoMoveError, source, destination);
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Ensures that the file path exists.
        /// </summary>
        /// <param name="filename">Name of the file path to make sure exists.</param>
        /// <returns>true if the path exists or it was successfully created; "false" otherwise.</returns>
        public static bool EnsurePathExists(string filename) {
            bool success = true;

            try {
                // A bare file name yields an empty directory name, and a root path yields null;
                // neither needs creating, so both count as success.
                string dirName = Path.GetDirectoryName(filename);
                if(!string.IsNullOrWhiteSpace(dirName) && !Directory.Exists(dirName)) {
                    Directory.CreateDirectory(dirName);
                }
            } catch {
                // Every failure, including an invalid path, becomes a false result with no detail
                // kept.
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Gets the Local time the specified file or directory was last written to.
        /// </summary>
        /// <summary>
        /// The local time the file was last written.
        /// </summary>
        public static CyErr SetLastWriteTime(string file, DateTime fileTime) {
            return SetLastWriteTimeLocal(file, fileTime);
        }

        public static CyErr GetLastWriteTime(string file, out DateTime info) {
            return GetLastWriteTimeLocal(file, out info);
        }

        public static CyErr GetLastWriteTimeLocal(string file, out DateTime info) {
            // UTC is read first and converted only on success, so a failed call leaves MinValue
            // unconverted.
            CyErr errs = GetLastWriteTimeUtc(file, out info);
            if(errs.IsOk) {
                info = info.ToLocalTime();
            }
            return errs;
        }

        /// <summary>
        /// Gets the time, in coordinated universal time (UTC), that the specified file or directory was last written to.
        /// </summary>
        public static CyErr GetLastWriteTimeUtc(string file, out DateTime info) {
            try {
                info = File.GetLastWriteTimeUtc(file);
            } catch(Exception ex) {
                // MinValue marks "no time" for callers that ignore the returned error.
                info = DateTime.MinValue;
                return CyIo.ConvertException(ex, MiroVikResources.IoReadWriteTimeError, file);
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Deletes the specified file if it exists.
        /// </summary>
        public static CyErr DeleteIfExists(string file) {
            CyErr err;
            try {
                // A missing file is not an error here: err stays Ok and nothing is deleted. An
                // empty path returns the error that Exists set.
                if(Exists(file, out err)) {
                    File.Delete(file);
                }
            } catch(Exception ex) {
                return CyIo.ConvertException(ex, MiroVikResources.IoDeleteError, file);
            }
            return err;
        }

        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        /// <param name="file">File to delete.</param>
        /// <returns>CyErr.Ok if successful.</returns>
        public static CyErr Delete(string file) {
            try {
                // File.Delete does not throw when the file is missing, so a missing file also
                // returns Ok.
                File.Delete(file);
                return CyErr.Ok;
            } catch(Exception ex) {
                return CyIo.ConvertException(ex, MiroVikResources.IoDeleteError, file);
            }
        }

        /// <summary>
        /// Gets the attributes of a file or directory.
        /// </summary>
        /// <param name="path">Path is specified via static method arg.</param>
        public static FileAttributes GetAttributes(string path, out CyErr errors) {
            // A path that is missing, or is a directory, returns Normal with no error; File.Exists
            // is false for directories.
            try {
                errors = CyErr.Ok;
                if(File.Exists(path)) {
                    return File.GetAttributes(path);
                }
            } catch(Exception ex) {
                errors = CyIo.ConvertException(ex, MiroVikResources.IoReadAttributesError, path);
            }
            return FileAttributes.Normal;
        }

        /// <summary>
        /// Sets the specified FileAttributes of the file on the specified path.
        /// </summary>
        /// <param name="path">Path is specified via static method arg.</param>
        public static CyErr SetAttributes(string path, FileAttributes attrs) {
            try {
                File.SetAttributes(path, attrs);
            } catch(Exception ex) {
                return CyIo.ConvertException(ex, MiroVikResources.IoSetAttributesError, path);
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Creates a file in a particular path.
        /// </summary>
        /// <param name="path">The path and name of the file to create.</param>
        /// <param name="mode"> Specifies whether a file is created if one does not exist,
        /// and determines whether the contents of the existing file are retained or over-
        /// written.</param>
        /// <param name="fileAccess">An FileAccess constant that determines how the file can be accessed by the FileStream object.</param>
        public static FileStream Create(string path, FileMode mode, FileAccess fileAccess, out CyErr err) {
            try {
                err = CyErr.Ok;
                // The caller owns the returned stream and must dispose it. On failure the result
                // is null and err holds the reason.
                return new FileStream(path, mode, fileAccess);
            } catch(Exception ex) {
                err = CyIo.ConvertException(ex, MiroVikResources.IoCreateFileStreamError, path);
            }
            return null;
        }

        /// <summary>
        /// Determines whether the specified file exists.
        /// </summary>
        /// <param name="canonicalName">A canonical absolute path.</param>
        public static bool Exists(string canonicalName) {
            CyErr err;
            // Both the result and the error are checked, although a false result already covers
            // every error case.
            return Exists(canonicalName, out err) && err.IsOk;
        }

        /// <summary>
        /// Determines whether the specified file exists.
        /// </summary>
        public static bool Exists(string canonicalName, out CyErr err) {
            // Null or empty paths are rejected with a fixed message before any file system call.
            bool result = true;
            err = CyErr.Ok;
            if(string.IsNullOrEmpty(canonicalName)) {
                err = new CyErr("The file path provided is empty.");
                result = false;
            }

            if(result) {
                try {
                    err = CyErr.Ok;
                    // File.Exists returns false rather than throwing for most bad paths, so the
                    // catch is rarely reached.
                    result = File.Exists(canonicalName);
                } catch(Exception ex) {
                    err = CyIo.ConvertException(ex, MiroVikResources.IoReadExistsError, canonicalName);
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the date and time, in Local time, that the specified file or directory was last written to.
        /// </summary>
        public static CyErr SetLastWriteTimeLocal(string canonicalName, DateTime fileTime) {
            // ToUniversalTime treats an Unspecified kind as local, so the result always has Kind
            // Utc and passes the check below.
            return SetLastWriteTimeUtc(canonicalName, fileTime.ToUniversalTime());
        }

        /// <summary>
        /// Sets the date and time, in coordinated universal time (UTC), that the specified file or directory was last written to.
        /// </summary>
        public static CyErr SetLastWriteTimeUtc(string canonicalName, DateTime fileTime) {
            try {
                // Only times of Kind Utc are accepted; Local and Unspecified are refused so that a
                // local time cannot be stored as UTC by mistake.
                if(fileTime.Kind != DateTimeKind.Utc) {
                    return new CyErr(MiroVikResources.IoSetWriteTimeError, canonicalName);
                }
                File.SetLastWriteTimeUtc(canonicalName, fileTime.ToUniversalTime());
                return CyErr.Ok;
            } catch(Exception ex) {
                return CyIo.ConvertException(ex, MiroVikResources.IoSetWriteTimeError, canonicalName);
            }
        }

        /// <summary>
        /// Reads the contents of the file into string array. Each element in the array
        /// represents a line read.
        /// </summary>
        /// <returns>Array of strings. Each element in the array represents a line read. If an error is
        /// encountered, the error is written out via the <paramref name="err"/> parameter.</returns>
        public static string[] ReadAllText(string file, out CyErr err) {
            try {
                err = CyErr.Ok;
                return File.ReadAllLines(file);
            } catch(Exception ex) {
                err = CyIo.ConvertException(ex, MiroVikResources.IoReadError, file);
            }
            return null;
        }

        /// <summary>
        /// Reads the contents of the file into string.
        /// </summary>
        /// <param name="file">Specifies the name of the file.</param>
        /// <param name="content">Holds the content of the file once read. The content will be empty
        /// if a problem was encountered during read.</param>
        /// <returns>A CyErr if an error is encountered.</returns>
        public static CyErr ReadAllText(string file, out string content) {
            try {
                // The encoding is detected from any byte order mark and otherwise read as UTF-8.
                content = File.ReadAllText(file);
            } catch(Exception ex) {
                CyErr err = CyIo.ConvertException(ex, MiroVikResources.IoReadError, file);
                content = string.Empty;
                return err;
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Writes the specified string to the file specified.
        /// </summary>
        /// <param name="file">File name.</param>
        /// <param name="content">Content of the file.</param>
        /// <returns>A CyErr if an error is encountered.</returns>
        public static CyErr WriteAllText(string file, string content) {
            try {
                // This writes UTF-8 without a byte order mark and replaces any existing file.
                File.WriteAllText(file, content);
            } catch(Exception ex) {
                // A write failure is reported with the read-error message.
                CyErr err = CyIo.ConvertException(ex, MiroVikResources.IoReadError, file);
                return err;
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Compares last write time.
        /// </summary>
        public static CyRsltOrErr<int> CompareDateTimes(string file1, string file2) {
            // Returns a negative number, zero or a positive number as file1 is older than, the
            // same age as, or newer than file2. The first file that fails to read ends the call
            // with its error.
            CyRsltOrErr<int> result = new CyRsltOrErr<int>(-1);
            DateTime dateTime2, dateTime1;
            CyErr e = GetLastWriteTimeUtc(file1, out dateTime1);
            if(e.IsOk) {
                e = GetLastWriteTimeUtc(file2, out dateTime2);
                if(e.IsOk) {
                    result = new CyRsltOrErr<int>(dateTime1.CompareTo(dateTime2));
                }
            }
            if(e.IsNotOk) {
                result = new CyRsltOrErr<int>(e);
            }

            return result;
        }
        #endregion
    }
}
