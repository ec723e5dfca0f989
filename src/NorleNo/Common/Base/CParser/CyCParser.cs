/*
 * Parses C source text, from a reader or a string, as a list of external declarations, an
 * expression, a statement or a type name. One lexer and one scope manager are shared by four
 * generated parsers that are each built on first use; every call resets the lexer onto the new
 * input and clears the scopes first. Exceptions during parsing are recorded as CyCError entries
 * instead of escaping, and each call returns a CyCParserResult with a copy of the errors and the
 * typed root node, or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace NorleNo.Common.Base.CParser
{
    public class CyCParser
    {
        public CyCParser()
        {
            m_scope_mgr = new CyCScopeMgr();
            m_full_parser = null;
            m_expr_parser = null;
            m_stmt_parser = null;
            m_lexer = null;
        }
        public CyCScopeMgr ScopeMgr { get { return m_scope_mgr; } }

        /// <summary>
        /// Creates the lexer on first use and afterwards resets that same instance, which matters
        /// because each parser received it through setScanner only when that parser was built; a
        /// new lexer here would leave existing parsers reading the old one.
        /// </summary>
        private void SetupLexer(TextReader src)
        {
            if (m_lexer == null)
            {
                m_lexer = new CyCLexer(src, m_scope_mgr);
            }
            else
            {
                m_lexer.Reset(src);
            }
            // The scope the lexer reads typedef names from is cleared for every parse, so names
            // from the last run, by any of the parsers, do not leak into this one.
            m_scope_mgr.Clear();
        }

        /// <summary>
        /// Parses a full source; a CyBailParseException ends the parse quietly with only the errors
        /// already recorded, while any other exception is added as one more error.
        /// </summary>
        public CyCParserResult Parse(TextReader src)
        {
            SetupLexer(src);
            
            // instantiate our CUP-generated parser class 
            if (m_full_parser == null) 
            {
                m_full_parser = new WelsaVel();
                m_full_parser.ScopeMgr = m_scope_mgr;
                m_full_parser.setScanner(m_lexer);
            }
            else
            {
                // Errors need clearing only on reuse because a new parser starts empty; without it,
                // errors from the last run would leak into this one.
                m_full_parser.Errors.Clear();
            }

            // Stays null when parse throws, which makes the returned tree null.
            TUVienna.CS_CUP.Runtime.Symbol smb = null;
            try
            {
                // now parse 
                smb = m_full_parser.parse();
            }
            catch (CyBailParseException)
            {
                // we throw this exception to bail out of the parse if a certain number
                // of errors are hit.
            }
            catch (System.Exception e)
            {
                m_full_parser.Errors.Add(new CyCError(e));
            }

            // Copied so the result keeps its errors after the next call on this parser clears the
            // parser's Errors list; ErrorCount comes from this same copy.
            List<CyCError> errors = new List<CyCError>(m_full_parser.Errors);

            // The tree is also null when the parser's value is not a CyCExternalDeclList.
            return new CyCParserResult(errors.Count, errors, ((smb == null) ? null : (smb.value as CyCExternalDeclList)));
        }

        /// <summary>
        /// The reader is disposed once the parse returns.
        /// </summary>
        public CyCParserResult Parse(string src)
        {
            using (StringReader reader = new StringReader(src))
            {
                return this.Parse(reader);
            }
        }

        public CyCParserResult ParseExpr(string src)
        {
            using (StringReader reader = new StringReader(src))
            {
                return this.ParseExpr(reader);
            }
        }

        /// <summary>
        /// Same steps as Parse, but with no separate catch for CyBailParseException, so one raised
        /// here is recorded as an ordinary error; the root must be a CyCExpr.
        /// </summary>
        public CyCParserResult ParseExpr(TextReader src)
        {
            SetupLexer(src);

            // instantiate our CUP-generated parser class to parse expressions 
            if (m_expr_parser == null)
            {
                m_expr_parser = new CyCParserExpr();
                m_expr_parser.ScopeMgr = m_scope_mgr;
                m_expr_parser.setScanner(m_lexer);
            }
            else
            {
                m_expr_parser.Errors.Clear();
            }

            TUVienna.CS_CUP.Runtime.Symbol smb = null;
            try
            {
                // now parse
                smb = m_expr_parser.parse();
            }
            catch (System.Exception e)
            {
                m_expr_parser.Errors.Add(new CyCError(e));
            }

            List<CyCError> errors = new List<CyCError>(m_expr_parser.Errors);

            return new CyCParserResult(errors.Count, errors, (smb == null) ? null : (smb.value as CyCExpr));
        }
        public CyCParserResult ParseStmt(string src)
        {
            using (StringReader reader = new StringReader(src))
            {
                return this.ParseStmt(reader);
            }
        }
        /// <summary>
        /// Statement form of ParseExpr; the root must be a CyCStmt.
        /// </summary>
        public CyCParserResult ParseStmt(TextReader src)
        {
            SetupLexer(src);

            // instantiate our CUP-generated parser class to parse statements 
            if (m_stmt_parser == null)
            {
                m_stmt_parser = new CyCParserStmt();
                m_stmt_parser.ScopeMgr = m_scope_mgr;
                m_stmt_parser.setScanner(m_lexer);
            }
            else
            {
                m_stmt_parser.Errors.Clear();
            }

            TUVienna.CS_CUP.Runtime.Symbol smb = null;
            try
            {
                // now parse
                smb = m_stmt_parser.parse();
            }
            catch (System.Exception e)
            {
                m_stmt_parser.Errors.Add(new CyCError(e));
            }

            List<CyCError> errors = new List<CyCError>(m_stmt_parser.Errors);

            return new CyCParserResult(errors.Count, errors, (smb == null) ? null : (smb.value as CyCStmt));
        }

        public CyCParserResult ParseTypeName(string src)
        {
            using (StringReader reader = new StringReader(src))
            {
                return this.ParseTypeName(reader);
            }
        }
        /// <summary>
        /// Type-name form; m_type_parser is left null by the constructor and built here on the
        /// first call like the others.
        /// </summary>
        public CyCParserResult ParseTypeName(TextReader src)
        {
            SetupLexer(src);

            // instantiate our CUP-generated parser class to parse type names 
            if (m_type_parser == null)
            {
                m_type_parser = new CyCParserTypeName();
                m_type_parser.ScopeMgr = m_scope_mgr;
                m_type_parser.setScanner(m_lexer);
            }
            else
            {
                m_type_parser.Errors.Clear();
            }

            TUVienna.CS_CUP.Runtime.Symbol smb = null;
            try
            {
                // now parse
                smb = m_type_parser.parse();
            }
            catch (System.Exception e)
            {
                m_type_parser.Errors.Add(new CyCError(e));
            }

            List<CyCError> errors = new List<CyCError>(m_type_parser.Errors);

            return new CyCParserResult(errors.Count, errors, (smb == null) ? null : (smb.value as CyCTypeName));
        }

        /// <summary>
        /// Shared by the lexer and all four parsers and exposed through ScopeMgr; its contents last
        /// only until the next call clears them.
        /// </summary>
        private CyCScopeMgr m_scope_mgr;
        private CyCLexer m_lexer;
        private WelsaVel m_full_parser;
        private CyCParserExpr m_expr_parser;
        private CyCParserStmt m_stmt_parser;
        private CyCParserTypeName m_type_parser;
    }
}
