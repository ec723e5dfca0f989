/*
 * Lists breakpoints with -break-list and reports each one's number, hit count and ignore count.
 * The BreakpointTable body is walked entry by entry into CyBreakpointHitInfo objects, and the
 * array goes to the callback wrapped in CyReturnedBreakpointInfo.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public class CyGdbBreakListCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedBreakpointInfo, Tclient>, Tclient>
    {
        #region Constructors
        public CyGdbBreakListCommand(ReturnedDataReply<CyReturnedBreakpointInfo, Tclient> cb, Tclient client)
            : base("-break-list", cb, client)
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
            // Stays null when parsing fails or the reply has no BreakpointTable body, and the
            // callback then gets a wrapper around null.
            CyBreakpointHitInfo[] bkInfos = null;
            CyErr error = resultVals.Parse(result);

            if (error.IsOk)
            {
                if (resultVals.IsResult("BreakpointTable") && resultVals["BreakpointTable"].Result.IsResultList("body"))
                {
                    var bkpts = resultVals["BreakpointTable"].Result["body"].ResultList;
                    // Sized to the body count, so an entry without a bkpt result leaves a null
                    // slot at its index.
                    bkInfos = new CyBreakpointHitInfo[bkpts.Count];

                    for (int j = 0; j < bkpts.Count; ++j)
                    {
                        if (bkpts[j].IsResult("bkpt"))
                        {
                            CyGdbResult bkpt = bkpts[j]["bkpt"].Result;
                            int number = bkpt["number"].Integer;
                            uint times = (uint)bkpt["times"].Integer;
                            // A missing ignore field counts as 0.
                            uint ignore = (uint)(bkpt.IsInteger("ignore") ? bkpt["ignore"].Integer : 0);
                            bkInfos[j] = new CyBreakpointHitInfo(number, times, ignore);
                        }
                    }
                }
            }

            Callback(error, Client, new CyReturnedBreakpointInfo(bkInfos));
            return error.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            // On a command error the callback gets null rather than an empty wrapper.
            Callback(error, Client, null);
        }
        #endregion
    }
}
