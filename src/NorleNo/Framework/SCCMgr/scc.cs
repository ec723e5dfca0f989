/*
 * Builds and shows the status messages of the "scc" area. Each numbered builder (M0001 to M0014)
 * starts from default summary and description text, asks the message manager for localized
 * versions keyed by the area and its message id, fills the summary's placeholders with the
 * caller's arguments, lets the manager build a final summary and a document location, and then
 * shows the message. Each builder has a wrapper with a readable name that only forwards its
 * arguments. The class holds no state, and every method returns the dialog result that ShowMsg
 * gives back.
 */
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Extensions.Common;

namespace NorleNo.Framework.SCCMgr
{
    /// <summary>
    /// Static holder for the message methods; builders and wrappers are called in pairs, with the
    /// wrapper as the usual entry point.
    /// </summary>
    internal static class scc
    {
//method M0001
//area=scc
//number=0001
//severity=Information
//summary=SCC Plugin registered: "{0}".
//description=Called whenever a SCC plugin is registered with the SCC Mgr.

        internal static CyStsMsgDisp.CyDialogResult M0001(CyStsMsgMgr msgMgr, string plugin)
        {
            // Default summary text; the {0} placeholder is filled later with the plugin argument.
            string strDefSummary1 = "SCC Plugin registered: \"{0}\".";
            string strDefMessage1 = "Called whenever a SCC plugin is registered with the SCC Mgr.";
            // The area "scc" and the id "M0001" key both lookups, so they must match the message
            // id passed to CyFormatMsg and ShowMsg further down.
            string strSummary1 = msgMgr.GetLocalizedSummary("scc", "M0001", strDefSummary1);
            string strMessage1 = msgMgr.GetLocalizedDesc("scc", "M0001", strDefMessage1);
            // string.Format fills the looked-up summary; with plugin "MyPlugin" and the default
            // text this gives SCC Plugin registered: "MyPlugin". If a localized summary uses a
            // placeholder index beyond the arguments given, string.Format throws a
            // FormatException.
            string detailsString1 = string.Format(strSummary1, plugin);
            // Left unassigned here; CyFormatMsg sets it through its out parameter before ShowMsg
            // reads it.
            CyDocLoc dLoc;
            // The details string is formatted with CyStsMsgFormat.DEVELOPMENT, and the call also
            // sets dLoc; this call has to come before ShowMsg.
            string finalSummary1 = msgMgr.CyFormatMsg(out dLoc, "scc", "M0001", CyStsMsgFormat.DEVELOPMENT, detailsString1);
            // Passes both the final summary and the unformatted details string, plus the localized
            // description, as an information-level OK message with an OK result.
            return msgMgr.ShowMsg("scc", "M0001", finalSummary1, detailsString1, strMessage1, null, CyStsMsgLevel.INFORMATION, CyStsMsgType.OK, CyStsMsgResult.OK, dLoc);
        }
        /// <summary>
        /// Named entry point that forwards to M0001 unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult PluginRegistered(CyStsMsgMgr msgMgr, string plugin)
        {
            
            return scc.M0001(msgMgr, plugin);
        }
//method M0002
//area=scc
//number=0002
//severity=Information
//summary=Project/workspace was opened: "{0}".
//description=A project or workspace was opened and the SCC Mgr was informed.

        internal static CyStsMsgDisp.CyDialogResult M0002(CyStsMsgMgr msgMgr, string item)
        {
            // Default summary with one placeholder for the opened project or workspace item.
            string strDefSummary1 = "Project/workspace was opened: \"{0}\".";
            string strDefMessage1 = "A project or workspace was opened and the SCC Mgr was informed.";
            string strSummary1 = msgMgr.GetLocalizedSummary("scc", "M0002", strDefSummary1);
            string strMessage1 = msgMgr.GetLocalizedDesc("scc", "M0002", strDefMessage1);
            // With item "Board.cywrk" the default text gives Project/workspace was opened:
            // "Board.cywrk".
            string detailsString1 = string.Format(strSummary1, item);
            CyDocLoc dLoc;
            string finalSummary1 = msgMgr.CyFormatMsg(out dLoc, "scc", "M0002", CyStsMsgFormat.DEVELOPMENT, detailsString1);
            return msgMgr.ShowMsg("scc", "M0002", finalSummary1, detailsString1, strMessage1, null, CyStsMsgLevel.INFORMATION, CyStsMsgType.OK, CyStsMsgResult.OK, dLoc);
        }
        /// <summary>
        /// Forwards to M0002 with the same item argument.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult WorkspaceProjectOpened(CyStsMsgMgr msgMgr, string item)
        {
            
            return scc.M0002(msgMgr, item);
        }
//method M0003
//area=scc
//number=0003
//severity=Information
//summary=Finding plugin associated with item: "{0}".
//description=A request to find an associated plugin for a given item was made.

