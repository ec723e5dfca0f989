/*
 * Two visitors over a C declaration tree: one records whether a TYPEDEF storage class specifier
 * appears, the other gathers declarator identifier names, so a caller can tell which names a
 * typedef declares.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Base.CParser
{
    public partial class CUP_WelsaVel_actions
    {
        class CyTypeDefFinderVisitor : CyCVisitor
        {
            /// <summary>
            /// Starts false and is only ever set, never reset, so reusing one instance keeps it
            /// true.
            /// </summary>
            public bool m_isTypeDef;

            public override void VisitStorageClassSpecifier(CyCStorageClassSpecifier node)
            {
                // Other storage class flavors fall through and leave the flag unchanged.
                switch (node.m_flavor)
                {
                    case CyCStorageClassSpecifierFlavor.TYPEDEF:
                        m_isTypeDef = true;
                        break;
                }
            }
        }

        class CyCTypeDefNameVisitor : CyCVisitor
        {
            /// <summary>
            /// Names accumulate in visit order; duplicates are kept.
            /// </summary>
            public List<string> m_names = new List<string>();

            public override void VisitIdentifierDirectDeclarator(CyCIdentifierDirectDeclarator node)
            {
                m_names.Add(node.m_identifier.Text);
            }

            public override void VisitInitDeclarator(CyCInitDeclarator node)
            {
                // Only the declarator is visited, so an initializer contributes no names.
                node.m_declarator.Accept(this);
            }

            public override void VisitGroupedDirectDeclarator(CyCGroupedDirectDeclarator node)
            {
                node.m_declarator.Accept(this);
                // m_next is optional and skipped when null.
                if (node.m_next != null)
                {
                    node.m_next.Accept(this);
                }
            }

            public override void VisitDeclarator(CyCDeclarator node)
            {
                node.m_directDeclarator.Accept(this);
            }
        }
    }
}
