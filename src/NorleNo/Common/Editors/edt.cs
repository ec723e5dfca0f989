/*
 * Builds and shows the editor's user messages, each identified by the "edt" group and a code such
 * as M0001. Every numbered method follows the same path. It fetches the localized summary and
 * description from the message manager, passing the inline English text with the code, and fills
 * the summary's placeholders with its arguments. CyFormatMsg then produces the formatted message
 * and a document location, and ShowMsg receives all of these with a level, a message type and a
 * button set and returns the dialog result. Each descriptively named method only forwards to its
 * numbered counterpart.
 */
using System;
using NorleNo.Common.Base;


namespace NorleNo.Common.Editors
{
    //M0001
	public static class edt
	{
		/// <summary>
		/// This is the only message here raised at error level. It is also the only one formatted
		/// with CYMSG_NO_SRCLOCPROVIDED and given the source file, which CyFormatMsg receives after
		/// the summary.
		/// </summary>
		public static CyStsMsgDisp.CyDialogResult M0001(CyStsMsgMgr msgMgr, string msgSrcFile, string errMsg)
		{
			string summaryTmpl = "The file cannot be saved: ({0})";
			string descTmpl = @"This can be caused by multiple reasons. For example, the file is read-only. Please refer to the detailed error reason to fix the problem and try again.";

			string summaryFmt = msgMgr.GetLocalizedSummary("edt", "M0001", summaryTmpl);
			string descFmt = msgMgr.GetLocalizedDesc("edt", "M0001", descTmpl);
			// Example: errMsg "Access denied" with the inline template gives "The file cannot be
			// saved: (Access denied)"; a localized summary needing a second argument would make
			// string.Format throw FormatException.
			string summary = string.Format(summaryFmt, errMsg);
			CyDocLoc docLoc;
			// docLoc is whatever CyFormatMsg sets and is handed unchanged to ShowMsg below.
			string cyMsg = msgMgr.CyFormatMsg(out docLoc, "edt", "M0001",CyStsMsgFormat.CYMSG_NO_SRCLOCPROVIDED, summary, msgSrcFile);
			// With CyStsMsgResult.OK as the button set there is a single choice, so callers have
			// no decision to read from the result.
			CyStsMsgDisp.CyDialogResult dlgRes = msgMgr.ShowMsg(
				"edt", "M0001", cyMsg, 
				summary, descFmt, null, 
				CyStsMsgLevel.CYSTS_EVENTLEVEL_ERROR,
				CyStsMsgType.CYSTS_EVENTTYPE_UNSPECIFIED,
				CyStsMsgResult.OK,
				docLoc, null,null, null, null
			);
			return dlgRes;
		}

        public static CyStsMsgDisp.CyDialogResult CannotSaveFile(CyStsMsgMgr msgMgr, string msgSrcFile, string errMsg)
        {
            return M0001(msgMgr, msgSrcFile, errMsg);
        }

        //M0002
        internal static CyStsMsgDisp.CyDialogResult M0002(CyStsMsgMgr msgMgr, string file, string errMsg)
        {
            // {0} is the template file and {1} the error text, matching the argument order of the
            // string.Format call below.
            string summaryTmpl = "Unable to create the template file \"{0}\": ({1})";
            string descTmpl = @"The application is trying to create the template file by copying a default template sample file to your project. The copy process failed with the given error.";

            string summaryFmt = msgMgr.GetLocalizedSummary("edt", "M0002", summaryTmpl);
            string descFmt = msgMgr.GetLocalizedDesc("edt", "M0002", descTmpl);
            string summary = string.Format(summaryFmt, file, errMsg);
            CyDocLoc docLoc;
            // Unlike M0001 this uses CYMSG_NO_SRCFILE, so no file is handed to CyFormatMsg even
            // though the file name is known here.
            string cyMsg = msgMgr.CyFormatMsg(out docLoc, "edt", "M0002", CyStsMsgFormat.CYMSG_NO_SRCFILE, summary);
            // Shown at info level with one OK button, although it reports a failed copy.
            CyStsMsgDisp.CyDialogResult dlgRes = msgMgr.ShowMsg(
                    "edt", "M0002", cyMsg,
                    summary, descFmt, null,
                    CyStsMsgLevel.CYSTS_EVENTLEVEL_INFO,
                    CyStsMsgType.CYSTS_EVENTTYPE_UNSPECIFIED,
                    CyStsMsgResult.OK,
                    docLoc, null, null, null, null
                );
            return dlgRes;
        }

