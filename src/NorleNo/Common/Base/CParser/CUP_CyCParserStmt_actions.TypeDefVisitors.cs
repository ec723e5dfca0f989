/*
 * Two nested visitors walk a parsed C declaration: one reports whether any storage class specifier
 * in it is typedef, and the other gathers the identifier names its declarators introduce. Each
 * keeps its result in a public field that is read after the walk.
 */
namespace NorleNo.Common.Base.CParser
{
    using System.Collections.Generic;

	public partial class CUP_CyCParserStmt_actions
	{
        private class CyTypeDefFinderVisitor : CyCVisitor
        {
            /// <summary>
            /// Only ever set to true, never back to false, so a reused instance keeps reporting
            /// true.
            /// </summary>
            public bool m_isTypeDef;

            public override void VisitStorageClassSpecifier(CyCStorageClassSpecifier node)
            {
                if (node.m_flavor == CyCStorageClassSpecifierFlavor.TYPEDEF)
                {
                    m_isTypeDef = true;
                }
            }

            public CyTypeDefFinderVisitor() : base()
            {
            }
        }

        private class CyCTypeDefNameVisitor : CyCVisitor
        {
            /// <summary>
            /// Names are appended in visit order, and duplicates are kept.
            /// </summary>
            public List<string> m_names = new List<string>();

            /// <summary>
            /// Leaf case: the identifier text is recorded and nothing further is visited.
            /// </summary>
            public override void VisitIdentifierDirectDeclarator(CyCIdentifierDirectDeclarator node)
            {
                m_names.Add(node.m_identifier.Text);
            }

            public override void VisitInitDeclarator(CyCInitDeclarator node)
            {
                node.m_declarator.Accept(this);
            }

            public override void VisitGroupedDirectDeclarator(CyCGroupedDirectDeclarator node)
            {
                node.m_declarator.Accept(this);
                // The grouped declarator may have no following part, so only a non-null m_next is
                // visited.
                if (node.m_next != null)
                {
                    node.m_next.Accept(this);
                }
            }

            public override void VisitDeclarator(CyCDeclarator node)
            {
                node.m_directDeclarator.Accept(this);
            }

            public CyCTypeDefNameVisitor() : base()
            {
            }
        }
    }
}
