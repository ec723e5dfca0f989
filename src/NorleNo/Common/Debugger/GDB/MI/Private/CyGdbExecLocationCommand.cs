/*
 * Asks GDB with -file-list-exec-source-file for the source file and line of a thread's current
 * location and passes them to the callback as a CyReturnedExecLocation.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public class CyGdbExecLocationCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedExecLocation, Tclient>, Tclient>
    {
        #region Constructors
        public CyGdbExecLocationCommand(int thread, ReturnedDataReply<CyReturnedExecLocation, Tclient> cb, Tclient client)
            : base(string.Format("-file-list-exec-source-file --thread {0}", thread), cb, client)
        {
        }
        #endregion

        #region CyGdbCommand implementation

        public override CyGdbCommandType CommandType
        {
            get { return CyGdbCommandType.DATA_READ; }
        }

        public override bool ParseResult(string result)
        {
            CyGdbResult resultVals = new CyGdbResult();
            CyErr error = resultVals.Parse(result);

            string fileName = string.Empty;
            string fullName = string.Empty;
            // These defaults stay for any field the reply lacks, including after a failed parse,
            // and the callback still gets the location along with the error.
            int line = 0;

            if (resultVals.IsString("file")) { fileName = resultVals["file"].String; }
            // Forward slashes become backslashes, so C:/src/a.c becomes C:\src\a.c; file is left
            // as GDB gave it.
            if (resultVals.IsString("fullname")) { fullName = resultVals["fullname"].String.Replace("/", "\\"); }
            if (resultVals.IsInteger("line")) { line = resultVals["line"].Integer; }

            CyReturnedExecLocation retLoc = new CyReturnedExecLocation(fileName, fullName, line);

            Callback(error, Client, retLoc);

            return error.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback(error, Client, null);
        }
        #endregion
    }
}
