namespace NorleNo.Common.DocMgr.SelvaVia
{
    using System;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Schema;

    using NorleNo.Common.DocMgr.SelvaVia;
    using NorleNo.Common.Base;
    using ActiproSoftware.UIStudio.Dock;

    /// <summary>
    /// struct that contains a title and a location
    /// </summary>
    struct CyDmTitleLocStruct
    {
        // the name of the document
        private string m_title;

        // the location of the documents
        private string m_location;

        // constructor
        public CyDmTitleLocStruct(string title, string location)
        {
            m_title = title;
            m_location = location;
        }

        // the name of the document
        public string Title
        {
            get { return m_title; }
        }

        public string Location
        {
            get { return m_location; }
        }

        /// <summary>
        /// writes to an xml stream
        /// </summary>
        /// <param name="writer">the current file out</param>
        public void WriteXml(XmlWriter writer)
        {
        }
    }


    /// <summary>
    /// main document class. nodes are stored as a multi-tiered tree node in the document viewer
    /// </summary>
    public class CyDmDocument : TreeNode
    {
        // values to write out in XML
        public const string VERSION_ELEMENT = "FILEVERSION";
        public const string DOCMGRPREF_SECTION_ELEMENT = "DOCMGRPREFERENCE";
        public const string BOOKMARKS_SECTION_ELEMENT = "BOOKMARKS";
        public const string HISTORY_SECTION_ELEMENT = "HISTORY";
        public const string TITLE_ELEMENT = "TITLE";
        public const string LOCATION_ELEMENT = "LOCATION";
        public const string DOCTYPE_ELEMENT = "DOCTYPE";
        public const string LASTVIEWED_ELEMENT = "LASTVIEWED";
        public const string DOC_ELEMENT = "DOC";
        public const string FOLDER_ELEMENT = "FOLDER";
        public const string FOLDER_NAME_ATTRIBUTE = "NAME";

        // new tab location
        public const string NEW_TAB_LOCATION = "about:blank";

        // new tab title
        public const string NEW_TAB_TITLE = "New Tab";

        // location of remote server (not including the trailing slash)
        public const string REMOTE_SERVER_LOCATION = "http://www.docs-vendor.example";

        /// <summary>
        /// the id of the document
        /// </summary>
        private int m_id;

        /// <summary>
        /// the title of the document
        /// </summary>
        private string m_title;

        /// <summary>
        /// the location of the document
        /// </summary>
        private string m_docLocation;

        /// <summary>
        /// the text of the document
        /// </summary>
        private string m_text;

        /// <summary>
        /// the doctype of the document
        /// </summary>
        private DocType m_docType;

        /// <summary>
        /// the category of document (data sheet, ap note, etc)
        /// </summary>
        private string m_docCategory;

        /// <summary>
        /// a reference to the document window
        /// </summary>
        private CyDmDocChild m_docForm;

        /// <summary>
        /// default constructor not in use
        /// </summary>
        public CyDmDocument()
        {

        }

        /// <summary>
        /// get the doctype from a string
        /// </summary>
        public static DocType GetDocType(string type)
        {
            DocType result = DocType.UNKNOWN;
            // The match ignores case, so "pdf" and "Pdf" give the same type; a null type throws
            // here.
            type = type.ToUpper();

            if (type.Equals("PDF"))
            {
                result = DocType.PDF;
            }
            else if (type.Equals("HTML") || type.Equals("HTM"))
            {
                result = DocType.HTML;
            }
            else if (type.Equals("CHM"))
            {
                result = DocType.CHM;
            }
            else if (type.Equals(DOC_ELEMENT))
            {
                result = DocType.DOC;
            }
            else if (type.Equals("DOCX"))
            {
                result = DocType.DOCX;
            }
            else if (type.Equals("RTF"))
            {
                result = DocType.RTF;
            }
            else if (type.Equals("TXT"))
            {
                result = DocType.TXT;
            }

            // Any unrecognized string, including an empty one, gives UNKNOWN.
            return result;
        }

