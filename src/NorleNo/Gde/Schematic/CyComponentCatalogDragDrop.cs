/*
 * Pairs a symbol tree node with a display path string. Both values are fixed by the constructor
 * and exposed only through read-only properties.
 */
using System; 
using System.Windows.Forms; 
 
namespace NorleNo.Gde.Schematic 
{   
    public class CyComponentCatalogDragDrop 
    { 
        private CySymbolTreeNode m_node; 
        private String m_actualDispPath;
 
        /// <summary>
        /// Neither argument is checked, so a null passed here comes back unchanged from the
        /// matching property.
        /// </summary>
        public CyComponentCatalogDragDrop(CySymbolTreeNode node, String actualDispPath) 
        { 
            m_node = node; 
            m_actualDispPath = actualDispPath;
        } 
 
        public CySymbolTreeNode Node 
        { 
            get 
            { 
                return m_node; 
            } 
        } 
        public String ActualDisplayPath
        {
            get
            {
                return m_actualDispPath;
            }
        }
    } 
} 
