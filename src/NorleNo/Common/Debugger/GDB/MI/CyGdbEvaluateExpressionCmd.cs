using System;
using System.Collections;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI
{
    /// <summary>
    /// Class which performs an expression evaluate command. This command requests evaluation
    /// of an expression according to symbols visible at the location of the current frame.
    /// Upon completion this command provides a string with the results to the callback
    /// function with which it was given. The notion of variable objects is not used,
    /// as in varible object scheme expressions are handled in a different way, and some
    /// changes would be required to enable support for proper evaluation to watches.
    /// </summary>
    /// <typeparam name="Tclient">
    /// Client type which can optionally be given to be handed off to the callback function
    /// specified when the command was created.
    /// <typeparam />
    internal class CyGdbEvaluateExpressionCmd<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedData, Tclient>, Tclient>
    {
        /// <summary>
        /// Starts as an empty string. It keeps that value when parsing fails, and after a success
        /// it holds the last parsed value.
        /// </summary>
        private string m_result;
        /// <summary>
        /// This is reported through EndChainOnFailure so the chain runner can decide whether a
        /// failed evaluation stops later commands.
        /// </summary>
        private bool m_endChainOnFailure;

        /// <summary>
        /// Create a command to evaluate an expression.
        /// </summary>
        /// <param name="expression">
        /// The expression for which to get its evaluation.
        /// </param>
        /// <param name="thread">
        /// Thread of the execution of which to evaluate the expression.
        /// </param>
        /// <param name="frame">
        /// Frame number of the call stack according to which to evaluate an expression.
        /// </param>
        /// <param name="endChainOnFailure">
        /// Shows whether in case of failuer the command should end its chain of commands.
        /// </param>
        /// <param name="cb">
        /// Callback function to be called with the result of this command.
        /// </param>
        /// <param name="client">
        /// Client object which is handed to the callback function if it requires it.
        /// </param>
        public CyGdbEvaluateExpressionCmd(string expression, int thread, int frame,
            bool endChainOnFailure, ReturnedDataReply<CyReturnedData, Tclient> cb, Tclient client) : 
            base(string.Format("-data-evaluate-expression --thread {0} --frame {1} {2}",
            thread, frame, QuoteExpression(expression)), 
            cb, client)
        {
            // Stored for the chain runner, which reads it through the EndChainOnFailure override.
            m_endChainOnFailure = endChainOnFailure;
            // Initialised to empty, so ResultValue and the callback never see null before a
            // successful parse.
            m_result = "";
        }

        /// <summary>
        /// Wraps the expression in double quotes only when it has none, so MI reads a spaced
        /// expression as one argument. An expression that already contains a quote is passed
        /// through untouched. A null expression throws here.
        /// </summary>
        private static string QuoteExpression(string expression)
        {
            if (!expression.Contains("\""))
            {
                return '"' + expression + '"';
            }
            return expression;
        }

        /// <summary>
        /// Result of evaluating an expression.
        /// </summary>
        public string ResultValue
        {
            get
            {
                return m_result;
            }
        }

        /// <summary>
        /// Whether to end the chain of commands on failure.
        /// </summary>
        public override bool EndChainOnFailure
        {
            get
            {
                return m_endChainOnFailure;
            }
        }

        /// <summary>
        /// The command's type.
        /// </summary>
        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.DATA_READ;
            }
        }

        /// <summary>
        /// Check command output for correctness and parse it to generate 
        /// a string with the result of evaluating an expression.
        /// If an error occurs, return false, otherwise return true.
        /// </summary>
        /// <param name="result">
        /// Command's output as reported by libgdb.
        /// </param>
        /// <param name="cliOutput">
        /// List of strings which shows all output libgdb has output to CLI.
        /// Used for backup parsing in case libgdb does not understand MI2
        /// commands and it provides output in the console.
        /// </param>
        /// <returns>
        /// true if command was executed successfully, false otherwise.
        /// </returns>
        public override bool ParseResult(string result, IList<string> cliOutput)
        {
            CyGdbResult res = new CyGdbResult();
            CyErr err = res.Parse(result);

            if (err.IsOk)
            {
                m_result = res["value"].String;
            }

            // Inside a chain, only a failure is reported from here. A success leaves the result in
            // ResultValue for the chain to use.
            if (!PartOfChain || err.IsNotOk)
            {
                // The callback may be null for chained use, so every call is guarded.
                if (Callback != null)
                {
                    // On failure this passes the empty or previous m_result, not null.
                    Callback(err, Client, new CyReturnedData(m_result));
                }
            }

            return err.IsOk;
        }

        /// <summary>
        /// Used to report errors to the client.
        /// </summary>
        /// <param name="error">Error to be reported.</param>
        public override void ReportError(CyErr error)
        {
            // Same null guard as in ParseResult, because chained commands may have no callback.
            if (Callback != null)
            {
                Callback(error, Client, null);
            }
        }

    }
}
