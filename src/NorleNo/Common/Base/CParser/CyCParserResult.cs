/*
 * Holds what one CyCParser call returns: the error count, the errors and the root node, which is
 * null when parsing threw or produced no node of the expected type.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    // simple type to return results of a parse
    [DebuggerDisplay("ErrorCount={ErrorCount} *Code={Code()}")]
    public class CyCParserResult
    {
        private int m_errorCount;
        private IEnumerable<CyCError> m_errors;
        private ICyCASTNode m_parseTree;

        public CyCParserResult(int errorCount, IEnumerable<CyCError> errors, ICyCASTNode parseTree)
        {
            m_errorCount = errorCount;
            m_errors = errors;
            m_parseTree = parseTree;
        }
        /// <summary>
        /// Set by the caller, not counted from Errors; CyCParser passes the size of the same list.
        /// </summary>
        public int ErrorCount { get { return m_errorCount; } }

        public IEnumerable<CyCError> Errors { get { return m_errors; } }

        public ICyCASTNode ParseTree { get { return m_parseTree; } }
    }
}