        internal static CyStsMsgDisp.CyDialogResult CannotCopyTemplate(CyStsMsgMgr msgMgr, string file, string errMsg)
        {
            return M0002(msgMgr, file, errMsg);
        }

        //M0003
        public static CyStsMsgDisp.CyDialogResult M0003(CyStsMsgMgr msgMgr)
        {
            // The 1 to 60 range is only wording; this method checks no value.
            string summaryTmpl = "Invalid tab size; Enter a value from 1 to 60. "; 
            string descTmpl = @"The valid value for a document tab size is from 1 to 60. Choose a valid number to enter.";

            string summaryFmt = msgMgr.GetLocalizedSummary("edt", "M0003", summaryTmpl);
            string descFmt = msgMgr.GetLocalizedDesc("edt", "M0003", descTmpl);
            // string.Format with no arguments still parses braces, so a localized summary
            // containing {0} would throw FormatException, and literal braces must be written
            // doubled.
            string summary = string.Format(summaryFmt);
            CyDocLoc docLoc;
            string cyMsg = msgMgr.CyFormatMsg(out docLoc, "edt", "M0003", CyStsMsgFormat.CYMSG_NO_SRCFILE, summary);
            CyStsMsgDisp.CyDialogResult dlgRes = msgMgr.ShowMsg(
                    "edt", "M0003", cyMsg,
                    summary, descFmt, null,
                    CyStsMsgLevel.CYSTS_EVENTLEVEL_INFO,
                    CyStsMsgType.CYSTS_EVENTTYPE_UNSPECIFIED,
                    CyStsMsgResult.OK,
                    docLoc, null, null, null, null
                );
            return dlgRes;
        }

        public static CyStsMsgDisp.CyDialogResult InvalidTabSize(CyStsMsgMgr msgMgr)
        {
            return M0003(msgMgr);
        }

        //M0004
        public static CyStsMsgDisp.CyDialogResult M0004(CyStsMsgMgr msgMgr)
        {
            string summaryTmpl = "Enter a numeric value.";
            // As with M0003, the rule about numeric values lives only in this text; nothing is
            // validated here.
            string descTmpl = @"The value of the column guide must be a numeric value.";

            string summaryFmt = msgMgr.GetLocalizedSummary("edt", "M0004", summaryTmpl);
            string descFmt = msgMgr.GetLocalizedDesc("edt", "M0004", descTmpl);
            string summary = string.Format(summaryFmt);
            CyDocLoc docLoc;
            string cyMsg = msgMgr.CyFormatMsg(out docLoc, "edt", "M0004", CyStsMsgFormat.CYMSG_NO_SRCFILE, summary);
            CyStsMsgDisp.CyDialogResult dlgRes = msgMgr.ShowMsg(
                    "edt", "M0004", cyMsg,
                    summary, descFmt, null,
                    CyStsMsgLevel.CYSTS_EVENTLEVEL_INFO,
                    CyStsMsgType.CYSTS_EVENTTYPE_UNSPECIFIED,
                    CyStsMsgResult.OK,
                    docLoc, null, null, null, null
                );
            return dlgRes;
        }

        public static CyStsMsgDisp.CyDialogResult InvalidColumnGuide(CyStsMsgMgr msgMgr)
        {
            return M0004(msgMgr);
        }

        //M0005
        internal static CyStsMsgDisp.CyDialogResult M0005(CyStsMsgMgr msgMgr, string error, string file, string productName)
        {
            // Placeholders follow sentence order, not argument order: {2} is productName, {1} file
            // and {0} error. Example: error "denied", file "a.v", productName "Tool" gives: Tool
            // is trying to close the file "a.v": (denied).
            string summaryTmpl = "{2} is trying to close the file \"{1}\": ({0})";
            string descTmpl = @"The ""Find and Replace"" tool failed to close the file above after the search."; 

            string summaryFmt = msgMgr.GetLocalizedSummary("edt", "M0005", summaryTmpl);
            string descFmt = msgMgr.GetLocalizedDesc("edt", "M0005", descTmpl);
            string summary = string.Format(summaryFmt, error, file, productName);
            CyDocLoc docLoc;
            string cyMsg = msgMgr.CyFormatMsg(out docLoc, "edt", "M0005", CyStsMsgFormat.CYMSG_NO_SRCFILE, summary);
            CyStsMsgDisp.CyDialogResult dlgRes = msgMgr.ShowMsg(
                    "edt", "M0005", cyMsg,
                    summary, descFmt, null,
                    CyStsMsgLevel.CYSTS_EVENTLEVEL_INFO,
                    CyStsMsgType.CYSTS_EVENTTYPE_UNSPECIFIED,
                    CyStsMsgResult.OK,
                    docLoc, null, null, null, null
                );
            return dlgRes;
        }

