/*
 * Builds and shows the project-management messages with ids from M0180 to M0204 through the
 * CyStsMsgMgr message system. Every numbered method follows the same steps. It passes its built-in
 * English summary and detail text, with the "prj" prefix and its id, to GetLocalizedSummary and
 * GetLocalizedDesc. It then fills the returned summary's placeholders with String.Format, gets a
 * location and formatted text from CyFormatMsg, and hands everything to the manager. Methods that
 * take a CyStsMsgMgr end in ShowMsg and return a CyDialogResult, while methods that take a
 * CyStsMsgNoticeSet read the manager from the set, end in ShowNotice and return a CyStsMsg. Each
 * named method only forwards its arguments to one numbered method and returns that result, so
 * callers can use either name.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.GUI;
using CyDialogResult = NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult;

namespace NorleNo.Common.ProjMgmt
{
	public static partial class prj
	{
        /// <summary>
        /// Passes every argument unchanged and in order to M0179 and returns the CyStsMsg it
        /// produces, so msg reaches that method exactly as given.
        /// </summary>
        public static CyStsMsg ComponentStateInfo(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msg)
		{
            return M0179(set, projectID, agent, locs, msg);
		}

        /// <summary>
        /// Shows an error with the OK result kind for a file whose extension does not fit a
        /// template. Example, when the summary lookup returns the built-in text: providedExtension
        /// ".txt", templateName "Template" and expectedFileTypes ".cysch" give "The file type
        /// provided (.txt) is not a valid Template, expecting .cysch for a Template." String.Format
        /// writes a null argument as an empty string, so a null extension shows as "()".
        /// </summary>
        public static CyDialogResult M0180(CyStsMsgMgr msgMgr, string providedExtension, 
                                                        string templateName, string expectedFileTypes)
        {
            // The summary text with format place holders: {0}
            string resSummaryText = "The file type provided ({0}) is not a valid {1}, expecting {2} for a {1}.";
            string resMoreText = "The selected file is not the correct type of file. Please select a valid type.";
            // The value returned here, not the literal above, is the format string used below. Any
            // text it returns must therefore use no placeholder above {2}, or String.Format throws
            // a FormatException.
            string summary = msgMgr.GetLocalizedSummary("prj", "M0180", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0180", resMoreText);
            // {1} appears twice in the summary, and String.Format fills both spots from the single
            // templateName argument.
            string inSummary = string.Format(summary, providedExtension, templateName, expectedFileTypes);
            CyDocLoc loc;
            // CyFormatMsg must run before ShowMsg because it sets loc through its out parameter
            // and that location is passed on to ShowMsg. text is its formatted result, while
            // inSummary is also passed separately as the plain summary.
            string text = msgMgr.CyFormatMsg(out loc, "prj", "M0180", CyStsMsgFormat.XMLLOC, inSummary);
            // The null after more sits in the slot where M0188 passes its custom dialog. The five
            // trailing nulls are passed the same way by every ShowMsg call in this group.
            return msgMgr.ShowMsg("prj", "M0180", text, inSummary, more, null,
                CyStsMsgLevel.L0, CyStsMsgType.ERROR, CyStsMsgResult.OK, loc, null, null, null, null, null);
        }

        /// <summary>
        /// Forwards to M0180 with the arguments in the same order, and that order decides which
        /// placeholder each value fills.
        /// </summary>
        public static CyDialogResult IncompatibleFileType(CyStsMsgMgr msgMgr, string providedExtension, 
                                                        string templateName, string expectedFileTypes)
        {
            return M0180(msgMgr, providedExtension, templateName, expectedFileTypes);
        }

		/// <summary>
		/// Records a warning notice in the given set instead of going through ShowMsg, and its
		/// summary takes no caller values.
		/// </summary>
		public static CyStsMsg M0181(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
		{
            // The manager comes from the set, so set must not be null: reading MsgMgr from a null
            // set throws a NullReferenceException before any message is built.
            CyStsMsgMgr msgMgr = set.MsgMgr;
			// The summary text with format place holders: {0}
			string resSummaryText = "There are changes to the project that will not be in the final design because Code Generation was disabled.";
			// This is a verbatim string, so its leading line break and indentation are part of the
			// text. C# keeps each &gt; as written, as five characters.
			string resMoreText = @"
      There have been changes to the project that require Code Generation to run in order to be included in the final design.  However, the Code Generation step was disabled in Build Settings &gt; Code Generation &gt; Skip Code Generation.  Re-enable Code Generation if you want these changes to be present in the final design.
    ";
			string summary = msgMgr.GetLocalizedSummary("prj", "M0181", resSummaryText);
			string more = msgMgr.GetLocalizedDesc("prj", "M0181", resMoreText);
			// With no arguments, String.Format still parses the summary. A looked-up summary
			// holding a placeholder such as {0} or a lone brace throws a FormatException, and
			// doubled braces come out single.
			string text = string.Format(summary);
			CyDocLoc loc;
			// CyFormatMsg fills loc and verbose here, but the ShowNotice call below takes the
			// caller's locs argument rather than this loc.
			string verbose = msgMgr.CyFormatMsg(out loc, "prj", "M0181", CyStsMsgFormat.XMLLOC, text);
			// The caller's projectID, locs and agent pass straight through to ShowNotice together
			// with the set, at level L0 with the WARNING type, and the CyStsMsg it returns is the
			// result.
			return msgMgr.ShowNotice(set, projectID, "prj", "M0181", text, more, locs, agent, CyStsMsgLevel.L0, CyStsMsgType.WARNING);
		}

		/// <summary>
		/// Forwards to M0181 with the same set, project id, agent and locations.
		/// </summary>
		public static CyStsMsg CodeGenDisabledButOutOfDate(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs)
		{
			return M0181(set, projectID, agent, locs);
		}

        /// <summary>
        /// Shows a critical warning with the OK result kind when an item uses a reserved extension.
        /// </summary>
        public static CyDialogResult M0182(CyStsMsgMgr msgMgr, string extention, string errorMsg)
        {
            // The summary text with format place holders: {0}
            string resSummaryText = "\"{0}\" is a reserved extension. Reserved item extensions are .cysch, .cysym, .cywrk, .cyproj.";
            string resMoreText = "Do not use reserved extensions for any file names (they will be used automatically as appropriate). Choose a different file extension.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0182", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0182", resMoreText);
            // errorMsg fills {1}, but the built-in summary has only {0}. String.Format ignores
            // extra arguments, so errorMsg appears only when a looked-up summary includes {1}.
            // With the built-in text, extention ".cysch" gives "".cysch" is a reserved extension.
            // Reserved item extensions are .cysch, .cysym, .cywrk, .cyproj."
            string inSummary = string.Format(summary, extention, errorMsg);
            CyDocLoc loc;
            string text = msgMgr.CyFormatMsg(out loc, "prj", "M0182", CyStsMsgFormat.XMLLOC, inSummary);
            return msgMgr.ShowMsg("prj", "M0182", text, inSummary, more, null,
                CyStsMsgLevel.L0, CyStsMsgType.CRITICAL_WARNING, CyStsMsgResult.OK, loc, null, null, null, null, null);
        }

        /// <summary>
        /// Forwards both the extension and errorMsg to M0182, keeping their placeholder positions
        /// {0} and {1}.
        /// </summary>
        public static CyDialogResult ReservedItemExtention(CyStsMsgMgr msgMgr, string extention, string errorMsg)
        {
            return M0182(msgMgr, extention, errorMsg);
        }

        /// <summary>
        /// Asks the user about trusting a project's components and passes the YES_NO result kind,
        /// the only method in this group to do so; the others pass OK or YES_NO_CANCEL. The
        /// CyDialogResult from ShowMsg is returned as is.
        /// </summary>
        internal static CyDialogResult M0184(CyStsMsgMgr msgMgr, string prjName)
        {
            // The summary text with format place holders: {0}
            string resSummaryText = "Project {0} contains components that include special code that runs on your computer. Do you trust the source of this project and wish to use the projects components?";
            string resMoreText = "For security reasons, 3rd party components are not allowed to execute code on your machine. If you trust the source of the component you can grant permission for it to run.  Without permission the component cannot be used.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0184", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0184", resMoreText);
            // prjName is inserted without quotes. With the built-in text, prjName "Demo" gives
            // "Project Demo contains components that include special code ...".
            string inSummary = string.Format(summary, prjName);
            CyDocLoc loc;
            string text = msgMgr.CyFormatMsg(out loc, "prj", "M0184", CyStsMsgFormat.XMLLOC, inSummary);
            return msgMgr.ShowMsg("prj", "M0184", text, inSummary, more, null, 
                CyStsMsgLevel.L0, CyStsMsgType.WARNING, CyStsMsgResult.YES_NO, loc, null, null, null, null, null);
        }

        /// <summary>
        /// The security of the allowable component functions must be approved by the user
        /// </summary>
        /// <param name="msgMgr">Testable message system </param>
        /// <param name="prjName">the name of the project containing potentially unsafe code</param>
        internal static CyDialogResult AskForCustSecurity(CyStsMsgMgr msgMgr, string prjName)
        {
            return M0184(msgMgr, prjName);
        }

        /// <summary>
        /// Adds an error notice whose built-in summary is just "{0}", so the caller's errMsg
        /// becomes the whole summary, paired with a fixed detail text about device compatibility.
        /// </summary>
        public static CyStsMsg M0185(CyStsMsgNoticeSet set, Guid? projectID,
            object agent, IEnumerable<CyDocLoc> locs, string errMsg)
        {
            CyStsMsgMgr msgMgr = set.MsgMgr;
            // The summary text with format place holders: {0}
            string resSummaryText = "{0}";
            string resMoreText = "The component is not compatible with your selected device.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0185", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0185", resMoreText);
            // errMsg is an argument here, not the format string, so braces inside it appear as
            // written. With the built-in "{0}", errMsg "Not supported" becomes exactly "Not
            // supported", and a null errMsg gives an empty summary.
            string text = string.Format(summary, errMsg);
            CyDocLoc loc;
            string verbose = msgMgr.CyFormatMsg(out loc, "prj", "M0185", CyStsMsgFormat.XMLLOC, text);
            // Sends the notice as an ERROR at level L0; M0186 follows the same steps but uses
            // CRITICAL_WARNING.
            return msgMgr.ShowNotice(set, projectID, "prj", "M0185", text, more, locs, agent, CyStsMsgLevel.L0,
                CyStsMsgType.ERROR);
        }

        /// <summary>
        /// Forwards to M0185, so errMsg ends up as the whole summary text when the built-in text is
        /// used.
        /// </summary>
        public static CyStsMsg ComponentStateError(CyStsMsgNoticeSet set, Guid? projectID,
            object agent, IEnumerable<CyDocLoc> locs, string errMsg)
        {
            return M0185(set, projectID, agent, locs, errMsg);
        }

        /// <summary>
        /// Follows the same flow as M0185, including the "{0}" summary that passes msg through
        /// unchanged, but raises the notice as a CRITICAL_WARNING with a detail text about
        /// warnings.
        /// </summary>
        public static CyStsMsg M0186(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msg)
        {
            CyStsMsgMgr msgMgr = set.MsgMgr;
            // The summary text with format place holders: {0}
            string resSummaryText = "{0}";
            string resMoreText = "The component has warnings about its operation with your selected device.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0186", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0186", resMoreText);
            string text = string.Format(summary, msg);
            CyDocLoc loc;
            string verbose = msgMgr.CyFormatMsg(out loc, "prj", "M0186", CyStsMsgFormat.XMLLOC, text);
            return msgMgr.ShowNotice(set, projectID, "prj", "M0186", text, more, locs, agent, CyStsMsgLevel.L0, CyStsMsgType.CRITICAL_WARNING);
        }

        /// <summary>
        /// Forwards to M0186 with all five arguments in order.
        /// </summary>
        public static CyStsMsg ComponentStateWarning(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs, string msg)
        {
            return M0186(set, projectID, agent, locs, msg);
        }

        /// <summary>
        /// Shows an error with the OK result kind when a project is asked to take itself as an
        /// external dependency.
        /// </summary>
        internal static CyDialogResult M0187(CyStsMsgMgr msgMgr, string project)
        {
            // The summary text with format place holders: {0}
            string resSummaryText = @"The requested external dependency will not be added on the project ""{0}"" because a project can not add itself to its dependency.";
            string resMoreText = "A project is always is in its own list of dependency implicitly, there is no need to add it explicitly.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0187", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0187", resMoreText);
            string inSummary = string.Format(summary, project);
            CyDocLoc loc;
            string text = msgMgr.CyFormatMsg(out loc, "prj", "M0187", CyStsMsgFormat.XMLLOC, inSummary);
            return msgMgr.ShowMsg("prj", "M0187", text, inSummary, more, null,
                CyStsMsgLevel.L0, CyStsMsgType.ERROR, CyStsMsgResult.OK, loc, null, null, null, null, null);
        }

        /// <summary>
        /// Forwards the project name unchanged to M0187.
        /// </summary>
        internal static CyDialogResult CantAddSelfAsProjDep(CyStsMsgMgr msgMgr, string project)
        {
            return M0187(msgMgr, project);
        }

        /// <summary>
        /// Asks about projects with outdated devices using YES_NO_CANCEL, and is the only method
        /// here that hands ShowMsg a custom dialog, the caller's CyProjectListDialog, instead of
        /// null.
        /// </summary>
        internal static CyDialogResult M0188(CyStsMsgMgr msgMgr, CyProjectListDialog custUI)
        {
            // The summary text with format place holders: {0}
            string resSummaryText = "Project(s) with outdated devices";
            string resMoreText = @"
      The workspace you are trying to load contains project(s) that are outdated/unsupported. Do you wish to update the devices?
    ";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0188", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0188", resMoreText);
            // The summary has no placeholders, yet String.Format is still applied, so any brace in
            // a looked-up summary must be doubled.
            string inSummary = string.Format(summary);
            CyDocLoc loc;
            string text = msgMgr.CyFormatMsg(out loc, "prj", "M0188", CyStsMsgFormat.XMLLOC, inSummary);
            // custUI goes into the slot that every other ShowMsg call in this group fills with
            // null, so a null custUI makes this argument match theirs.
            return msgMgr.ShowMsg("prj", "M0188", text, inSummary, more, custUI,
                CyStsMsgLevel.L0, CyStsMsgType.WARNING, CyStsMsgResult.YES_NO_CANCEL, loc, null, null, null, null, null);
        }

        internal static CyDialogResult ProjectsNeedToBeUpdated(CyStsMsgMgr msgMgr, CyProjectListDialog custUI)
        {
            return M0188(msgMgr, custUI);
        }

        /// <summary>
        /// Shows a warning with the OK result kind when no workspace is open to receive an example
        /// project. It takes no values.
        /// </summary>
        internal static CyDialogResult M0189(CyStsMsgMgr msgMgr)
        {
            // The summary text with format place holders: {0}
            string resSummaryText = "There is no workspace open currently to add the selected example project";
            // In a verbatim string, \r\n stays as four characters (backslash, r, backslash, n)
            // rather than a line break. The real line breaks and spaces around it are also part of
            // the text.
            string resMoreText = @"
      \r\n    There are no projects matching with the given Keyword \r\n

    ";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0189", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0189", resMoreText);
            string inSummary = string.Format(summary);
            CyDocLoc loc;
            string text = msgMgr.CyFormatMsg(out loc, "prj", "M0189", CyStsMsgFormat.XMLLOC, inSummary);
            return msgMgr.ShowMsg("prj", "M0189", text, inSummary, more, null,
                CyStsMsgLevel.L0, CyStsMsgType.WARNING, CyStsMsgResult.OK, loc, null, null, null, null, null);
        }

        internal static CyDialogResult NoWrkspFound(CyStsMsgMgr msgMgr)
        {
            return M0189(msgMgr);
        }

        /// <summary>
        /// Shows a warning with the OK result kind when no example projects exist for a component.
        /// It takes no values and fills no placeholders.
        /// </summary>
        internal static CyDialogResult M0190(CyStsMsgMgr msgMgr)
        {
            // The summary text with format place holders: {0}
            string resSummaryText = "No example projects found.";
            string resMoreText = @"
      There were no example projects found for this component.
    ";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0190", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0190", resMoreText);
            string inSummary = string.Format(summary);
            CyDocLoc loc;
            string text = msgMgr.CyFormatMsg(out loc, "prj", "M0190", CyStsMsgFormat.XMLLOC, inSummary);
            return msgMgr.ShowMsg("prj", "M0190", text, inSummary, more, null,
                CyStsMsgLevel.L0, CyStsMsgType.WARNING, CyStsMsgResult.OK, loc, null, null, null, null, null);
        }

        internal static CyDialogResult NoExamplePrjFound(CyStsMsgMgr msgMgr)
        {
            return M0190(msgMgr);
        }

        /// <summary>
        /// Shows a warning with the OK result kind when a project has no datasheet. With the
        /// built-in summary, projectName "Demo" gives "No Datasheet associated with 'Demo'
        /// project", and a null name leaves the quotes empty.
        /// </summary>
        internal static CyDialogResult M0191(CyStsMsgMgr msgMgr, string projectName)
        {
            // The summary text with format place holders: {0}
            string resSummaryText = "No Datasheet associated with '{0}' project";
            string resMoreText = @"
      No Datasheet associated with selected project
    ";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0191", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0191", resMoreText);
            string inSummary = string.Format(summary, projectName);
            CyDocLoc loc;
            string text = msgMgr.CyFormatMsg(out loc, "prj", "M0191", CyStsMsgFormat.XMLLOC, inSummary);
            return msgMgr.ShowMsg("prj", "M0191", text, inSummary, more, null,
                CyStsMsgLevel.L0, CyStsMsgType.WARNING, CyStsMsgResult.OK, loc, null, null, null, null, null);
        }

        internal static CyDialogResult NoDataSheetFound(CyStsMsgMgr msgMgr, string projectName)
        {
            return M0191(msgMgr, projectName);
        }

        /// <summary>
        /// Shows a warning with the OK result kind asking for a project to be chosen. Like M0190,
        /// it takes nothing but the manager.
        /// </summary>
        internal static CyDialogResult M0192(CyStsMsgMgr msgMgr)
        {
            // The summary text with format place holders: {0}
            string resSummaryText = "Please select a project";
            string resMoreText = @"
      Please select a project from the list of projects to view the Datasheet
    ";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0192", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0192", resMoreText);
            string inSummary = string.Format(summary);
            CyDocLoc loc;
            string text = msgMgr.CyFormatMsg(out loc, "prj", "M0192", CyStsMsgFormat.XMLLOC, inSummary);
            return msgMgr.ShowMsg("prj", "M0192", text, inSummary, more, null,
                CyStsMsgLevel.L0, CyStsMsgType.WARNING, CyStsMsgResult.OK, loc, null, null, null, null, null);
        }

        internal static CyDialogResult NoProjectSelected(CyStsMsgMgr msgMgr)
        {
            return M0192(msgMgr);
        }

        /// <summary>
        /// Adds an ERROR notice to the set for a failed project update, where {0} takes projectName
        /// and {1} takes errMsg. For example, "Demo" and "file is read-only" give "Failed while
        /// attempting to update project 'Demo': file is read-only." Because the template adds its
        /// own final period, an errMsg that already ends in a period shows two.
        /// </summary>
        internal static CyStsMsg M0193(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs,
            string projectName, string errMsg)
        {
            CyStsMsgMgr msgMgr = set.MsgMgr;
            // The summary text with format place holders: {0}
            string resSummaryText = "Failed while attempting to update project '{0}': {1}.";
            string resMoreText = "Project update failed. Address the error mentioned in the message and attempt your previous operation again.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0193", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0193", resMoreText);
            string text = string.Format(summary, projectName, errMsg);
            CyDocLoc loc;
            string verbose = msgMgr.CyFormatMsg(out loc, "prj", "M0193", CyStsMsgFormat.XMLLOC, text);
            return msgMgr.ShowNotice(set, projectID, "prj", "M0193", text, more, locs, agent, CyStsMsgLevel.L0,
                CyStsMsgType.ERROR);
        }

        /// <summary>
        /// Forwards to M0193 with projectName and errMsg kept in that order, since swapping them
        /// would swap the two placeholders.
        /// </summary>
        internal static CyStsMsg FailedToUpdateProject(CyStsMsgNoticeSet set, Guid? projectID, object agent, IEnumerable<CyDocLoc> locs,
            string projectName, string errMsg)
        {
            return M0193(set, projectID, agent, locs, projectName, errMsg);
        }

        /// <summary>
        /// Shows a warning with the OK result kind when a copied component would get the same full
        /// path as its source. compName fills {0} inside single quotes, and fullPath fills {1}
        /// inside double quotes written as \" in this regular string.
        /// </summary>
        public static CyDialogResult M0194(CyStsMsgMgr msgMgr, string compName, string fullPath)
        {
            // The summary text with format place holders: {0}
            string resSummaryText = "You are trying to add a component '{0}' by copying an existing component. However, both components have exact the same full path: \"{1}\". Thus, they are considered the same components. No new component will be added.";
            string resMoreText = "You are trying to add a component by copying an existing component with the same canonical path. They are considered the same components thus no new component will be added. To fix this, you can change the name of your new component or choose to copy the existing component from a different location.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0194", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0194", resMoreText);
            string inSummary = string.Format(summary, compName, fullPath);
            CyDocLoc loc;
            string text = msgMgr.CyFormatMsg(out loc, "prj", "M0194", CyStsMsgFormat.XMLLOC, inSummary);
            return msgMgr.ShowMsg("prj", "M0194", text, inSummary, more, null,
                CyStsMsgLevel.L0, CyStsMsgType.WARNING, CyStsMsgResult.OK, loc, null, null, null, null, null);
        }

        public static CyDialogResult AddSameExistComponent(CyStsMsgMgr msgMgr, string compName, string fullPath)
        {
            return M0194(msgMgr, compName, fullPath);
        }

        /// <summary>
        /// Shows an error with the OK result kind when no usable workspace name is given. M0197
        /// repeats these steps with project-name text.
        /// </summary>
        public static CyDialogResult M0196(CyStsMsgMgr msgMgr)
        {
            // The summary text with format place holders: {0}
            string resSummaryText = "Provide workspace name to be created.";
            string resMoreText = "Please provide a valid workspace name to proceed.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0196", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0196", resMoreText);
            string inSummary = string.Format(summary);
            CyDocLoc loc;
            string text = msgMgr.CyFormatMsg(out loc, "prj", "M0196", CyStsMsgFormat.XMLLOC, inSummary);
            return msgMgr.ShowMsg("prj", "M0196", text, inSummary, more, null,
                CyStsMsgLevel.L0, CyStsMsgType.ERROR, CyStsMsgResult.OK, loc, null, null, null, null, null);
        }

        public static CyDialogResult InvaliduVisionWrkspName(CyStsMsgMgr msgMgr)
        {
            return M0196(msgMgr);
        }

        /// <summary>
        /// Shows an error with the OK result kind for a missing or invalid project name. It takes
        /// no values, so the looked-up summary must hold no placeholder.
        /// </summary>
        public static CyDialogResult M0197(CyStsMsgMgr msgMgr)
        {
            // The summary text with format place holders: {0}
            string resSummaryText = "Provide valid project name to be created.";
            string resMoreText = "Please provide a valid project name to proceed.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0197", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0197", resMoreText);
            string inSummary = string.Format(summary);
            CyDocLoc loc;
            string text = msgMgr.CyFormatMsg(out loc, "prj", "M0197", CyStsMsgFormat.XMLLOC, inSummary);
            return msgMgr.ShowMsg("prj", "M0197", text, inSummary, more, null,
                CyStsMsgLevel.L0, CyStsMsgType.ERROR, CyStsMsgResult.OK, loc, null, null, null, null, null);
        }

        public static CyDialogResult InvaliduVisionPrjName(CyStsMsgMgr msgMgr)
        {
            return M0197(msgMgr);
        }

        /// <summary>
        /// location fills {0} at the very start of the summary. With the built-in text, an empty or
        /// null location makes the message begin with a space: " Location is invalid. ...".
        /// </summary>
        public static CyDialogResult M0198(CyStsMsgMgr msgMgr, string location)
        {
            // The summary text with format place holders: {0}
            string resSummaryText = "{0} Location is invalid. Please provide valid location to create uVision project.";
            string resMoreText = "Valid location should be provided where the project will be created.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0198", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0198", resMoreText);
            string inSummary = string.Format(summary, location);
            CyDocLoc loc;
            string text = msgMgr.CyFormatMsg(out loc, "prj", "M0198", CyStsMsgFormat.XMLLOC, inSummary);
            return msgMgr.ShowMsg("prj", "M0198", text, inSummary, more, null,
                CyStsMsgLevel.L0, CyStsMsgType.ERROR, CyStsMsgResult.OK, loc, null, null, null, null, null);
        }

        public static CyDialogResult InvaliduVisionPrjLocation(CyStsMsgMgr msgMgr, string location)
        {
            return M0198(msgMgr, location);
        }

        /// <summary>
        /// Shows an error with the OK result kind while a project to be regenerated is still open.
        /// projectName "Demo" gives "Please close the Demo uVision project".
        /// </summary>
        public static CyDialogResult M0200(CyStsMsgMgr msgMgr, string projectName)
        {
            // The summary text with format place holders: {0}
            string resSummaryText = "Please close the {0} uVision project";
            string resMoreText = "The project you are regenerating is open. Please close it before regenerating";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0200", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0200", resMoreText);
            string inSummary = string.Format(summary, projectName);
            CyDocLoc loc;
            string text = msgMgr.CyFormatMsg(out loc, "prj", "M0200", CyStsMsgFormat.XMLLOC, inSummary);
            return msgMgr.ShowMsg("prj", "M0200", text, inSummary, more, null,
                CyStsMsgLevel.L0, CyStsMsgType.ERROR, CyStsMsgResult.OK, loc, null, null, null, null, null);
        }

        public static CyDialogResult UVisionPrjOpen(CyStsMsgMgr msgMgr, string projectName)
        {
            return M0200(msgMgr, projectName);
        }

        /// <summary>
        /// Shows an error with the OK result kind saying a build is needed before export. Its
        /// summary takes no values.
        /// </summary>
        public static CyDialogResult M0201(CyStsMsgMgr msgMgr)
        {
            // The summary text with format place holders: {0}
            string resSummaryText = "The project is renamed. Please build the project before exporting";
            string resMoreText = "Please rename the project to reflect all changes";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0201", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0201", resMoreText);
            string inSummary = string.Format(summary);
            CyDocLoc loc;
            string text = msgMgr.CyFormatMsg(out loc, "prj", "M0201", CyStsMsgFormat.XMLLOC, inSummary);
            return msgMgr.ShowMsg("prj", "M0201", text, inSummary, more, null,
                CyStsMsgLevel.L0, CyStsMsgType.ERROR, CyStsMsgResult.OK, loc, null, null, null, null, null);
        }

        public static CyDialogResult BuildNeeded(CyStsMsgMgr msgMgr)
        {
            return M0201(msgMgr);
        }

        /// <summary>
        /// Reports the export target using the ERROR type and the OK result kind. projectName fills
        /// {0}, so "Demo" gives "Your project will be exported to Demo".
        /// </summary>
        public static CyDialogResult M0202(CyStsMsgMgr msgMgr, string projectName)
        {
            // The summary text with format place holders: {0}
            string resSummaryText = "Your project will be exported to {0}";
            string resMoreText = "Please rename the project to reflect all changes";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0202", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0202", resMoreText);
            string inSummary = string.Format(summary, projectName);
            CyDocLoc loc;
            string text = msgMgr.CyFormatMsg(out loc, "prj", "M0202", CyStsMsgFormat.XMLLOC, inSummary);
            return msgMgr.ShowMsg("prj", "M0202", text, inSummary, more, null,
                CyStsMsgLevel.L0, CyStsMsgType.ERROR, CyStsMsgResult.OK, loc, null, null, null, null, null);
        }

        public static CyDialogResult IdePrjExported(CyStsMsgMgr msgMgr, string projectName)
        {
            return M0202(msgMgr, projectName);
        }

        /// <summary>
        /// Shows an error with the OK result kind when a toolchain version cannot be read.
        /// toolchain fills {0} and msg fills {1}, so "tc1" and "not found" give "Failed to
        /// determine the version of the tc1 toolchain: not found".
        /// </summary>
        public static CyDialogResult M0203(CyStsMsgMgr msgMgr, string toolchain, string msg)
        {
            // The summary text with format place holders: {0}
            string resSummaryText = "Failed to determine the version of the {0} toolchain: {1}";
            string resMoreText = "There is likely a problem with the installation of the toolchain. Please reinstall the toolchain and try again.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0203", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0203", resMoreText);
            string inSummary = string.Format(summary, toolchain, msg);
            CyDocLoc loc;
            string text = msgMgr.CyFormatMsg(out loc, "prj", "M0203", CyStsMsgFormat.XMLLOC, inSummary);
            return msgMgr.ShowMsg("prj", "M0203", text, inSummary, more, null,
                CyStsMsgLevel.L0, CyStsMsgType.ERROR, CyStsMsgResult.OK, loc, null, null, null, null, null);
        }

        public static CyDialogResult UnableToFindToolChainVersion(CyStsMsgMgr msgMgr, string toolchain, string msg)
        {
            return M0203(msgMgr, toolchain, msg);
        }

        /// <summary>
        /// Asks about installing drivers using the WARNING type and the YES_NO_CANCEL result kind.
        /// The detail text gives separate outcomes for Yes, No and Cancel, and the CyDialogResult
        /// from ShowMsg is returned unchanged.
        /// </summary>
        internal static CyDialogResult M0204(CyStsMsgMgr msgMgr)
        {
            // The summary text with format place holders: {0}
            string resSummaryText = "MiniProg3 drivers for uVision are not installed. Click \"Yes\" to install the drivers. This operation is only required the first time you export a project. ";
            string resMoreText = "If you click \"No,\" the drivers will not be installed, but the \"IDE Export Wizard\" dialog will still open. If you click \"Cancel,\" the drivers will not be installed, and the entire export operation will be canceled. Not installing the drivers will prevent you from programming/debugging using MiniProg3 with the uVision IDE.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0204", resSummaryText);
            string more = msgMgr.GetLocalizedDesc("prj", "M0204", resMoreText);
            string inSummary = string.Format(summary);
            CyDocLoc loc;
            string text = msgMgr.CyFormatMsg(out loc, "prj", "M0204", CyStsMsgFormat.XMLLOC, inSummary);
            return msgMgr.ShowMsg("prj", "M0204", text, inSummary, more, null,
                CyStsMsgLevel.L0, CyStsMsgType.WARNING, CyStsMsgResult.YES_NO_CANCEL, loc, null, null, null, null, null);
        }

        /// <summary>
        /// Forwards to M0204 and returns its CyDialogResult unchanged.
        /// </summary>
        internal static CyDialogResult MiniprogInstallRequired(CyStsMsgMgr msgMgr)
        {
            return M0204(msgMgr);
        }
    }
}