        internal static CyStsMsgDisp.CyDialogResult M0003(CyStsMsgMgr msgMgr, string item)
        {
            // Default summary for a plugin lookup request; {0} is the item being matched.
            string strDefSummary1 = "Finding plugin associated with item: \"{0}\".";
            string strDefMessage1 = "A request to find an associated plugin for a given item was made.";
            string strSummary1 = msgMgr.GetLocalizedSummary("scc", "M0003", strDefSummary1);
            string strMessage1 = msgMgr.GetLocalizedDesc("scc", "M0003", strDefMessage1);
            string detailsString1 = string.Format(strSummary1, item);
            CyDocLoc dLoc;
            string finalSummary1 = msgMgr.CyFormatMsg(out dLoc, "scc", "M0003", CyStsMsgFormat.DEVELOPMENT, detailsString1);
            // Shown with the same level, type and result as the other information messages.
            return msgMgr.ShowMsg("scc", "M0003", finalSummary1, detailsString1, strMessage1, null, CyStsMsgLevel.INFORMATION, CyStsMsgType.OK, CyStsMsgResult.OK, dLoc);
        }
        /// <summary>
        /// Forwards to M0003 unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult FindAssociatedPlugin(CyStsMsgMgr msgMgr, string item)
        {
            
            return scc.M0003(msgMgr, item);
        }
//method M0004
//area=scc
//number=0004
//severity=Information
//summary=Associated SCC plugin "{0}" found for item "{1}".
//description=A SCC plugin was found for an item.

        internal static CyStsMsgDisp.CyDialogResult M0004(CyStsMsgMgr msgMgr, string plugin, string item)
        {
            // Two placeholders: {0} takes the plugin and {1} the item, matching the argument order
            // of this method.
            string strDefSummary1 = "Associated SCC plugin \"{0}\" found for item \"{1}\".";
            string strDefMessage1 = "A SCC plugin was found for an item.";
            string strSummary1 = msgMgr.GetLocalizedSummary("scc", "M0004", strDefSummary1);
            string strMessage1 = msgMgr.GetLocalizedDesc("scc", "M0004", strDefMessage1);
            // With plugin "MyPlugin" and item "a.c" this gives Associated SCC plugin "MyPlugin"
            // found for item "a.c".
            string detailsString1 = string.Format(strSummary1, plugin, item);
            CyDocLoc dLoc;
            string finalSummary1 = msgMgr.CyFormatMsg(out dLoc, "scc", "M0004", CyStsMsgFormat.DEVELOPMENT, detailsString1);
            return msgMgr.ShowMsg("scc", "M0004", finalSummary1, detailsString1, strMessage1, null, CyStsMsgLevel.INFORMATION, CyStsMsgType.OK, CyStsMsgResult.OK, dLoc);
        }
        /// <summary>
        /// Forwards plugin and item to M0004 in the same order.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult PluginFoundForItem(CyStsMsgMgr msgMgr, string plugin, string item)
        {
            
            return scc.M0004(msgMgr, plugin, item);
        }
//method M0005
//area=scc
//number=0005
//severity=Information
//summary=No plugin was found for the item, using the anonymous SCC plugin. Item: "{0}".
//description=No plugin was found, so use the anonymous plugin.