        internal static CyStsMsgDisp.CyDialogResult FindReplaceCleanUp(CyStsMsgMgr msgMgr, string error, string file, string productName)
        {
            return M0005(msgMgr, error, file, productName);
        }

        //M0006
        internal static CyStsMsgDisp.CyDialogResult M0006(CyStsMsgMgr msgMgr, string error, string source, string dest, string productName)
        {
            // {3} is productName, {1} source, {2} dest and {0} error, so the error text comes last
            // in the sentence though it is the first argument.
            string summaryTmpl = "{3} is trying to copy from file '{1}' to file '{2}'. Detailed error reason is: {0}";
            // The description holds a literal CR LF followed by spaces, which passes through as
            // part of the text.
            string descTmpl = "The \"Find and Replace\" tool failed to copy a file. This might cause the search to be incorrect. Please\r\n    retry your search process if you see this error.";

            string summaryFmt = msgMgr.GetLocalizedSummary("edt", "M0006", summaryTmpl);
            string descFmt = msgMgr.GetLocalizedDesc("edt", "M0006", descTmpl);
            string summary = string.Format(summaryFmt, error, source, dest, productName);
            CyDocLoc docLoc;
            string cyMsg = msgMgr.CyFormatMsg(out docLoc, "edt", "M0006", CyStsMsgFormat.CYMSG_NO_SRCFILE, summary);
            CyStsMsgDisp.CyDialogResult dlgRes = msgMgr.ShowMsg(
                    "edt", "M0006", cyMsg,
                    summary, descFmt, null,
                    CyStsMsgLevel.CYSTS_EVENTLEVEL_INFO,
                    CyStsMsgType.CYSTS_EVENTTYPE_UNSPECIFIED,
                    CyStsMsgResult.OK,
                    docLoc, null, null, null, null
                );
            return dlgRes;

        }

        /// <summary>
        /// Arguments pass through in the same order, so error stays first, before source and dest.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult FindReplaceCopyError(CyStsMsgMgr msgMgr, string error, string source, string dest, string productName)
        {   
            return M0006(msgMgr, error, source, dest, productName);
        }

        //M0007
        public static CyStsMsgDisp.CyDialogResult M0007(CyStsMsgMgr msgMgr, string extension)
        {
            // The summary spans several lines through \n escapes and names the buttons. With
            // YES_NO below, Yes stands for adding an existing file and No for creating a new file
            // with the given extension; acting on the choice is left to whoever reads the result.
            string summaryTmpl = "The document with the specified name doesn't exist in the current directory. \n      Do you want to add this file from another directory or create a new '{0}' file? \n      Click \"Yes\" to add existing file. \n      Click \"No\" to create a new file.";
            string descTmpl = @"The component does not have a documentation file. Components can have datasheets and related documentation in PDF or HTML format.";

            string summaryFmt = msgMgr.GetLocalizedSummary("edt", "M0007", summaryTmpl);
            string descFmt = msgMgr.GetLocalizedDesc("edt", "M0007", descTmpl);
            string summary = string.Format(summaryFmt, extension);
            CyDocLoc docLoc;
            string cyMsg = msgMgr.CyFormatMsg(out docLoc, "edt", "M0007", CyStsMsgFormat.CYMSG_NO_SRCFILE, summary);
            // Shown at warning level as a question with Yes and No buttons, unlike the OK-only
            // messages.
            CyStsMsgDisp.CyDialogResult dlgRes = msgMgr.ShowMsg(
                    "edt", "M0007", cyMsg,
                    summary, descFmt, null,
                    CyStsMsgLevel.CYSTS_EVENTLEVEL_WARNING,
                    CyStsMsgType.CYSTS_EVENTTYPE_QUESTION,
                    CyStsMsgResult.YES_NO,
                    docLoc, null, null, null, null
                );
            return dlgRes;
        }

