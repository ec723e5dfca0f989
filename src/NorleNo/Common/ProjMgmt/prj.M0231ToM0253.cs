using NorleNo.Common.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NorleNo.Common.ProjMgmt;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// Internal helper and status message class that exercises the PrjMgmt messages source class.
    /// Prog. Class: CyPrjMgmt
    /// </summary>
    public static partial class prj
    {
        /// <summary>
        /// Asks Yes/No before opening a datasheet that is out of date with its design. The
        /// description says "Yes" regenerates then opens, and "No" opens the existing file; acting
        /// on the answer is up to the caller. The "prj"/"M0231" pair is repeated in every call
        /// below and must stay identical across them, or the localized text and the shown message
        /// refer to different entries.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0231(CyStsMsgMgr msgMgr, string prjName)
        {
            #region Original Basic Localized Summary Message
            //	The datasheet for project '{0}' should be regenerated. Would you like to regenerate it now? 
            #endregion // Original Basic Localized Summary Message
            string sumCustOrBasic = "The datasheet for project '{0}' should be regenerated. Would you like to regenerate it now? ";

            #region Main Body Description
            // The requested project datasheet is out of date with respect to its design. If you click \"Yes\"
            //, the requested datasheet will be regenerated and then opened. If you click \"No\", the existing
            // (possibly out of date) datasheet will be opened.
            #endregion // Main Body Description
            string descCustOrBasic =
                "The requested project datasheet is out of date with respect to "+
                "its design. If you click \"Yes\"" +
                ", the requested datasheet will be regenerated and then opened. If you click \"No\", the existing "+
                "(possibly out of date) datasheet will be opened.";

            // The built-in English text is passed alongside the key so the message still has
            // wording to show for this key.
            string s = msgMgr.GetLocalizedSummary("prj", "M0231", sumCustOrBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0231", descCustOrBasic);

            // Only prjName is supplied, so a localized summary may use {0} but not {1} or higher;
            // a higher index throws FormatException. With prjName "Blinky" the built-in text
            // becomes "The datasheet for project 'Blinky' should be regenerated. ..."
            string sum   = string.Format(s, prjName);
            // No args required for M0231 description.
            CyDocLoc docLoc;
            // The formatted message is built from the already-substituted summary, so it carries
            // the project name.
            string msg   = msgMgr.CyFormatMsg(out docLoc, "prj", "M0231", CyStsMsgFormat.MSGID_DESC, sum);
            // The question type with YES_NO buttons is what lets the caller branch on the returned
            // CyDialogResult. Changing to an OK type would leave the caller nothing to branch on.
            return msgMgr.ShowMsg("prj", "M0231", msg, sum, d, null, CyStsMsgLevel.Standard, CyStsMsgType.Question, 
                CyStsMsgResult.YES_NO, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// This descriptive alias only forwards to M0231. Both names are callable, so any change to
        /// the dialog belongs in M0231.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult OldDatasheetRegenerationNeeded(CyStsMsgMgr msgMgr, string prjName)
        {
            return M0231(msgMgr, prjName);
        }
        
        // End ... Additional Localized Summary Message

        internal static CyStsMsgDisp.CyDialogResult M0232(CyStsMsgMgr msgMgr, string prjName)
        {
            #region Original Basic Localized Summary Message
            //	The datasheet for project '{0}' must be regenerated before it can be opened. Would you like to regenerate it now? 
            #endregion // Original Basic Localized Summary Message
            string sumCustOrBasic = "The datasheet for project '{0}' must be regenerated before it can be opened. Would you like to regenerate it now? ";

            #region Main Body Description
            /*
             * The requested project datasheet file cannot be located and must be regenerated. 
             * If you click \"Yes\", the requested datasheet will be regenerated and then opened. 
             * If you click \"No\", the request file open operation will be canceled.
             */
            #endregion // Main Body Description
            string descCustOrBasic =
                "The requested project datasheet file cannot be located and must be regenerated. " +
                "If you click \"Yes\", the requested datasheet will be regenerated and then opened. " +
                "If you click \"No\", the request file open operation will be canceled." ;

            // The lookup uses the same "prj"/"M0232" pair as the formatting and display calls
            // below; keep all four in step.
            string s = msgMgr.GetLocalizedSummary("prj", "M0232", sumCustOrBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0232", descCustOrBasic);

            // Only prjName is passed, so the localized summary can reference {0} only.
            string sum   = string.Format(s, prjName);
            // No args required for M0232 description.
            CyDocLoc docLoc;
            string msg   = msgMgr.CyFormatMsg(out docLoc, "prj", "M0232", CyStsMsgFormat.MSGID_DESC, sum);
            // YES_NO is required here: per the description, "No" cancels the open, so the caller
            // needs the answer.
            return msgMgr.ShowMsg("prj", "M0232", msg, sum, d, null, CyStsMsgLevel.Standard, CyStsMsgType.Question,
                CyStsMsgResult.YES_NO, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// This forwards to M0232 and is the name for a datasheet file that cannot be found, as
        /// opposed to one that is out of date (M0231).
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult MissingDatasheetRegenerationNeeded(CyStsMsgMgr msgMgr, string prjName)
        {
            return M0232(msgMgr, prjName);
        }
        // End ... Additional Localized Summary Message

        public static CyStsMsgDisp.CyDialogResult M0233(CyStsMsgMgr msgMgr, string message)
        {
#region Localized Summary Resource Entry Sample
/*
<Source>
  <Key>M0233</Key>
  <Text>Invalid datasheet generation format override attempted ({0}). Please use one of PDF, TXT or RTF. Default format (PDF) will be employed.</Text>
</Source>
*/
#endregion

#region Localized Description Resource Entry Sample
/*
<Source>
  <Key>M0233</Key>
  <Text>The command line option to override datasheet generation format type was used, but an invalid 
        format type value was specified. Please use one of PDF, TXT or RTF.</Text>
</Source>
*/
#endregion

            #region Basic Localized Summary Message
            //	Invalid datasheet generation format override attempted ({0}). Please use one of PDF, TXT or RTF. Default format (PDF) will be employed.
            #endregion // Basic Localized Summary Message
            string sumBasic =
                "Invalid datasheet generation format override attempted ({0}). " + 
                "Please use one of PDF, TXT or RTF. " +
                "Default format (PDF) will be employed.";

            #region Main Body Description
            #endregion // Main Body Description
            // The description takes no placeholders. It is never passed to string.Format, so
            // braces in it would be shown literally.
            string descBasic =             
                "The command line option to override datasheet generation format type was used, " +
                "but an invalid "+
                "format type value was specified. Please use one of PDF, TXT or RTF.";

            string s = msgMgr.GetLocalizedSummary("prj", "M0233", sumBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0233", descBasic);

            // message is the rejected format value. With "DOC" the summary reads "Invalid
            // datasheet generation format override attempted (DOC). Please use one of PDF, TXT or
            // RTF. ...".
            string sum = string.Format(s, message);
            // No args required for M0233 description.
            CyDocLoc docLoc;
            string msg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0233", CyStsMsgFormat.MSGID_DESC, sum);

            // This is a warning with only OK. The summary tells the user PDF will be used, so the
            // dialog offers no choice and the result carries no decision.
            return msgMgr.ShowMsg("prj", "M0233", msg, sum, d, null,            CyStsMsgLevel.Standard, CyStsMsgType.Warning, 
                CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        
        /// <summary>
        /// This is public like M0233, unlike most members here, so it can be reached from outside
        /// this assembly. Narrowing either one can break outside callers.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult InvalidDatasheetFormat(CyStsMsgMgr msgMgr, string message)
        {
            return M0233(msgMgr, message);
        }

        internal static CyStsMsgDisp.CyDialogResult M0234(CyStsMsgMgr msgMgr, string componentArchiveNameCanonical, string compArchiveFileExtension)
        {
            #region Basic Localized Summary Message
            // The given path '{0}' does not contain a valid component archive file name. 

            // Please select the path to a valid component archive ('{1}'). 
            #endregion // Basic Localized Summary Message
            string sumBasic =
                "\n      The given path '{0}' does not contain a valid component archive file name. "+
                "Please select the path to a valid component archive ('{1}')."+
                "\n    ";

            #region Main Body Description
            // Component archive files have the extension '.cycomp'. Please enter a valid path to an archive file to try again.
            #endregion // Main Body Description
            string descBasic =
                "Component archive files have the extension '.cycomp"+
                "'. Please enter a valid path to an archive file to try again.";

            // The summary fallback begins with a newline and indentation and ends with a newline.
            // These characters are part of the string and appear as-is wherever this text is used.
            string s = msgMgr.GetLocalizedSummary("prj", "M0234", sumBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0234", descBasic);

            // There are two arguments: {0} is the canonical path and {1} the expected extension.
            // For "C:\x\lib.zip" and ".cycomp" it reads "... path 'C:\x\lib.zip' does not contain
            // a valid component archive file name. Please select the path to a valid component
            // archive ('.cycomp')."
            string sum = string.Format(s, componentArchiveNameCanonical, compArchiveFileExtension);
            // Desc/Source: no args required
            CyDocLoc docLoc;
            string msg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0234", CyStsMsgFormat.MSGID_DESC, sum);

            // OK_CANCEL returns the user's choice to the caller; the description invites entering
            // another path.
            return msgMgr.ShowMsg("prj", "M0234", msg, sum, d, null, 
                CyStsMsgLevel.Standard, CyStsMsgType.Warning, CyStsMsgResult.OK_CANCEL, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// This forwards to M0234 with the same argument order: path first, extension second.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult ComponentArchiveNameInvalid(CyStsMsgMgr msgMgr, string componentArchiveNameCanonical, string compArchiveFileExtension)
        {
            return M0234(msgMgr, componentArchiveNameCanonical, compArchiveFileExtension);
        }

        internal static CyStsMsgDisp.CyDialogResult M0235(CyStsMsgMgr msgMgr, string componentArchiveNameCanonical, string errorText)
        {

            #region Basic Localized Summary Message
            //  Failed to import from component archive '{0}': {1}
            #endregion // Basic Localized Summary Message
            string sumBasic =
                "\n      Failed to import from component archive '{0}': {1}" +
                "\n    ";

            #region Main Body Description
            // Import of component archive failed due to the reason specified in the above message. Address the error and try importing again.
            #endregion // Main Body Description
            string descBasic =

  "Import of component archive failed due to the reason specified in the above message. Address the error and try importing again.";

            string s = msgMgr.GetLocalizedSummary("prj", "M0235", sumBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0235", descBasic);

            // {1} receives the failure text verbatim. Braces inside errorText are safe because
            // only the format string is parsed, not the arguments. With "lib.cycomp" and "file is
            // locked" it reads "Failed to import from component archive 'lib.cycomp': file is
            // locked".
            string sum = string.Format(s, componentArchiveNameCanonical, errorText);
            // Desc/Source: no args required
            CyDocLoc docLoc;
            string msg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0235", CyStsMsgFormat.MSGID_DESC, sum);

            // OK_CANCEL is used so the caller can tell whether the user wants to continue.
            return msgMgr.ShowMsg("prj", "M0235", msg, sum, d, null,
                CyStsMsgLevel.Standard, CyStsMsgType.Warning, CyStsMsgResult.OK_CANCEL, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// This forwards to M0235; the argument order is archive then error text.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult ComponentArchiveImportFailed(CyStsMsgMgr msgMgr, string componentArchiveNameCanonical, string errorText)
        {
            return M0235(msgMgr, componentArchiveNameCanonical, errorText);
        }

        internal static CyStsMsgDisp.CyDialogResult M0236(CyStsMsgMgr msgMgr, string componentName, string componentArchiveNameCanonical, string errorText)
        {
            #region Basic Localized Summary Message
            //  Failed to export component '{0}' to archive '{1}': {2}
            #endregion // Basic Localized Summary Message
            string sumBasic =
                "\n      Failed to export component '{0}' to archive '{1}': {2}" +
                "\n    ";

            #region Main Body Description
            // Export to component archive failed due to the reason specified in the above message. Address the error and try exporting again.
            #endregion // Main Body Description
            string descBasic =

  "Export to component archive failed due to the reason specified in the above message. Address the error and try exporting again.";

            string s = msgMgr.GetLocalizedSummary("prj", "M0236", sumBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0236", descBasic);

            // There are three placeholders, in order: component, archive, then error. Reordering
            // the parameters silently swaps names in the message rather than failing.
            string sum = string.Format(s, componentName, componentArchiveNameCanonical, errorText);
            // Desc/Source: no args required
            CyDocLoc docLoc;
            string msg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0236", CyStsMsgFormat.MSGID_DESC, sum);

            // OK_CANCEL, as with import, lets the caller choose whether to continue after a failed
            // export.
            return msgMgr.ShowMsg("prj", "M0236", msg, sum, d, null,
                CyStsMsgLevel.Standard, CyStsMsgType.Warning, CyStsMsgResult.OK_CANCEL, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// This forwards to M0236 with componentName first. It is easy to confuse with the import
        /// variant, which has no component argument.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult ComponentArchiveExportFailed(CyStsMsgMgr msgMgr, string componentName, string componentArchiveNameCanonical, string errorText)
        {
            return M0236(msgMgr, componentName, componentArchiveNameCanonical, errorText);
        }

        /// <summary>
        /// Reports a missing or corrupt datapath executable. It takes no arguments, and the text
        /// names no path.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0237(CyStsMsgMgr msgMgr)
        {
            #region Basic Localized Summary Message
            //  Missing or corrupt executable.
            #endregion // Basic Localized Summary Message
            string sumBasic =
                "\n      Missing or corrupt executable." +
                "\n    ";

            #region Main Body Description
            // The datapath executable is missing or corrupt.
            #endregion // Main Body Description
            string descBasic =

                "The datapath executable is missing or corrupt.";

            string s = msgMgr.GetLocalizedSummary("prj", "M0237", sumBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0237", descBasic);

            // string.Format with no arguments still parses the text as a format string. A
            // localized summary that contains a placeholder such as {0}, or a single unpaired
            // brace, throws FormatException here. Any literal brace added to this message must be
            // doubled.
            string sum = string.Format(s);
            // Desc/Source: no args required
            CyDocLoc docLoc;
            string msg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0237", CyStsMsgFormat.MSGID_DESC, sum);

            return msgMgr.ShowMsg("prj", "M0237", msg, sum, d, null,
                CyStsMsgLevel.Standard, CyStsMsgType.Warning, CyStsMsgResult.OK_CANCEL, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// This forwards to M0237.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult MissingOrCorruptDatapathTool(CyStsMsgMgr msgMgr)
        {
            return M0237(msgMgr);
        }
        #region Localized Summary Resource Entry Sample
#region Basic Localized Summary Message
        //	The project for datasheet generation, '{0}', contains unsaved files. These unsaved changes may require a build. Would you like to save the file(s), attempt a build, and continue with the datasheet generation now?
#endregion // Basic Localized Summary Message
        /*
        <Source>
          <Key>M0238</Key>
          <Text>The project for datasheet generation, '{0}', contains unsaved files. These unsaved changes may require a build. Would you like to save the file(s), attempt a build, and continue with the datasheet generation now?</Text>
        </Source>
        */
        #endregion

        internal static CyStsMsgDisp.CyDialogResult M0238(CyStsMsgMgr msgMgr, string prjName)
        {
            // The same summary text appears in M0241. The two messages differ only in what the
            // description says "No" does: here it cancels generation, there it opens the existing
            // datasheet.
            string sumBasic =
              "The project for datasheet generation, '{0}', contains unsaved files. " +
              "These unsaved changes may require a build. " +
              "Would you like to save the file(s), attempt a build, " +
              "and continue with the datasheet generation now?";

            #region Localized Description Resource Entry Sample
            /*
            <Source>
              <Key>M0238</Key>
              <Text>The project contains unsaved changes, potentially making the current build results out-of-date if they were to be used to
        generate a project datasheet. If you click "Yes", the project build process will begin. After a successful build, the datasheet
        generation operation will begin. If you click "No", the datasheet generation operation will be canceled.</Text>
            </Source>
            */
            #endregion

            #region Main Body Description
            #endregion // Main Body Description
            string descBasic =
              "The project contains unsaved changes, potentially making the current build results out-of-date if they were to be used to "+
        "generate a project datasheet. If you click \"Yes\", the project build process will begin. After a successful build, the datasheet "+
        "generation operation will begin. If you click \"No\", the datasheet generation operation will be canceled.";

            string s = msgMgr.GetLocalizedSummary("prj", "M0238", sumBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0238", descBasic);

            // Only prjName is supplied; a localized summary may use {0} only.
            string sum = string.Format(s, prjName);
            // No args required for M0238 description.
            CyDocLoc docLoc;
            string msg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0238", CyStsMsgFormat.MSGID_DESC, sum);
            // YES_NO is used because, per the description, "Yes" starts a build followed by
            // generation, and "No" cancels generation.
            return msgMgr.ShowMsg("prj", "M0238", msg, sum, d, null, CyStsMsgLevel.Standard, CyStsMsgType.Question,
                CyStsMsgResult.YES_NO, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// This forwards to M0238, the variant whose "No" cancels.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult UnsavedFilesBeforeDatasheetGeneration(CyStsMsgMgr msgMgr, string prjName)
        {
            return M0238(msgMgr, prjName);
        }

        #region Localized Summary Resource Entry Sample
#region Basic Localized Summary Message
        //	The current datasheet generation operation failed because of a failure in the associated build operation.
#endregion // Basic Localized Summary Message
        /*
        <Source>
          <Key>M0239</Key>
          <Text>The current datasheet generation operation failed because of a failure in the associated build operation.</Text>
        </Source>
        */
        #endregion

        internal static CyStsMsgDisp.CyDialogResult M0239(CyStsMsgMgr msgMgr)
        {
            // This is the failure report after a build started for datasheet generation did not
            // succeed. It takes no arguments.
            string sumBasic =
              "The current datasheet generation operation failed because of " +
              "a failure in the associated build operation.";

            #region Localized Description Resource Entry Sample
            /*
            <Source>
              <Key>M0239</Key>
              <Text>
           Fix the issue with the build and rebuild the project. Then use the Generate Project Datasheet operation again.
        </Text>
            </Source>
            */
            #endregion

            #region Main Body Description
            #endregion // Main Body Description
            string descBasic =
              "\r\n      Fix the issue with the build and rebuild the project. Then use the Generate Project Datasheet operation again." +
        "\r\n    ";

            string s = msgMgr.GetLocalizedSummary("prj", "M0239", sumBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0239", descBasic);

            // This has no format arguments, as in M0237. A localized summary for M0239 must not
            // contain placeholders or single braces, or this call throws FormatException.
            string sum = string.Format(s);
            // No args required for M0239 description.
            CyDocLoc docLoc;
            string msg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0239", CyStsMsgFormat.MSGID_DESC, sum);
            // Only OK is offered; the result carries no decision.
            return msgMgr.ShowMsg("prj", "M0239", msg, sum, d, null, CyStsMsgLevel.Standard, CyStsMsgType.Warning,
                CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// This forwards to M0239.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult GenerateDatasheetFailureWithBuild(CyStsMsgMgr msgMgr)
        {
            return M0239(msgMgr);
        }

        #region Localized Summary Resource Entry Sample
        #region Basic Localized Summary Message
        //	A rebuild is required before datasheet generation for project '{0}'. Would you like to rebuild and continue with the generation now?
        #endregion // Basic Localized Summary Message
        /*
        <Source>
          <Key>M0240</Key>
          <Text>A rebuild is required before datasheet generation for project '{0}'. Would you like to rebuild and continue with the generation now?</Text>
        </Source>
        */
        #endregion

        internal static CyStsMsgDisp.CyDialogResult M0240(CyStsMsgMgr msgMgr, string prjName)
        {
            // The trailing space inside the string is part of the fallback summary as shown.
            string sumBasic =
              "A rebuild is required before datasheet generation for project '{0}'. " +
              "Would you like to rebuild and continue with the generation now? ";

            #region Localized Description Resource Entry Sample
            /*
            <Source>
              <Key>M0240</Key>
              <Text>A rebuild is required prior to generating the project datasheet. If you click "Yes", the project
        rebuild process will begin. After a successful rebuild, datasheet generation will begin. If you click "No",
        the existing datasheet will be opened, though it may not be in sync with the project.</Text>
            </Source>
            */
            #endregion

            #region Main Body Description
            #endregion // Main Body Description
            string descBasic =
              "A rebuild is required prior to generating the project datasheet. If you click \"Yes\", the project " +
              "rebuild process will begin. After a successful rebuild, datasheet generation will begin. If you click \"No\", "+
              "the existing datasheet will be opened, though it may not be in sync with the project.";

            string s = msgMgr.GetLocalizedSummary("prj", "M0240", sumBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0240", descBasic);

            string sum = string.Format(s, prjName);
            // No args required for M0240 description.
            CyDocLoc docLoc;
            string msg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0240", CyStsMsgFormat.MSGID_DESC, sum);
            // In the description, "No" still opens the existing datasheet, which may not match the
            // project. The caller must handle "No" by opening, not by cancelling.
            return msgMgr.ShowMsg("prj", "M0240", msg, sum, d, null, CyStsMsgLevel.Standard, CyStsMsgType.Question,
                CyStsMsgResult.YES_NO, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// This forwards to M0240; the name ties it to the workspace-explorer path.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult RebuildNeededBeforeDatasheetGenFromWkspcExplorer(CyStsMsgMgr msgMgr, string prjName)
        {
            return M0240(msgMgr, prjName);
        }

        #region Localized Summary Resource Entry Sample
        #region Basic Localized Summary Message
        //	The project for datasheet generation, '{0}', contains unsaved files. These unsaved changes may require a build. Would you like to save the file(s), attempt a build, and continue with the datasheet generation now?
        #endregion // Basic Localized Summary Message
        /*
        <Source>
          <Key>M0241</Key>
          <Text>The project for datasheet generation, '{0}', contains unsaved files. These unsaved changes may require a build. Would you like to save the file(s), attempt a build, and continue with the datasheet generation now?</Text>
        </Source>
        */
        #endregion

        internal static CyStsMsgDisp.CyDialogResult M0241(CyStsMsgMgr msgMgr, string prjName)
        {
            // The text matches M0238's summary word for word. Only the key "M0241" and the
            // description's "No" behaviour (open the existing datasheet) tell them apart, so the
            // key must not be changed to M0238.
            string sumBasic =
              "The project for datasheet generation, '{0}', contains unsaved files. " +
              "These unsaved changes may require a build. " +
              "Would you like to save the file(s), attempt a build, " +
              "and continue with the datasheet generation now?";

            #region Localized Description Resource Entry Sample
            /*
            <Source>
              <Key>M0241</Key>
              <Text>The project contains unsaved changes, potentially making the current build results out-of-date if they were to be used to
        generate a project datasheet. If you click "Yes", the project build process will begin. After a successful build, the datasheet
        generation operation will begin. If you click "No", the existing datasheet will be opened, though it may not be in sync with the project.</Text>
            </Source>
            */
            #endregion

            #region Main Body Description
            #endregion // Main Body Description
            string descBasic =
              "The project contains unsaved changes, potentially making the current build results out-of-date if they were to be used to " +
        "generate a project datasheet. If you click \"Yes\", the project build process will begin. After a successful build, the datasheet " +
        "generation operation will begin. If you click \"No\", the existing datasheet will be opened, though it may not be in sync with the project.";

            string s = msgMgr.GetLocalizedSummary("prj", "M0241", sumBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0241", descBasic);

            string sum = string.Format(s, prjName);
            // No args required for M0241 description.
            CyDocLoc docLoc;
            string msg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0241", CyStsMsgFormat.MSGID_DESC, sum);
            // "Yes" means save, build and generate; "No" means open the possibly stale datasheet.
            // Both outcomes are acted on by the caller.
            return msgMgr.ShowMsg("prj", "M0241", msg, sum, d, null, CyStsMsgLevel.Standard, CyStsMsgType.Question,
                CyStsMsgResult.YES_NO, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// This forwards to M0241, the explorer variant whose "No" opens rather than cancels.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult UnsavedFilesBeforeDatasheetGenerationFromWkspcExplorer(CyStsMsgMgr msgMgr, string prjName)
        {
            return M0241(msgMgr, prjName);
        }

        internal static CyStsMsgDisp.CyDialogResult M0242(CyStsMsgMgr msgMgr,
            string componentName, string componentArchiveNameCanonical)
        {
            #region Localized Summary Resource Entry Sample
            /*
            <Source>
              <Key>M0242</Key>
              <Text>
                Component '{0}' already exists in the archive '{1}'. Would you like to overwrite the existing version?
              </Text>
            </Source>
            */
            #endregion

            #region Basic Localized Summary Message
            // {0} - component instance name being exported
            // {1} = destination component archive name.
            #endregion // Basic Localized Summary Message
            string sumBasic =
                "\n      Component '{0}' already exists in the archive '{1}'." +
                " Would you like to overwrite the existing version?"+
                "\n    ";

            #region Main Body Description
            #endregion // Main Body Description
            // This description uses single quotes around Yes and No, unlike the escaped double
            // quotes in the other messages. That is visible text, not syntax.
            string descBasic = 
                "Component archive already contains the component selected to be exported. " +
                "Click 'Yes' to overwrite the existing version in the archive " +
                "or click 'No' to cancel the export operation.";

            string s = msgMgr.GetLocalizedSummary("prj", "M0242", sumBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0242", descBasic);

            // {0} is the component being exported and {1} the destination archive. For "PWM" and
            // "lib.cycomp" it reads "Component 'PWM' already exists in the archive 'lib.cycomp'.
            // Would you like to overwrite the existing version?"
            string sum = string.Format(s, componentName, componentArchiveNameCanonical);
            // Desc/Source: no args required
            CyDocLoc docLoc;
            string msg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0242", CyStsMsgFormat.MSGID_DESC, sum);

            // Confirm with YES_NO: "No" cancels the export, so overwriting should follow only a
            // "Yes" result.
            return msgMgr.ShowMsg("prj", "M0242", msg, sum, d, null,
                CyStsMsgLevel.Standard, CyStsMsgType.Confirm, CyStsMsgResult.YES_NO, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// This forwards to M0242 with the same two-argument order.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult ComponentArchiveOverwriteComponent(CyStsMsgMgr msgMgr,
            string componentName, string componentArchiveNameCanonical)
        {
            return M0242(msgMgr, componentName, componentArchiveNameCanonical);
        }

        internal static CyStsMsgDisp.CyDialogResult M0243(CyStsMsgMgr msgMgr)
        {
            #region Localized Summary Resource Entry Sample
            /*
            <Source>
              <Key>M0243</Key>
              <Text>The selected datasheet cannot be opened due to a build operation in progress.</Text>
            </Source>
            */
            #endregion

            #region Basic Localized Summary Message
            #endregion // Basic Localized Summary Message
            string sumBasic =
                "The selected datasheet cannot be opened due to a pending build operation.";

            #region Main Body Description
            #endregion // Main Body Description
            // The region inside the expression is only a preprocessor and comment block, so the
            // assignment is just the two concatenated literals that follow. The string starts with
            // CR LF and indentation that are part of the text.
            string descBasic =
                #region Localized Description Resource Entry Sample
                /*
                <Source>
                  <Key>M0243</Key>
                  <Text>
              Please wait until the current build operation completes, and then try opening the datasheet again.
            </Text>
                </Source>
                */
                #endregion
              "\r\n      Please wait until the current build operation completes, and then try opening the datasheet again." +
              "\r\n    ";

            string s = msgMgr.GetLocalizedSummary("prj", "M0243", sumBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0243", descBasic);

            // This has no format arguments. Any "{n}" placeholder or stray brace in the localized
            // M0243 summary makes this throw FormatException, not display.
            string sum = string.Format(s);
            // No args required for M0243 description.
            CyDocLoc docLoc;
            string msg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0243", CyStsMsgFormat.MSGID_DESC, sum);
            // This is a warning with OK only. The user is told to wait for the build; nothing is
            // retried here.
            return msgMgr.ShowMsg("prj", "M0243", msg, sum, d, null, CyStsMsgLevel.Standard, CyStsMsgType.Warning,
                CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// This forwards to M0243, which covers a build in progress. M0244 covers a datasheet
        /// operation in progress.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult OpenDatasheetWhenBuildUnderway(CyStsMsgMgr msgMgr)
        {
            return M0243(msgMgr);
        }

        internal static CyStsMsgDisp.CyDialogResult M0244(CyStsMsgMgr msgMgr)
        {
            #region Localized Summary Resource Entry Sample
            /*
            <Source>
              <Key>M0244</Key>
              <Text>The selected datasheet cannot be opened due to a datasheet operation in progress.</Text>
            </Source>
            */
            #endregion

            #region Basic Localized Summary Message
            #endregion // Basic Localized Summary Message
            string sumBasic =
                "The selected datasheet cannot be opened due to a pending project datasheet operation.";

            #region Main Body Description
            #endregion // Main Body Description
            // As in M0243, the region is skipped and the value is the two literals, including the
            // leading CR LF and padding.
            string descBasic =
                #region Localized Description Resource Entry Sample
                /*
                <Source>
                  <Key>M0244</Key>
                  <Text>
              Please wait until the current project datasheet generation operation completes, and then try opening the datasheet again.
            </Text>
                </Source>
                */
                #endregion
              "\r\n      Please wait until the current project datasheet generation operation completes, and then try opening the datasheet again." +
              "\r\n    ";

            string s = msgMgr.GetLocalizedSummary("prj", "M0244", sumBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0244", descBasic);

            // This has no format arguments. The localized M0244 summary must be free of
            // placeholders and unpaired braces, or string.Format throws.
            string sum = string.Format(s);
            // No args required for M0244 description.
            CyDocLoc docLoc;
            string msg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0244", CyStsMsgFormat.MSGID_DESC, sum);
            return msgMgr.ShowMsg("prj", "M0244", msg, sum, d, null, CyStsMsgLevel.Standard, CyStsMsgType.Warning,
                CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// This forwards to M0244.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult OpenDatasheetWhenGenerationUnderway(CyStsMsgMgr msgMgr)
        {
            return M0244(msgMgr);
        }
        // Build error

        internal static CyStsMsg M0245(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string fileName)
        {
            // Notices take their manager from the set rather than as a parameter, so the message
            // is recorded against that set.
            CyStsMsgMgr msgMgr = set.MsgMgr;
            #region M0245 Summary Message
#region Basic Localized Summary Message
            //	Unable to find the file on disk: "{0}".
#endregion // Basic Localized Summary Message
            string sumBasic =
                "Unable to find the file on disk: \"{0}\".";
#endregion
            #region M0245 Description Message
            #region Main Body Description
#endregion // Main Body Description
            // The description says the build was aborted. This method only reports that; it does
            // not stop anything.
            string descBasic =
                "The build was aborted because the given file does not exist on disk. The file "+
                "will not be available to the build process, nor can it be edited through this " +
                "application. Remove it from the project or create a new file in its place and " +
                "build the project again.";
            #endregion // M0245 Description Message

            string s = msgMgr.GetLocalizedSummary("prj", "M0245", sumBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0245", descBasic);

            // fileName fills {0} inside escaped double quotes. For "main.c" it reads: Unable to
            // find the file on disk: "main.c".
            string sum = string.Format(s, fileName);
            // Desc/Source: no args required
            CyDocLoc docLoc;
            // The formatted string is not kept for notices; ShowNotice below takes the summary and
            // description directly.
            msgMgr.CyFormatMsg(out docLoc, "prj", "M0245", CyStsMsgFormat.MSGID_DESC, sum);

            // Notices return a CyStsMsg added to the set, not a dialog result. locs and agent tie
            // the entry to its source, and projectID may be null.
            return msgMgr.ShowNotice(set, projectID, "prj", "M0245",
                sum, d, locs, agent, CyStsMsgLevel.Standard, CyStsMsgType.Warning);
        }
        /// <summary>
        /// This forwards to M0245 with identical parameters and order.
        /// </summary>
        internal static CyStsMsg BuildFileNotFound(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string fileName)
        {
            return M0245(set, projectID, agent, locs, fileName);
        }

        // File copy error

        internal static CyStsMsg M0247(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string source, string destination, string message)
        {
            CyStsMsgMgr msgMgr = set.MsgMgr;
            #region M0247 Summary Message
            #region Basic Localized Summary Message
            // Unable to copy file "{0}" to "{1}": ({2}).
            #endregion // Basic Localized Summary Message
            string sumBasic =
                "Unable to copy file \"{0}\" to \"{1}\": ({2}).";
            #endregion

            #region M0247 Description Message
            #region Main Body Description
            #endregion // Main Body Description
            string descBasic =
                "The application encountered an error when copying a file and did not complete the requested action.";
            #endregion // M0247 Description Message

            string s = msgMgr.GetLocalizedSummary("prj", "M0247", sumBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0247", descBasic);

            // There are three placeholders: source, destination, then the error in parentheses.
            // For "a.hex", "out\a.hex" and "Access denied" it reads: Unable to copy file "a.hex"
            // to "out\a.hex": (Access denied).
            string sum = string.Format(s, source, destination, message);
            // Desc/Source: no args required
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "prj", "M0247", CyStsMsgFormat.MSGID_DESC, sum);

            // This is a warning notice recorded in the set; there are no buttons and no answer.
            return msgMgr.ShowNotice(set, projectID, "prj", "M0247",
                sum, d, locs, agent, CyStsMsgLevel.Standard, CyStsMsgType.Warning);
        }

        /// <summary>
        /// This forwards to M0247; source precedes destination in both.
        /// </summary>
        internal static CyStsMsg FileCopyFailed(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string source, string destination, string message)
        {
            return M0247(set, projectID, agent, locs, source, destination, message);
        }
        /// <summary>
        /// Asks the user whether the unsaved documents of the design should be saved so that
        /// the given operation can continue.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0248(CyStsMsgMgr msgMgr, string operation)
        {
            #region Localized Summary Resource Entry Message Sample
            // <Source>
            //    <Key>M0248</Key>
            //    <Text>The {0} operation cannot complete while there are unsaved documents in the design. Would you like to save these documents to continue?</Text>
            // </Source>
            #endregion

            #region Basic Localized Summary
            // The {0} operation cannot complete while there are unsaved documents in the design. Would you like to save these documents to continue?
            #endregion
            string sumBasic =
                "The {0} operation cannot complete while there are unsaved documents in the design. Would you like to save these documents to continue?";
            
            #region Main Body Message Description
            #endregion // Main Body Message Description
            string descBasic =
                "Some operations cannot be performed on unsaved documents.  All modified project related files must be saved before proceeding with the requested operation.";

            string s = msgMgr.GetLocalizedSummary("prj", "M0248", sumBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0248", descBasic);

            // operation is inserted as a bare word, with no quotes around {0}. "Build" gives "The
            // Build operation cannot complete while there are unsaved documents ...".
            string sum = string.Format(s, operation);

            CyDocLoc docLoc;
            string msg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0248", CyStsMsgFormat.MSGID_DESC, sum);
            // Confirm with YES_NO: saving and continuing should happen only on "Yes".
            return msgMgr.ShowMsg("prj", "M0248", msg, sum, d, null,
                CyStsMsgLevel.Standard, CyStsMsgType.Confirm,
                CyStsMsgResult.YES_NO, docLoc, null, null, null, null, null);
        }

        /// <summary>
        /// Asks the user whether the unsaved documents of the design should be saved so that
        /// the given operation can continue.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult UnsavedDocsFound(CyStsMsgMgr msgMgr, string operation)
        {
            // This is public like M0248 and just forwards, so both names are part of the reachable
            // surface.
            return M0248(msgMgr, operation);
        }

        internal static CyStsMsgDisp.CyDialogResult M0249(CyStsMsgMgr msgMgr)
        {
            #region Basic Localized Summary
            // You are exporting a component that uses components not provided by Velmora Devices. Do you wish to export the third party components as well as the selected component?
            #endregion
            string sumBasic =
              "You are exporting a component that uses components not provided by"+ 
              " Velmora Devices. Do you wish to export the third party components as well"+
              " as the selected component?";

            #region Main Body Message Description
            #endregion // Main Body Message Description

            // When exporting a component, if that component uses third party components and
            // those components are not exported, then the exported component may not
            // work for another user who import the component.

            string descBasic =
              "When exporting a component, if that component uses third party components and"+
                        " those components are not exported, then the exported component may not"+
                        " work for another user who imports the component.";

            string s = msgMgr.GetLocalizedSummary("prj", "M0249", sumBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0249", descBasic);

            // This has no format arguments. The localized M0249 summary must not add placeholders,
            // since nothing is supplied to fill them and string.Format would throw.
            string sum = string.Format(s);
            // No args required for M0249 description.
            CyDocLoc docLoc;
            string msg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0249", CyStsMsgFormat.MSGID_DESC, sum);
            // Confirm with YES_NO: the answer decides whether the third-party components are
            // exported along with the selected one.
            return msgMgr.ShowMsg("prj", "M0249", msg, sum, d, null, CyStsMsgLevel.Standard, CyStsMsgType.Confirm,
                CyStsMsgResult.YES_NO, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// This forwards to M0249.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult ExportThirdPartyComps(CyStsMsgMgr msgMgr)
        {
            return M0249(msgMgr);
        }

        // Error committing static library for a toolchain
        internal static CyStsMsg M0251(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string component, string toolchain)
        {
            // Unlike the other methods, the fallback texts here are const, since they are never
            // reassigned.
            const string sumBasic =
                "Component {0} does not have a static library for the '{1}' toolchain.";
            const string descBasic =
                "Without this library, the firmware in the component cannot build for the selected toolchain. " +
                "If this is a Velmora-supplied component, please contact technical support. Otherwise, contact the component author to see if the component-toolchain combination is supported.";
            var msgMgr = set.MsgMgr;
            var s = msgMgr.GetLocalizedSummary("prj", "M0251", sumBasic);
            var d = msgMgr.GetLocalizedDesc("prj", "M0251", descBasic);
            // {0} is the component and {1} the toolchain, the latter in single quotes. For "UART"
            // and "GCC" it reads "Component UART does not have a static library for the 'GCC'
            // toolchain."
            var sum = string.Format(s, component, toolchain);
            CyDocLoc docLoc;
            // Desc/Source: no args required
            msgMgr.CyFormatMsg(out docLoc, "prj", "M0251", CyStsMsgFormat.MSGID_DESC, sum);
            // This is recorded as a warning notice in the set, so no user answer is returned.
            return msgMgr.ShowNotice(set, projectID, "prj", "M0251", sum, d, locs, agent, CyStsMsgLevel.Standard, CyStsMsgType.Warning);
        }
        /// <summary>
        /// This forwards to M0251, keeping component before toolchain.
        /// </summary>
        internal static CyStsMsg InvalidStaticLibraryInComponentWarning(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string component, string toolchain)
        {
            return M0251(set, projectID, agent, locs, component, toolchain);
        }
        internal static CyStsMsgDisp.CyDialogResult M0252(CyStsMsgMgr msgMgr, string compName, string errMsg)
        {
            #region Main
            // You provided a component item name in the Item Name field that is invalid. Enter a valid component name before continuing. Item Name: "{0}". Problem: ({1}).
            // The Component name provided is invalid. Either it contains an illegal character, has no values or is a Velmora reserved name. Enter a new name in the Item Name field.
            #endregion

            string sumBasic =
                "You provided a component item name in the Item Name field that is invalid. "+
                "Enter a valid component name before continuing. "+
                "Item Name: \"{0}\". Problem: ({1}).";

            #region Main Body Description
            #endregion // Main Body Description
            // The region is skipped, so the value is the two literals with their leading CR LF and
            // padding.
            string descBasic =
              #region Localized Description Resource Entry Sample
              /*
              <Source>
                <Key>M0252</Key>
                <Text>
            The Component name provided is invalid. Either it contains an illegal character, has no values or is a Velmora reserved name. Enter a new name in the Item Name field.
          </Text>
              </Source>
              */
              #endregion
              "\r\n      The Component name provided is invalid. Either it contains an illegal character, has no values or is a Velmora reserved name. Enter a new name in the Item Name field." +
              "\r\n    ";

            string s = msgMgr.GetLocalizedSummary("prj", "M0252", sumBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0252", descBasic);

            // {0} is the rejected name and {1} the problem text from the caller. For "1abc" and
            // "starts with a digit" it reads ... Item Name: "1abc". Problem: (starts with a
            // digit).
            string sum = string.Format(s, compName, errMsg);
            // No args required for M0252 description.
            CyDocLoc docLoc;
            string msg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0252", CyStsMsgFormat.MSGID_DESC, sum);
            return msgMgr.ShowMsg("prj", "M0252", msg, sum, d, null, 
                CyStsMsgLevel.Standard, 
                CyStsMsgType.Warning,
                CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// This forwards to M0252.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult InvalidComponentItemName(CyStsMsgMgr msgMgr, string compName, string errMsg)
        {
            return M0252(msgMgr, compName, errMsg);
        }

        /// <summary>
        /// Reports an invalid path to an existing item. Unlike the others, it has no forwarding
        /// alias, so callers use M0253 directly.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0253(CyStsMsgMgr msgMgr, string compName, string errMsg)
        {
            #region Main
            // You provided a path to an existing file that is invalid. Enter a path before continuing. Path: "{0}". Problem: ({1}).
            // The path provided for the existing item is invalid. Either the path field has no value in it at all, or the path you provided does not exist. Enter a valid path to an existing item. You may wish to use the browser provided by pressing the '...' button.
            #endregion

            string sumBasic =
                "You provided a path to an existing file that is invalid. "+
                "Enter a path before continuing. "+
                "Path: \"{0}\". Problem: ({1}).";

            #region Main Body Description
            #endregion // Main Body Description
            // As in M0252, only the literals after the region form the value.
            string descBasic =
              #region Localized Description Resource Entry Sample
              /*
              <Source>
                <Key>M0253</Key>
                <Text>
            The path provided for the existing item is invalid. Either the path field has no value in it at all, or the path you provided does not exist. Enter a valid path to an existing item. You may wish to use the browser provided by pressing the '...' button.
          </Text>
              </Source>
              */
              #endregion
              "\r\n      The path provided for the existing item is invalid. Either the path field has no value in it at all, or the path you provided does not exist. Enter a valid path to an existing item. You may wish to use the browser provided by pressing the '...' button." +
              "\r\n    ";

            string s = msgMgr.GetLocalizedSummary("prj", "M0253", sumBasic);
            string d = msgMgr.GetLocalizedDesc("prj", "M0253", descBasic);

            // Despite its name, compName fills the Path placeholder {0}, and errMsg fills the
            // Problem placeholder {1}.
            string sum = string.Format(s, compName, errMsg);
            // No args required for M0253 description.
            CyDocLoc docLoc;
            string msg = msgMgr.CyFormatMsg(out docLoc, "prj", "M0253", CyStsMsgFormat.MSGID_DESC, sum);
            return msgMgr.ShowMsg("prj", "M0253", msg, sum, d, null, 
                CyStsMsgLevel.Standard, 
                CyStsMsgType.Warning,
                CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }

    }
}