        internal static CyStsMsgDisp.CyDialogResult M0005(CyStsMsgMgr msgMgr, string item)
        {
            // Default summary for the case where the anonymous plugin is chosen; only the item is
            // filled in.
            string strDefSummary1 = "No plugin was found for the item, using the anonymous SCC plugin. Item: \"{0}\".";
            string strDefMessage1 = "No plugin was found, so use the anonymous plugin.";
            string strSummary1 = msgMgr.GetLocalizedSummary("scc", "M0005", strDefSummary1);
            string strMessage1 = msgMgr.GetLocalizedDesc("scc", "M0005", strDefMessage1);
            string detailsString1 = string.Format(strSummary1, item);
            CyDocLoc dLoc;
            string finalSummary1 = msgMgr.CyFormatMsg(out dLoc, "scc", "M0005", CyStsMsgFormat.DEVELOPMENT, detailsString1);
            return msgMgr.ShowMsg("scc", "M0005", finalSummary1, detailsString1, strMessage1, null, CyStsMsgLevel.INFORMATION, CyStsMsgType.OK, CyStsMsgResult.OK, dLoc);
        }
        /// <summary>
        /// Forwards to M0005 unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult NoPluginFoundForItem(CyStsMsgMgr msgMgr, string item)
        {
            
            return scc.M0005(msgMgr, item);
        }
//method M0006
//area=scc
//number=0006
//severity=Information
//summary=The plugin for this item was previously cached. Plugin: "{0}", item: "{1}".
//description=The plugin for the item was previously cached so no work was done.

        internal static CyStsMsgDisp.CyDialogResult M0006(CyStsMsgMgr msgMgr, string plugin, string item)
        {
            // Plugin is {0} and item is {1}, in the same order as the parameters.
            string strDefSummary1 = "The plugin for this item was previously cached. Plugin: \"{0}\", item: \"{1}\".";
            string strDefMessage1 = "The plugin for the item was previously cached so no work was done.";
            string strSummary1 = msgMgr.GetLocalizedSummary("scc", "M0006", strDefSummary1);
            string strMessage1 = msgMgr.GetLocalizedDesc("scc", "M0006", strDefMessage1);
            // With plugin "MyPlugin" and item "a.c" this gives The plugin for this item was
            // previously cached. Plugin: "MyPlugin", item: "a.c".
            string detailsString1 = string.Format(strSummary1, plugin, item);
            CyDocLoc dLoc;
            string finalSummary1 = msgMgr.CyFormatMsg(out dLoc, "scc", "M0006", CyStsMsgFormat.DEVELOPMENT, detailsString1);
            return msgMgr.ShowMsg("scc", "M0006", finalSummary1, detailsString1, strMessage1, null, CyStsMsgLevel.INFORMATION, CyStsMsgType.OK, CyStsMsgResult.OK, dLoc);
        }
        /// <summary>
        /// Forwards plugin and item to M0006 in the same order.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult UsingCachedPluginForItem(CyStsMsgMgr msgMgr, string plugin, string item)
        {
            
            return scc.M0006(msgMgr, plugin, item);
        }
//method M0007
//area=scc
//number=0007
//severity=Information
//summary=Performing "{0}" action. Plugin: "{1}", context: "{2}", item: "{3}".
//description=This message is displayed any time a plugin performs a SCC action.

        internal static CyStsMsgDisp.CyDialogResult M0007(CyStsMsgMgr msgMgr, string action, string plugin, string context, string item)
        {
            // Four placeholders in the order action, plugin, context, item, which is also the
            // parameter order of M0007.
            string strDefSummary1 = "Performing \"{0}\" action. Plugin: \"{1}\", context: \"{2}\", item: \"{3}\".";
            string strDefMessage1 = "This message is displayed any time a plugin performs a SCC action.";
            string strSummary1 = msgMgr.GetLocalizedSummary("scc", "M0007", strDefSummary1);
            string strMessage1 = msgMgr.GetLocalizedDesc("scc", "M0007", strDefMessage1);
            // With action "Checkout", plugin "P", context "C" and item "a.c" this gives Performing
            // "Checkout" action. Plugin: "P", context: "C", item: "a.c".
            string detailsString1 = string.Format(strSummary1, action, plugin, context, item);
            CyDocLoc dLoc;
            string finalSummary1 = msgMgr.CyFormatMsg(out dLoc, "scc", "M0007", CyStsMsgFormat.DEVELOPMENT, detailsString1);
            return msgMgr.ShowMsg("scc", "M0007", finalSummary1, detailsString1, strMessage1, null, CyStsMsgLevel.INFORMATION, CyStsMsgType.OK, CyStsMsgResult.OK, dLoc);
        }
        /// <summary>
        /// Takes context before plugin, unlike M0007, which takes plugin before context.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult PerformingAction(CyStsMsgMgr msgMgr, string action, string context, string plugin, string item)
        {
            
            // Swaps context and plugin so that each lands in the placeholder M0007 expects: plugin
            // in {1} and context in {2}.
            return scc.M0007(msgMgr, action, plugin, context, item);
        }
//method M0009
//area=scc
//number=0009
//severity=Information
//summary=Loading plugin from file: "{0}".
//description=Displayed when a SCC plugin is loaded from a plugin.