        public static CyStsMsgDisp.CyDialogResult DocNotAvailable(CyStsMsgMgr msgMgr, string extension)
        {
            return M0007(msgMgr, extension);
        }

        //M0008
        public static CyStsMsgDisp.CyDialogResult M0008(CyStsMsgMgr msgMgr)
        {
            string summaryTmpl = "Unrecognized document file extension. Enter a valid document file name.";
            // The accepted extensions are listed only in this description; the method itself
            // checks no file name.
            string descTmpl = @"This application recognizes document files with the following extensions only: "" *.pdf, *.htm, *.html, *.xhtml and *.chm""";

            string summaryFmt = msgMgr.GetLocalizedSummary("edt", "M0008", summaryTmpl);
            string descFmt = msgMgr.GetLocalizedDesc("edt", "M0008", descTmpl);
            string summary = string.Format(summaryFmt);
            CyDocLoc docLoc;
            string cyMsg = msgMgr.CyFormatMsg(out docLoc, "edt", "M0008", CyStsMsgFormat.CYMSG_NO_SRCFILE, summary);
            // Warning level with one OK button, unlike the other no-argument messages, which use
            // info level.
            CyStsMsgDisp.CyDialogResult dlgRes = msgMgr.ShowMsg(
                    "edt", "M0008", cyMsg,
                    summary, descFmt, null,
                    CyStsMsgLevel.CYSTS_EVENTLEVEL_WARNING,
                    CyStsMsgType.CYSTS_EVENTTYPE_UNSPECIFIED,
                    CyStsMsgResult.OK,
                    docLoc, null, null, null, null
                );
            return dlgRes;
        }

        public static CyStsMsgDisp.CyDialogResult InvalidExtn(CyStsMsgMgr msgMgr)
        {
            return M0008(msgMgr);
        }

        //M0009
        internal static CyStsMsgDisp.CyDialogResult M0009(CyStsMsgMgr msgMgr, string souceFile, string destFile, string errMsg)
        {
            // {0} is the source file, {1} the destination and {2} the error. Example: "a.txt",
            // "b.txt" and "in use" give: Unable to copy from file "a.txt" to file "b.txt": (in
            // use).
            string summaryTmpl = "Unable to copy from file \"{0}\" to file \"{1}\": ({2})";
            string descTmpl = @"The application failed to copy a file. Please refer to the detailed error reason to fix the problem and try again.";

            string summaryFmt = msgMgr.GetLocalizedSummary("edt", "M0009", summaryTmpl);
            string descFmt = msgMgr.GetLocalizedDesc("edt", "M0009", descTmpl);
            string summary = string.Format(summaryFmt, souceFile, destFile, errMsg);
            CyDocLoc docLoc;
            string cyMsg = msgMgr.CyFormatMsg(out docLoc, "edt", "M0009", CyStsMsgFormat.CYMSG_NO_SRCFILE, summary);
            CyStsMsgDisp.CyDialogResult dlgRes = msgMgr.ShowMsg(
                    "edt", "M0009", cyMsg,
                    summary, descFmt, null,
                    CyStsMsgLevel.CYSTS_EVENTLEVEL_INFO,
                    CyStsMsgType.CYSTS_EVENTTYPE_UNSPECIFIED,
                    CyStsMsgResult.OK,
                    docLoc, null, null, null, null
                );
            return dlgRes;
        }

        internal static CyStsMsgDisp.CyDialogResult CannotCopyFile(CyStsMsgMgr msgMgr, string souceFile, string destFile, string errMsg)
        {
            return M0009(msgMgr, souceFile, destFile, errMsg);
        }

