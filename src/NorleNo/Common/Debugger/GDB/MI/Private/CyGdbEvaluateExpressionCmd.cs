/*
 * Evaluates an expression in a given thread and frame with -data-evaluate-expression and keeps the
 * value as a string in ResultValue. Within a chain the callback fires only on failure, and
 * EndChainOnFailure returns the flag given to the constructor.
 */
using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public class CyGdbEvaluateExpressionCmd<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedData, Tclient>, Tclient>
    {
        private string m_result;
        private bool m_endChainOnFailure;

        public CyGdbEvaluateExpressionCmd(string expression, int thread, int frame, 
            bool endChainOnFailure, ReturnedDataReply<CyReturnedData, Tclient> cb, Tclient client)
            : base(string.Format("-data-evaluate-expression --thread {0} --frame {1} {2}", thread, frame, QuoteExpression(expression)), cb, client)
        {
            m_endChainOnFailure = endChainOnFailure;
            // Stays "0x0" if parsing fails, so ResultValue and the failure callback carry that
            // value.
            m_result = "0x0";
        }

        /// <summary>
        /// For example a+b is sent with quotes added, while x == "s" is sent unchanged.
        /// </summary>
        private static string QuoteExpression(string expression)
        {
            // if the expression contains quote characters already we can just pass as-is
            // otherwise we'll need to quote it
            if (!expression.Contains("\""))
            {
                return '"' + expression + '"';
            }
            return expression;
        }

        public string ResultValue
        {
            get { return m_result; }
        }

        public override bool EndChainOnFailure
        {
            get
            {
                return m_endChainOnFailure;
            }
        }

        #region CyGdbCommand implementation

        public override CyGdbCommandType CommandType
        {
            get { return CyGdbCommandType.DATA_READ; }
        }

        public override bool ParseResult(string result)
        {
            CyGdbResult resultVals = new CyGdbResult();
            CyErr error = resultVals.Parse(result);
            if (error.IsOk)
            {
                m_result = resultVals["value"].String;
            }
            // Outside a chain every result is reported; inside one only failures are, and
            // successful values are read through ResultValue.
            if (!PartOfChain || error.IsNotOk)
            {
                if (Callback != null)
                {
                    Callback(error, Client, new CyReturnedData(m_result));
                }
            }
            return error.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            // No value is passed on a command error, unlike a parse failure, which passes
            // m_result.
            if (Callback != null) { Callback(error, Client, null); }
        }
        #endregion
    }
}