        /// <summary>
        /// gets the extension from the doctype
        /// </summary>
        /// <param name="type">document type</param>
        public static string GetDocExtension(DocType type)
        {
            // UNKNOWN and any other type fall back to an empty extension.
            string result = "";
            switch (type)
            {
                case DocType.PDF:
                    result = ".pdf";
                    break;
                case DocType.HTML:
                    result = ".html";
                    break;
                case DocType.CHM:
                    result = ".chm";
                    break;
                case DocType.DOC:
                    result = ".doc";
                    break;
                case DocType.DOCX:
                    result = ".docx";
                    break;
                case DocType.RTF:
                    result = ".rtf";
                    break;
                case DocType.TXT:
                    result = ".txt";
                    break;
                default:
                    result = "";
                    break;
            }

            return result;
        }

        /// <summary>
        /// constructor for the document
        /// </summary>
        /// <param name="title">title of the doc</param>
        /// <param name="location">pointer to doc</param>
        /// <param name="docType">type of the doc</param>
        /// <param name="docCat">category of the doc</param>
        public CyDmDocument(string title, string location, DocType docType, string docCat)
        {
            m_docType = docType;
            m_docCategory = docCat;
            m_title = title;
            m_docLocation = location;

            // The tree node's Name and Text take the title only when built; later changes to Title
            // leave the node label unchanged.
            this.Name = title;
            this.Text = title;
        }

        /// <summary>
        /// accessor of the id
        /// </summary>
        public int Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        /// <summary>
        /// accessor of the title
        /// </summary>
        public string Title
        {
            get { return m_title; }
            set { m_title = value; }
        }

        /// <summary>
        /// accessor for the location of the document
        /// </summary>
        public string Location
        {
            get { return m_docLocation; }
            set { m_docLocation = value; }
        }

        /// <summary>
        /// accessor of the text
        /// </summary>
        public string DocText
        {
            get { return m_text; }
            set { m_text = value; }
        }

        /// <summary>
        /// accessor for the doctype
        /// </summary>
        public DocType DocumentType
        {
            get { return m_docType; }
        }

        /// <summary>
        /// accessor to the category of the doc
        /// </summary>
        public string DocumentCategory
        {
            get { return m_docCategory; }
        }

        /// <summary>
        /// accessor to doc form
        /// </summary>
        public CyDmDocChild DocForm
        {
            get { return m_docForm; }
            set { m_docForm = value; }
        }
    }

    /// <summary>
    /// local document that contains one viewer
    /// </summary>
    public class CyDmLocalDocument : CyDmDocument
    {
        /// <summary>
        /// constructor for the document
        /// </summary>
        /// <param name="title">title of the doc</param>
        /// <param name="location">pointer to doc</param>
        /// <param name="docType">type of the doc</param>
        /// <param name="docCat">category of the doc</param>
        public CyDmLocalDocument(string title, string location, DocType docType, string docCat) : base(title, location, docType, docCat)
        {
            // This is a virtual call from the constructor, so an override runs before the derived
            // constructor body, for example before a remote document sets m_cached.
            InitDocument();
        }

        /// <summary>
        /// Calling this again replaces the window: the old one is disposed first so only one viewer
        /// belongs to the document.
        /// </summary>
        public virtual void InitDocument()
        {
            if (DocForm != null)
            {
                DocForm.Dispose();
            }

            // create the doc child window
            CyDmDocChild doc = new CyDmDocChild(this);
            // The window starts with the document title, which wb_DocumentCompleted later replaces
            // with the page title.
            doc.Text = this.Title;
            doc.Name = this.Title;
            DocForm = doc;
        }
    }

    /// <summary>
    /// remote document that contains one viewer
    /// </summary>
    public class CyDmRemoteDocument : CyDmLocalDocument
    {
        /// <summary>
        /// a boolean that states whether the document is already cached
        /// </summary>
        private bool m_cached;

        /// <summary>
        /// constructor for the document
        /// </summary>
        /// <param name="title">title of the doc</param>
        /// <param name="location">pointer to doc</param>
        /// <param name="docType">type of the doc</param>
        /// <param name="docCat">category of the doc</param>
        /// <param name="cached">true if the doc is already cached</param>
        public CyDmRemoteDocument(string title, string location, DocType docType, string docCat, bool cached)
            : base(title, location, docType, docCat)
        {
            // Set after the base constructor has already built the viewer window, so InitDocument
            // cannot see this value.
            m_cached = cached;
        }

        /// <summary>
        /// accessor/setter of the cached boolean variable
        /// </summary>
        public bool Cached
        {
            get { return m_cached; }
            set { m_cached = value; }
        }
    }
}