        internal static CyStsMsgDisp.CyDialogResult M0009(CyStsMsgMgr msgMgr, string file)
        {
            // One placeholder for the file the plugin is loaded from.
            string strDefSummary1 = "Loading plugin from file: \"{0}\".";
            string strDefMessage1 = "Displayed when a SCC plugin is loaded from a plugin.";
            string strSummary1 = msgMgr.GetLocalizedSummary("scc", "M0009", strDefSummary1);
            string strMessage1 = msgMgr.GetLocalizedDesc("scc", "M0009", strDefMessage1);
            string detailsString1 = string.Format(strSummary1, file);
            CyDocLoc dLoc;
            string finalSummary1 = msgMgr.CyFormatMsg(out dLoc, "scc", "M0009", CyStsMsgFormat.DEVELOPMENT, detailsString1);
            return msgMgr.ShowMsg("scc", "M0009", finalSummary1, detailsString1, strMessage1, null, CyStsMsgLevel.INFORMATION, CyStsMsgType.OK, CyStsMsgResult.OK, dLoc);
        }
        /// <summary>
        /// Forwards to M0009 unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult LoadingPluginFromFile(CyStsMsgMgr msgMgr, string file)
        {
            
            return scc.M0009(msgMgr, file);
        }
//method M0010
//area=scc
//number=0010
//severity=Information
//summary=Loading the plugin: "{0}".
//description=Loading a plugin.

        internal static CyStsMsgDisp.CyDialogResult M0010(CyStsMsgMgr msgMgr, string plugin)
        {
            // One placeholder for the plugin being loaded.
            string strDefSummary1 = "Loading the plugin: \"{0}\".";
            string strDefMessage1 = "Loading a plugin.";
            string strSummary1 = msgMgr.GetLocalizedSummary("scc", "M0010", strDefSummary1);
            string strMessage1 = msgMgr.GetLocalizedDesc("scc", "M0010", strDefMessage1);
            string detailsString1 = string.Format(strSummary1, plugin);
            CyDocLoc dLoc;
            string finalSummary1 = msgMgr.CyFormatMsg(out dLoc, "scc", "M0010", CyStsMsgFormat.DEVELOPMENT, detailsString1);
            return msgMgr.ShowMsg("scc", "M0010", finalSummary1, detailsString1, strMessage1, null, CyStsMsgLevel.INFORMATION, CyStsMsgType.OK, CyStsMsgResult.OK, dLoc);
        }
        /// <summary>
        /// Forwards to M0010 unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult LoadingPlugin(CyStsMsgMgr msgMgr, string plugin)
        {
            
            return scc.M0010(msgMgr, plugin);
        }
//method M0012
//area=scc
//number=0012
//severity=Warning
//summary=The SCC action "{0}" failed: ({1}).
//description=Address the specified error and try the action again.

        internal static CyStsMsgDisp.CyDialogResult M0012(CyStsMsgMgr msgMgr, string action, string error)
        {
            // {0} takes the action name and {1} the error text, which is placed inside the
            // parentheses.
            string strDefSummary1 = "The SCC action \"{0}\" failed: ({1}).";
            string strDefMessage1 = "Address the specified error and try the action again.";
            string strSummary1 = msgMgr.GetLocalizedSummary("scc", "M0012", strDefSummary1);
            string strMessage1 = msgMgr.GetLocalizedDesc("scc", "M0012", strDefMessage1);
            // With action "Checkout" and error "Access denied" this gives The SCC action
            // "Checkout" failed: (Access denied).
            string detailsString1 = string.Format(strSummary1, action, error);
            CyDocLoc dLoc;
            string finalSummary1 = msgMgr.CyFormatMsg(out dLoc, "scc", "M0012", CyStsMsgFormat.DEVELOPMENT, detailsString1);
            // Unlike the other messages, this one passes CyStsMsgType.WARNING as the type, while
            // the level and result stay INFORMATION and OK.
            return msgMgr.ShowMsg("scc", "M0012", finalSummary1, detailsString1, strMessage1, null, CyStsMsgLevel.INFORMATION, CyStsMsgType.WARNING, CyStsMsgResult.OK, dLoc);
        }
        /// <summary>
        /// Forwards action and error to M0012 in the same order.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult SCCActionFailed(CyStsMsgMgr msgMgr, string action, string error)
        {
            
            return scc.M0012(msgMgr, action, error);
        }
//method M0013
//area=scc
//number=0013
//severity=Warning
//summary=The action "{0}" is not supported by the plugin "{1}".
//description=Logs that an action was requested that the SCC plugin does not support.

