/*
 * Abstract base for break commands that hands the command string, reply callback and client to
 * CyGdbCommand, reports BREAK as its command type for every subclass, and holds the
 * CyReturnedBreakPoint that subclasses store.
 */
using NorleNo.Common.Debugger.GDB;
using NorleNo.Common.Debugger.GDB.MI.Private;
using NorleNo.Common.Debugger;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    /// <summary>
    /// Common code for break commands
    /// </summary>
    public abstract class CyGdbBreakCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedBreakPoint, Tclient>, Tclient>
    {
        /// <summary>
        /// Constructs CyGdbBreakCommand
        /// </summary>
        protected CyGdbBreakCommand(string str, ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, Tclient client) : base(str, cb, client) {}

        /// <summary>
        /// Always BREAK
        /// </summary>
        public override CyGdbCommandType CommandType
        {
            get { return CyGdbCommandType.BREAK; }
        }

        /// <summary>
        /// Null until a subclass assigns it, because no constructor sets the backing field and only
        /// derived classes can call the setter.
        /// </summary>
        public CyReturnedBreakPoint BreakPoint
        {
            get { return m_bpt; }
            protected set { m_bpt = value; }
        }


        private CyReturnedBreakPoint m_bpt;
    }
}
