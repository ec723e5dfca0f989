using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace NorleNo.Common.Base {
    /// <summary>
    /// Class for performing directory operations.
    /// </summary>
    public static class CyDirectory {
        #region Public Functions
        /// <summary>
        /// Determines whether a file name is a valid directory name.
        /// Relative paths are valid!
        /// </summary>
        /// <param name="path">The path to be tested.</param>
        public static CyErr IsValidPartialPath(string path) {
            // Checks characters, the root and reserved names only; a relative path passes without
            // touching the disk.
            if(string.IsNullOrEmpty(path)) {
                return new CyErr(MiroVikResources.StringCannotBeEmpty);
            }

            // Path.GetInvalidPathChars is a smaller set than the file-name set, so separators and
            // colons are allowed here.
            foreach(char c in Path.GetInvalidPathChars()) {
                if(path.Contains(c.ToString())) {
                    return new CyErr(MiroVikResources.ContainsInvaidChar + " [" + c + "]");
                }
            }
            // A rooted path must have a root that CyPathUtil accepts and that exists on this
            // machine. For example, "Z:\x" fails when there is no Z drive.
            if(Path.IsPathRooted(path)) {
                if(!CyPathUtil.IsRooted(path)) {
                    return new CyErr(MiroVikResources.PathRootInvalid);
                }
                try {
                    string root = Path.GetPathRoot(path);
                    if(!Directory.Exists(root)) {
                        return new CyErr(MiroVikResources.RootDoesNotExist);
                    }
                } catch(Exception ex) {
                    return CyIo.ConvertException(ex, MiroVikResources.IoReadExistsError, path);
                }
            }
            // Trailing separators are trimmed so that the last segment is tested: "a\CON\" is
            // tested as "CON". Only the last segment is checked, so "CON\a" passes.
            string name = Path.GetFileNameWithoutExtension(
                path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            if(CyFile.ReservedNames.IsMatch(name)) {
                return new CyErr(MiroVikResources.ReservedName);
            } else {
                return CyErr.Ok;
            }
        }

        /// <summary>
        /// Determines whether a file name is a valid directory name.
        /// </summary>
        /// <param name="path">The path to be tested.</param>
        public static CyErr IsValidPath(string path) {
            // The partial checks run first so that their more specific errors take precedence over
            // "not rooted".
            CyErr err = IsValidPartialPath(path);
            if(err.IsNotOk) {
                return err;
            }
            if(!CyPathUtil.IsRooted(path)) {
                return new CyErr(MiroVikResources.PathNotRooted);
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Creates the specified directory.
        /// </summary>
        /// <param name="directory">The directory to create.</param>
        /// <returns>CyErr.Ok if successful; the error on failure.</returns>
        public static CyErr CreateDirectory(string directory) {
            try {
                // This also creates any missing parent folders, and succeeds when the directory
                // already exists.
                Directory.CreateDirectory(directory);
                return CyErr.Ok;
            } catch(Exception ex) {
                return CyIo.ConvertException(ex, MiroVikResources.IoCreateDirectoryError, directory);
            }
        }

        /// <summary>
        /// Determines whether the given path refers to an existing directory on disk.
        /// </summary>
        /// <param name="canonicalName">The directory, must be rooted! Use canonical syntax!</param>
        public static bool Exists(string canonicalName, out CyErr err) {
            try {
                // Directory.Exists accepts "\\server\share" but not "\\server\share\"
                err = CyErr.Ok;
                return Directory.Exists(canonicalName);
            } catch(Exception ex) {
                err = CyIo.ConvertException(ex, MiroVikResources.IoReadExistsError, canonicalName);
            }
            return false;
        }

        /// <summary>Copy a directory and its subdirectories and files recursively to a new directory.
        /// </summary>
        /// <param name="src">Source directory path.</param>
        /// <param name="dst">Destination directory path.</param>
        public static CyErr Copy(string src, string dst) {
            return Copy(src, dst, false);
        }

        /// <summary>
        /// Copies into dst, merging with anything already there. Files that already exist are
        /// overwritten, subfolders are copied recursively, and the first failure stops the copy,
        /// leaving a partial copy behind.
        /// </summary>
        public static CyErr Copy(string src, string dst, bool makeFilesWritable) {
            if(string.IsNullOrEmpty(dst)) {
                return new CyErr(string.Format(MiroVikResources.ParameterNull, "dst"));
            }
            // A trailing separator is needed because child paths below are built by string
            // concatenation: dst + name.
            if(dst[dst.Length - 1] != Path.DirectorySeparatorChar) {
                dst += Path.DirectorySeparatorChar;
            }

            CyErr err;
            bool dirExists = Exists(dst, out err);
            if(!err.IsOk) {
                return err;
            }

            if(!dirExists) {
                err = CreateDirectory(dst);
                if(!err.IsOk) {
                    return err;
                }
            }

            string[] fileEntries;
            try {
                fileEntries = Directory.GetFileSystemEntries(src);
            } catch(Exception ex) {
                return CyIo.ConvertException(ex, MiroVikResources.IoReadDirectoryContentsError, src);
            }

            foreach(string sourceFilePath in fileEntries) {
                // Each entry is tested as a directory; anything else is treated as a file.
                dirExists = Exists(sourceFilePath, out err);
                if(!err.IsOk) {
                    return err;
                }

                if(dirExists) {
                    // This recursion passes the same makeFilesWritable flag down to every
                    // subfolder.
                    err = Copy(sourceFilePath, dst + Path.GetFileName(sourceFilePath), makeFilesWritable);
                    if(!err.IsNotOk) {
                        continue;
                    } else {
                        return err;
                    }
                }

                string destFilePath;
                try {
                    destFilePath = dst + Path.GetFileName(sourceFilePath);
                } catch(Exception ex) {
                    return CyIo.ConvertException(ex, MiroVikResources.IoGetFileNameError, sourceFilePath);
                }
                // CyFile.Copy resets the attributes to Normal, which already clears read-only.
                err = CyFile.Copy(sourceFilePath, destFilePath, true);
                if(!err.IsOk) {
                    return err;
                }
                if(makeFilesWritable) {
                    try {
                        FileInfo fileInfo = new FileInfo(destFilePath);
                        // Clears only the read-only bit and keeps the rest.
                        fileInfo.Attributes &= ~FileAttributes.ReadOnly;
                    } catch(Exception ex) {
                        return CyIo.ConvertException(ex, MiroVikResources.IoSetAttributesError, destFilePath);
                    }
                }
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Moves a directory to a new location.
        /// </summary>
        /// <param name="source">The directory to move.</param>
        /// <param name="destination">The new path that the directory will have.</param>
        public static CyErr Move(string source, string destination) {
            CyErr errors = CyErr.Ok;
            // The working directory is moved out of the source first, because a directory that is
            // a process's current directory cannot be moved.
            errors = SetSafeWorkingDirectory(source);
            if(errors.IsOk) {
                try {
                    Directory.Move(source, destination);
                } catch(Exception ex) {
                    errors = CyIo.ConvertException(ex, MiroVikResources.IoMoveError, source, destination);
                }
            }
            return errors;
        }

        /// <summary>
        /// Sets the current working directory to the parent of the directory being modified.
        /// This ensures any projects operating in that directory will not error 
        /// when cleaning up the current directory during deletion.
        /// </summary>
        /// <param name="directoryBeingModified">A directory being accessed, modified or deleted.</param>
        /// <returns>An error message on failure.</returns>
        private static CyErr SetSafeWorkingDirectory(string directoryBeingModified) {
            CyErr err;
            //Get the current directory
            string curDir = Directory.GetCurrentDirectory();
            // Both paths are made canonical against their own drive roots so that the containment
            // test below compares like with like.
            string pathCurrentDirectory = new CyPathUtil().CreateCanonical(curDir, Directory.GetDirectoryRoot(curDir), out err);
            if(!err.IsOk)
                return err;

            string pathDirectoryBeingModified = new CyPathUtil().CreateCanonical(directoryBeingModified, Directory.GetDirectoryRoot(directoryBeingModified), out err);
            if(!err.IsOk)
                return err;

            // This is a plain substring test, so a sibling with a longer name, such as "C:\abc"
            // for "C:\ab", also triggers the change.
            if(pathCurrentDirectory.Contains(pathDirectoryBeingModified)) {
                try {
                    DirectoryInfo dirInfo = Directory.GetParent(pathDirectoryBeingModified);
                    Directory.SetCurrentDirectory(dirInfo.FullName);
                } catch(Exception ex) {
                    return CyIo.ConvertException(ex, MiroVikResources.IoSetSafeDirectoryError);
                }
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Deletes the specified directory.
        /// </summary>
        /// <param name="directory">The directory to delete.</param>
        public static CyErr Delete(string directory) {
            CyErr errors = CyErr.Ok;
            // A directory that does not exist returns Ok. Directory.Delete here removes only empty
            // directories.
            if(Exists(directory, out errors) && errors.IsOk) {
                errors = SetSafeWorkingDirectory(directory);
                if(errors.IsOk) {
                    try {
                        Directory.Delete(directory);
                    } catch(Exception ex) {
                        errors = CyIo.ConvertException(ex, MiroVikResources.IoDeleteError, directory);
                    }
                }
            }
            return errors;
        }

        /// <summary>
        /// Deletes the specified directory and optionally subdirectories and files.
        /// </summary>
        /// <param name="directory">The directory to delete.</param>
        /// <param name="recursive">true to delete this directory, its subdirectories and files; otherwise, false.</param>
        public static CyErr Delete(string directory, bool recursive) {
            // Up to three attempts are made, 100 ms apart, which covers files briefly held open by
            // other processes. The loop stops at the first success, and the last error is
            // returned.
            CyErr errors = null;
            for(int retries = 0; retries < 3 && ((errors == null) || errors.IsNotOk); retries++) {
                errors = SetSafeWorkingDirectory(directory);
                if(errors.IsOk) {
                    try {
                        Directory.Delete(directory, recursive);
                        errors = CyErr.Ok;
                    } catch(Exception ex) {
                        errors = CyIo.ConvertException(ex, MiroVikResources.IoDeleteError, directory);
                        Thread.Sleep(100);//sleep for a bit before retrying
                    }
                }
            }
            return errors;
        }

        /// <summary>
        /// Same as a recursive Delete, but does not delete the folder itself.
        /// </summary>
        public static CyErr DeleteContents(string directory) {
            CyErr errors;
            // If listing fails, the list is empty and the listing error is returned. Otherwise the
            // first entry that fails ends the loop, leaving the entries after it in place.
            foreach(string path in CyDirectory.GetFileSystemEntries(directory, out errors)) {
                if(CyDirectory.Exists(path, out errors)) {
                    errors = CyDirectory.Delete(path, true);
                    if(errors.IsOk) {
                        continue;
                    }
                } else if(errors.IsOk) {
                    errors = CyFile.Delete(path);
                    if(errors.IsOk) {
                        continue;
                    }
                }
                break;
            }
            return errors;
        }

        /// <summary>
        /// Gets the names of subdirectories in the specified directory.
        /// </summary>
        /// <param name="directory">The directory whose subdirectory names will be retrieved.</param>
        public static CyErr GetDirectories(string directory, out string[] dirs) {
            try {
                dirs = Directory.GetDirectories(directory);
                return CyErr.Ok;
            } catch(Exception ex) {
                // On failure the output is an empty array rather than null, so callers can iterate
                // it without checking.
                dirs = new string[0];
                return CyIo.ConvertException(ex, MiroVikResources.IoReadDirectoryContentsError, directory);
            }
        }

        /// <summary>
        /// Gets the names of the files in the specified directory.
        /// </summary>
        /// <param name="directory">The directory whose file names will be retrieved.</param>
        public static CyErr GetFiles(string directory, out string[] files) {
            try {
                files = Directory.GetFiles(directory);
                return CyErr.Ok;
            } catch(Exception ex) {
                files = new string[0];
                return CyIo.ConvertException(ex, MiroVikResources.IoReadDirectoryContentsError, directory);
            }
        }

        /// <summary>
        /// Searches a given directory and its subdirectories (if applicable) for files 
        /// matching the filter and returns an array of the matching files.
        /// </summary>
        /// <param name="directory">The directory to search.</param>
        /// <param name="searchPattern">Search filter used for selecting files.</param>
        /// <param name="searchOption">
        /// Specifies whether to restrict search to only current directory or all subdirectories.
        /// </param>
        public static CyErr GetFiles(string directory, string searchPattern, SearchOption searchOption, out string[] files) {
            try {
                files = Directory.GetFiles(directory, searchPattern, searchOption);
                return CyErr.Ok;
            } catch(Exception ex) {
                files = new string[0];
                return CyIo.ConvertException(ex, MiroVikResources.IoReadDirectoryContentsError, directory);
            }
        }

        /// <summary>
        /// Gets the names of the files and directories in the specified directory.
        /// </summary>
        /// <param name="directory">The directory whose file and directory names will be retrieved.</param>
        public static string[] GetFileSystemEntries(string directory, out CyErr errors) {
            try {
                errors = CyErr.Ok;
                return Directory.GetFileSystemEntries(directory);
            } catch(Exception ex) {
                errors = CyIo.ConvertException(ex, MiroVikResources.IoReadDirectoryContentsError, directory);
                return new string[0];
            }
        }

        /// <summary>
        /// Gets the parent directory of the specified path.
        /// </summary>
        /// <param name="path">Path.</param>
        public static CyErr GetParent(string path, out DirectoryInfo info) {
            try {
                info = Directory.GetParent(path);
                return CyErr.Ok;
            } catch(Exception ex) {
                info = null;
                return CyIo.ConvertException(ex, MiroVikResources.IoGetParentDirectoryError, path);
            }
        }

        /// <summary>
        /// Looks through all files and folders nested within the <paramref name="originalName"/>
        /// in order to determine if any files or folders within the path exceed the Windows
        /// length limits of ~260 characters for file paths and ~248 characters for folder paths.
        /// </summary>
        /// <param name="originalName">Original path name.</param>
        /// <param name="newName">Path <paramref name="originalName"/> is planned to be changed to.
        /// Note that regardless of file system type (NTFS vs. FAT), since the file could later
        /// be put on a Windows computer, we must always follow Windows path length rules.</param>
        /// <returns>A CyErr for whether the rename would result in paths nested within
        /// <paramref name="originalName"/> being too long.</returns>
        public static CyErr RenameLengthCheck(string originalName, string newName) {
            // Check the validity of the name of the path, and filter out any
            // paths that aren't possible on the current file system.
            CyRsltOrErr<string> nameCheck = CheckPathNameValidity(originalName);
            // Both names are normalised to absolute paths ending in a separator, so that the
            // length difference below compares like with like.
            if(nameCheck.IsOk) {
                originalName = nameCheck.Value;
            } else {
                return nameCheck.Error;
            }

            nameCheck = CheckPathNameValidity(newName);
            if(nameCheck.IsOk) {
                newName = nameCheck.Value;
            } else {
                return nameCheck.Error;
            }

            // If the new parent folder name is already too long, it doesn't matter.
            if(newName.Length >= 248) {
                return new CyErr(MiroVikResources.PathTooLong, newName, 248);
            }

            // We only need to queue files once to determine if they're too long
            // after performing a rename, because the speed of iteration is dictated
            // simply by the name delta between the original directory and the new directory.
            int nameDelta = newName.Length - originalName.Length;

            // Folders are walked depth-first with a stack rather than by recursion, so deep trees
            // cannot exhaust the call stack.
            Stack<string> directoryQueue = new Stack<string>();
            directoryQueue.Push(originalName);

            while(directoryQueue.Count > 0) {
                string curDirectory = directoryQueue.Pop();

                // Query for our files and directories to check
                string[] filePaths;
                string[] dirPaths;
                try {
                    // The paths returned here lack a trailing separator while the root name has
                    // one; adding the delta treats both the same.
                    filePaths = Directory.GetFiles(curDirectory);
                    dirPaths = Directory.GetDirectories(curDirectory);
                } catch(Exception ex) {
                    // We can't fully figure out the bounds without being able to read
                    // the directory, so simply return an error.
                    return CyIo.ConvertException(ex, MiroVikResources.IoReadDirectoryContentsError,
                        curDirectory);
                }

                foreach(string path in filePaths) {
                    // If the new file name would be too long, return an error
                    if(path.Length + nameDelta >= 260) {
                        return new CyErr(MiroVikResources.PathTooLong, path, 260);
                    }
                }

                foreach(string path in dirPaths) {
                    // Repeat for our folders, and enqueue them so we can also check those.
                    if(path.Length + nameDelta >= 248) {
                        return new CyErr(MiroVikResources.PathTooLong, path, 248);
                    }
                    directoryQueue.Push(path);
                }
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Unifies the slashes for a path and ensures it is formatted to end with
        /// directory separators and can work as a folder prefix. Then, ensures the
        /// filename can exist on the current file system, and that it is an absolute path
        /// </summary>
        /// <param name="pathName">Name of the path to check</param>
        /// <returns>A normalized path name if it is valid, otherwise, a CyErr with
        /// information on why it is not valid.</returns>
        private static CyRsltOrErr<string> CheckPathNameValidity(string pathName) {
            //Add a path separator if one doesn't exist
            if(!pathName.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                pathName += Path.DirectorySeparatorChar;
            }

            //Rooted (full paths) can be compared as is, relative paths need 
            //to become full paths (e.g path could be ..\..\someplace else)
            try {
                if(!Path.IsPathRooted(pathName)) {
                    // Relative paths are resolved against the current working directory.
                    pathName = Path.GetFullPath(pathName);
                }
            } catch(Exception ex) {
                return new CyRsltOrErr<string>(CyIo.ConvertException(ex, MiroVikResources.IoGetFullPathError, pathName));
            }

            // Ensure we only parse valid path names
            CyErr err = CyDirectory.IsValidPath(pathName);
            if(err.IsNotOk) {
                return new CyRsltOrErr<string>(new CyErr(pathName + ": " + err.Message));
            }

            return new CyRsltOrErr<string>(pathName);
        }

        /// <summary>
        /// Checks if the specified directory is writable.
        /// </summary>
        /// <param name="dirPath">the directory that's be checked.</param>
        /// <returns>true if the directory is writable; false othe wise.</returns>
        /// <remarks>
        /// This does not work for network directories with read-only permission and
        /// some other special cases such as system-protected folders.
        /// </remarks>
        public static bool IsWritable(string dirPath) {
            try {
                // The probe file has a random name so it cannot clash with an existing file.
                // DeleteOnClose removes it even if the using block throws.
                string filePath = Path.Combine(dirPath, Path.GetRandomFileName());
                using(File.Create(filePath, 1, FileOptions.DeleteOnClose)) {
                    // file is deleted when file is closed
                }
                return true;
            } catch {
                // Any failure means "not writable". The path may also be missing or invalid.
                return false;
            }
        }

        /// <summary>
        /// Creates a folder in the temporary directory and retrieves the name
        /// </summary>
        /// <param name="error">Populated with the error, if any</param>
        /// <returns>A folder path.</returns>
        public static string CreateTempDirectory(out CyErr error) {
            // The random name makes a clash with an existing folder unlikely, and the path is
            // returned even when creation failed, so callers must check error.
            string fullTempName = Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            error = CreateDirectory(fullTempName);
            return fullTempName;
        }

        /// <summary>
        /// Given a <see cref="CyAbsPath"/> presumed to be canonical, checks
        /// if the file or directory at the end of the path is a directory.
        /// </summary>
        /// <param name="canonicalPath">The path to a file.</param>
        /// <returns>Returns true if the file is a directory in the system.</returns>
        public static bool IsDirectory(CyAbsPath canonicalPath) {
            // This can throw when the path does not exist, and, unlike the helpers above, returns
            // no error value.
            FileAttributes attributes = File.GetAttributes(canonicalPath.ToString());
            return (attributes & FileAttributes.Directory) == FileAttributes.Directory;
        }
        #endregion
    }
}