        internal static CyStsMsgDisp.CyDialogResult M0013(CyStsMsgMgr msgMgr, string action, string plugin)
        {
            // {0} takes the action and {1} the plugin name.
            string strDefSummary1 = "The action \"{0}\" is not supported by the plugin \"{1}\".";
            string strDefMessage1 = "Logs that an action was requested that the SCC plugin does not support.";
            string strSummary1 = msgMgr.GetLocalizedSummary("scc", "M0013", strDefSummary1);
            string strMessage1 = msgMgr.GetLocalizedDesc("scc", "M0013", strDefMessage1);
            string detailsString1 = string.Format(strSummary1, action, plugin);
            CyDocLoc dLoc;
            string finalSummary1 = msgMgr.CyFormatMsg(out dLoc, "scc", "M0013", CyStsMsgFormat.DEVELOPMENT, detailsString1);
            // Shown with the OK type and OK result, the same as the information messages.
            return msgMgr.ShowMsg("scc", "M0013", finalSummary1, detailsString1, strMessage1, null, CyStsMsgLevel.INFORMATION, CyStsMsgType.OK, CyStsMsgResult.OK, dLoc);
        }
        /// <summary>
        /// Forwards action and plugin to M0013 in the same order.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult SCCActionUnsupported(CyStsMsgMgr msgMgr, string action, string plugin)
        {

            return scc.M0013(msgMgr, action, plugin);
        }
//method M0014
//area=scc
//number=0014
//severity=Warning
//summary={2} needs permission to perform the "{0}" action. Do you wish to allow this on the files:
//      {1}
//description=Answer Yes to allow the SCC plugin to perform the action. Answering No may cause the application to
//    fail actions involving the listed files in the future.

        internal static CyStsMsgDisp.CyDialogResult M0014(CyStsMsgMgr msgMgr, string action, string files, string productName)
        {
            // The product name is the third argument but appears first in the text as {2}; {1},
            // the file list, follows a newline and indentation.
            string strDefSummary1 = "{2} needs permission to perform the \"{0}\" action. Do you wish to allow this on the files:\n      {1}";
            // Uses \r\n as its line break, while the summary above uses \n alone.
            string strDefMessage1 = "Answer Yes to allow the SCC plugin to perform the action. Answering No may cause the application to\r\n    fail actions involving the listed files in the future.";
            string strSummary1 = msgMgr.GetLocalizedSummary("scc", "M0014", strDefSummary1);
            string strMessage1 = msgMgr.GetLocalizedDesc("scc", "M0014", strDefMessage1);
            // With action "Make Writable", files "a.c" and product "Tool" the default text gives
            // Tool needs permission to perform the "Make Writable" action. Do you wish to allow
            // this on the files:, followed by a new indented line a.c.
            string detailsString1 = string.Format(strSummary1, action, files, productName);
            CyDocLoc dLoc;
            string finalSummary1 = msgMgr.CyFormatMsg(out dLoc, "scc", "M0014", CyStsMsgFormat.DEVELOPMENT, detailsString1);
            // The only message here shown as a yes/no question (type YESNO, result YES_NO), so
            // callers read the returned CyDialogResult to learn the user's answer.
            return msgMgr.ShowMsg("scc", "M0014", finalSummary1, detailsString1, strMessage1, null, CyStsMsgLevel.INFORMATION, CyStsMsgType.YESNO, CyStsMsgResult.YES_NO, dLoc);
        }
        /// <summary>
        /// Forwards action, files and productName to M0014 in the same order.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult SCCActionPermission(CyStsMsgMgr msgMgr, string action, string files, string productName)
        {

            return scc.M0014(msgMgr, action, files, productName);
        }
    }
}
