/*
 * Two private visitors nested in the parser action class. The first scans storage-class specifiers
 * for TYPEDEF. The second collects identifier names by walking from init-declarators and
 * declarators down through grouped declarators to the identifiers.
 */
namespace NorleNo.Common.Base.CParser
{
using System.Collections.Generic;
	
public partial class CUP_CyCParserExpr_actions
{
    private class CyTypeDefFinderVisitor : CyCVisitor
    {
        /// <summary>
        /// Set only from false to true and never reset, so it reports whether any visited specifier
        /// so far was TYPEDEF.
        /// </summary>
        public bool m_isTypeDef = false; 
        
        public override void VisitStorageClassSpecifier(CyCStorageClassSpecifier node)
        {
            if (node.m_flavor == CyCStorageClassSpecifierFlavor.TYPEDEF)
            {
                m_isTypeDef = true;
            }
        }        
    }
    private class CyCTypeDefNameVisitor : CyCVisitor
    {
        public List<string> m_names = new List<string>();
        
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
            // m_next can be null, so it is followed only when present.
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