        //M0010
        public static CyStsMsgDisp.CyDialogResult M0010(CyStsMsgMgr msgMgr)
        {
            string summaryTmpl = "The requested operation causes an out of memory exception. Reduce the size of the document you are trying to load.";
            string descTmpl = @"Your requested operation runs out of memory. This might be caused by the size of the document you are trying to load. Reduce the size of the document and try again.";

            string summaryFmt = msgMgr.GetLocalizedSummary("edt", "M0010", summaryTmpl);
            string descFmt = msgMgr.GetLocalizedDesc("edt", "M0010", descTmpl);
            // No arguments are passed, so the brace rule noted for M0003 applies to any localized
            // text here.
            string summary = string.Format(summaryFmt);
            CyDocLoc docLoc;
            string cyMsg = msgMgr.CyFormatMsg(out docLoc, "edt", "M0010", CyStsMsgFormat.CYMSG_NO_SRCFILE, summary);
            CyStsMsgDisp.CyDialogResult dlgRes = msgMgr.ShowMsg(
                    "edt", "M0010", cyMsg,
                    summary, descFmt, null,
                    CyStsMsgLevel.CYSTS_EVENTLEVEL_INFO,
                    CyStsMsgType.CYSTS_EVENTTYPE_UNSPECIFIED,
                    CyStsMsgResult.OK,
                    docLoc, null, null, null, null
                );
            return dlgRes;
        }

        public static CyStsMsgDisp.CyDialogResult CannotLoadBigFile(CyStsMsgMgr msgMgr)
        {
            return M0010(msgMgr);
        }

        // M0011_deprecated
        public static CyStsMsgDisp.CyDialogResult M0011_deprecated(CyStsMsgMgr msgMgr)
        {
            string summaryTmpl = "An error occurred while attempting to print a document.";
            // The description begins and ends with CR LF and spaces, which are passed through
            // unchanged.
            string descTmpl = "\r\n      PrivoNo Creator detects that \"Print Spooler service\" on your machine is currently not running. You can enable this service from the \"Computer Management\" window. Try to print again once you enable this service.\r\n    ";

            // The lookup, formatting and display all still use the code "M0011" without the
            // suffix, so localized texts keyed by that code apply.
            string summaryFmt = msgMgr.GetLocalizedSummary("edt", "M0011", summaryTmpl);
            string descFmt = msgMgr.GetLocalizedDesc("edt", "M0011", descTmpl);
            string summary = string.Format(summaryFmt);
            CyDocLoc docLoc;
            string cyMsg = msgMgr.CyFormatMsg(out docLoc, "edt", "M0011", CyStsMsgFormat.CYMSG_NO_SRCFILE, summary);
            CyStsMsgDisp.CyDialogResult dlgRes = msgMgr.ShowMsg(
                    "edt", "M0011", cyMsg,
                    summary, descFmt, null,
                    CyStsMsgLevel.CYSTS_EVENTLEVEL_INFO,
                    CyStsMsgType.CYSTS_EVENTTYPE_UNSPECIFIED,
                    CyStsMsgResult.OK,
                    docLoc, null, null, null, null
                );
            return dlgRes;
        }

        /// <summary>
        /// Like the other wrappers it adds nothing; both deprecated methods remain public and
        /// callable.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult PrintSpoolerServiceErr_deprecated(CyStsMsgMgr msgMgr)
        {
            return M0011_deprecated(msgMgr);
        }

        // M0012_deprecated
        public static CyStsMsgDisp.CyDialogResult M0012_deprecated(CyStsMsgMgr msgMgr)
        {
            string summaryTmpl = "An error occurred while attempting to print a document.";
            string descTmpl = "\r\n      PrivoNo Creator detects that there is no printer currently installed on your computer. Try to print again once you have installed a printer on your machine.\r\n    ";

            // As with M0011, the plain code "M0012" is used for lookup and display despite the
            // method's suffix.
            string summaryFmt = msgMgr.GetLocalizedSummary("edt", "M0012", summaryTmpl);
            string descFmt = msgMgr.GetLocalizedDesc("edt", "M0012", descTmpl);
            string summary = string.Format(summaryFmt);
            CyDocLoc docLoc;
            string cyMsg = msgMgr.CyFormatMsg(out docLoc, "edt", "M0012", CyStsMsgFormat.CYMSG_NO_SRCFILE, summary);
            CyStsMsgDisp.CyDialogResult dlgRes = msgMgr.ShowMsg(
                    "edt", "M0012", cyMsg,
                    summary, descFmt, null,
                    CyStsMsgLevel.CYSTS_EVENTLEVEL_INFO,
                    CyStsMsgType.CYSTS_EVENTTYPE_UNSPECIFIED,
                    CyStsMsgResult.OK,
                    docLoc, null, null, null, null
                );
            return dlgRes;
        }

