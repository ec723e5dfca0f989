/*
 * Builds and shows a fixed set of status messages (errors, warnings and one informational note),
 * each identified by the category "bse" and a code such as M0101. Every numbered method takes the
 * same path through the CyStsMsgMgr it is given. It asks the manager for a summary and a
 * description, passing its built-in English text for each, and fills the summary's placeholders
 * with string.Format. It then registers the text with CyFormatMsg, which returns an index key and
 * a document location, and calls ShowMsg with a level, a type and a button set. The dialog result
 * from ShowMsg is returned to the caller. Beside each numbered method sits a descriptively named
 * method that forwards its arguments unchanged. The class keeps no state of its own; everything it
 * touches belongs to the manager passed into each call.
 */
using System;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Static and stateless: every member takes the manager to report through as its first
    /// argument, so calls made through different managers share nothing here. Methods come in pairs
    /// for one message. The numbered method holds the texts and display settings, and the named
    /// method only forwards to it with the same visibility, so callers may use either name and
    /// edits belong in the numbered method.
    /// </summary>
    public static class bse
    {
        #region Fatal Messages
        /// <summary>
        /// Reports an install problem. path fills the only placeholder, while msgAppName is given
        /// to CyFormatMsg as the APPLICATION source and never appears in the text itself.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0000(CyStsMsgMgr msgMgr,
            string msgAppName, string path)
        {
            // The English summary is a composite format string, and {0} marks where the argument
            // goes. Any replacement text the manager returns must keep the same placeholder
            // indexes, because string.Format throws FormatException for an index that has no
            // matching argument.
            string sFmt = "Invalid install directory structure.  Not all required files/folders are present.  Missing: {0}.";
            // This longer explanation accompanies the summary. It is never passed to
            // string.Format, so braces in it would need no escaping.
            string sDesc = "Some required files or directories were not found in the install path.  This may indicate a corrupt install which will prevent things from operating properly.  Try reinstalling the application to fix this problem.";
            // The manager receives the category, the code and the built-in text, and its return
            // value (not sFmt) becomes the format string below. The same "bse" and "M0000" pair
            // must appear in all four manager calls of this method, so that lookup, formatting and
            // display refer to one message.
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0000",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0000", sDesc);
            // docLoc is left unassigned here. CyFormatMsg fills it through its out parameter,
            // which is why that call must come before ShowMsg reads docLoc; the compiler would
            // reject the reverse order.
            CyDocLoc docLoc;
            // Worked example: with path "plugins", the English text ends with "Missing: plugins.".
            // A null path is formatted as empty text by string.Format, which leaves "Missing: ."
            // at the end.
            string sMsg = string.Format(sTitle, path);
            // The APPLICATION format takes the application name as an extra argument after the
            // message. The returned key and the filled docLoc are both forwarded unchanged to
            // ShowMsg.
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0000",
                CyStsMsgFormat.APPLICATION, sMsg,
                msgAppName);
            // ShowMsg gets the filled message, the looked-up description, LEVEL_0, the ERROR type
            // and an OK-only button set. The null after desc and the five trailing nulls are
            // passed as they are, and the resulting CyDialogResult goes straight back to the
            // caller.
            return msgMgr.ShowMsg("bse", "M0000", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

        /// <summary>
        /// This is the named entry point for M0000 and adds nothing of its own, so any change to
        /// the text or display settings is made in M0000.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult InvalidDirectoryStructure(CyStsMsgMgr msgMgr,
            string msgAppName, string path)
        {
            return M0000(msgMgr, msgAppName, path);
        }

        /// <summary>
        /// A two-placeholder message: assembly fills {0} inside quotes and message fills {1} inside
        /// parentheses, in that order. Unlike M0000 it uses PLAIN formatting, so CyFormatMsg
        /// receives no source argument after the message.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0001(CyStsMsgMgr msgMgr,
            string assembly, string message)
        {
            string sFmt = "The type mapper failed to load the given assembly \"{0}\": ({1}).";
            string sDesc = "There was a problem loading a critical assembly.  This can cause unexpected behavior and may prevent proper operation.  This may indicate a corrupt install which will prevent things from operating properly.  Try reinstalling the application to fix this problem.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0001",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0001", sDesc);
            CyDocLoc docLoc;
            // Example: assembly "Foo.dll" with message "file not found" gives: The type mapper
            // failed to load the given assembly "Foo.dll": (file not found).
            string sMsg = string.Format(sTitle, assembly, message);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0001",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0001", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

        /// <summary>
        /// Forwards both strings to M0001 in the same order, so swapping them at a call site swaps
        /// them in the displayed text.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult UnableToLoadTypeMapperAssembly(CyStsMsgMgr msgMgr,
            string assembly, string message)
        {
            return M0001(msgMgr, assembly, message);
        }
        #endregion

        #region File and File System Messages

        /// <summary>
        /// This is the first of the FILE-format messages. msgSrcFile goes only to CyFormatMsg as
        /// the file source, while detail is what appears in quotes in the text. Because the two
        /// strings are kept apart, the source can name one file while the text describes another.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0100(CyStsMsgMgr msgMgr,
                    string msgSrcFile, string detail)
        {
            string sFmt = "Permission denied when trying to access the file \"{0}\".";
            string sDesc = "The operating system prevented access to the requested file.  Verify the file is accessible and is not locked by another application.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0100",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0100", sDesc);
            CyDocLoc docLoc;
            // Example: detail "notes.txt" gives: Permission denied when trying to access the file
            // "notes.txt".
            string sMsg = string.Format(sTitle, detail);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0100",
                CyStsMsgFormat.FILE, sMsg,
                msgSrcFile);
            return msgMgr.ShowMsg("bse", "M0100", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

		public static CyStsMsgDisp.CyDialogResult UnathorizedAccess(CyStsMsgMgr msgMgr,
					string msgSrcFile, string detail)
		{
			// Passes the source file first and the detail second, matching M0100's parameter
			// order.
			return M0100(msgMgr, msgSrcFile, detail);
		}

        /// <summary>
        /// Follows the same FILE path as M0100, with its own code and texts. Level, type and button
        /// set are identical, so the code is what distinguishes the two messages to the manager.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0101(CyStsMsgMgr msgMgr,
                    string msgSrcFile, string detail)
        {
            string sFmt = "Unable to find the file \"{0}\"";
            string sDesc = "The given file was not found. The path or file name may contain typing mistakes.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0101",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0101", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, detail);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0101",
                CyStsMsgFormat.FILE, sMsg,
                msgSrcFile);
            return msgMgr.ShowMsg("bse", "M0101", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

		public static CyStsMsgDisp.CyDialogResult FileNotFound(CyStsMsgMgr msgMgr,
			string msgSrcFile, string detail)
		{
			return M0101(msgMgr, msgSrcFile, detail);
		}

        /// <summary>
        /// A FILE-format error whose quoted placeholder holds the rejected name, e.g. detail "a?b"
        /// gives: Invalid file name: "a?b".
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0102(CyStsMsgMgr msgMgr,
                string msgSrcFile, string detail)
        {
            string sFmt = "Invalid file name: \"{0}\"";
            // The verbatim string spans two source lines, so the description contains a line break
            // plus the leading spaces of the second line. Doubled quotes inside it are the
            // verbatim escape for a single quote character.
            string sDesc = @"The given file name may be invalid for a variety of reasons. This is typically due to the presence of
      reserved characters or because the file name is reserved by the system (e.g., ""COM1"", ""LPT1""). ";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0102",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0102", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, detail);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0102",
                CyStsMsgFormat.FILE, sMsg,
                msgSrcFile);
            return msgMgr.ShowMsg("bse", "M0102", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

		public static CyStsMsgDisp.CyDialogResult InvalidFileName(CyStsMsgMgr msgMgr,
			string msgSrcFile, string detail)
		{
			return M0102(msgMgr, msgSrcFile, detail);
		}

        /// <summary>
        /// The placeholder follows a full sentence and has no quotes. With a sentence as detail,
        /// such as "Could not find a part of the path.", the result reads as two sentences: Unable
        /// to find the directory. Could not find a part of the path.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0103(CyStsMsgMgr msgMgr,
                   string msgSrcFile, string detail)
        {
            string sFmt = "Unable to find the directory. {0}";
            string sDesc = "The given directory was not found. The path may contain typing mistakes.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0103",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0103", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, detail);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0103",
                CyStsMsgFormat.FILE, sMsg,
                msgSrcFile);
            return msgMgr.ShowMsg("bse", "M0103", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

		public static CyStsMsgDisp.CyDialogResult DirectoryNotFound(CyStsMsgMgr msgMgr,
			string msgSrcFile, string detail)
		{
			return M0103(msgMgr, msgSrcFile, detail);
		}

        /// <summary>
        /// This message takes no detail. The summary has no placeholder, and msgSrcFile reaches
        /// only CyFormatMsg as the FILE source.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0104(CyStsMsgMgr msgMgr,
            string msgSrcFile)
        {
            string sFmt = "The given path or file name is too long.";
            string sDesc = "The given path or file name is longer than the operating system supports. Try using a shorter path or file name.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0104",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0104", sDesc);
            CyDocLoc docLoc;
            // Format is called with the format string alone, so any brace in a localized summary
            // would have to be doubled or string.Format throws FormatException. With the English
            // text, the call returns the summary unchanged.
            string sMsg = string.Format(sTitle);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0104",
                CyStsMsgFormat.FILE, sMsg,
                msgSrcFile);
            return msgMgr.ShowMsg("bse", "M0104", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

		public static CyStsMsgDisp.CyDialogResult PathTooLong(CyStsMsgMgr msgMgr,
			string msgSrcFile)
		{
			return M0104(msgMgr, msgSrcFile);
		}

        /// <summary>
        /// Built like M0103: detail is appended after a fixed sentence without quotes, and
        /// msgSrcFile is the FILE source.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0105(CyStsMsgMgr msgMgr,
                    string msgSrcFile, string detail)
        {
            string sFmt = "Unable to open the file for writing. {0}";
            string sDesc = "The given file could not be opened for writing. Check that you have write permission.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0105",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0105", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, detail);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0105",
                CyStsMsgFormat.FILE, sMsg,
                msgSrcFile);
            return msgMgr.ShowMsg("bse", "M0105", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

		public static CyStsMsgDisp.CyDialogResult UnableToOpenFileForWrite(CyStsMsgMgr msgMgr,
					string msgSrcFile, string detail)
		{
			return M0105(msgMgr, msgSrcFile, detail);
		}

        /// <summary>
        /// The counterpart of M0105 for reading, using the code M0106 in all four manager calls and
        /// otherwise the same settings.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0106(CyStsMsgMgr msgMgr,
                    string msgSrcFile, string detail)
        {
            string sFmt = "Unable to open the file for reading. {0}";
            string sDesc = "The given file could not be opened for reading. Check that the file exists, and that you have write permission.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0106",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0106", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, detail);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0106",
                CyStsMsgFormat.FILE, sMsg,
                msgSrcFile);
            return msgMgr.ShowMsg("bse", "M0106", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

		public static CyStsMsgDisp.CyDialogResult UnableToOpenFileForRead(CyStsMsgMgr msgMgr,
					string msgSrcFile, string detail)
		{
			return M0106(msgMgr, msgSrcFile, detail);
		}

        /// <summary>
        /// Although it names a file, this message uses PLAIN formatting. filename appears only
        /// inside the text, and no FILE source is passed to CyFormatMsg.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0107(CyStsMsgMgr msgMgr,
                    string filename, string reason)
        {
            string sFmt = "Unable to read file \"{0}\": ({1})";
            string sDesc = "The file could not be opened for reading. Either the file is corrupt or the version of the file used is incorrect.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0107",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0107", sDesc);
            CyDocLoc docLoc;
            // Example: filename "settings.xml" with reason "Unexpected end of file" gives: Unable
            // to read file "settings.xml": (Unexpected end of file)
            string sMsg = string.Format(sTitle, filename, reason);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0107",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0107", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

		public static CyStsMsgDisp.CyDialogResult UnableToDeserializeFile(CyStsMsgMgr msgMgr,
			string filename, string reason)
		{
			return M0107(msgMgr, filename, reason);
		}

        public static CyStsMsgDisp.CyDialogResult M0108(CyStsMsgMgr msgMgr,
                    string filename, string reason)
        {
            // filename fills the parenthesised {0} and reason fills {1}. For example, ("out.xml",
            // "Access denied") gives: Unable to serialize to file: (out.xml). Error summary:
            // Access denied
            string sFmt = "Unable to serialize to file: ({0}). Error summary: {1}";
            string sDesc = "Object could not be serialized to the given file.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0108",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0108", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, filename, reason);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0108",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0108", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

		public static CyStsMsgDisp.CyDialogResult UnableToSerializeToFile(CyStsMsgMgr msgMgr,
			string filename, string reason)
		{
			return M0108(msgMgr, filename, reason);
		}

        /// <summary>
        /// A PLAIN two-placeholder message: dirPath is shown in quotes and msg follows it in
        /// parentheses.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0109(CyStsMsgMgr msgMgr,
            string dirPath, string msg)
        {
            string sFmt = "Invalid directory path \"{0}\": ({1}).";
            string sDesc = "The directory path provided is invalid.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0109",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0109", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, dirPath, msg);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0109",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0109", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

		public static CyStsMsgDisp.CyDialogResult InvalidDirPath(CyStsMsgMgr msgMgr,
			string dirPath, string msg)
		{
			return M0109(msgMgr, dirPath, msg);
		}

        /// <summary>
        /// Its display settings differ from the other file-system messages: it uses LEVEL_7 with
        /// the WARNING type instead of LEVEL_0 with ERROR. The registry key is shown in single
        /// quotes, and msg follows as a separate sentence.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0110(CyStsMsgMgr msgMgr,
                string regEntryKey, string msg)
        {
            string sFmt = "Unable to access the registry entry '{0}'. {1}";
            string sDesc = "An attempt made to access information from the registry failed. A re-install of this product is recommended.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0110",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0110", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, regEntryKey, msg);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0110",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0110", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_7, CyStsMsgType.WARNING, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

		public static CyStsMsgDisp.CyDialogResult UnableToAccessRegistryEntry(CyStsMsgMgr msgMgr,
			string regEntryKey, string msg)
		{
			return M0110(msgMgr, regEntryKey, msg);
		}

		/// <summary>
		/// The only message in this class raised at LEVEL_9; it keeps the ERROR type and the OK
		/// button like most of the others.
		/// </summary>
		public static CyStsMsgDisp.CyDialogResult M0111(CyStsMsgMgr msgMgr,
			string msgSrcFile, string errMsg)
		{
			string sFmt = "Unable to create the directory. {0}";
			// The string starts with a newline and the indentation of the next source line, and
			// ends with a newline plus spaces. All of that whitespace is part of the text passed
			// to GetLocalizedDesc.
			string sDesc = @"
      The named directory could not be created. This is likely due to a permission problem. Check that you have write access to the parent of the directory you are trying to create.
    ";
			string sTitle = msgMgr.GetLocalizedSummary("bse", "M0111",
				sFmt);
			string desc = msgMgr.GetLocalizedDesc("bse", "M0111", sDesc);
			CyDocLoc docLoc;
			string sMsg = string.Format(sTitle, errMsg);
			string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0111",
				CyStsMsgFormat.FILE, sMsg,
				msgSrcFile);
			return msgMgr.ShowMsg("bse", "M0111", msgIndexKey, sMsg, desc, null,
				CyStsMsgLevel.LEVEL_9, CyStsMsgType.ERROR, CyStsMsgResult.OK,
				docLoc, null, null, null, null, null);
		}

		public static CyStsMsgDisp.CyDialogResult UnableToCreateDirectory(CyStsMsgMgr msgMgr,
			string msgSrcFile, string errMsg)
		{
			return M0111(msgMgr, msgSrcFile, errMsg);
		}

		/// <summary>
		/// Takes three arguments. destFile is {0} and srcFile is {1}, so the destination is passed
		/// first. For example, ("b.txt", "a.txt", "disk full") gives: Unable to create b.txt as a
		/// copy of a.txt: disk full
		/// </summary>
		public static CyStsMsgDisp.CyDialogResult M0112(CyStsMsgMgr msgMgr,
			string destFile, string srcFile, string errMsg)
		{
			string sFmt = "Unable to create {0} as a copy of {1}: {2}";
			string sDesc = "The copy operation failed for the reason mentioned in the error message. Fix the cause of the error before trying again.";
			string sTitle = msgMgr.GetLocalizedSummary("bse", "M0112",
				sFmt);
			string desc = msgMgr.GetLocalizedDesc("bse", "M0112", sDesc);
			CyDocLoc docLoc;
			string sMsg = string.Format(sTitle, destFile, srcFile, errMsg);
			string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0112",
				CyStsMsgFormat.PLAIN, sMsg);
			return msgMgr.ShowMsg("bse", "M0112", msgIndexKey, sMsg, desc, null,
				CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
				docLoc, null, null, null, null, null);
		}

		public static CyStsMsgDisp.CyDialogResult UnableToCopyFile(CyStsMsgMgr msgMgr,
			string destFile, string srcFile, string errMsg)
		{
			// Keeps the destination-first order of M0112 when forwarding.
			return M0112(msgMgr, destFile, srcFile, errMsg);
		}

		#endregion File and File System Messages

		#region Miscellaneous Messages
		/// <summary>
		/// A general-purpose note: the summary is just {0}, so text becomes the whole message. This
		/// is the only message in the class shown with the INFORMATION type.
		/// </summary>
		public static CyStsMsgDisp.CyDialogResult M0200(CyStsMsgMgr msgMgr,
		string msgAppName, string text)
		{
			string sFmt = "{0}";
			string sDesc = "Application specific note or status update.";
			string sTitle = msgMgr.GetLocalizedSummary("bse", "M0200",
				sFmt);
			string desc = msgMgr.GetLocalizedDesc("bse", "M0200", sDesc);
			CyDocLoc docLoc;
			// Braces inside text are copied literally, because string.Format parses only the
			// format string and not its arguments; a text of "{x}" is shown as "{x}".
			string sMsg = string.Format(sTitle, text);
			string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0200",
				CyStsMsgFormat.APPLICATION, sMsg,
				msgAppName);
			return msgMgr.ShowMsg("bse", "M0200", msgIndexKey, sMsg, desc, null,
				CyStsMsgLevel.LEVEL_0, CyStsMsgType.INFORMATION, CyStsMsgResult.OK,
				docLoc, null, null, null, null, null);
		}

		public static CyStsMsgDisp.CyDialogResult Note(CyStsMsgMgr msgMgr,
			string msgAppName, string text)
		{
			return M0200(msgMgr, msgAppName, text);
		}

        /// <summary>
        /// An APPLICATION-format error: msgAppName goes to CyFormatMsg and pluginName appears in
        /// the text in single quotes, e.g. "Export" gives: Failed loading plugin 'Export'.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0201(CyStsMsgMgr msgMgr,
                    string msgAppName, string pluginName)
        {
            string sFmt = "Failed loading plugin '{0}'.";
            string sDesc = "A required plugin failed to load. This could be due to incorrect permissions or a corrupt installation.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0201",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0201", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, pluginName);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0201",
                CyStsMsgFormat.APPLICATION, sMsg,
                msgAppName);
            return msgMgr.ShowMsg("bse", "M0201", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

		public static CyStsMsgDisp.CyDialogResult FailedToLoadPlugin(CyStsMsgMgr msgMgr,
					string msgAppName, string pluginName)
		{
			return M0201(msgMgr, msgAppName, pluginName);
		}

        /// <summary>
        /// Nothing in this method ends the program. It returns ShowMsg's result like every other
        /// method here, so whatever happens next is decided outside it.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0202(CyStsMsgMgr msgMgr,
                string msgAppName, string why)
        {
            string sFmt = "Internal Error (aborting): {0}";
            string sDesc = "An internal error occurred that caused the program to abort.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0202",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0202", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, why);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0202",
                CyStsMsgFormat.APPLICATION, sMsg,
                msgAppName);
            return msgMgr.ShowMsg("bse", "M0202", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

		public static CyStsMsgDisp.CyDialogResult InternalError(CyStsMsgMgr msgMgr,
			string msgAppName, string why)
		{
			return M0202(msgMgr, msgAppName, why);
		}

        /// <summary>
        /// Takes two file strings for different purposes: msgSrcFile is the FILE source given to
        /// CyFormatMsg, corruptFile is quoted in the text, and exceptionMsg goes in parentheses.
        /// The message is shown as a LEVEL_2 WARNING.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0204(CyStsMsgMgr msgMgr,
            string msgSrcFile, string corruptFile, string exceptionMsg)
        {
            string sFmt = "User settings file corrupt. The corrupt file can be found at \"{0}\". ({1}).";
            // Only the message is shown here; this method restores no settings itself.
            string sDesc = "An attempt will be made to restore settings from a previous version. Otherwise, default settings will be restored.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0204",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0204", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, corruptFile, exceptionMsg);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0204",
                CyStsMsgFormat.FILE, sMsg,
                msgSrcFile);
            return msgMgr.ShowMsg("bse", "M0204", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_2, CyStsMsgType.WARNING, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult InvalidUserSettingsFile(CyStsMsgMgr msgMgr,
            string msgSrcFile, string corruptFile, string exceptionMsg)
        {
            return M0204(msgMgr, msgSrcFile, corruptFile, exceptionMsg);
        }

        /// <summary>
        /// Takes only the manager. The summary has no placeholder and is formatted with no
        /// arguments, so the text varies only through whatever the manager returns for the code.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0205(CyStsMsgMgr msgMgr)
        {
            string sFmt = "Monotype Corsiva does not support the style 'Regular'. The style will be set to Italic.";
            string sDesc = "See the message for details.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0205",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0205", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0205",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0205", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

        public static CyStsMsgDisp.CyDialogResult InvalidItalicSelection(CyStsMsgMgr msgMgr)
        {
            // Forwards the manager alone, since M0205 needs nothing else.
            return M0205(msgMgr);
        }

		// M0206 Web Page Open error
		public static CyStsMsgDisp.CyDialogResult M0206(CyStsMsgMgr msgMgr,
			string webpage, string errMsg)
		{
			// webpage fills the quoted {0} and errMsg the parenthesised {1}. The format is PLAIN,
			// so nothing beyond the message is passed to CyFormatMsg.
			string sFmt = "Failed to open the webpage \"{0}\" in your default web browser: ({1})";
			string sDesc = "An error occurred while opening the specified web page.  Verify that a browser is installed and that an internet connection is available.";
			string sTitle = msgMgr.GetLocalizedSummary("bse", "M0206",
				sFmt);
			string desc = msgMgr.GetLocalizedDesc("bse", "M0206", sDesc);
			CyDocLoc docLoc;
			string sMsg = string.Format(sTitle, webpage, errMsg);
			string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0206",
				CyStsMsgFormat.PLAIN, sMsg);
			return msgMgr.ShowMsg("bse", "M0206", msgIndexKey, sMsg, desc, null,
				CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
				docLoc, null, null, null, null, null);
		}

		public static CyStsMsgDisp.CyDialogResult CannotOpenWebpage(CyStsMsgMgr msgMgr,
			string webpage, string errMsg)
		{
			return M0206(msgMgr, webpage, errMsg);
		}

		#endregion Miscellaneous Messages

		#region Property Bag Errors

        /// <summary>
        /// A warning at LEVEL_2. prop is {0} and bag is {1}, both in single quotes; for example,
        /// ("Width", "Layout") gives: The property 'Width' was not found in bag 'Layout'.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0400(CyStsMsgMgr msgMgr,
                    string prop, string bag)
        {
            string sFmt = "The property '{0}' was not found in bag '{1}'.";
            string sDesc = "An expected property was not found in a property bag.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0400",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0400", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, prop, bag);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0400",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0400", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_2, CyStsMsgType.WARNING, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult NoPropertyInBag(CyStsMsgMgr msgMgr,
            string prop, string bag)
        {
            return M0400(msgMgr, prop, bag);
        }
        #endregion Property Bag Errors

        #region TYPE MAPPER
        /// <summary>
        /// Shown as a WARNING at LEVEL_0, whereas M0001, the other type-mapper message, is an ERROR
        /// at the same level.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0500(CyStsMsgMgr msgMgr,
                string type)
        {
            string sFmt = "There was a failure when attempting to add type '{0}' to the type mapper.";
            string sDesc = "There was a failure to add a type to the type mapper.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0500",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0500", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, type);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0500",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0500", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.WARNING, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult UnableToAddTypeToMapper(CyStsMsgMgr msgMgr,
            string type)
        {
            return M0500(msgMgr, type);
        }
        #endregion TYPE MAPPER

        #region ENUMERATION EDITOR
        /// <summary>
        /// msg is wrapped in parentheses after a fixed prefix, so "duplicate value" becomes:
        /// Invalid Enumeration (duplicate value).
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0550(CyStsMsgMgr msgMgr,
                string msg)
        {
            string sFmt = "Invalid Enumeration ({0}).";
            string sDesc = "See the message for details.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0550",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0550", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, msg);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0550",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0550", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult InvalidEnum(CyStsMsgMgr msgMgr,
            string msg)
        {
            return M0550(msgMgr, msg);
        }

        /// <summary>
        /// The only message in this class with the OK_CANCEL button set, so its returned
        /// CyDialogResult is what tells the caller which button was chosen. The summary appends a
        /// question to msg, so "Delete item" becomes: Delete item. Are you sure?
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0551(CyStsMsgMgr msgMgr,
                string msg)
        {
            string sFmt = "{0}. Are you sure?";
            string sDesc = "";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0551",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0551", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, msg);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0551",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0551", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.WARNING, CyStsMsgResult.OK_CANCEL,
                docLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult ConfirmDeleteEnum(CyStsMsgMgr msgMgr,
            string msg)
        {
            return M0551(msgMgr, msg);
        }
        #endregion ENUMERATION EDITOR

        #region NAME ERRORS

        /// <summary>
        /// Takes three placeholders in order: the kind of name, the name itself in quotes, and the
        /// reason in parentheses. For example, ("parameter", "_foo", "must start with a letter")
        /// gives: Invalid parameter "_foo": (must start with a letter)
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0552(CyStsMsgMgr msgMgr,
           string nameKind, string name, string why)
        {
            string sFmt = "Invalid {0} \"{1}\": ({2})";
            // The rules are described in prose only. This method checks no name itself, so the
            // specific reason must arrive in why.
            string sDesc = @"
      An invalid name was entered. Names are comprised of a base name and a bit specifier. Certain types of objects do not permit bit specifiers (e.g., parameter names). Base names must start with a letter (a-z) and may only contain characters a-z, 0-9, and _. Base names may not contain consecutive _ characters. Valid base names include: foo, foo_bar, foo3. Invalid base names include: _foo, 1_foo, foo__bar. Base names are used in generated code and must not use any reserved words from those languages. Refer to the Help for a list of reserved words. Bit specifiers are of the forms: [x] or [x:y] where x and y are unsigned integer values.
    ";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0552",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0552", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, nameKind, name, why);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0552",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0552", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

        public static CyStsMsgDisp.CyDialogResult InvalidIdentifierName(CyStsMsgMgr msgMgr,
            string nameKind, string name, string why)
        {
            return M0552(msgMgr, nameKind, name, why);
        }

        #endregion NAME ERRORS

        #region Error Opening File
        /// <summary>
        /// A LEVEL_1 ERROR: file is shown in single quotes and errorMsg follows as its own sentence
        /// after the period.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0553(CyStsMsgMgr msgMgr,
           string file, string errorMsg)
        {
            string sFmt = "Error opening file '{0}'. {1}";
            string sDesc = "No application could be started to view the selected file.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0553",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0553", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, file, errorMsg);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0553",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0553", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_1, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

        /// <summary>
        /// Forwards file and errorMsg unchanged to M0553, whose text speaks of opening a file.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult ErrorOpeningApplication(CyStsMsgMgr msgMgr,
            string file, string errorMsg)
        {
            return M0553(msgMgr, file, errorMsg);
        }
        #endregion Error Opening File

        #region Directory Path Editor
        /// <summary>
        /// A generic error wrapper: msg appears in parentheses after "Error:", so "Index out of
        /// range" gives: Error: (Index out of range). Its code string is M0054 in all four manager
        /// calls.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0054(CyStsMsgMgr msgMgr,
               string msg)
        {
            string sFmt = "Error: ({0})";
            string sDesc = "There was an exception in the directory path editor.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0054", sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0054", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, msg);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0054",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0054", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult ErrorDirPathEditor(CyStsMsgMgr msgMgr,
           string msg)
        {
            return M0054(msgMgr, msg);
        }
        #endregion Directory Path Editor

        #region Validation Errors
        /// <summary>
        /// errMsg is wrapped in parentheses, so "width must be positive" gives: Parameter
        /// validation failed: (width must be positive)
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0600(CyStsMsgMgr msgMgr,
                string errMsg)
        {
            string sFmt = "Parameter validation failed: ({0})";
            string sDesc = "Validation of a parameter failed.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0600", sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0600", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, errMsg);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0600",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0600", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

        public static CyStsMsgDisp.CyDialogResult ParamValidationFailed(CyStsMsgMgr msgMgr,
            string errMsg)
        {
            return M0600(msgMgr, errMsg);
        }

        /// <summary>
        /// A LEVEL_5 ERROR. valueEntered is the raw text shown in quotes, so "12a" gives: Invalid
        /// entry. "12a" is not a valid number.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0601(CyStsMsgMgr msgMgr,
                string valueEntered)
        {
            string sFmt = "Invalid entry. \"{0}\" is not a valid number.";
            string sDesc = "Enter a valid number to proceed.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0601",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0601", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, valueEntered);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0601",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0601", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_5, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

		public static CyStsMsgDisp.CyDialogResult InvalidNumber(CyStsMsgMgr msgMgr,
			string valueEntered)
		{
			return M0601(msgMgr, valueEntered);
		}

        /// <summary>
        /// errMsg is placed in parentheses. The description lists the accepted input forms, but no
        /// value is parsed in this method.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0602(CyStsMsgMgr msgMgr,
            string errMsg)
        {
            string sFmt = "Invalid format: ({0})";
            string sDesc = "The value entered cannot be parsed. Values must be entered as a float (% is assumed to be the unit), a float followed by '%', or a float followed by 'ppm'.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0602",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0602", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, errMsg);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0602",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0602", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult UnableToParsePercent(CyStsMsgMgr msgMgr,
            string errMsg)
        {
            return M0602(msgMgr, errMsg);
        }

        /// <summary>
        /// Takes doubles, which string.Format renders with the current culture's default
        /// formatting, so 0.5 appears as "0,5" under a culture that uses a decimal comma. M0703 has
        /// the same English text but takes strings, leaving formatting to its caller.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0603(CyStsMsgMgr msgMgr,
            double enteredValue, double min, double max)
        {
            string sFmt = "Value out of range: \"{0}\"; Must be between \"{1}\" and \"{2}\".";
            string sDesc = "The value entered is out of the acceptable range.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0603",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0603", sDesc);
            CyDocLoc docLoc;
            // Example: (150, 0, 100) gives: Value out of range: "150"; Must be between "0" and
            // "100".
            string sMsg = string.Format(sTitle, enteredValue, min, max);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0603",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0603", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

        internal static CyStsMsgDisp.CyDialogResult OutOfRangePercent(CyStsMsgMgr msgMgr,
            double enteredValue, double min, double max)
        {
            return M0603(msgMgr, enteredValue, min, max);
        }
        #endregion Validation
        #region Printing Error Messages
        /// <summary>
        /// The printing messages M0604 to M0607 share one summary text and the same level, type and
        /// buttons. They differ only in code and description, so the description is what tells the
        /// user which print problem occurred.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0604(CyStsMsgMgr msgMgr)
		{
			string sFmt = "An error occurred while attempting a print related operation.";
			string sDesc = @"
			The ""Print Spooler service"" on your machine is currently not running. You can enable this service from the ""Computer Management"" window. Try printing again once this service is enabled.
		";
			string sTitle = msgMgr.GetLocalizedSummary("bse", "M0604",
				sFmt);
			string desc = msgMgr.GetLocalizedDesc("bse", "M0604", sDesc);
			CyDocLoc docLoc;
			string sMsg = string.Format(sTitle);
			string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0604",
				CyStsMsgFormat.PLAIN, sMsg);
			return msgMgr.ShowMsg("bse", "M0604", msgIndexKey, sMsg, desc, null,
				CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
				docLoc, null, null, null, null, null);
		}

		public static CyStsMsgDisp.CyDialogResult PrintSpoolerServiceErr(CyStsMsgMgr msgMgr)
		{
			return M0604(msgMgr);
		}

		/// <summary>
		/// The no-printer case. Like M0604 it takes only the manager, and its summary has no
		/// placeholders to fill.
		/// </summary>
		public static CyStsMsgDisp.CyDialogResult M0605(CyStsMsgMgr msgMgr)
		{
			string sFmt = "An error occurred while attempting a print related operation.";
			string sDesc = @"
			There is no printer currently installed on this computer. Install a printer and then try printing again.
		";
			string sTitle = msgMgr.GetLocalizedSummary("bse", "M0605",
				sFmt);
			string desc = msgMgr.GetLocalizedDesc("bse", "M0605", sDesc);
			CyDocLoc docLoc;
			string sMsg = string.Format(sTitle);
			string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0605",
				CyStsMsgFormat.PLAIN, sMsg);
			return msgMgr.ShowMsg("bse", "M0605", msgIndexKey, sMsg, desc, null,
				CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
				docLoc, null, null, null, null, null);
		}

		public static CyStsMsgDisp.CyDialogResult NoPrinterInstalled(CyStsMsgMgr msgMgr)
		{
			return M0605(msgMgr);
		}

		/// <summary>
		/// Built like M0605, with the code M0606 and its own description.
		/// </summary>
		public static CyStsMsgDisp.CyDialogResult M0606(CyStsMsgMgr msgMgr)
		{
			string sFmt = "An error occurred while attempting a print related operation.";
			string sDesc = @"
      There is no printer currently selected on this computer. Select a default printer for the operating system then try the print operation again.
    ";
			string sTitle = msgMgr.GetLocalizedSummary("bse", "M0606",
				sFmt);
			string desc = msgMgr.GetLocalizedDesc("bse", "M0606", sDesc);
			CyDocLoc docLoc;
			string sMsg = string.Format(sTitle);
			string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0606",
				CyStsMsgFormat.PLAIN, sMsg);
			return msgMgr.ShowMsg("bse", "M0606", msgIndexKey, sMsg, desc, null,
				CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
				docLoc, null, null, null, null, null);
		}

		public static CyStsMsgDisp.CyDialogResult NoActivePrinters(CyStsMsgMgr msgMgr)
		{
			return M0606(msgMgr);
		}

		/// <summary>
		/// Built like M0605, with the code M0607 and its own description. It is reached through
		/// PrintPreviewFail.
		/// </summary>
		public static CyStsMsgDisp.CyDialogResult M0607(CyStsMsgMgr msgMgr)
		{
			string sFmt = "An error occurred while attempting a print related operation.";
			string sDesc = @"
      The print operation failed. This may be due to problems with the network connection to a shared printer, or with permissions settings of a shared printer.
    ";
			string sTitle = msgMgr.GetLocalizedSummary("bse", "M0607",
				sFmt);
			string desc = msgMgr.GetLocalizedDesc("bse", "M0607", sDesc);
			CyDocLoc docLoc;
			string sMsg = string.Format(sTitle);
			string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0607",
				CyStsMsgFormat.PLAIN, sMsg);
			return msgMgr.ShowMsg("bse", "M0607", msgIndexKey, sMsg, desc, null,
				CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
				docLoc, null, null, null, null, null);
		}

		public static CyStsMsgDisp.CyDialogResult PrintPreviewFail(CyStsMsgMgr msgMgr)
		{
			return M0607(msgMgr);
		}

        #endregion Printing Error Messages

        #region Version Info
		/// <summary>
		/// errMessage fills the parenthesised {0} in the summary. The description states a naming
		/// form, but this method checks nothing against it.
		/// </summary>
		internal static CyStsMsgDisp.CyDialogResult M0700(CyStsMsgMgr msgMgr,
			string errMessage)
		{
			string sFmt = "Error ({0}) while updating version information.";
			string sDesc = @" The value entered for the version number is not acceptable. Component names must be of the form ""CompName""_v""MajorNum""_""MinorNum"".";
			string sTitle = msgMgr.GetLocalizedSummary("bse", "M0700",
				sFmt);
			string desc = msgMgr.GetLocalizedDesc("bse", "M0700", sDesc);
			CyDocLoc docLoc;
			string sMsg = string.Format(sTitle, errMessage);
			string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0700",
				CyStsMsgFormat.PLAIN, sMsg);
			return msgMgr.ShowMsg("bse", "M0700", msgIndexKey, sMsg, desc, null,
				CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
				docLoc, null, null, null, null, null);
		}

		internal static CyStsMsgDisp.CyDialogResult InvalidVersionNumber(CyStsMsgMgr msgMgr,
			string errMessage)
		{
			return M0700(msgMgr, errMessage);
		}

		/// <summary>
		/// errMessage comes first and directory second, matching {0} and {1}. The message is shown
		/// as a LEVEL_0 WARNING rather than an error.
		/// </summary>
		public static CyStsMsgDisp.CyDialogResult M0701(CyStsMsgMgr msgMgr,
			string errMessage, string directory)
		{
			string sFmt = "Error ({0}) while finding files in directory {1}.";
			string sDesc = "There was an error searching for files in the specified directory.";
			string sTitle = msgMgr.GetLocalizedSummary("bse", "M0701",
				sFmt);
			string desc = msgMgr.GetLocalizedDesc("bse", "M0701", sDesc);
			CyDocLoc docLoc;
			string sMsg = string.Format(sTitle, errMessage, directory);
			string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0701",
				CyStsMsgFormat.PLAIN, sMsg);
			return msgMgr.ShowMsg("bse", "M0701", msgIndexKey, sMsg, desc, null,
				CyStsMsgLevel.LEVEL_0, CyStsMsgType.WARNING, CyStsMsgResult.OK,
				docLoc, null, null, null, null, null);
		}

		public static CyStsMsgDisp.CyDialogResult ErrorFindingFiles(CyStsMsgMgr msgMgr,
			string errMessage, string directory)
		{
			return M0701(msgMgr, errMessage, directory);
		}
		#endregion Version Info

        #region URL Info
		/// <summary>
		/// Has the same shape as M0206: the target in quotes and a reason after a colon, in PLAIN
		/// format with the ERROR type.
		/// </summary>
		public static CyStsMsgDisp.CyDialogResult M0702(CyStsMsgMgr msgMgr,
			string url, string reason)
		{
			string sFmt = "Unable to open the URL '{0}' : {1}";
			string sDesc = @"
			The given URL could not be opened. Make sure you have a web browser installed and that the web browser is working properly.
		";
			string sTitle = msgMgr.GetLocalizedSummary("bse", "M0702",
				sFmt);
			string desc = msgMgr.GetLocalizedDesc("bse", "M0702", sDesc);
			CyDocLoc docLoc;
			string sMsg = string.Format(sTitle, url, reason);
			string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0702",
				CyStsMsgFormat.PLAIN, sMsg);
			return msgMgr.ShowMsg("bse", "M0702", msgIndexKey, sMsg, desc, null,
				CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
				docLoc, null, null, null, null, null);
		}

		public static CyStsMsgDisp.CyDialogResult UnableToOpenUrl(CyStsMsgMgr msgMgr,
			string url, string reason)
		{
			return M0702(msgMgr, url, reason);
		}
		#endregion URL Info

        #region Value Range
        /// <summary>
        /// In this region the named methods come before the numbered methods they call. The order
        /// of members in a class does not affect which method a call resolves to.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult ValueOutOfRange(CyStsMsgMgr msgMgr,
            string enteredValue, string min, string max)
        {
            return M0703(msgMgr, enteredValue, min, max);
        }

        /// <summary>
        /// All three values are strings inserted verbatim, so they may carry units. For example,
        /// ("12 V", "0 V", "5 V") gives: Value out of range: "12 V"; Must be between "0 V" and "5
        /// V".
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0703(CyStsMsgMgr msgMgr,
            string enteredValue, string min, string max)
        {
            string sFmt = "Value out of range: \"{0}\"; Must be between \"{1}\" and \"{2}\".";
            string sDesc = "The value entered is out of the acceptable range.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0703",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0703", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, enteredValue, min, max);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0703",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0703", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }


        public static CyStsMsgDisp.CyDialogResult ValueBelowMinimum(CyStsMsgMgr msgMgr,
            string enteredValue, string min)
        {
            return M0704(msgMgr, enteredValue, min);
        }

        /// <summary>
        /// Has only two placeholders, the entered value and the lower bound. The description is the
        /// same text as in M0703 and M0705, so the summary is what says which bound failed.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0704(CyStsMsgMgr msgMgr,
            string enteredValue, string min)
        {
            string sFmt = "Value below minimum: \"{0}\"; Must be greater than or equal to \"{1}\".";
            string sDesc = "The value entered is out of the acceptable range.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0704",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0704", sDesc);
            CyDocLoc docLoc;
            // Example: ("-3", "0") gives: Value below minimum: "-3"; Must be greater than or equal
            // to "0".
            string sMsg = string.Format(sTitle, enteredValue, min);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0704",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0704", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }


        public static CyStsMsgDisp.CyDialogResult ValueAboveMaximum(CyStsMsgMgr msgMgr,
            string enteredValue, string max)
        {
            return M0705(msgMgr, enteredValue, max);
        }

        /// <summary>
        /// The upper-bound counterpart of M0704. For example, ("300", "255") gives: Value above
        /// maximum: "300"; Must be less than or equal to "255".
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0705(CyStsMsgMgr msgMgr,
           string enteredValue, string max)
        {
            string sFmt = "Value above maximum: \"{0}\"; Must be less than or equal to \"{1}\".";
            string sDesc = "The value entered is out of the acceptable range.";
            string sTitle = msgMgr.GetLocalizedSummary("bse", "M0705",
                sFmt);
            string desc = msgMgr.GetLocalizedDesc("bse", "M0705", sDesc);
            CyDocLoc docLoc;
            string sMsg = string.Format(sTitle, enteredValue, max);
            string msgIndexKey = msgMgr.CyFormatMsg(out docLoc, "bse", "M0705",
                CyStsMsgFormat.PLAIN, sMsg);
            return msgMgr.ShowMsg("bse", "M0705", msgIndexKey, sMsg, desc, null,
                CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR, CyStsMsgResult.OK,
                docLoc, null, null, null, null, null);
        }

        #endregion Value Range
    }
}
