/*
 * Creates a GDB variable object for an expression in a given thread and frame. It reports the
 * object's name, type and child count together with an address and size taken from two optional
 * chained commands. Those commands are read when this reply is parsed, so they must have finished
 * first for their values to appear; if unset or empty, the address stays empty and the size 0. The
 * result is kept in Variable and passed to the callback, which is skipped when null.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;

namespace NorleNo.Common.Debugger.GDB.MI
{
    /// <summary>
    /// Create a new variable for the given expression
    /// </summary>
    class CyGdbVarCreateCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedVariableType, Tclient>, Tclient>
    {
        string expr;
        public CyGdbEvaluateExpressionCmd<Tclient> SizeCommand;
        public CyGdbEvaluateExpressionCmd<Tclient> AddrCommand;

        /// <summary>
        /// Example: expression count, thread 1 and frame 0 give "-var-create --thread 1 --frame 0 -
        /// * count". The dash lets GDB choose the object name, and the asterisk binds it to the
        /// current frame.
        /// </summary>
        public CyGdbVarCreateCommand
                (string expression,
                int thread,
                int frame,
                ReturnedDataReply<CyReturnedVariableType, Tclient> cb,
                Tclient client) :
            base(String.Format(
                    "-var-create --thread {0} --frame {1} - * {2}", 
                    thread,
                    frame, 
                    expression),
                cb, client)
        {
            expr = expression;
        }

        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.DATA_WRITE;
            }
        }

        public CyReturnedVariableType Variable
        {
            get;
            private set;
        }

        public override bool ParseResult(string result, IList<string> cliOutput)
        {
            CyGdbResult gdbResult = new CyGdbResult();
            CyErr err = gdbResult.Parse(result);

            if (err.IsOk)
            {
                string name = gdbResult["name"].String;
                string exp = expr;
                string type = gdbResult["type"].String;
                int childCount = gdbResult["numchild"].Integer;
                string addr = "";

                if (AddrCommand != null && !String.IsNullOrEmpty(AddrCommand.ResultValue))
                    addr = AddrCommand.ResultValue;

                // A size that is not a plain decimal integer, such as "0x10", fails TryParse and
                // leaves size at 0.
                int size = 0;
                if (SizeCommand != null && !String.IsNullOrEmpty(SizeCommand.ResultValue))
                    Int32.TryParse(SizeCommand.ResultValue, out size);

                Variable = new CyReturnedVariableType(name, exp, size, addr, type, 
                    childCount);
            }

            // On failure Variable is not reassigned, so the callback gets whatever it held before,
            // or null if it was never set.
            if (Callback != null)
            {
                Callback(err, Client, Variable);
            }
            
            return err.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            if (Callback != null)
                Callback(error, Client, null);
        }
    }
}
