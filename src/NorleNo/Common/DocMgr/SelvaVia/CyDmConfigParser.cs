/*
 * Reads a documentation-manager XML configuration file in a single forward pass with XmlTextReader
 * and builds a CyDmConfigParserData tree from it. Parse walks the top-level elements and hands
 * each PRODUCT, INDEXROOT and CONTENTCATEGORY element to a private section parser. Those parsers
 * read attributes and then, where the element has children, consume the reader up to the matching
 * end tag before returning, so the outer loop resumes after the section. Every parser shares the
 * single reader and the m_errorMessage field; on a problem it stores a message and returns null,
 * and each caller passes that null straight up. Callers use the Parse result or null, then check
 * HasError and GetError.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;

namespace NorleNo.Common.DocMgr.SelvaVia
{
    /// <summary>
    /// Set of document formats; the parser below keeps the DOC "type" attribute as the raw string
    /// it reads and does not map it onto these values.
    /// </summary>
    public enum DocType { PDF, CHM, HTML, DOC, DOCX, RTF, TXT, UNKNOWN };

    /// <summary>
    /// Turns one config file, fixed at construction, into a parsed data tree. Each call to Parse
    /// rereads the file from disk. The failure message of the most recent Parse stays readable
    /// afterwards.
    /// </summary>
    public class CyDmDocMgrConfigParser
    {
        // XML element name constants
        private const string DOCMGR_SECTION_ELEMENT = "DOCMGR";
        /// <summary>
        /// Element names are compared to reader.Name with ==, so they match only in this exact
        /// upper case.
        /// </summary>
        private const string PRODUCT_SECTION_ELEMENT = "PRODUCT";
        private const string WELCOME_PAGES_SECTION_ELEMENT = "WELCOMEPAGELIST";
        private const string INDEX_ROOT_SECTION_ELEMENT = "INDEXROOT";

        private const string CONTENT_SECTION_ELEMENT = "CONTENTCATEGORY";
        private const string DOCLIST_SECTION_ELEMENT = "DOCLIST";
        private const string DOC_SECTION_ELEMENT = "DOC";
        private const string LANDING_PAGE_SECTION_ELEMENT = "LANDINGPAGE";
        private const string CATEGORYLIST_SECTION_ELEMENT = "CATEGORYLIST";
        private const string CATEGORY_SECTION_ELEMENT = "CATEGORY";
        private const string COMPLIB_SECTION_ELEMENT = "COMPONENTLIBRARY";
        private const string COMPONENT_SECTION_ELEMENT = "COMPONENT";

        /// <summary>
        /// Attribute names are lowercased before comparison, so an attribute matches in any case.
        /// The all-lowercase constants are compared as they are; the camelCase ones (showHidden,
        /// webRscTypeID) are lowered again where they are used, or they could never match.
        /// </summary>
        private const string NAME_ATTRIBUTE = "name";
        private const string TYPE_ATTRIBUTE = "type";
        private const string FILE_ATTRIBUTE = "file";
        private const string PATH_ATTRIBUTE = "path";
        private const string ID_ATTRIBUTE = "id";
        private const string VERSIONS_ATTRIBUTE = "versions";
        private const string ONLINE_ATTRIBUTE = "online";
        private const string SHOWHIDDEN_ATTRIBUTE = "showHidden";
        private const string WEB_ID_ATTRIBUTE = "webRscTypeID";
        private const string PARENT_ATTRIBUTE = "parent";  // optional for all but DOCUMENT

        /// <summary>
        /// Path of the file that Parse opens; only the constructor sets it.
        /// </summary>
        private string m_xmlFilePath;
        /// <summary>
        /// Null means no error. Any section parser that rejects its input writes it just before
        /// returning null, and Parse resets it at the start of each call.
        /// </summary>
        private string m_errorMessage;

        /// <summary>
        /// Only stores the path; nothing is opened or checked until Parse runs.
        /// </summary>
        public CyDmDocMgrConfigParser(string filePath)
        {
            m_xmlFilePath = filePath;
            m_errorMessage = null;
        }

        // Check to see if the last call to Parse() failed
        public bool HasError()
        {
            // Before Parse has ever been called this is false, because the constructor sets the
            // message to null.
            return m_errorMessage != null;
        }

        // Return the error message of the last call to Parse()
        public string GetError()
        {
            // Null when the last Parse succeeded. Otherwise it holds a missing-file notice, a
            // missing-attributes message from a section parser, or the Message of an exception
            // thrown while reading the XML.
            return m_errorMessage;
        }

        // Parse a DocMgr XML config file
        public CyDmConfigParserData Parse()
        {
            String filePath = m_xmlFilePath;

            // m_errorMessage is cleared at the start, so HasError() reflects only this call.
            m_errorMessage = null;
            // Filled in as the sections are read and returned only if the whole document is read
            // without error; on any failure the part built so far is dropped.
            CyDmConfigParserData parsedData = new CyDmConfigParserData();

            // Verify file exists
            if (!File.Exists(filePath) || new FileInfo(filePath).Length == 0)
            {
                m_errorMessage = "Input file not found: " + filePath;
                return null;
            }


            try
            {
                using (XmlTextReader reader = new XmlTextReader(filePath))
                {
                    // With no resolver, DTDs and external entities that the document refers to are
                    // not fetched from disk or network while reading.
                    reader.XmlResolver = null;
                    // Reads every node in document order. Section parsers move the same reader
                    // forward, so a single Read here can resume well past the element it last
                    // handed out.
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                // The root element carries nothing to store and is just passed
                                // over. Its name is not checked, so sections under a differently
                                // named root are still picked up.
                                if (reader.Name == DOCMGR_SECTION_ELEMENT)
                                {
                                    // No attributes on this element
                                }
                                else if (reader.Name == PRODUCT_SECTION_ELEMENT)
                                {
                                    // Create Product
                                    CyDmConfigParserProductNode productNode = this.ParseProductSection(reader);
                                    // A null from a section parser means it has already set
                                    // m_errorMessage, so the whole parse stops without overwriting
                                    // that message.
                                    if (productNode == null)
                                        return null;
                                    // A second PRODUCT element would replace the first, since this
                                    // is a plain assignment.
                                    parsedData.Product = productNode;
                                }
                                else if (reader.Name == INDEX_ROOT_SECTION_ELEMENT)
                                {
                                    // Create IndexRoot
                                    CyDmConfigParserIndexRootNode indexRootNode = this.ParseIndexRootSection(reader);
                                    if (indexRootNode == null)
                                        return null;
                                    // Like Product, a later INDEXROOT replaces an earlier one.
                                    parsedData.IndexRoot = indexRootNode;
                                }
                                else if (reader.Name == CONTENT_SECTION_ELEMENT)
                                {
                                    CyDmConfigParserContentNode contentNode = this.ParseContentSection(reader);
                                    if (contentNode == null)
                                        return null;
                                    // Unlike Product and IndexRoot, content categories pile up:
                                    // each CONTENTCATEGORY element is added through AddContent.
                                    parsedData.AddContent(contentNode);
                                }
                                break;
                            // End tags, comments, whitespace and declarations need no action;
                            // these cases and any unlisted node type simply let the loop read on.
                            case XmlNodeType.EndElement:
                                if (reader.Name == DOCMGR_SECTION_ELEMENT)
                                {
                                }
                                break;
                            case XmlNodeType.Comment:
                                break;
                            case XmlNodeType.Whitespace:
                                break;
                            case XmlNodeType.SignificantWhitespace:
                                break;
                            case XmlNodeType.EndEntity:
                                break;
                            case XmlNodeType.XmlDeclaration:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Malformed XML and I/O failures thrown by the reader arrive here. The exception
                // text becomes the error, and the caller gets null.
                m_errorMessage = ex.Message;
                return null;
            }
            
            return parsedData;
        }

        /// <summary>
        /// Reads PRODUCT with its single name attribute, then gathers DOC elements up to the
        /// closing PRODUCT tag as welcome pages.
        /// </summary>
        private CyDmConfigParserProductNode ParseProductSection(System.Xml.XmlTextReader reader)
        {
            String productName = "";
            // Exactly one attribute is accepted. For example, <PRODUCT name="A" id="1"> has two,
            // so name is never read and the section is rejected as missing a name.
            if (reader.AttributeCount == 1)
            {
                reader.MoveToAttribute(0);
                String name = reader.Name.ToLower();
                if (name.Equals(NAME_ATTRIBUTE))
                    productName = reader.Value;
            }

            if (productName.Length == 0)
            {
                m_errorMessage = "PRODUCT section missing one or more attributes: name";
                return null;
            }

            // The attribute step left the reader on an attribute node. IsEmptyElement is read
            // after moving back to the element, so that a self-closing <PRODUCT name="A"/> skips
            // the child loop.
            reader.MoveToElement();
            bool endproductsection = reader.IsEmptyElement;
            List<CyDmConfigParserDocNode> welcomPages = new List<CyDmConfigParserDocNode>();
            // Stops at the PRODUCT end tag. If the document ends first, Read returns false and the
            // loop ends with whatever pages were collected.
            while (!endproductsection && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.EndElement:
                        // The WELCOMEPAGELIST wrapper is not checked on the way in either, so a
                        // DOC element placed anywhere inside PRODUCT counts as a welcome page.
                        if (reader.Name == WELCOME_PAGES_SECTION_ELEMENT)
                        {
                        }
                        else if (reader.Name == PRODUCT_SECTION_ELEMENT)
                        {
                            endproductsection = true;
                        }
                        break;
                    case XmlNodeType.Element:
                        if (reader.Name == DOC_SECTION_ELEMENT)
                        {
                            // ParseDocumentSection reads only attributes, so a DOC's child nodes
                            // and end tag are met in later passes of this loop and ignored.
                            CyDmConfigParserDocNode doc = this.ParseDocumentSection(reader);
                            if (doc == null)
                                return null;
                            welcomPages.Add(doc);
                        }
                        break;
                }
            }

            CyDmConfigParserProductNode productNode = new CyDmConfigParserProductNode(productName);
            // With no DOC elements, WelcomePages is not assigned at all; the product keeps
            // whatever default its constructor gives.
            if (welcomPages.Count > 0)
                productNode.WelcomePages = welcomPages;

            return productNode;
        }

        /// <summary>
        /// Reads INDEXROOT from its attributes only. It leaves the reader on the last attribute,
        /// and the Read in Parse then moves on from there.
        /// </summary>
        private CyDmConfigParserIndexRootNode ParseIndexRootSection(System.Xml.XmlTextReader reader)
        {
            CyDmConfigParserIndexRootNode indexRootNode = null;
            String indexRootName = "";
            String indexRootFullPath = "";

            for (int i = 0; i < reader.AttributeCount; i++)
            {
                reader.MoveToAttribute(i);
                String name = reader.Name.ToLower();
                if (name.Equals(NAME_ATTRIBUTE))
                    indexRootName = reader.Value;
                else if (name.Equals(PATH_ATTRIBUTE))
                    indexRootFullPath = reader.Value;
            }

            // The section fails only when both attributes are empty. Either one alone is enough,
            // and the other is passed on as an empty string.
            if (indexRootName.Length == 0 && indexRootFullPath.Length == 0)
            {
                StringBuilder message = new StringBuilder("INDEXROOT section missing one or more attributes: ");
                message = message.Append(NAME_ATTRIBUTE);
                message = message.Append(", ");
                message = message.Append(PATH_ATTRIBUTE);
                m_errorMessage = message.ToString();
                return null;
            }

            indexRootNode = new CyDmConfigParserIndexRootNode(indexRootName, indexRootFullPath);

            return indexRootNode;
        }

        /// <summary>
        /// Called with the reader on a DOCLIST start tag. Returns the DOC entries up to the closing
        /// DOCLIST tag, an empty list for &lt;DOCLIST/&gt;, or null if any DOC lacks attributes.
        /// </summary>
        private List<CyDmConfigParserDocNode> ParseDocumentList(System.Xml.XmlTextReader reader)
        {
            // The reader is still on the element here, because the caller checked reader.Name and
            // made no attribute moves, so IsEmptyElement applies to DOCLIST itself.
            bool endlistSection = reader.IsEmptyElement;
            List<CyDmConfigParserDocNode> docList = new List<CyDmConfigParserDocNode>();
            while (!endlistSection && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.EndElement:
                        if (reader.Name == DOCLIST_SECTION_ELEMENT)
                        {
                            endlistSection = true;
                        }
                        break;
                    case XmlNodeType.Element:
                        if (reader.Name == DOC_SECTION_ELEMENT)
                        {
                            CyDmConfigParserDocNode doc = this.ParseDocumentSection(reader);
                            if (doc == null)
                                return null;
                            docList.Add(doc);
                        }
                        break;
                }
            }

            return docList;
        }

        /// <summary>
        /// Does the same for CATEGORYLIST as ParseDocumentList does for DOCLIST: it collects
        /// CATEGORY children until the matching end tag, with an empty list for a self-closing
        /// element and null on the first bad category.
        /// </summary>
        private List<CyDmConfigParserCategoryNode> ParseCategoryList(System.Xml.XmlTextReader reader)
        {
            bool endlistSection = reader.IsEmptyElement;
            List<CyDmConfigParserCategoryNode> categoryList = new List<CyDmConfigParserCategoryNode>();
            while (!endlistSection && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.EndElement:
                        if (reader.Name == CATEGORYLIST_SECTION_ELEMENT)
                        {
                            endlistSection = true;
                        }
                        break;
                    case XmlNodeType.Element:
                        if (reader.Name == CATEGORY_SECTION_ELEMENT)
                        {
                            CyDmConfigParserCategoryNode category = this.ParseCategorySection(reader);
                            if (category == null)
                                return null;
                            categoryList.Add(category);
                        }
                        break;
                }
            }

            return categoryList;
        }

        /// <summary>
        /// Reads a COMPONENTLIBRARY: three required attributes, then every COMPONENT child until
        /// the closing tag.
        /// </summary>
        private CyDmConfigParserComponentLibraryNode ParseComponentLibrary(System.Xml.XmlTextReader reader)
        {
            bool endSection = false;
            String name = "";
            String path = "";
            String showHidden = "";

            // Attributes are read only when there are at least three. For example, an element with
            // name and path but no showHidden has a count of two, so all three stay empty and the
            // one error message names all three.
            if (reader.AttributeCount >= 3)
            {
                for (int i = 0; i < reader.AttributeCount; i++)
                {
                    reader.MoveToAttribute(i);
                    String attrName = reader.Name.ToLower();
                    if (attrName.Equals(NAME_ATTRIBUTE))
                        name = reader.Value;
                    else if (attrName.Equals(PATH_ATTRIBUTE))
                        path = reader.Value;
                    else if (attrName.Equals(SHOWHIDDEN_ATTRIBUTE.ToLower()))
                        showHidden = reader.Value;

                }
            }

            if (name.Length == 0 || path.Length == 0 || showHidden.Length == 0)
            {
                StringBuilder message = new StringBuilder("COMPONENTLIBRARY section missing one or more attributes: ");
                message = message.Append(NAME_ATTRIBUTE);
                message = message.Append(", ");
                message = message.Append(PATH_ATTRIBUTE);
                message = message.Append(", ");
                message = message.Append(SHOWHIDDEN_ATTRIBUTE);
                m_errorMessage = message.ToString();
                return null;
            }

            // showHidden is passed on as the raw text read from the file; it is only checked for
            // being non-empty, not parsed as a boolean.
            CyDmConfigParserComponentLibraryNode complibNode = new CyDmConfigParserComponentLibraryNode(name, path, showHidden);
            // MoveToElement comes before IsEmptyElement because the attribute loop left the reader
            // on an attribute.
            reader.MoveToElement();
            endSection = reader.IsEmptyElement;
            while (!endSection && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.EndElement:
                        if (reader.Name == COMPLIB_SECTION_ELEMENT)
                        {
                            endSection = true;
                        }
                        break;
                    case XmlNodeType.Element:
                        if (reader.Name == COMPONENT_SECTION_ELEMENT)
                        {
                            // A COMPONENT with missing attributes aborts the whole library, and
                            // the components already added are lost along with it.
                            CyDmConfigParserComponentNode comp = this.ParseComponentSection(reader);
                            if (comp == null)
                                return null;
                            complibNode.AddComponent(comp);
                        }
                        break;
                }
            }

            return complibNode;
        }

        /// <summary>
        /// Reads one COMPONENT from its attributes. All three are required, and versions is split
        /// into a trimmed list. Child content is left for the caller's loop to skip.
        /// </summary>
        private CyDmConfigParserComponentNode ParseComponentSection(System.Xml.XmlTextReader reader)
        {
            String name = "";
            String versions = "";
            String online = "";

            // Read attributes
            for (int i = 0; i < reader.AttributeCount; i++)
            {
                reader.MoveToAttribute(i);
                String attrName = reader.Name.ToLower();
                if (attrName.Equals(NAME_ATTRIBUTE))
                    name = reader.Value;
                else if (attrName.Equals(VERSIONS_ATTRIBUTE))
                    versions = reader.Value;
                else if (attrName.Equals(ONLINE_ATTRIBUTE))
                    online = reader.Value;

            }

            if (name.Length == 0 || versions.Length == 0 || online.Length == 0)
            {
                StringBuilder message = new StringBuilder("COMPONENT section missing one or more attributes: ");
                message = message.Append(NAME_ATTRIBUTE);
                message = message.Append(", ");
                message = message.Append(VERSIONS_ATTRIBUTE);
                message = message.Append(", ");
                message = message.Append(ONLINE_ATTRIBUTE);
                m_errorMessage = message.ToString();
                return null;
            }

            // convert versions in csv form into a string array
            char[] delim = { ',' };
            // RemoveEmptyEntries drops only zero-length pieces. For example, "1.0, ,2.0" splits
            // into "1.0", " ", "2.0". The blank piece survives, and the Trim below turns it into
            // an empty string in the array.
            string[] verOptions = versions.Split(delim, StringSplitOptions.RemoveEmptyEntries);
            for (int j = 0; j < verOptions.Length; j++)
            {
                verOptions[j] = verOptions[j].Trim();
            }

            // Create component
            CyDmConfigParserComponentNode comp = new CyDmConfigParserComponentNode(name, verOptions, online);
            return comp;
        }

        /// <summary>
        /// Reads DOC and LANDINGPAGE elements alike. name, file and type are required, and parent
        /// falls back to an empty string when absent. Only attributes are read, so any children are
        /// left for the caller.
        /// </summary>
        private CyDmConfigParserDocNode ParseDocumentSection(System.Xml.XmlTextReader reader)
        {
            String docName = "";
            String file = "";
            String type = "";
            String parent = "";

            // Read attributes
            for (int i = 0; i < reader.AttributeCount; i++)
            {
                reader.MoveToAttribute(i);
                String name = reader.Name.ToLower();
                if (name.Equals(NAME_ATTRIBUTE))
                    docName = reader.Value;
                else if (name.Equals(FILE_ATTRIBUTE))
                    file = reader.Value;
                else if (name.Equals(TYPE_ATTRIBUTE))
                    type = reader.Value;
                else if (name.Equals(PARENT_ATTRIBUTE))
                    parent = reader.Value;
            }

            // parent is left out of this check, so a document with no parent attribute is still
            // accepted.
            if ((docName.Length == 0) || (type.Length == 0) || (file.Length == 0))
            {
                StringBuilder message = new StringBuilder("DOCUMENT section missing one or more attributes: ");
                message = message.Append(NAME_ATTRIBUTE);
                message = message.Append(", ");
                message = message.Append(FILE_ATTRIBUTE);
                message = message.Append(", ");
                message = message.Append(TYPE_ATTRIBUTE);
                m_errorMessage = message.ToString();
                return null;
            }

            // Create document
            CyDmConfigParserDocNode doc = new CyDmConfigParserDocNode(parent, docName, file, type);
            return doc;
        }

        /// <summary>
        /// Reads one CATEGORY from its name and id attributes and rejects it if either is empty.
        /// Any child content is left to the enclosing list loop.
        /// </summary>
        private CyDmConfigParserCategoryNode ParseCategorySection(System.Xml.XmlTextReader reader)
        {
            string categoryName = "";
            string categoryID = "";

            // Read attributes
            for (int i = 0; i < reader.AttributeCount; i++)
            {
                reader.MoveToAttribute(i);
                string name = reader.Name.ToLower();
                if (name.Equals(NAME_ATTRIBUTE))
                    categoryName = reader.Value;
                else if (name.Equals(ID_ATTRIBUTE))
                    categoryID = reader.Value;
            }

            // verify attributes
            if (categoryName.Length == 0 || categoryID.Length == 0)
            {
                StringBuilder message = new StringBuilder("CATEGORY section missing one or more attributes: ");
                message = message.Append(NAME_ATTRIBUTE);
                message = message.Append(", ");
                message = message.Append(ID_ATTRIBUTE);
                m_errorMessage = message.ToString();
                return null;
            }

            // Create category
            CyDmConfigParserCategoryNode category = new CyDmConfigParserCategoryNode(categoryName, categoryID);
            return category;
        }

        /// <summary>
        /// Reads a CONTENTCATEGORY: its attributes, then its document list, landing page, category
        /// list and component libraries until the closing tag.
        /// </summary>
        private CyDmConfigParserContentNode ParseContentSection(System.Xml.XmlTextReader reader)
        {
            bool endContentSection = false;
            String name = "";
            // When the webRscTypeID attribute is absent, "-1" is what gets passed on. If the
            // attribute is present but empty, the empty string replaces it, because only name and
            // type are checked below.
            String webrsc = "-1";
            string type = "";

            // Read attributes
            for (int i = 0; i < reader.AttributeCount; i++)
            {
                reader.MoveToAttribute(i);
                string attrName = reader.Name.ToLower();
                if (attrName.Equals(NAME_ATTRIBUTE))
                    name = reader.Value;
                else if (attrName.Equals(TYPE_ATTRIBUTE))
                    type = reader.Value;
                else if (attrName.Equals(WEB_ID_ATTRIBUTE.ToLower()))
                    webrsc = reader.Value;
            }

            // verify attributes
            if (name.Length == 0 || type.Length == 0)
            {
                StringBuilder message = new StringBuilder("CONTENT section missing one or more attributes: ");
                message = message.Append(NAME_ATTRIBUTE);
                message = message.Append(", ");
                message = message.Append(TYPE_ATTRIBUTE);
                m_errorMessage = message.ToString();
                return null;
            }

            // Create content
            CyDmConfigParserContentNode contentNode = new CyDmConfigParserContentNode(name, type, webrsc);
            // MoveToElement comes before IsEmptyElement because the attribute loop left the reader
            // on an attribute.
            reader.MoveToElement();
            endContentSection = reader.IsEmptyElement;

            while (!endContentSection && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.EndElement:
                        // Nested lists consume their own end tags, so the first CONTENTCATEGORY
                        // end tag seen here closes this section.
                        if (reader.Name == CONTENT_SECTION_ELEMENT)
                        {
                            endContentSection = true;
                        }
                        break;
                    case XmlNodeType.Element:
                        if (reader.Name == DOCLIST_SECTION_ELEMENT)
                        {
                            List<CyDmConfigParserDocNode> docList = this.ParseDocumentList(reader);
                            if (docList == null)
                                return null;
                            // A second DOCLIST in the same category replaces the first. The same
                            // goes for LANDINGPAGE and CATEGORYLIST below, while component
                            // libraries are added one by one and accumulate.
                            contentNode.DocsList = docList;
                        }
                        else if (reader.Name == LANDING_PAGE_SECTION_ELEMENT)
                        {
                            // LANDINGPAGE is read with the DOC rules, so it needs name, file and
                            // type, and a failure is reported with the DOCUMENT message.
                            CyDmConfigParserDocNode landingPage = this.ParseDocumentSection(reader);
                            if (landingPage == null)
                                return null;
                            contentNode.LandingPage = landingPage;
                        }
                        else if (reader.Name == CATEGORYLIST_SECTION_ELEMENT)
                        {
                            List<CyDmConfigParserCategoryNode> catList = this.ParseCategoryList(reader);
                            if (catList == null)
                                return null;
                            contentNode.CategoriesList = catList;
                        }
                        else if (reader.Name == COMPLIB_SECTION_ELEMENT)
                        {
                            CyDmConfigParserComponentLibraryNode complibNode = this.ParseComponentLibrary(reader);
                            if (complibNode == null)
                                return null;
                            contentNode.AddComponentLibrary(complibNode);
                        }
                        break;
                }
            }

            return contentNode;
        }

        /// <summary>
        /// Command-line entry point: it parses the file named by the first argument, discards the
        /// result and error state, and returns 0 whatever the outcome. With no arguments, reading
        /// args[0] throws before any parsing.
        /// </summary>
        private static int Main(string[] args)
        {
            CyDmDocMgrConfigParser parser = new CyDmDocMgrConfigParser(args[0]);
            parser.Parse();
            return 0;
        }
    }
}
