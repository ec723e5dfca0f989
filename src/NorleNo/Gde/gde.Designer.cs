using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Gde
{
    /// <summary>
    /// The messages of the design editors: each shows one message through a message manager and
    /// gives back the button the user chose.
    /// </summary>
    public static class gde
    {
        public static CyStsMsgDisp.CyDialogResult M0001(CyStsMsgMgr msgMgr)
        {
            const string M0001_MSG_SUMMARY_FORMAT = @"A closed shape cannot be made from the selection.";
            const string M0001_MSG_DESC_RAW = @"Select two or more lines or arcs that meet end to end, then try again.";
            string M0001_RAW = msgMgr.GetLocalizedSummary("gde", "M0001", M0001_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0001", M0001_MSG_DESC_RAW);
            string msgSumFormatted = M0001_RAW;
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0001", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0001",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Warning,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// A closed shape cannot be made from the selection.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult CannotCreateClosedShape(CyStsMsgMgr msgMgr)
        {
            return M0001(msgMgr);
        }

        public static CyStsMsgDisp.CyDialogResult M0002(CyStsMsgMgr msgMgr)
        {
            const string M0002_MSG_SUMMARY_FORMAT = @"Built-in parameters and category rows cannot be deleted.";
            const string M0002_MSG_DESC_RAW = @"Only parameters that were added to the symbol can be deleted.";
            string M0002_RAW = msgMgr.GetLocalizedSummary("gde", "M0002", M0002_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0002", M0002_MSG_DESC_RAW);
            string msgSumFormatted = M0002_RAW;
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0002", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0002",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Warning,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// Built-in parameters and category rows cannot be deleted.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult CannotDeleteBuiltinParamOrCatRow(CyStsMsgMgr msgMgr)
        {
            return M0002(msgMgr);
        }

        public static CyStsMsgDisp.CyDialogResult M0003(CyStsMsgMgr msgMgr, string reason)
        {
            const string M0003_MSG_SUMMARY_FORMAT = @"The picture cannot be inserted: {0}";
            const string M0003_MSG_DESC_RAW = @"Choose a picture file in a format that can be read (for example BMP, PNG, JPEG or GIF).";
            string M0003_RAW = msgMgr.GetLocalizedSummary("gde", "M0003", M0003_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0003", M0003_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0003_RAW, reason);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0003", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0003",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Warning,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// The picture cannot be inserted: {0}
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult CannotInsertPicture(CyStsMsgMgr msgMgr, string reason)
        {
            return M0003(msgMgr, reason);
        }

        public static CyStsMsgDisp.CyDialogResult M0004(CyStsMsgMgr msgMgr)
        {
            const string M0004_MSG_SUMMARY_FORMAT = @"No program was found to open the datasheet.";
            const string M0004_MSG_DESC_RAW = @"Install a PDF reader and try again.";
            string M0004_RAW = msgMgr.GetLocalizedSummary("gde", "M0004", M0004_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0004", M0004_MSG_DESC_RAW);
            string msgSumFormatted = M0004_RAW;
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0004", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0004",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Warning,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// No program was found to open the datasheet.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult CannotLaunchPDFReader(CyStsMsgMgr msgMgr)
        {
            return M0004(msgMgr);
        }

        public static CyStsMsgDisp.CyDialogResult M0005(CyStsMsgMgr msgMgr, string docName, string reason)
        {
            const string M0005_MSG_SUMMARY_FORMAT = @"The document ""{0}"" cannot be loaded: {1}";
            const string M0005_MSG_DESC_RAW = @"The file may be damaged or written by a newer version. The previous contents are kept.";
            string M0005_RAW = msgMgr.GetLocalizedSummary("gde", "M0005", M0005_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0005", M0005_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0005_RAW, docName, reason);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0005", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0005",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Error,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// The document "{0}" cannot be loaded: {1}
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult CannotLoadDocument(CyStsMsgMgr msgMgr, string docName, string reason)
        {
            return M0005(msgMgr, docName, reason);
        }

        public static CyStsMsgDisp.CyDialogResult M0006(CyStsMsgMgr msgMgr, string compName)
        {
            const string M0006_MSG_SUMMARY_FORMAT = @"Placing ""{0}"" makes this schematic the top design of the project. Continue?";
            const string M0006_MSG_DESC_RAW = @"Choose OK to place the component, or Cancel to leave the schematic as it is.";
            string M0006_RAW = msgMgr.GetLocalizedSummary("gde", "M0006", M0006_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0006", M0006_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0006_RAW, compName);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0006", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0006",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Question,CyStsMsgResult.OK_CANCEL,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// Placing "{0}" makes this schematic the top design of the project. Continue?
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult ConfirmComponentDrop(CyStsMsgMgr msgMgr, string compName)
        {
            return M0006(msgMgr, compName);
        }

        public static CyStsMsgDisp.CyDialogResult M0007(CyStsMsgMgr msgMgr, string what)
        {
            const string M0007_MSG_SUMMARY_FORMAT = @"{0}. Delete the selected rows?";
            const string M0007_MSG_DESC_RAW = @"Deleted rows cannot be brought back except with Undo.";
            string M0007_RAW = msgMgr.GetLocalizedSummary("gde", "M0007", M0007_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0007", M0007_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0007_RAW, what);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0007", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0007",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Question,CyStsMsgResult.OK_CANCEL,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// {0}. Delete the selected rows?
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult ConfirmDeleteRow(CyStsMsgMgr msgMgr, string what)
        {
            return M0007(msgMgr, what);
        }

        public static CyStsMsgDisp.CyDialogResult M0008(CyStsMsgMgr msgMgr)
        {
            const string M0008_MSG_SUMMARY_FORMAT = @"No datasheet is available for this component.";
            const string M0008_MSG_DESC_RAW = @"The component was installed without a datasheet.";
            string M0008_RAW = msgMgr.GetLocalizedSummary("gde", "M0008", M0008_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0008", M0008_MSG_DESC_RAW);
            string msgSumFormatted = M0008_RAW;
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0008", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0008",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Info,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// No datasheet is available for this component.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult DocNotAvailable(CyStsMsgMgr msgMgr)
        {
            return M0008(msgMgr);
        }

        public static CyStsMsgDisp.CyDialogResult M0009(CyStsMsgMgr msgMgr)
        {
            const string M0009_MSG_SUMMARY_FORMAT = @"The symbol was generated. Save it now?";
            const string M0009_MSG_DESC_RAW = @"Choose Yes to save the new symbol, or No to leave it unsaved.";
            string M0009_RAW = msgMgr.GetLocalizedSummary("gde", "M0009", M0009_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0009", M0009_MSG_DESC_RAW);
            string msgSumFormatted = M0009_RAW;
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0009", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0009",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Question,CyStsMsgResult.YES_NO,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// The symbol was generated. Save it now?
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult GenerateSymbolSaveDialog(CyStsMsgMgr msgMgr)
        {
            return M0009(msgMgr);
        }

        public static CyStsMsgDisp.CyDialogResult M0010(CyStsMsgMgr msgMgr, string hierarchy, string symbolName)
        {
            const string M0010_MSG_SUMMARY_FORMAT = @"The catalog placement ""{0}"" of symbol ""{1}"" is not correct.";
            const string M0010_MSG_DESC_RAW = @"A catalog placement names a tab and at least one folder, separated by ""/"".";
            string M0010_RAW = msgMgr.GetLocalizedSummary("gde", "M0010", M0010_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0010", M0010_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0010_RAW, hierarchy, symbolName);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0010", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0010",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Warning,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// The catalog placement "{0}" of symbol "{1}" is not correct.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult IncorrectSymbolHierarchy(CyStsMsgMgr msgMgr, string hierarchy, string symbolName)
        {
            return M0010(msgMgr, hierarchy, symbolName);
        }

        public static CyStsMsgDisp.CyDialogResult M0011(CyStsMsgMgr msgMgr, int min, int max)
        {
            const string M0011_MSG_SUMMARY_FORMAT = @"The font size must be a number from {0} to {1}.";
            const string M0011_MSG_DESC_RAW = @"Enter a font size in the range given.";
            string M0011_RAW = msgMgr.GetLocalizedSummary("gde", "M0011", M0011_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0011", M0011_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0011_RAW, min, max);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0011", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0011",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Warning,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// The font size must be a number from {0} to {1}.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult InvalidFontSize(CyStsMsgMgr msgMgr, int min, int max)
        {
            return M0011(msgMgr, min, max);
        }

        public static CyStsMsgDisp.CyDialogResult M0012(CyStsMsgMgr msgMgr, string reason)
        {
            const string M0012_MSG_SUMMARY_FORMAT = @"The parameter name is not valid: {0}";
            const string M0012_MSG_DESC_RAW = @"Parameter names start with a letter and hold only letters, digits and underscores.";
            string M0012_RAW = msgMgr.GetLocalizedSummary("gde", "M0012", M0012_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0012", M0012_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0012_RAW, reason);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0012", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0012",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Warning,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// The parameter name is not valid: {0}
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult InvalidParameterName(CyStsMsgMgr msgMgr, string reason)
        {
            return M0012(msgMgr, reason);
        }

        public static CyStsMsgDisp.CyDialogResult M0013(CyStsMsgMgr msgMgr, string path, string reason)
        {
            const string M0013_MSG_SUMMARY_FORMAT = @"The path ""{0}"" is not valid: {1}";
            const string M0013_MSG_DESC_RAW = @"Enter the path of a folder that exists.";
            string M0013_RAW = msgMgr.GetLocalizedSummary("gde", "M0013", M0013_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0013", M0013_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0013_RAW, path, reason);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0013", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0013",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Warning,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// The path "{0}" is not valid: {1}
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult InvalidPath(CyStsMsgMgr msgMgr, string path, string reason)
        {
            return M0013(msgMgr, path, reason);
        }

        public static CyStsMsgDisp.CyDialogResult M0014(CyStsMsgMgr msgMgr)
        {
            const string M0014_MSG_SUMMARY_FORMAT = @"No components match the search.";
            const string M0014_MSG_DESC_RAW = @"Try other words, or clear the search to see all components.";
            string M0014_RAW = msgMgr.GetLocalizedSummary("gde", "M0014", M0014_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0014", M0014_MSG_DESC_RAW);
            string msgSumFormatted = M0014_RAW;
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0014", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0014",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Info,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// No components match the search.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult NoSearchResult(CyStsMsgMgr msgMgr)
        {
            return M0014(msgMgr);
        }

        public static CyStsMsgDisp.CyDialogResult M0015(CyStsMsgMgr msgMgr, string what)
        {
            const string M0015_MSG_SUMMARY_FORMAT = @"""{0}"" is not available here.";
            const string M0015_MSG_DESC_RAW = @"This command is not supported by this kind of document.";
            string M0015_RAW = msgMgr.GetLocalizedSummary("gde", "M0015", M0015_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0015", M0015_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0015_RAW, what);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0015", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0015",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Info,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// "{0}" is not available here.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult NotImplemented(CyStsMsgMgr msgMgr, string what)
        {
            return M0015(msgMgr, what);
        }

        public static CyStsMsgDisp.CyDialogResult M0016(CyStsMsgMgr msgMgr, string reason)
        {
            const string M0016_MSG_SUMMARY_FORMAT = @"The document cannot be saved: {0}";
            const string M0016_MSG_DESC_RAW = @"Check that the file can be written and that there is room on the disk.";
            string M0016_RAW = msgMgr.GetLocalizedSummary("gde", "M0016", M0016_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0016", M0016_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0016_RAW, reason);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0016", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0016",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Error,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// The document cannot be saved: {0}
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult SaveFailed(CyStsMsgMgr msgMgr, string reason)
        {
            return M0016(msgMgr, reason);
        }

        public static CyStsMsgDisp.CyDialogResult M0017(CyStsMsgMgr msgMgr, string name)
        {
            const string M0017_MSG_SUMMARY_FORMAT = @"The schematic ""{0}"" cannot be loaded and is skipped.";
            const string M0017_MSG_DESC_RAW = @"The file may be damaged or written by a newer version.";
            string M0017_RAW = msgMgr.GetLocalizedSummary("gde", "M0017", M0017_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0017", M0017_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0017_RAW, name);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0017", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0017",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Warning,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// The schematic "{0}" cannot be loaded and is skipped.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult SchematicCannotBeLoaded(CyStsMsgMgr msgMgr, string name)
        {
            return M0017(msgMgr, name);
        }

        public static CyStsMsgDisp.CyDialogResult M0018(CyStsMsgMgr msgMgr)
        {
            const string M0018_MSG_SUMMARY_FORMAT = @"Open a schematic to place components on it.";
            const string M0018_MSG_DESC_RAW = @"Components are placed by dragging them onto an open schematic page.";
            string M0018_RAW = msgMgr.GetLocalizedSummary("gde", "M0018", M0018_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0018", M0018_MSG_DESC_RAW);
            string msgSumFormatted = M0018_RAW;
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0018", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0018",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Info,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// Open a schematic to place components on it.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult SchematicNotOpen(CyStsMsgMgr msgMgr)
        {
            return M0018(msgMgr);
        }

        public static CyStsMsgDisp.CyDialogResult M0019(CyStsMsgMgr msgMgr, string instName, string reason)
        {
            const string M0019_MSG_SUMMARY_FORMAT = @"The tuner of ""{0}"" cannot be started: {1}";
            const string M0019_MSG_DESC_RAW = @"Check that the component and its tuner are installed.";
            string M0019_RAW = msgMgr.GetLocalizedSummary("gde", "M0019", M0019_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0019", M0019_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0019_RAW, instName, reason);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0019", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0019",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Error,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// The tuner of "{0}" cannot be started: {1}
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult TunerCannotBeLoaded(CyStsMsgMgr msgMgr, string instName, string reason)
        {
            return M0019(msgMgr, instName, reason);
        }

        public static CyStsMsgDisp.CyDialogResult M0020(CyStsMsgMgr msgMgr)
        {
            const string M0020_MSG_SUMMARY_FORMAT = @"A tuner is still running. Close it first.";
            const string M0020_MSG_DESC_RAW = @"Only one tuner can run at a time.";
            string M0020_RAW = msgMgr.GetLocalizedSummary("gde", "M0020", M0020_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0020", M0020_MSG_DESC_RAW);
            string msgSumFormatted = M0020_RAW;
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0020", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0020",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Warning,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// A tuner is still running. Close it first.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult TunerStillRunning(CyStsMsgMgr msgMgr)
        {
            return M0020(msgMgr);
        }

        public static CyStsMsgDisp.CyDialogResult M0021(CyStsMsgMgr msgMgr, string name)
        {
            const string M0021_MSG_SUMMARY_FORMAT = @"""{0}"" is part of an installed library and cannot be saved.";
            const string M0021_MSG_DESC_RAW = @"Copy the component into your own project to change it.";
            string M0021_RAW = msgMgr.GetLocalizedSummary("gde", "M0021", M0021_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0021", M0021_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0021_RAW, name);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0021", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0021",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Warning,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// "{0}" is part of an installed library and cannot be saved.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult UnableToSaveInstalledFile(CyStsMsgMgr msgMgr, string name)
        {
            return M0021(msgMgr, name);
        }

        public static CyStsMsgDisp.CyDialogResult M0022(CyStsMsgMgr msgMgr, string name)
        {
            const string M0022_MSG_SUMMARY_FORMAT = @"""{0}"" is locked and cannot be saved.";
            const string M0022_MSG_DESC_RAW = @"Unlock the file, then save again.";
            string M0022_RAW = msgMgr.GetLocalizedSummary("gde", "M0022", M0022_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0022", M0022_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0022_RAW, name);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0022", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0022",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Warning,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// "{0}" is locked and cannot be saved.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult UnableToSaveLockedFile(CyStsMsgMgr msgMgr, string name)
        {
            return M0022(msgMgr, name);
        }

        public static CyStsMsgDisp.CyDialogResult M0023(CyStsMsgMgr msgMgr, string name)
        {
            const string M0023_MSG_SUMMARY_FORMAT = @"""{0}"" is read-only and cannot be saved.";
            const string M0023_MSG_DESC_RAW = @"Make the file writable, then save again.";
            string M0023_RAW = msgMgr.GetLocalizedSummary("gde", "M0023", M0023_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0023", M0023_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0023_RAW, name);
            CyDocLoc docLoc;
            string msgSummary = msgMgr.CyFormatMsg(out docLoc, "gde", "M0023", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowMsg("gde","M0023",msgSummary,msgSumFormatted,msgDesc,null,CyStsMsgLevel.Info,CyStsMsgType.Warning,CyStsMsgResult.OK,docLoc,null,null,null,null,null);
        }

        /// <summary>
        /// "{0}" is read-only and cannot be saved.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult UnableToSaveReadOnlyFile(CyStsMsgMgr msgMgr, string name)
        {
            return M0023(msgMgr, name);
        }

        public static CyStsMsg M0024(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string substitutedFonts, string replacementFont)
        {
            var msgMgr = set.MsgMgr;
            const string M0024_MSG_SUMMARY_FORMAT = @"The font(s) {0} used in this document are not installed; ""{1}"" is shown in their place.";
            const string M0024_MSG_DESC_RAW = @"The document keeps the names of the missing fonts. Install them to see the text as it was drawn.";
            string M0024_RAW = msgMgr.GetLocalizedSummary("gde", "M0024", M0024_MSG_SUMMARY_FORMAT);
            string msgDesc = msgMgr.GetLocalizedDesc("gde", "M0024", M0024_MSG_DESC_RAW);
            string msgSumFormatted = String.Format(M0024_RAW, substitutedFonts, replacementFont);
            CyDocLoc docLoc;
            msgMgr.CyFormatMsg(out docLoc, "gde", "M0024", CyStsMsgFormat.Line, msgSumFormatted);
            return msgMgr.ShowNotice(set, projectID, "gde","M0024",msgSumFormatted,msgDesc,locs,agent,CyStsMsgLevel.Info,CyStsMsgType.Warning);
        }

        /// <summary>
        /// The font(s) {0} used in this document are not installed; "{1}" is shown in their place.
        /// </summary>
        public static CyStsMsg SchematicMissingFontFamily(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string substitutedFonts, string replacementFont)
        {
            return M0024(set, projectID, agent, locs, substitutedFonts, replacementFont);
        }
    }
}
