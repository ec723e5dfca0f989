/*
 * Builds and raises the device database's status messages. Each numbered method takes a default
 * English summary and description and asks the message manager for localized versions under the
 * module tag "ddb" and its own id. It then fills the summary's placeholders from its arguments,
 * has CyFormatMsg frame the text with a location format, and passes everything to ShowMsg,
 * returning the dialog result it gets back. Each numbered method has a named wrapper that forwards
 * its arguments unchanged, so callers can use either name. The class has no fields, so every call
 * depends only on its arguments and the manager passed in.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb
{
    /// <summary>
    /// Static and field-free. The numbered methods and their wrappers are internal, except the
    /// M3001 to M3004 group and its wrappers, which are public; changing a message's text, type or
    /// format means editing the numbered method, since the wrappers add nothing.
    /// </summary>
    public static class ddb
    {
        /// <summary>
        /// Reports an empty device catalog as an error with no source location. errMsg fills the
        /// parenthesised slot, so errMsg "none loaded" yields "Empty Device Catalog created: (none
        /// loaded). " with the trailing space kept.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0002(CyStsMsgMgr msgMgr, string errMsg)
        {
            string sum = "Empty Device Catalog created: ({0}). ";
            string desc = "The device catalog is empty. Contact Customer Support.";
            // Both lookups are keyed by the module tag and the id, with the English text passed
            // along. Whatever comes back becomes the format string below, so a localized summary
            // must keep the same placeholder numbers.
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M0002", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M0002", desc);
            // string.Format throws FormatException if the text refers to an index beyond the
            // arguments given. For example, a summary containing {1} would throw here, because
            // only errMsg is supplied.
            string glsum = string.Format(lsum, errMsg);

            // csvDoc is assigned by CyFormatMsg through its out parameter. That call therefore has
            // to come before ShowMsg, which receives csvDoc as its last argument; the compiler
            // will not accept the reverse order.
            CyDocLoc csvDoc;
            // LONG_NOSRCLOC takes no location argument after glsum. The other formats in this
            // class each take one: SRCLOC takes a file, LONG an application name, and SHORT a file
            // and a line.
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M0002", CyStsMsgFormat.LONG_NOSRCLOC, glsum);

            // Both the framed glmsg and the bare glsum are passed, along with the localized
            // description. The null sixth argument and the NORMAL level are the same in every
            // message here; only the type and the expected result vary.
            return msgMgr.ShowMsg("ddb", "M0002", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL,
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M0002 unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult EmptyDevCatalog(CyStsMsgMgr msgMgr, string errMsg)
        {
            return ddb.M0002(msgMgr, errMsg);
        }
        /// <summary>
        /// Raised as a WARNING with CyStsMsgResult.NO_DISPLAY. It is the only message in this class
        /// with either setting; every other message uses OK, with type ERROR or NOTE.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0003_deprecated(CyStsMsgMgr msgMgr)
        {
            string sum = "Do not distribute outside of Galdenia. Gen4 devices are currently enabled by default in this build.";
            string desc = "Gen4 is a protected device and cannot be exposed to customers without explicit permission from the relevant BU.";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M0003", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M0003", desc);
            // Format is called with no arguments, yet it still parses the text. A localized
            // summary containing a lone brace or any {n} placeholder would throw FormatException,
            // so literal braces must be written doubled.
            string glsum = string.Format(lsum);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M0003", CyStsMsgFormat.LONG_NOSRCLOC, glsum);

            return msgMgr.ShowMsg("ddb", "M0003", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL,
                CyStsMsgType.WARNING, CyStsMsgResult.NO_DISPLAY, csvDoc  );
        }

        /// <summary>
        /// Forwards to M0003_deprecated with the same manager and nothing else.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult Gen4DevicesEnabled_deprecated(CyStsMsgMgr msgMgr)
        {
            return ddb.M0003_deprecated(msgMgr);
        }
        /// <summary>
        /// Error for a failed load of a part definition file, with no source location. detail lands
        /// inside the parentheses, so detail "bad header" gives "An error occurred loading a
        /// critical part definition file: (bad header)."
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0004(CyStsMsgMgr msgMgr, string detail)
        {
            string sum = "An error occurred loading a critical part definition file: ({0}).";
            string desc = "The tool encountered a fatal internal error and is unable to continue processing.";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M0004", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M0004", desc);
            string glsum = string.Format(lsum, detail);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M0004", CyStsMsgFormat.LONG_NOSRCLOC, glsum);

            return msgMgr.ShowMsg("ddb", "M0004", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL,
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards detail unchanged to M0004.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult DataFileParseError(CyStsMsgMgr msgMgr, string detail)
        {
            return ddb.M0004(msgMgr, detail);
        }
        /// <summary>
        /// Missing-file error framed by file only. msgSrcFile goes to CyFormatMsg for the SRCLOC
        /// frame, while why, not msgSrcFile, fills the summary's slot, so the two strings can name
        /// different things.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M1000(CyStsMsgMgr msgMgr, string msgSrcFile, string why)
        {
            string sum = "Unable to find file: ({0})";
            // The default description is empty. ldesc is still looked up and passed to ShowMsg,
            // which keeps this id the same shape as the messages that do carry a description.
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M1000", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M1000", desc);
            string glsum = string.Format(lsum, why);

            CyDocLoc csvDoc;
            // SRCLOC is given msgSrcFile but no line number, unlike the SHORT messages further
            // down.
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M1000", CyStsMsgFormat.SRCLOC, glsum, msgSrcFile);

            return msgMgr.ShowMsg("ddb", "M1000", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards msgSrcFile and why to M1000 in the same order.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult FileNotFound(CyStsMsgMgr msgMgr, string msgSrcFile, string why)
        {
            return ddb.M1000(msgMgr, msgSrcFile, why);
        }
        /// <summary>
        /// Internal parser error framed by application name. The LONG format takes msgAppName
        /// instead of a file, so no file or line appears, and why fills the parentheses.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M1001(CyStsMsgMgr msgMgr, string msgAppName, string why)
        {
            string sum = "Internal parser error: ({0})";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M1001", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M1001", desc);
            string glsum = string.Format(lsum, why);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M1001", CyStsMsgFormat.LONG, glsum, msgAppName);

            return msgMgr.ShowMsg("ddb", "M1001", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M1001 unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult InternalError(CyStsMsgMgr msgMgr, string msgAppName, string why)
        {
            return ddb.M1001(msgMgr, msgAppName, why);
        }
        /// <summary>
        /// The summary uses a semicolon and no parentheses, so details "input required" gives "No
        /// file specified; input required".
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M1002(CyStsMsgMgr msgMgr, string msgAppName, string details)
        {
            string sum = "No file specified; {0}";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M1002", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M1002", desc);
            string glsum = string.Format(lsum, details);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M1002", CyStsMsgFormat.LONG, glsum, msgAppName);

            return msgMgr.ShowMsg("ddb", "M1002", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards msgAppName and details to M1002.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult NoFileSpecified(CyStsMsgMgr msgMgr, string msgAppName, string details)
        {
            return ddb.M1002(msgMgr, msgAppName, details);
        }
        /// <summary>
        /// General-purpose note. The default summary is just {0}, so the caller's text makes up the
        /// whole summary.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M1003(CyStsMsgMgr msgMgr, string note)
        {
            // note is an argument, not the format string, so braces inside the note are not parsed
            // and cannot make Format throw. Only a localized summary with extra placeholders can.
            string sum = "{0}";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M1003", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M1003", desc);
            string glsum = string.Format(lsum, note);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M1003", CyStsMsgFormat.LONG_NOSRCLOC, glsum);

            // Raised as NOTE instead of ERROR. M2005 is the only other message here with this
            // type.
            return msgMgr.ShowMsg("ddb", "M1003", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.NOTE, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards note to M1003.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult Note(CyStsMsgMgr msgMgr, string note)
        {
            return ddb.M1003(msgMgr, note);
        }
        /// <summary>
        /// Parse error pinned to a file and line. expValues is wrapped in quotes, so expValues ";"
        /// gives "Parse error. Expected \";\"." and CyFormatMsg adds the location.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M1004(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string expValues)
        {
            string sum = "Parse error. Expected \"{0}\".";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M1004", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M1004", desc);
            string glsum = string.Format(lsum, expValues);

            CyDocLoc csvDoc;
            // SHORT takes both msgSrcFile and msgSrcLine. The same two location arguments are
            // passed by every message from M1004 to M1017.
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M1004", CyStsMsgFormat.SHORT, glsum, msgSrcFile, msgSrcLine);

            return msgMgr.ShowMsg("ddb", "M1004", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards file, line and expected values to M1004.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult ParseErrorExpected(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string expValues)
        {
            return ddb.M1004(msgMgr, msgSrcFile, msgSrcLine, expValues);
        }
        /// <summary>
        /// Rejects an entity name found at a file position. The name appears in quotes inside the
        /// summary.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M1005(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string entityName)
        {
            string sum = "Invalid entity name \"{0}\".";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M1005", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M1005", desc);
            string glsum = string.Format(lsum, entityName);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M1005", CyStsMsgFormat.SHORT, glsum, msgSrcFile, msgSrcLine);

            return msgMgr.ShowMsg("ddb", "M1005", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M1005 in the same argument order.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult InvalidEntityName(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string entityName)
        {
            return ddb.M1005(msgMgr, msgSrcFile, msgSrcLine, entityName);
        }
        /// <summary>
        /// Summary with two slots: sigName fills {0} and attrName fills {1}, so swapping the
        /// arguments swaps them in the text. sigName "clk" with attrName "slew" gives "Unable to
        /// find signal \"clk\" for attribute \"slew\"."
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M1006(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string sigName, string attrName)
        {
            string sum = "Unable to find signal \"{0}\" for attribute \"{1}\".";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M1006", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M1006", desc);
            string glsum = string.Format(lsum, sigName, attrName);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M1006", CyStsMsgFormat.SHORT, glsum, msgSrcFile, msgSrcLine);

            return msgMgr.ShowMsg("ddb", "M1006", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M1006, keeping sigName before attrName.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult CantFindAttrSignal(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string sigName, string attrName)
        {
            return ddb.M1006(msgMgr, msgSrcFile, msgSrcLine, sigName, attrName);
        }
        /// <summary>
        /// Invalid attribute type at a file position. attrType is quoted as given.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M1007(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string attrType)
        {
            string sum = "Invalid attribute type \"{0}\".";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M1007", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M1007", desc);
            string glsum = string.Format(lsum, attrType);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M1007", CyStsMsgFormat.SHORT, glsum, msgSrcFile, msgSrcLine);

            return msgMgr.ShowMsg("ddb", "M1007", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M1007 unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult InvalidAttrType(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string attrType)
        {
            return ddb.M1007(msgMgr, msgSrcFile, msgSrcLine, attrType);
        }
        /// <summary>
        /// bitLitValue is an int, boxed into the Format call and printed as its decimal text. For
        /// example, 2 gives "Invalid single-bit literal with value \"2\"."
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M1008(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, int bitLitValue)
        {
            string sum = "Invalid single-bit literal with value \"{0}\".";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M1008", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M1008", desc);
            string glsum = string.Format(lsum, bitLitValue);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M1008", CyStsMsgFormat.SHORT, glsum, msgSrcFile, msgSrcLine);

            return msgMgr.ShowMsg("ddb", "M1008", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M1008 unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult InvalidBitLiteral(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, int bitLitValue)
        {
            return ddb.M1008(msgMgr, msgSrcFile, msgSrcLine, bitLitValue);
        }
        /// <summary>
        /// The same lookup failure as M1006 but with no attribute, so the summary has a single
        /// slot.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M1009(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string sigName)
        {
            string sum = "Unable to find signal \"{0}\".";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M1009", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M1009", desc);
            string glsum = string.Format(lsum, sigName);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M1009", CyStsMsgFormat.SHORT, glsum, msgSrcFile, msgSrcLine);

            return msgMgr.ShowMsg("ddb", "M1009", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M1009 unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult CantFindSignal(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string sigName)
        {
            return ddb.M1009(msgMgr, msgSrcFile, msgSrcLine, sigName);
        }
        /// <summary>
        /// File-and-line form of the multiple-driver error. M2006 has the same English summary but
        /// is framed by application name with the LONG format, so callers choose by whether they
        /// have a source position.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M1010(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string sigName)
        {
            string sum = "Signal \"{0}\" driven more than once.";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M1010", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M1010", desc);
            string glsum = string.Format(lsum, sigName);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M1010", CyStsMsgFormat.SHORT, glsum, msgSrcFile, msgSrcLine);

            return msgMgr.ShowMsg("ddb", "M1010", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Reaches M1010 with a file and line. TooManySignalDrivers, by contrast, reaches M2006
        /// with an application name.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult TooManySignalDriversAtFileLine(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string sigName)
        {
            return ddb.M1010(msgMgr, msgSrcFile, msgSrcLine, sigName);
        }
        /// <summary>
        /// portName fills {0} and compTypeName fills {1}. For example, "D" and "dff" gives
        /// "Unexpected port name \"D\" on component of type \"dff\"."
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M1011(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string portName, string compTypeName)
        {
            string sum = "Unexpected port name \"{0}\" on component of type \"{1}\".";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M1011", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M1011", desc);
            string glsum = string.Format(lsum, portName, compTypeName);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M1011", CyStsMsgFormat.SHORT, glsum, msgSrcFile, msgSrcLine);

            return msgMgr.ShowMsg("ddb", "M1011", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M1011, keeping portName before compTypeName.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult UnexpectedPortName(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string portName, string compTypeName)
        {
            return ddb.M1011(msgMgr, msgSrcFile, msgSrcLine, portName, compTypeName);
        }
        /// <summary>
        /// Takes an int like M1008 and substitutes it inside quotes in the same way.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M1012(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, int bitLitValue)
        {
            string sum = "Invalid literal bit array \"{0}\".";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M1012", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M1012", desc);
            string glsum = string.Format(lsum, bitLitValue);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M1012", CyStsMsgFormat.SHORT, glsum, msgSrcFile, msgSrcLine);

            return msgMgr.ShowMsg("ddb", "M1012", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M1012 unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult InvalidBitLitInArray(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, int bitLitValue)
        {
            return ddb.M1012(msgMgr, msgSrcFile, msgSrcLine, bitLitValue);
        }
        /// <summary>
        /// portName fills the quoted slot and why fills the parentheses. For example, "Q" with
        /// "output port" gives "OTHERS not allowed on port \"Q\": (output port)".
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M1013(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string portName, string why)
        {
            string sum = "OTHERS not allowed on port \"{0}\": ({1})";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M1013", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M1013", desc);
            string glsum = string.Format(lsum, portName, why);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M1013", CyStsMsgFormat.SHORT, glsum, msgSrcFile, msgSrcLine);

            return msgMgr.ShowMsg("ddb", "M1013", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M1013, keeping portName before why.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult OthersNotAllowed(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string portName, string why)
        {
            return ddb.M1013(msgMgr, msgSrcFile, msgSrcLine, portName, why);
        }
        /// <summary>
        /// Reports a port whose PORT MAP contains OTHERS more than once. Only the port name is
        /// substituted.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M1014(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string portName)
        {
            string sum = "OTHERS in PORT MAP more than once for port \"{0}\".";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M1014", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M1014", desc);
            string glsum = string.Format(lsum, portName);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M1014", CyStsMsgFormat.SHORT, glsum, msgSrcFile, msgSrcLine);

            return msgMgr.ShowMsg("ddb", "M1014", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M1014 unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult TooManyOthers(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string portName)
        {
            return ddb.M1014(msgMgr, msgSrcFile, msgSrcLine, portName);
        }
        /// <summary>
        /// Generic lookup failure at a file position. The generic's name is quoted as given.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M1015(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string genericName)
        {
            string sum = "Unable to locate integer-valued generic \"{0}\".";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M1015", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M1015", desc);
            string glsum = string.Format(lsum, genericName);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M1015", CyStsMsgFormat.SHORT, glsum, msgSrcFile, msgSrcLine);

            return msgMgr.ShowMsg("ddb", "M1015", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M1015 unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult UnableToFindGeneric(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string genericName)
        {
            return ddb.M1015(msgMgr, msgSrcFile, msgSrcLine, genericName);
        }
        /// <summary>
        /// M1016 and M1017 differ only in their id and in the words "too many" versus "too few".
        /// Each takes just the port name, so no signal counts appear in the text.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M1016(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string portName)
        {
            string sum = "Wide port \"{0}\" is associated with too many signals.";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M1016", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M1016", desc);
            string glsum = string.Format(lsum, portName);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M1016", CyStsMsgFormat.SHORT, glsum, msgSrcFile, msgSrcLine);

            return msgMgr.ShowMsg("ddb", "M1016", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M1016 unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult WidePortHasTooManySignals(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string portName)
        {
            return ddb.M1016(msgMgr, msgSrcFile, msgSrcLine, portName);
        }
        internal static CyStsMsgDisp.CyDialogResult M1017(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string portName)
        {
            string sum = "Wide port \"{0}\" is associated with too few signals.";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M1017", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M1017", desc);
            string glsum = string.Format(lsum, portName);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M1017", CyStsMsgFormat.SHORT, glsum, msgSrcFile, msgSrcLine);

            return msgMgr.ShowMsg("ddb", "M1017", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M1017 unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult WidePortHasTooFewSignals(CyStsMsgMgr msgMgr, string msgSrcFile, int msgSrcLine, string portName)
        {
            return ddb.M1017(msgMgr, msgSrcFile, msgSrcLine, portName);
        }
        /// <summary>
        /// Command-line argument missing information, framed by application name. arg and missing
        /// fill the two slots in order, so "-o" with "output path" gives "Argument \"-o\" is
        /// missing the following information: output path".
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M2000(CyStsMsgMgr msgMgr, string msgAppName, string arg, string missing)
        {
            string sum = "Argument \"{0}\" is missing the following information: {1}";
            string desc = "The given option expected some additional information, but didn't find it on the command line.";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M2000", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M2000", desc);
            string glsum = string.Format(lsum, arg, missing);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M2000", CyStsMsgFormat.LONG, glsum, msgAppName);

            return msgMgr.ShowMsg("ddb", "M2000", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL,
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M2000, keeping arg before missing.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult ArgumentMissingInfo(CyStsMsgMgr msgMgr, string msgAppName, string arg, string missing)
        {
            return ddb.M2000(msgMgr, msgAppName, arg, missing);
        }
        /// <summary>
        /// The options file name is quoted as given, and the message is framed by application name.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M2001(CyStsMsgMgr msgMgr, string msgAppName, string fileName)
        {
            string sum = "The options file \"{0}\" does not exist or could not be opened.";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M2001", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M2001", desc);
            string glsum = string.Format(lsum, fileName);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M2001", CyStsMsgFormat.LONG, glsum, msgAppName);

            return msgMgr.ShowMsg("ddb", "M2001", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M2001 unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult InvalidOptionsFile(CyStsMsgMgr msgMgr, string msgAppName, string fileName)
        {
            return ddb.M2001(msgMgr, msgAppName, fileName);
        }
        /// <summary>
        /// Reports a requested abort. The method only builds and shows the message and returns
        /// ShowMsg's result, so any stopping of execution is left to the caller.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M2002(CyStsMsgMgr msgMgr, string msgAppName)
        {
            string sum = "Aborting execution as requested via the -.fdbthrowup option.";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M2002", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M2002", desc);
            // Same no-argument Format as in M0003_deprecated, so any literal braces in a localized
            // summary must be doubled.
            string glsum = string.Format(lsum);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M2002", CyStsMsgFormat.LONG, glsum, msgAppName);

            return msgMgr.ShowMsg("ddb", "M2002", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL,
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M2002 with only the application name.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult DBThrowUp(CyStsMsgMgr msgMgr, string msgAppName)
        {
            return ddb.M2002(msgMgr, msgAppName);
        }
        /// <summary>
        /// Fixed-text assertion failure. The caller's only input is the application name used for
        /// the LONG frame.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M2003(CyStsMsgMgr msgMgr, string msgAppName)
        {
            string sum = "Fundamental assertion failed.";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M2003", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M2003", desc);
            string glsum = string.Format(lsum);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M2003", CyStsMsgFormat.LONG, glsum, msgAppName);

            return msgMgr.ShowMsg("ddb", "M2003", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL,
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M2003 unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult DemandFailed(CyStsMsgMgr msgMgr, string msgAppName)
        {
            return ddb.M2003(msgMgr, msgAppName);
        }
        /// <summary>
        /// Property lookup failure framed by application name. propName is quoted in the summary.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M2004(CyStsMsgMgr msgMgr, string msgAppName, string propName)
        {
            string sum = "Unable to locate property \"{0}\".";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M2004", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M2004", desc);
            string glsum = string.Format(lsum, propName);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M2004", CyStsMsgFormat.LONG, glsum, msgAppName);

            return msgMgr.ShowMsg("ddb", "M2004", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL,
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M2004 unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult CannotLocateProperty(CyStsMsgMgr msgMgr, string msgAppName, string propName)
        {
            return ddb.M2004(msgMgr, msgAppName, propName);
        }
        /// <summary>
        /// Informational note about an attribute set by a rule. Its four slots are filled in the
        /// order ruleType, pattern, attributeName, compName, so "regex", "clk*", "slew", "U1" gives
        /// "Using \"regex\" rule \"clk*\" to set attribute \"slew\" on \"U1\"."
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M2005(CyStsMsgMgr msgMgr, string msgAppName, string ruleType, string pattern, string attributeName, string compName)
        {
            string sum = "Using \"{0}\" rule \"{1}\" to set attribute \"{2}\" on \"{3}\".";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M2005", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M2005", desc);
            string glsum = string.Format(lsum, ruleType, pattern, attributeName, compName);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M2005", CyStsMsgFormat.LONG, glsum, msgAppName);

            return msgMgr.ShowMsg("ddb", "M2005", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.NOTE, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards all four values to M2005 in the same order; reordering them here would silently
        /// mislabel the text.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult SetAttributeFromRule(CyStsMsgMgr msgMgr, string msgAppName, string ruleType, string pattern, string attributeName, string compName)
        {
            return ddb.M2005(msgMgr, msgAppName, ruleType, pattern, attributeName, compName);
        }
        /// <summary>
        /// Same English summary as M1010, but it takes no file or line, and its LONG frame is built
        /// from msgAppName.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M2006(CyStsMsgMgr msgMgr, string msgAppName, string sigName)
        {
            string sum = "Signal \"{0}\" driven more than once.";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M2006", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M2006", desc);
            string glsum = string.Format(lsum, sigName);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M2006", CyStsMsgFormat.LONG, glsum, msgAppName);

            return msgMgr.ShowMsg("ddb", "M2006", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL,
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M2006 unchanged.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult TooManySignalDrivers(CyStsMsgMgr msgMgr, string msgAppName, string sigName)
        {
            return ddb.M2006(msgMgr, msgAppName, sigName);
        }
        /// <summary>
        /// portName fills {0} and sigName fills {1}, naming the port and the signal that would mix
        /// analog with digital.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M2007(CyStsMsgMgr msgMgr, string msgAppName, string portName, string sigName)
        {
            string sum = "Attempting to mix analog and digital signals on port \"{0}\" with signal \"{1}\".";
            string desc = "";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M2007", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M2007", desc);
            string glsum = string.Format(lsum, portName, sigName);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M2007", CyStsMsgFormat.LONG, glsum, msgAppName);

            return msgMgr.ShowMsg("ddb", "M2007", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL,
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M2007, keeping portName before sigName.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult MixedSignalTypes(CyStsMsgMgr msgMgr, string msgAppName, string portName, string sigName)
        {
            return ddb.M2007(msgMgr, msgAppName, portName, sigName);
        }
        /// <summary>
        /// Public, like the remaining messages and their wrappers. device and errMsg fill the two
        /// summary slots, while msgSrcFile is used only for the SRCLOC frame.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M3001(CyStsMsgMgr msgMgr, string msgSrcFile, string device, string errMsg)
        {
            string sum = "Unable to open the datasheet for \"{0}\": ({1})";
            string desc = "The attempt to open the datasheet for the currently selected device failed.";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M3001", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M3001", desc);
            string glsum = string.Format(lsum, device, errMsg);

            CyDocLoc csvDoc;
            // SRCLOC with a file and no line, as in M1000.
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M3001", CyStsMsgFormat.SRCLOC, glsum, msgSrcFile);

            return msgMgr.ShowMsg("ddb", "M3001", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M3001, keeping device before errMsg.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult CannotOpenDataSheet(CyStsMsgMgr msgMgr, string msgSrcFile, string device, string errMsg)
        {
            return ddb.M3001(msgMgr, msgSrcFile, device, errMsg);
        }
        /// <summary>
        /// Takes only the device name, which appears in single quotes in the summary. LONG_NOSRCLOC
        /// needs no file or application name.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M3002(CyStsMsgMgr msgMgr, string device)
        {
            string sum = "Cannot open datasheet. The selected device, '{0}', does not have a datasheet associated with it.";
            string desc = "The device specified does not contain a datasheet. This is due to a bug in the device catalog.";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M3002", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M3002", desc);
            string glsum = string.Format(lsum, device);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M3002", CyStsMsgFormat.LONG_NOSRCLOC, glsum);

            return msgMgr.ShowMsg("ddb", "M3002", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL,
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards the device name to M3002.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult NoDataSheetForDevice(CyStsMsgMgr msgMgr, string device)
        {
            return ddb.M3002(msgMgr, device);
        }
        /// <summary>
        /// Message about the filter selection that takes no arguments. Its long description goes to
        /// ShowMsg as ldesc, while only the short summary is framed into glmsg.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M3003(CyStsMsgMgr msgMgr)
        {
            string sum = "At least one filter item must be checked.";
            string desc = "The filter options cannot be committed unless at least one option has been checked. Please check at least one item then the changes can be committed by either clicking off the drop-down of options or pressing the Enter key. To cancel your current changes press the Esc key.";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M3003", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M3003", desc);
            // No-argument Format again, so doubled braces are required in any localized summary.
            string glsum = string.Format(lsum);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M3003", CyStsMsgFormat.LONG_NOSRCLOC, glsum);

            return msgMgr.ShowMsg("ddb", "M3003", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards to M3003 with the manager only.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult NoFilterItemChecked(CyStsMsgMgr msgMgr)
        {
            return ddb.M3003(msgMgr);
        }
        /// <summary>
        /// why is appended after a space, so an empty why leaves "Errors happened during the
        /// download process. " with a trailing space.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M3004(CyStsMsgMgr msgMgr, string why)
        {
            string sum = "Errors happened during the download process. {0}";
            string desc = "The errors are written to the output log.";
            string lsum = msgMgr.GetLocalizedSummary("ddb", "M3004", sum);
            string ldesc = msgMgr.GetLocalizedDesc("ddb", "M3004", desc);
            string glsum = string.Format(lsum, why);

            CyDocLoc csvDoc;
            string glmsg = msgMgr.CyFormatMsg(out csvDoc, "ddb", "M3004", CyStsMsgFormat.LONG_NOSRCLOC, glsum);

            return msgMgr.ShowMsg("ddb", "M3004", glmsg, glsum, ldesc, null, CyStsMsgLevel.NORMAL, 
                CyStsMsgType.ERROR, CyStsMsgResult.OK, csvDoc  );
        }

        /// <summary>
        /// Forwards why to M3004.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult CouldNotDownloadFile(CyStsMsgMgr msgMgr, string why)
        {
            return ddb.M3004(msgMgr, why);
        }
    }
}
