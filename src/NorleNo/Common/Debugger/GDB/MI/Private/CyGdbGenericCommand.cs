/*
 * Sends whatever command text the caller gives, typed UNKNOWN, and returns GDB's raw output lines
 * joined together as a CyReturnedData, on success and on error alike.
 */
using System.Text;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public class CyGdbGenericCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedData, Tclient>, Tclient>
    {
        #region Constructors
        public CyGdbGenericCommand(string cmd, ReturnedDataReply<CyReturnedData, Tclient> cb, Tclient client)
            : base(cmd, cb, client)
        {
        }
        #endregion

        #region CyGdbCommand implementation

        public override CyGdbCommandType CommandType
        {
            get { return CyGdbCommandType.UNKNOWN; }
        }

        public override bool ParseResult(string result)
        {
            CyGdbResult res = new CyGdbResult();

            StringBuilder sb = new StringBuilder();
            foreach (string line in m_output)
            {
                sb.Append(line);
            }

            // The parse decides only the error passed along; the returned data comes from
            // m_output, not from the parsed result.
            CyErr error = res.Parse(result);

            CyReturnedData retStr = new CyReturnedData(AllOutput);

            Callback(error, Client, retStr);

            return error.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            // Errors still pass whatever output has been collected.
            CyReturnedData retStr = new CyReturnedData(AllOutput);

            Callback(error, Client, retStr);
        }
        #endregion
        /// <summary>
        /// Rebuilt on each read by appending the lines with no separator, so lines a and b yield
        /// ab.
        /// </summary>
        private string AllOutput
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (string line in m_output)
                {
                    sb.Append(line);
                }
                return sb.ToString();
            }
        }
    }
}