        public static CyStsMsgDisp.CyDialogResult NoPrinterInstalled_deprecated(CyStsMsgMgr msgMgr)
        {
            return M0012_deprecated(msgMgr);
        }

        //M0013
        internal static CyStsMsgDisp.CyDialogResult M0013(CyStsMsgMgr msgMgr, string encoding, string file)
        {
            // {0} is the encoding name and {1} the file.
            string summaryTmpl = "The current file encoding \"{0}\" does not support some characters in \"{1}\". Should PrivoNo Creator save the file using the UTF-8 encoding?";
            string descTmpl = "\r\n      PrivoNo Creator's text editor supports the Unicode character set. Some file encodings, such as US-ASCII, only support a subset of the available characters. Select \"Yes\" to convert the file to the UTF-8 encoding. Select \"No\" to convert the unrecognizable characters to question marks (?) and save the file in the current encoding. Select \"Cancel\" to cancel saving the file.\r\n    ";

            string summaryFmt = msgMgr.GetLocalizedSummary("edt", "M0013", summaryTmpl);
            string descFmt = msgMgr.GetLocalizedDesc("edt", "M0013", descTmpl);
            string summary = string.Format(summaryFmt, encoding, file);
            CyDocLoc docLoc;
            string cyMsg = msgMgr.CyFormatMsg(out docLoc, "edt", "M0013", CyStsMsgFormat.CYMSG_NO_SRCFILE, summary);
            // Three buttons: per the description, Yes saves as UTF-8, No saves in the current
            // encoding with unsupported characters turned into question marks, and Cancel stops
            // the save. Carrying out the choice is up to the caller that reads the result.
            CyStsMsgDisp.CyDialogResult dlgRes = msgMgr.ShowMsg(
                    "edt", "M0013", cyMsg,
                    summary, descFmt, null,
                    CyStsMsgLevel.CYSTS_EVENTLEVEL_INFO,
                    CyStsMsgType.CYSTS_EVENTTYPE_QUESTION,
                    CyStsMsgResult.YES_NO_CANCEL,
                    docLoc, null, null, null, null
                );
            return dlgRes;
        }

        internal static CyStsMsgDisp.CyDialogResult InsufficientCharset(CyStsMsgMgr msgMgr, string encoding, string file)
        {
            return M0013(msgMgr, encoding, file);
        }


        //M0014
        internal static CyStsMsgDisp.CyDialogResult M0014(CyStsMsgMgr msgMgr, String invalidValue)
        {
            // {0} is the rejected text exactly as given, so a value holding braces is still
            // inserted as is, since only the template is parsed.
            string summaryTmpl = "'{0}' is not a valid font size. Enter a valid number.";
            // The range in this description is wording only; this method checks no value.
            string descTmpl = "\r\n\t\t\tAn invalid font size has been entered. It is either not in a legal number format or is outside the valid range. The size should be greater than 0 and less than or equal to 3.402823e38.\r\n\t\t";

            string summaryFmt = msgMgr.GetLocalizedSummary("edt", "M0014", summaryTmpl);
            string descFmt = msgMgr.GetLocalizedDesc("edt", "M0014", descTmpl);
            string summary = string.Format(summaryFmt, invalidValue);
            CyDocLoc docLoc;
            string cyMsg = msgMgr.CyFormatMsg(out docLoc, "edt", "M0014", CyStsMsgFormat.CYMSG_NO_SRCFILE, summary);
            CyStsMsgDisp.CyDialogResult dlgRes = msgMgr.ShowMsg(
                    "edt", "M0014", cyMsg,
                    summary, descFmt, null,
                    CyStsMsgLevel.CYSTS_EVENTLEVEL_INFO,
                    CyStsMsgType.CYSTS_EVENTTYPE_UNSPECIFIED,
                    CyStsMsgResult.OK,
                    docLoc, null, null, null, null
                );
            return dlgRes;
        }

        /// <summary>
        /// The invalid text passes through unchanged as the only placeholder argument.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult InvalidFontSize(CyStsMsgMgr msgMgr, String invalidValue)
        {
            return M0014(msgMgr, invalidValue);
        }

    }
}
