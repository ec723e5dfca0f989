namespace NorleNo.Common.DocMgr.SelvaVia
{
    using NorleNo.Common.Base;

    using System.Collections;
    using System.Windows.Forms;

    using HtmlHelp;

    /// <summary>
    /// stores one chm/toc stuff
    /// </summary>
    public class CyDmChmParserTOCNode
    {
        public string title;
        public string fileLocation;
        public string fileContents;
    }

    /// <summary>
    /// a class that should read chm files
    /// </summary>
    public class CyDmChmParser
    {
        /// <summary>
        /// the chm reader from the open source C# chm library
        /// </summary>
        private HtmlHelpSystem m_chmReader;

        /// <summary>
        /// dictionary of tree nodes to their titles
        /// </summary>
        private CyDictionary<string, TreeNode> m_helpDict;

        /// <summary>
        /// the url scheme the modified chm reader library uses
        /// </summary>
        public static string URL_PREFIX = @"mk:@MSITStore:";
        
        /// <summary>
        /// constructor for chm reader parser
        /// </summary>
        public CyDmChmParser()
        {
            m_chmReader = new HtmlHelp.HtmlHelpSystem();
            m_helpDict = new CyDictionary<string, TreeNode>();
            // The prefix is static on HtmlHelpSystem, so every parser instance sets it for all
            // readers.
            HtmlHelpSystem.UrlPrefix = URL_PREFIX;
        }

        /// <summary>
        /// open the chm file at a certain location
        /// </summary>
        public void OpenFile(string location)
        {
            m_chmReader.OpenFile(location);
        }

        /// <summary>
        /// cleanup after use
        /// </summary>
        public void Close()
        {
            m_chmReader.CloseAllFiles();   
        }

        /// <summary>
        /// get the toc of the open chm file
        /// </summary>
        public TableOfContents GetTOC()
        {
            return m_chmReader.TableOfContents;
        }

        /// <summary>
        /// builds a list of titles and locations
        /// </summary>
        private ArrayList BuildTOCLocationsList(ArrayList toc, ArrayList result)
        {
            // Walks the contents tree depth first, so a parent comes before its children in the
            // result.
            foreach (object obj in toc)
            {
                TOCItem item = (TOCItem) obj;
                string itemLoc = item.Url;

                if (item.Children.Count > 0)
                {
                    // A parent is listed only if it has its own page with contents; otherwise only
                    // its children are gathered.
                    if (item.Local.Length > 0 && itemLoc.Length > 0 && item.FileContents.Length > 0)
                    {
                        // takes care of the first parent case
                        CyDmChmParserTOCNode tocNode = new CyDmChmParserTOCNode();
                        tocNode.fileLocation = itemLoc;
                        tocNode.title = item.Name;
                        tocNode.fileContents = item.FileContents;
                        result.Add(tocNode);
                    }

                    // The same list is passed down and returned, so all levels build into one flat
                    // list.
                    result = BuildTOCLocationsList(item.Children, result);
                }
                else if (itemLoc.Length > 0 && item.FileContents.Length > 0)
                {
                    CyDmChmParserTOCNode tocNode = new CyDmChmParserTOCNode();
                    tocNode.fileLocation = itemLoc;
                    tocNode.title = item.Name;
                    tocNode.fileContents = item.FileContents;
                    result.Add(tocNode);
                }
            }

            return result;
        }

        /// <summary>
        /// get all the file locations in the toc
        /// </summary>
        public ArrayList GetTOCFiles()
        {
            TableOfContents toc = m_chmReader.TableOfContents;

            // contains the toc nodes of all the subnodes
            ArrayList result = new ArrayList();

            // Use the head node of the toc to gather all the files together
            if (toc.TOC.Count > 0)
            {
                result = BuildTOCLocationsList(toc.TOC, result);
            }

            return result;
        }
    }
}
