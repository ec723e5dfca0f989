/*
 * Holds the parsed form of a document-manager configuration as plain data objects with no parsing
 * logic of their own. CyDmConfigParserData is the root: it holds one product node, an optional
 * index root and an ordered list of content nodes. Each content node owns lists of document,
 * category and component library nodes, and each library owns its component nodes. Callers fill
 * the tree through constructors, Add methods and property setters. Text values from the source are
 * turned into a DocType or a bool when a node is built, so later reads need no further conversion.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.DocMgr.SelvaVia
{
    /// <summary>
    /// stores one parsed document node
    /// </summary>
    public class CyDmConfigParserDocNode
    {
        private string m_name;
        private string m_file;
        private DocType m_type;
        private string m_parent;

        /// <summary>
        /// The type string is mapped once here through CyDmDocument.GetDocType, which uppercases
        /// it, so "pdf" and "PDF" both give DocType.PDF, an unrecognised value such as "xls" gives
        /// DocType.UNKNOWN, and a null type throws.
        /// </summary>
        public CyDmConfigParserDocNode(string parent, string name, string file, string type)
        {
            m_name = name;
            m_file = file;
            m_type = CyDmDocument.GetDocType(type);
            m_parent = parent;
        }

        public string Name
        {
            get { return m_name; }
        }

        public string File
        {
            get { return m_file; }
        }

        public DocType Type
        {
            get { return m_type; }
        }

        public string Parent
        {
            get { return m_parent; }
        }
    }

    /// <summary>
    /// stores one parsed component root window category node
    /// </summary>
    public class CyDmConfigParserCategoryNode
    {
        private string m_name;
        private string m_id;

        public CyDmConfigParserCategoryNode(string name, string id)
        {
            m_name = name;
            m_id = id;
        }

        public string Name
        {
            get { return m_name; }
        }

        public string Id
        {
            get { return m_id; }
        }
    }

    /// <summary>
    /// stores one parsed index root node
    /// </summary>
    public class CyDmConfigParserIndexRootNode
    {
        private string m_name;
        private string m_path;

        public CyDmConfigParserIndexRootNode(string name, string path)
        {
            m_name = name;
            m_path = path;
        }

        public string Name
        {
            get { return m_name; }
        }

        public string Path
        {
            get { return m_path; }
        }
    }

    /// <summary>
    /// stores one parsed component node
    /// </summary>
    public class CyDmConfigParserComponentNode
    {
        private string m_name;
        private string[] m_versions;
        private bool m_online;

        /// <summary>
        /// Only the text "true" in any letter case sets Online, so "True" gives true while "yes" or
        /// "1" give false; a null string throws on ToLower.
        /// </summary>
        public CyDmConfigParserComponentNode(string name, string[] versions, string online)
        {
            m_name = name;
            m_versions = versions;
            m_online = online.ToLower().Equals("true");
        }

        public string Name
        {
            get { return m_name; }
        }

        public string[] Versions
        {
            get { return m_versions; }
        }
        
        public bool Online
        {
            get { return m_online; }
        }
    }

    /// <summary>
    /// stores one parsed auto component library node
    /// </summary>
    public class CyDmConfigParserComponentLibraryNode
    {
        private string m_name;
        private string m_path;
        private bool m_hidden;
        private List<CyDmConfigParserComponentNode> m_compList;

        /// <summary>
        /// showHidden is read the same way as the component online flag: only "true", ignoring
        /// case, sets ShowHidden. The component list starts empty and grows one entry at a time
        /// through AddComponent.
        /// </summary>
        public CyDmConfigParserComponentLibraryNode(string name, string path, string showHidden)
        {
            m_name = name;
            m_path = path;
            m_hidden = showHidden.ToLower().Equals("true");
            m_compList = new List<CyDmConfigParserComponentNode>();
        }

        public string Name
        {
            get { return m_name; }
        } 
        
        public string Path
        {
            get { return m_path; }
        }
        
        public bool ShowHidden
        {
            get { return m_hidden; }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes a caller makes to it show up in
        /// this library.
        /// </summary>
        public List<CyDmConfigParserComponentNode> Components
        {
            get { return m_compList; }
        }

        public void AddComponent(CyDmConfigParserComponentNode comp)
        {
            m_compList.Add(comp);
        }
    }

    /// <summary>
    /// stores one config parse node of doc content
    /// </summary>
    public class CyDmConfigParserContentNode
    {
        private string m_name;
        private string m_type;
        private string m_webRscTypeId;
        private List<CyDmConfigParserComponentLibraryNode> m_compLibs;

        // files that document manager reads
        public List<CyDmConfigParserDocNode> DocsList { get; set; }

        // landing page content
        public CyDmConfigParserDocNode LandingPage { get; set; }

        // parsed category content
        public List<CyDmConfigParserCategoryNode> CategoriesList { get; set; }

        /// <summary>
        /// component parse results
        /// </summary>
        public List<CyDmConfigParserComponentLibraryNode> ComponentLibraryList
        {
            get { return m_compLibs; }
        }

        /// <summary>
        /// All three lists start empty, so the Is...List checks below return false until entries
        /// are added, and LandingPage stays null until assigned. The name argument is exposed
        /// through Category.
        /// </summary>
        public CyDmConfigParserContentNode(string name, string type, string id)
        {
            m_name = name;
            m_type = type;
            m_webRscTypeId = id;
            DocsList = new List<CyDmConfigParserDocNode>();
            CategoriesList = new List<CyDmConfigParserCategoryNode>();
            m_compLibs = new List<CyDmConfigParserComponentLibraryNode>();
        }

        public string Category
        {
            get { return m_name; }
        }

        public string Type
        {
            get { return m_type; }
        }

        public string WebRscTypeId
        {
            get { return m_webRscTypeId; }
        }

        /// <summary>
        /// These checks do not exclude each other, so one content node can report documents,
        /// categories and component libraries at the same time.
        /// </summary>
        public bool IsDocList()
        {
            return DocsList.Count > 0;
        }

        public bool IsLandingPage()
        {
            return LandingPage != null;
        }

        public bool IsCategoryList()
        {
            return CategoriesList.Count > 0;
        }

        public bool IsComponentLibraryList()
        {
            return ComponentLibraryList.Count > 0;
        }

        /// <summary>
        /// Type is compared ignoring case; any value other than "local" or "remote" makes both
        /// checks false, and a null type throws.
        /// </summary>
        public bool IsLocalContent()
        {
            return m_type.ToLower().Equals("local");
        }

        public bool IsRemoteContent()
        {
            return m_type.ToLower().Equals("remote");
        }

        public void AddComponentLibrary(CyDmConfigParserComponentLibraryNode lib)
        {
            ComponentLibraryList.Add(lib);
        }
    }

    /// <summary>
    /// stores one config parse node of a product
    /// </summary>
    public class CyDmConfigParserProductNode
    {
        private string m_name;

        // welcome pages of the product
        public List<CyDmConfigParserDocNode> WelcomePages { get; set; }

        /// <summary>
        /// Only the name is set here; WelcomePages stays null until a caller assigns a list.
        /// </summary>
        public CyDmConfigParserProductNode(string name)
        {
            m_name = name;
        }

        public string Name
        {
            get { return m_name; }
        }
    }

    /// <summary>
    /// stores the entire config file parse nodes
    /// </summary>
    public class CyDmConfigParserData
    {
        /// <summary>
        /// Content nodes are kept in the order AddContent receives them.
        /// </summary>
        private List<CyDmConfigParserContentNode> m_content;
       
        /// <summary>
        /// getter setter to the product parse node
        /// </summary>
        public CyDmConfigParserProductNode Product { get; set; }

        /// <summary>
        /// getter to the IndexRoot parse node
        /// </summary>
        public CyDmConfigParserIndexRootNode IndexRoot { get; set; }

        /// <summary>
        /// Product is also null until set, so readers must check both it and IndexRoot before use.
        /// </summary>
        public CyDmConfigParserData()
        {
            m_content = new List<CyDmConfigParserContentNode>();
            IndexRoot = null;
        }

        public void AddContent(CyDmConfigParserContentNode node)
        {
            m_content.Add(node);
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so callers see later additions and can
        /// change its contents directly.
        /// </summary>
        public List<CyDmConfigParserContentNode> GetContent()
        {
            return m_content;
        }
    }
}
