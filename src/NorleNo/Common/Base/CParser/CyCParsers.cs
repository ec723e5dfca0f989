using TUVienna.CS_CUP.Runtime;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// Parses a whole C file (translation-unit); the value of the symbol parse returns is the
    /// CyCExternalDeclList. After a syntax error it skips to the end of the broken declaration and
    /// goes on, until MAX_ERRORS errors, where it bails out with CyBailParseException.
    /// </summary>
    public class WelsaVel : CyCParserCore
    {
        private const int MAX_ERRORS = 100;
        private CUP_WelsaVel_actions m_actions;

        public WelsaVel()
        {
            m_actions = new CUP_WelsaVel_actions(this);
        }

        protected override void OnDeclaration(CyCDeclSpecifiers s, CyCInitDeclaratorList i)
        {
            m_actions.Declaration(s, i);
        }

        public override Symbol parse()
        {
            Start();
            CyCExternalDeclList decls = new CyCExternalDeclList();
            while (!Is(CyCParserSyms.EOF))
            {
                try
                {
                    decls.Add(ExternalDecl());
                }
                catch (CyCSyntaxException)
                {
                    if (Errors.Count >= MAX_ERRORS)
                    {
                        throw new CyBailParseException("Too many syntax errors");
                    }
                    Recover();
                }
            }
            return new Symbol(CyCParserSyms.EOF, decls);
        }
    }

    /// <summary>
    /// Parses one expression; the value is the CyCExpr, or the symbol is null after an error.
    /// </summary>
    public class CyCParserExpr : CyCParserCore
    {
        public override Symbol parse()
        {
            return ParseWhole(Expression);
        }
    }

    /// <summary>
    /// Parses one statement; the value is the CyCStmt, or the symbol is null after an error.
    /// </summary>
    public class CyCParserStmt : CyCParserCore
    {
        private CUP_CyCParserStmt_actions m_actions;

        public CyCParserStmt()
        {
            m_actions = new CUP_CyCParserStmt_actions(this);
        }

        protected override void OnDeclaration(CyCDeclSpecifiers s, CyCInitDeclaratorList i)
        {
            m_actions.Declaration(s, i);
        }

        public override Symbol parse()
        {
            return ParseWhole(Statement);
        }
    }

    /// <summary>
    /// Parses one type name; the value is the CyCTypeName, or the symbol is null after an error.
    /// </summary>
    public class CyCParserTypeName : CyCParserCore
    {
        private CUP_CyCParserTypeName_actions m_actions;

        public CyCParserTypeName()
        {
            m_actions = new CUP_CyCParserTypeName_actions(this);
        }

        protected override void OnDeclaration(CyCDeclSpecifiers s, CyCInitDeclaratorList i)
        {
            m_actions.Declaration(s, i);
        }

        public override Symbol parse()
        {
            return ParseWhole(TypeName);
        }
    }

    // The action of the declaration rule: typedef names enter the scope as types.
    public partial class CUP_WelsaVel_actions
    {
        internal void Declaration(CyCDeclSpecifiers s, CyCInitDeclaratorList i) { AddTypes(s, i); }
    }

    public partial class CUP_CyCParserStmt_actions
    {
        internal void Declaration(CyCDeclSpecifiers s, CyCInitDeclaratorList i) { AddTypes(s, i); }
    }

    public partial class CUP_CyCParserTypeName_actions
    {
        internal void Declaration(CyCDeclSpecifiers s, CyCInitDeclaratorList i) { AddTypes(s, i); }

        // as in the other parsers' actions: finds a typedef storage class
        private class CyTypeDefFinderVisitor : CyCVisitor
        {
            public bool m_isTypeDef;

            public override void VisitStorageClassSpecifier(CyCStorageClassSpecifier node)
            {
                if (node.m_flavor == CyCStorageClassSpecifierFlavor.TYPEDEF) m_isTypeDef = true;
            }
        }

        // collects the names the declarators declare
        private class CyCTypeDefNameVisitor : CyCVisitor
        {
            public System.Collections.Generic.List<string> m_names = new System.Collections.Generic.List<string>();

            public override void VisitIdentifierDirectDeclarator(CyCIdentifierDirectDeclarator node) { m_names.Add(node.m_identifier.Text); }
            public override void VisitInitDeclarator(CyCInitDeclarator node) { node.m_declarator.Accept(this); }
            public override void VisitDeclarator(CyCDeclarator node) { node.m_directDeclarator.Accept(this); }

            public override void VisitGroupedDirectDeclarator(CyCGroupedDirectDeclarator node)
            {
                node.m_declarator.Accept(this);
                if (node.m_next != null) node.m_next.Accept(this);
            }
        }
    }
}
