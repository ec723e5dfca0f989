/*
 * Extends a Windows Forms tree node with catalog data that callers read and write through plain
 * properties: names, paths, node and component kinds, a summary, a block master, a greyed-out flag
 * and a component name. Both constructors pass nodeName to the base constructor, which sets Text,
 * and then call Initialize, which sets defaults before any caller-supplied values are applied. No
 * setter validates its value or affects the node's display. BlockName is the only derived value,
 * and it always reads through the current ComponentName object.
 */
using System; 
using System.Windows.Forms; 

using NorleNo.Common.ProjMgmt.Library; 
using NorleNo.Common.Base;
 
namespace NorleNo.Gde.Schematic 
{   
    public class CySymbolTreeNode : TreeNode 
    { 
        #region Members 
 
        private String m_canonicalName; 
        private CyBlockMaster m_blockMaster; 
        private String m_displayName; 
        private NodeTypeEnum m_nodeType; 
        private ComponentTypeEnum m_componentType;
        private string m_summary;
        private String m_displayPath;
        private String m_libraryCanonicalPath;
        private bool m_isGreyedOut;
        /// <summary>
        /// Initialize sets this to a non-null value, but the ComponentName setter accepts anything,
        /// including null.
        /// </summary>
        private CyCompName m_componentName;
        private bool m_hasMultipleVersions;
 
        #endregion Members 
 
        #region Public Constructors 
        /// <summary>
        /// Initialize runs before the assignments below, so the nodeType given here replaces the
        /// LEAF default rather than being overwritten by it.
        /// </summary>
        public CySymbolTreeNode(String nodeName, String canonicalName, String displayName, 
                NodeTypeEnum nodeType) : base(nodeName) 
        { 
            Initialize(nodeName);
            m_canonicalName = canonicalName; 
            m_displayName = displayName; 
            m_nodeType = nodeType; 
        } 

        /// <summary>
        /// Canonical and display names stay null here, and the node type remains the LEAF default
        /// from Initialize.
        /// </summary>
        public CySymbolTreeNode(String nodeName)
            : base(nodeName)
        {
            Initialize(nodeName);
        } 
 
        #endregion Public Constructors 

        #region Private Methods
        /// <summary>
        /// Shared by both constructors, so every node starts as a LEAF with component type INVALID,
        /// a fixed image index and an empty component name.
        /// </summary>
        private void Initialize(String nodeName)
        {
            m_nodeType = NodeTypeEnum.LEAF;
            m_componentType = ComponentTypeEnum.INVALID;
            // This is only an index into the owning TreeView's ImageList, and the image shown
            // depends on that list's contents.
            this.ImageIndex = 2;
            // The base constructor sets only Text, so Name is copied here so that key-based
            // lookups such as TreeNodeCollection.Find and ContainsKey can locate the node by
            // nodeName.
            this.Name = nodeName;

            // Gives BlockName an object to read before any caller assigns ComponentName.
            m_componentName = new CyCompName(String.Empty);
        }
        #endregion

        #region Public Enumerators
        public enum NodeTypeEnum { ROOT, NON_LEAF, LEAF, NOT_VALID };
        public enum ComponentTypeEnum { SYMBOL, SCHEMATIC_MACRO, INVALID};
        #endregion
 
        #region Public Properties 

        public String CanonicalName 
        { 
            get 
            { 
                return m_canonicalName; 
            } 
            set 
            { 
                m_canonicalName = value; 
            } 
        } 
 
        public CyBlockMaster Master 
        { 
            get 
            { 
                return m_blockMaster; 
            } 
            set 
            { 
                m_blockMaster = value; 
            } 
        } 

        public String DisplayName 
        { 
            get 
            { 
                return m_displayName; 
            } 
            set 
            { 
                m_displayName = value; 
            } 
        } 
 
        /// <summary>
        /// Nothing is stored for this value; it is read from whatever CyCompName ComponentName
        /// currently holds, so assigning a new ComponentName changes it. If ComponentName has been
        /// set to null, reading this throws NullReferenceException.
        /// </summary>
        public String BlockName 
        { 
            get 
            { 
                return m_componentName.ComponentName; 
            } 
        } 
 
        public NodeTypeEnum NodeType 
        { 
            get 
            { 
                return m_nodeType; 
            } 
            set 
            { 
                m_nodeType = value; 
            } 
        }

        public ComponentTypeEnum ComponentType
        {
            get
            {
                return m_componentType;
            }
            set
            {
                m_componentType = value;
            }
        }

        public string Summary
        {
            get
            {
                return m_summary;
            }
            set
            {
                m_summary = value;
            }
        }

        public String LibraryCanonicalPath
        {
            get
            {
                return m_libraryCanonicalPath;
            }
            set
            {
                m_libraryCanonicalPath = value;
            }
        }

        public String DisplayHierarchyPath
        {
            get
            {
                return m_displayPath;
            }
            set
            {
                m_displayPath = value;
            }
        }

        /// <summary>
        /// Stored only; nothing in this class changes the node's colour or image when this flag is
        /// set.
        /// </summary>
        public bool IsGreyedOut
        {
            get
            {
                return m_isGreyedOut; 
            }
            set
            {
                m_isGreyedOut = value;
            }
        }

        public CyCompName ComponentName 
        { 
            get 
            { 
                return m_componentName; 
            } 
            set 
            { 
                m_componentName = value; 
            } 
        } 
         
        public bool HasMultipleVersions 
        { 
            get 
            { 
                return m_hasMultipleVersions; 
            } 
            set 
            { 
                m_hasMultipleVersions = value; 
            } 
        } 
         
        #endregion Public Properties 
    } 
} 
