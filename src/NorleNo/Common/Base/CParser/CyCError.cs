/*
 * Describes one parse error: text from a message or an exception, an optional CyCSymbol position,
 * and a CyErr holding the exception with a message prefixed "ERROR: ".
 */
using System;

namespace NorleNo.Common.Base.CParser
{
    public class CyCError
    {
        public CyCError(System.Exception e) : this(null, null, e) {}
        public CyCError(string msg) : this(msg, null, null) {}
        public CyCError(string msg, object info) : this(msg, info, null) { }

        protected CyCError(string msg, object info, System.Exception e)
        {
            // An explicit message wins; the Exception-only constructor passes null, so the
            // exception's own message is used.
            string smsg = msg ?? e.Message;
            
            m_description = smsg;
            CyCSymbol sym = info as CyCSymbol;
            if (sym != null)
            {
                smsg = string.Format("line={0} offset={1} : {2}", sym.Line, sym.LineOffset, smsg);
                m_lineNum = sym.Line;
                m_lineOffset = sym.LineOffset;
                m_hightlightLen = sym.Text.Length;
            }
            smsg = "ERROR: " + smsg;
            m_msg = new CyErr(e, smsg);
        }

        private CyErr m_msg;

        /// <summary>
        /// All three stay -1 when info is not a CyCSymbol, meaning no known position.
        /// </summary>
        private int m_lineNum = -1;
        private int m_lineOffset = -1;
        private int m_hightlightLen = -1;
        private string m_description = string.Empty;

        public CyErr Error { get { return m_msg; } }
        public string Description { get { return m_description; } }
        public int LineNum { get { return m_lineNum; } }
        public int LineOffset { get { return m_lineOffset; } }
        public int HighlightLen { get { return m_hightlightLen; } }
    }
}
