/*
 * Reads the router's text result file into routed nets, and shows router error, warning and
 * informational messages through the message manager. ParseOutputFile walks the file line by line
 * as a small state machine. A net line opens a CySjRoutedNet, switch and term lines add items to
 * it, and an end line closes it into the result list. Each switch and terminal name is split into
 * an instance path and an end name when it is built. The rtr class wraps three message codes that
 * differ only in text and message type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;
using System.IO;
using System.Windows.Forms;

namespace NorleNo.Device.FitLib.Tools.Router
{
    public class CySjRouterOutput
    {
        /// <summary>
        /// Holds the nets in the order their end lines appear in the file.
        /// </summary>
        public readonly IEnumerable<CySjRoutedNet> RoutedNets;

        private CySjRouterOutput(List<CySjRoutedNet> nets)
        {
            RoutedNets = nets;
        }

        /// <summary>
        /// On a parse error the returned CyErr describes it, and routerOutput still holds the nets
        /// closed before the error. Only an exception leaves routerOutput null.
        /// </summary>
        public static CyErr ParseOutputFile(String file, out CySjRouterOutput routerOutput)
        {
            CyErr err = CyErr.Ok;
            try
            {
                String[] lines = System.IO.File.ReadAllLines(file);
                List<CySjRoutedNet> routedNets = new List<CySjRoutedNet>();
                CySjRoutedNet net = null;
                foreach (String line in lines)
                {
                    String ln = line.Trim();
                    // The keyword is everything before the first space. A line without a space,
                    // including a blank line, makes Substring throw, so it ends in the catch
                    // block.
                    Int32 keySplit = ln.IndexOf(' ');
                    String keyWord = ln.Substring(0, keySplit);
                    String name;
                    err = GetName(ln.Substring(keySplit + 1), out name);
                    if (err.IsOk)
                    {
                        switch (keyWord)
                        {
                            // Only one net may be open at a time, so a second net line before its
                            // end line is an error.
                            case "net":
                                if (net != null)
                                    err = new CyErr("Net '{0}' is nested inside Net '{1}'", name, net.Name);
                                else
                                    net = new CySjRoutedNet(name);
                                break;
                            // An end line must carry a name, but that name is not compared with
                            // the open net's name. A net with no switch or term lines is rejected
                            // here.
                            case "end":
                                if (net == null)
                                    err = new CyErr("Unable to end Net '{0}'", name);
                                else
                                {
                                    if (!net.HasElements)
                                        err = new CyErr("Net '{0}' does not have any routing resources", net.Name);
                                    else
                                    {
                                        routedNets.Add(net);
                                        net = null;
                                    }
                                }
                                break;
                            case "switch":
                                if (net != null)
                                {
                                    // Switches prefixed IStub- or OStub- are skipped entirely;
                                    // continue moves to the next line while err is still Ok.
                                    if (name.StartsWith("IStub-")
                                        || name.StartsWith("OStub-"))
                                        continue;
                                    // Stub- markers are stripped at the start of the name and
                                    // after the arrow, so "Stub-a.x==>Stub-b.y" becomes
                                    // "a.x==>b.y".
                                    if (name.StartsWith("Stub-"))
                                        name = name.Substring(5);
                                    if (name.Contains("==>Stub-"))
                                        name = name.Replace("==>Stub-", "==>");
                                    net.AddSwitch(name);
                                }
                                else
                                    err = new CyErr("Switch '{0}' is not part of a Net", name);
                                break;
                            case "term":
                                if (net != null)
                                    net.AddTerminal(name);
                                else
                                    err = new CyErr("Term '{0}' is not part of a Net", name);
                                break;
                            default:
                                err = new CyErr("Unknown keyword '{0}'", keyWord);
                                break;
                        }
                    }
                    // Parsing stops at the first error.
                    if (err.IsNotOk)
                        break;
                }
                // A file that ends while a net is still open is an error.
                if (err.IsOk && net != null)
                    err = new CyErr("Unclosed block for net '{0}'", net.Name);

                routerOutput = new CySjRouterOutput(routedNets);
            }
            catch (Exception ex)
            {
                routerOutput = null;
                err = new CyErr(ex);
            }
            return err;
        }

        private static CyErr GetName(String line, out String name)
        {
            // The name is trimmed first. A leading quote requires a trailing one, and both are
            // then removed, so a quoted name keeps its inner spaces.
            name = line.Trim();
            CyErr err = CyErr.Ok;
            if (String.IsNullOrWhiteSpace(name))
                err = new CyErr("Line is null or empty");
            else if (name[0] == '"')
            {
                if (name[name.Length - 1] != '"')
                    err = new CyErr("Line '{0}' is not properly formated, it must be properly quoted", name);
                else
                    name = name.Substring(1, name.Length - 2);
            }
            return err;
        }
    }

    /// <summary>
    /// One routed net from the result file, holding its switches and terminals in file order; the
    /// first terminal is taken as the driver.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Name}")]
    public class CySjRoutedNet
    {
        public readonly String Name;
        private List<CySjRoutedItem> m_items;
        private CySjRoutedTerminal m_driver;

        public CySjRoutedNet(String name)
        {
            Name = name;
            m_items = new List<CySjRoutedItem>();
        }

        public Boolean HasElements
        {
            get { return m_items.Count > 0; }
        }
        public IEnumerable<CySjRoutedItem> Items
        {
            get
            {
                return m_items;
            }
        }
        public CySjRoutedTerminal Driver
        {
            get { return m_driver; }
        }

        /// <summary>
        /// Filters Items lazily and keeps file order.
        /// </summary>
        public IEnumerable<CySjRoutedSwitch> Switches
        {
            get
            {
                foreach (CySjRoutedItem item in Items)
                    if (item is CySjRoutedSwitch)
                        yield return item as CySjRoutedSwitch;
            }
        }
        public IEnumerable<CySjRoutedTerminal> Terminals
        {
            get
            {
                foreach (CySjRoutedItem item in Items)
                    if (item is CySjRoutedTerminal)
                        yield return item as CySjRoutedTerminal;
            }
        }

        internal void AddSwitch(String name)
        {
            m_items.Add(new CySjRoutedSwitch(name));
        }
        /// <summary>
        /// The first terminal added becomes the driver with direction OUT, and every later terminal
        /// gets IN. The order of term lines in the file therefore decides which pin drives the net.
        /// </summary>
        internal void AddTerminal(String name)
        {
            CyDirection d = CyDirection.IN;
            if (m_driver == null)
                d = CyDirection.OUT;
            CySjRoutedTerminal t = new CySjRoutedTerminal(name, d);
            m_items.Add(t);
            if (m_driver == null)
                m_driver = t;
        }
    }

    /// <summary>
    /// Base for routed entries; it keeps the name exactly as read from the file.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Fullname}")]
    public abstract class CySjRoutedItem
    {
        public readonly String Fullname;

        protected CySjRoutedItem(String name)
        {
            Fullname = name;
        }
    }

    /// <summary>
    /// A switch named "from==&gt;to", or just "to". Each side is split into an instance path and an
    /// end name.
    /// </summary>
    public class CySjRoutedSwitch : CySjRoutedItem
    {
        public String From { get; private set; }
        public String[] FromPath { get; private set; }
        public String To { get; private set; }
        public String[] ToPath { get; private set; }

        public CySjRoutedSwitch(String name)
            : base(name)
        {
            Parse();
        }

        /// <summary>
        /// Each side is split at '.', and the text before the first dot is split at ':' into the
        /// path. With a dot, the text after it is the end name and the whole colon list is the
        /// path. Without a dot, the last colon part is the name and the rest is the path. For
        /// example, "a:b.x==&gt;c:d:e" gives From x, FromPath [a,b], To e, ToPath [c,d].
        /// </summary>
        private void Parse()
        {
            String f = null;
            String t = null;
            String[] parts = Fullname.Split(new String[] { "==>" }, StringSplitOptions.RemoveEmptyEntries);
            // With no arrow only the destination is known, so From is null and FromPath is left
            // unset.
            if (parts.Length == 1)
                t = Fullname;
            else
            {
                // Only the first two parts split at the arrow are used.
                f = parts[0];
                t = parts[1];
            }
            parts = t.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            String[] path = parts[0].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2)
                To = parts[1];
            else
            {
                To = path[path.Length - 1];
                Array.Resize(ref path, path.Length - 1);
            }
            ToPath = path;
            if (f != null)
            {
                parts = f.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                path = parts[0].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2)
                    From = parts[1];
                else
                {
                    From = path[path.Length - 1];
                    Array.Resize(ref path, path.Length - 1);
                }
                FromPath = path;
            }
            else
            {
                From = null;
            }
        }
    }
    /// <summary>
    /// A terminal named "inst1:inst2.pin" gets Name pin and InstancePath [inst1, inst2]. A name
    /// without a '.' becomes the whole Name and leaves InstancePath null.
    /// </summary>
    public class CySjRoutedTerminal : CySjRoutedItem
    {
        public String Name { get; private set; }
        public String[] InstancePath { get; private set; }
        public CyDirection Direction { get; private set; }

        public CySjRoutedTerminal(String name, CyDirection dir)
            : base(name)
        {
            Parse();
            Direction = dir;
        }

        private void Parse()
        {
            String[] parts = Fullname.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 1)
                Name = parts[0];
            else
            {
                Name = parts[1];
                InstancePath = parts[0].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }
    }

    /// <summary>
    /// Shows router messages through CyStsMsgMgr under component "rtr": M0004 for errors, M0005 for
    /// warnings and M0006 for informational messages, each with an External wrapper.
    /// </summary>
    public static class rtr
    {
        public static CyStsMsgDisp.CyDialogResult M0004(CyStsMsgMgr msgMgr, string message)
        {
            // The manager's localized summary for this code is used as the format string, and the
            // router's message fills its {0}; the default format is just the message itself.
            string summaryFormatted = "{0}";
            string descFormatted = "The router reported an error. See the error message for details.";
            string summaryLocalized = msgMgr.GetLocalizedSummary("rtr", "M0004", summaryFormatted);
            string descLocalized = msgMgr.GetLocalizedDesc("rtr", "M0004", descFormatted);
            var displaySummary = string.Format(summaryLocalized ,message);
            CyDocLoc docLoc;
            string docMsg = msgMgr.CyFormatMsg(out docLoc, "rtr", "M0004", CyStsMsgFormat.SUMMARY_ONLY, displaySummary);
            // All three codes pass level CRITICAL and result OK; only the message type and the
            // description differ.
            return msgMgr.ShowMsg("rtr", "M0004", docMsg, displaySummary, descLocalized, null
                            , CyStsMsgLevel.CRITICAL, CyStsMsgType.MSG_ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }

		/// <summary>
		/// Alias that shows the message as router error M0004.
		/// </summary>
		public static CyStsMsgDisp.CyDialogResult ExternalError( CyStsMsgMgr msgMgr, string message)
		{
			return M0004(msgMgr, message);
		}

        public static CyStsMsgDisp.CyDialogResult M0005(CyStsMsgMgr msgMgr, string message)
        {
            string summaryFormatted = "{0}";
            string descFormatted = "The router reported a warning. See the warning message for details. Additional information may be available in the timing report file.";
            string summaryLocalized = msgMgr.GetLocalizedSummary("rtr", "M0005", summaryFormatted);
            string descLocalized = msgMgr.GetLocalizedDesc("rtr", "M0005", descFormatted);
            var displaySummary = string.Format(summaryLocalized ,message);
            CyDocLoc docLoc;
            string docMsg = msgMgr.CyFormatMsg(out docLoc, "rtr", "M0005", CyStsMsgFormat.SUMMARY_ONLY, displaySummary);
            return msgMgr.ShowMsg("rtr", "M0005", docMsg, displaySummary, descLocalized, null
                            , CyStsMsgLevel.CRITICAL, CyStsMsgType.MSG_WARNING, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }

		public static CyStsMsgDisp.CyDialogResult ExternalWarning( CyStsMsgMgr msgMgr, string message)
		{
			return M0005(msgMgr, message);
		}

        public static CyStsMsgDisp.CyDialogResult M0006(CyStsMsgMgr msgMgr, string message)
        {
            string summaryFormatted = "{0}";
            string descFormatted = "The router provided an informational message. See the message for details. Additional information may be available in the timing report file.";
            string summaryLocalized = msgMgr.GetLocalizedSummary("rtr", "M0006", summaryFormatted);
            string descLocalized = msgMgr.GetLocalizedDesc("rtr", "M0006", descFormatted);
            var displaySummary = string.Format(summaryLocalized ,message);
            CyDocLoc docLoc;
            string docMsg = msgMgr.CyFormatMsg(out docLoc, "rtr", "M0006", CyStsMsgFormat.SUMMARY_ONLY, displaySummary);
            return msgMgr.ShowMsg("rtr", "M0006", docMsg, displaySummary, descLocalized, null
                            , CyStsMsgLevel.CRITICAL, CyStsMsgType.MSG_INFO, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }

		public static CyStsMsgDisp.CyDialogResult ExternalInfo( CyStsMsgMgr msgMgr, string message)
		{
			return M0006(msgMgr, message);
		}
    }

}
