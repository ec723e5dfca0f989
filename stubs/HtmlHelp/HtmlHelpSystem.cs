// A stand-in for the HtmlHelp C# library: the help system that opens compiled help (.chm) files
// and gives their table of contents (read from each file's .hhc contents file), every topic with
// its URL (UrlPrefix + file path + "::/" + topic) and its page text.
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace HtmlHelp
{
    /// <summary>
    /// The open help files and their joined table of contents.
    /// </summary>
    public class HtmlHelpSystem
    {
        /// <summary>
        /// The scheme put in front of every topic URL.
        /// </summary>
        public static string UrlPrefix = "mk:@MSITStore:";

        private readonly List<ChmFile> m_files = new List<ChmFile>();
        private TableOfContents m_toc = new TableOfContents();

        /// <summary>
        /// Opens a .chm file and adds its contents to the table of contents.
        /// </summary>
        public void OpenFile(string path)
        {
            ChmFile file = new ChmFile(path);
            m_files.Add(file);
            string hhc = file.ContentsFile;
            if (hhc != null)
            {
                ReadContents(file, Encoding.Default.GetString(file.Read(hhc)), m_toc.TOC);
            }
        }

        /// <summary>
        /// Closes every open file and empties the table of contents.
        /// </summary>
        public void CloseAllFiles()
        {
            m_files.Clear();
            m_toc = new TableOfContents();
        }

        public TableOfContents TableOfContents
        {
            get { return m_toc; }
        }

        private static readonly Regex TagRegex = new Regex(@"<\s*(/?)\s*(ul|object|param)\b([^>]*)>",
            RegexOptions.IgnoreCase);

        /// <summary>
        /// Reads the sitemap of a contents file: each OBJECT of type text/sitemap is one topic, and
        /// a UL after a topic holds its children.
        /// </summary>
        private static void ReadContents(ChmFile file, string hhc, ArrayList top)
        {
            Stack<ArrayList> outer = new Stack<ArrayList>();
            ArrayList current = top;
            TOCItem last = null;
            TOCItem open = null;
            foreach (Match m in TagRegex.Matches(hhc))
            {
                bool closing = m.Groups[1].Length > 0;
                string attrs = m.Groups[3].Value;
                switch (m.Groups[2].Value.ToLowerInvariant())
                {
                    case "ul":
                        if (!closing)
                        {
                            outer.Push(current);
                            if (last != null)
                            {
                                current = last.Children;
                            }
                            last = null;
                        }
                        else if (outer.Count > 0)
                        {
                            current = outer.Pop();
                            last = null;
                        }
                        break;
                    case "object":
                        if (!closing)
                        {
                            open = Attribute(attrs, "type").ToLowerInvariant() == "text/sitemap" ? new TOCItem() : null;
                        }
                        else if (open != null)
                        {
                            open.SetFile(file);
                            current.Add(open);
                            last = open;
                            open = null;
                        }
                        break;
                    case "param":
                        if (open != null)
                        {
                            string name = Attribute(attrs, "name").ToLowerInvariant();
                            if (name == "name" && open.Name.Length == 0)
                            {
                                open.Name = Attribute(attrs, "value");
                            }
                            else if (name == "local" && open.Local.Length == 0)
                            {
                                open.Local = Attribute(attrs, "value");
                            }
                        }
                        break;
                }
            }
        }

        private static string Attribute(string attrs, string name)
        {
            Match m = Regex.Match(attrs, @"\b" + name + @"\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))",
                RegexOptions.IgnoreCase);
            if (!m.Success)
            {
                return string.Empty;
            }
            return WebUtility.HtmlDecode(m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value);
        }
    }

    /// <summary>
    /// The table of contents: the top level topics (TOCItem), each with its children.
    /// </summary>
    public class TableOfContents
    {
        private readonly ArrayList m_toc = new ArrayList();

        public ArrayList TOC
        {
            get { return m_toc; }
        }
    }

    /// <summary>
    /// One topic of the table of contents.
    /// </summary>
    public class TOCItem
    {
        private readonly ArrayList m_children = new ArrayList();

        public TOCItem()
        {
            Name = string.Empty;
            Local = string.Empty;
            Url = string.Empty;
            FileContents = string.Empty;
        }

        /// <summary>The title shown in the contents.</summary>
        public string Name { get; set; }

        /// <summary>The topic's page inside the .chm file ("" for a folder without a page).</summary>
        public string Local { get; set; }

        /// <summary>The URL of the page: UrlPrefix + file path + "::/" + Local.</summary>
        public string Url { get; set; }

        /// <summary>The text of the page ("" when the file has no such page).</summary>
        public string FileContents { get; set; }

        public ArrayList Children
        {
            get { return m_children; }
        }

        internal void SetFile(ChmFile file)
        {
            if (Local.Length == 0)
            {
                return;
            }
            string page = "/" + Local.Replace('\\', '/').TrimStart('/');
            Url = HtmlHelpSystem.UrlPrefix + file.FilePath + "::" + page;
            int anchor = page.IndexOf('#');
            byte[] data = file.Read(anchor < 0 ? page : page.Substring(0, anchor));
            FileContents = data == null ? string.Empty : Encoding.Default.GetString(data);
        }
    }
}
