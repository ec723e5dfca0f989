/*
 * Holds one exported IDE project and converts it to and from XML. The project data is a name,
 * path, version and type, the SVD and datasheet file names, a set of folders and an ordered list
 * of linker files. WriteXml writes a Project element with attributes and child elements.
 * ReadXml_Project_v1 reads that same layout back and hands each Folder and LinkerFile child to
 * that type's own ReadXml_v1. pvt_Equals compares two projects through their fields, folders and
 * linker files, and GetLibraryFilePaths groups the library-type files of every folder by
 * toolchain.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.IDE;
using NorleNo.Common.ProjMgmt.Model;
using System.Xml;

namespace NorleNo.Common.ProjMgmt.IDE
{
    #region public class CyIdeExportDataProject
    [DebuggerDisplay("Name={Name} Version={Version} Path={Path}")]
    public class CyIdeExportDataProject
    {
        #region Properties
        public string Name { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Written as text by ProjectTypeToString and read back by StringToProjectType; UNSUPPORTED
        /// is written as "Unknown", which reads back as UNSUPPORTED.
        /// </summary>
        public CyIDEExportProjectTypeEnum Type { get; set; }

        /// <summary>
        /// The path to the project directory (contains .cyprj).
        /// </summary>
        public string Path { get; set; }
        #endregion
        #region Auto Properties
        public string SVD_File { get; set; }
        public string Datasheet_File { get; set; }
        #endregion
        #region Member Data
        #region Private Member Data
        /// <summary>
        /// A HashSet, so adding the same folder object a second time keeps only one copy, and
        /// enumeration order is the set's order, not insertion order.
        /// </summary>
        private HashSet<CyIdeExportDataFolder> Folders;
        /// <summary>
        /// A List keeps insertion order, which matters because pvt_Equals compares linker files by
        /// position.
        /// </summary>
        private List<CyIdeExportDataLinkerFile> LinkerFiles;
        #endregion
        #endregion
        #region Member Methods
        #region Private Member Methods
        /// <summary>
        /// Checks to see if all the fields are equal except for the local keys. The other object must have valid
        /// local keys for this to work correctly.
        /// </summary>
        /// <returns></returns>
        public bool pvt_Equals(CyIdeExportDataProject that)
        {
            // The scalar fields are compared first; folders and linker files are checked only
            // while everything so far matched.
            bool ret = this.Name.Equals(that.Name) &&
                       this.Path.Equals(that.Path) &&
                       this.Version.Equals(that.Version) &&
                       this.SVD_File.Equals(that.SVD_File) &&
                       this.Datasheet_File.Equals(that.Datasheet_File);

            if (ret)
            {
                // The folder sets are copied to lists and each folder here is matched against an
                // unmatched folder there, so enumeration order does not affect equality.
                List<CyIdeExportDataFolder> lthis = new List<CyIdeExportDataFolder>(this.GetFolders());
                List<CyIdeExportDataFolder> lthat = new List<CyIdeExportDataFolder>(that.GetFolders());
                // A count mismatch settles inequality without matching any folders.
                if (lthis.Count != lthat.Count) ret = false;
                else
                {
                    for (int i = 0; i < lthis.Count && ret; ++i)
                    {
                        // Each match is removed from lthat so one folder there cannot satisfy two
                        // folders here. Example: this {A,B}, that {B2,A2}: A matches A2 at index
                        // 1, which is removed, and then B matches B2 at index 0.
                        int j = lthat.FindIndex(f => lthis[i].pvt_Equals(f));
                        if (j < 0) ret = false;
                        else lthat.RemoveAt(j);
                    }
                }
            }

            if (ret)
            {
                IList<CyIdeExportDataLinkerFile> lthis = this.GetLinkerFiles();
                IList<CyIdeExportDataLinkerFile> lthat = that.GetLinkerFiles();
                if (lthis.Count != lthat.Count) ret = false;
                else
                {
                    // Linker files are paired by index, so the same files in a different order
                    // compare unequal; the loop does not stop early, but one false keeps ret
                    // false.
                    for (int i = 0; i < lthis.Count; ++i)
                    {
                        ret &= lthis[i].pvt_Equals(lthat[i]);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Any value other than the three listed, such as UNSUPPORTED, is written as "Unknown".
        /// </summary>
        string ProjectTypeToString(CyIDEExportProjectTypeEnum enumVal)
        {
            string mode = "Unknown";
            switch (enumVal)
            {
                case CyIDEExportProjectTypeEnum.NORMAL: mode = "Normal"; break;
                case CyIDEExportProjectTypeEnum.BOOTLOADER: mode = "Bootloader"; break;
                case CyIDEExportProjectTypeEnum.BOOTLOADABLE: mode = "Bootloadable"; break;
            }

            return mode;
        }

        /// <summary>
        /// Maps the XML "Type" attribute text back to Type. Unlisted text becomes NORMAL.
        /// </summary>
        private CyIDEExportProjectTypeEnum StringToProjectType(string mode)
        {
            switch (mode)
            {
                case "Bootloader": return CyIDEExportProjectTypeEnum.BOOTLOADER;
                case "Bootloadable": return CyIDEExportProjectTypeEnum.BOOTLOADABLE;
                case "Unknown": return CyIDEExportProjectTypeEnum.UNSUPPORTED;
                default: return CyIDEExportProjectTypeEnum.NORMAL;
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Gets the paths to the .a/.obj/.symbols files in the project.
        /// </summary>
        /// <returns></returns>
        public CyDictionary<string, IList<string>> GetLibraryFilePaths()
        {
            // Keyed by toolchain name; each value lists the matching file paths for that
            // toolchain.
            CyDictionary<string, IList<string>> dict = new CyDictionary<string, IList<string>>();
            IList<string> list = null;

            foreach (var folder in GetFolders())
            {
                foreach (var file in folder.GetFiles())
                {
                    // string.EndsWith is case-sensitive, so "lib.a" matches but "LIB.A" does not.
                    if (file.Path.EndsWith(".a") ||
                        file.Path.EndsWith(".obj") ||
                        file.Path.EndsWith(".symbols"))
                    {
                        // A file tagged with several toolchains is added to each toolchain's list;
                        // a list is created the first time its toolchain is seen.
                        foreach (var toolchain in file.Toolchains)
                        {
                            if (!dict.TryGetValue(toolchain, out list))
                            {
                                list = new List<string>();
                                dict.Add(toolchain, list);
                            }

                            list.Add(file.Path);
                        }
                    }
                }
            }

            return dict;
        }

        public void AddFolder(CyIdeExportDataFolder f)
        {
            Folders.Add(f);
        }

        /// <summary>
        /// Returns the stored set itself, so a caller that casts it back and changes it changes
        /// this project.
        /// </summary>
        public IEnumerable<CyIdeExportDataFolder> GetFolders()
        {
            return Folders;
        }

        public void AddLinkerFile(CyIdeExportDataLinkerFile f)
        {
            this.LinkerFiles.Add(f);
        }

        /// <summary>
        /// Returns the stored list itself, not a copy.
        /// </summary>
        public IList<CyIdeExportDataLinkerFile> GetLinkerFiles()
        {
            return this.LinkerFiles;
        }

        internal void WriteXml(System.Xml.XmlWriter w)
        {
            // Debug.Assert fires only in debug builds; release builds write an empty Path
            // attribute unchecked.
            Debug.Assert(false == string.IsNullOrEmpty(this.Path), "CyIdeExportData::WriteXml() has empty Project Path.");

            w.WriteStartElement("Project");
            w.WriteAttributeString("Name", this.Name);
            w.WriteAttributeString("Path", this.Path);
            w.WriteAttributeString("Version", this.Version);
            w.WriteAttributeString("Type", ProjectTypeToString(this.Type));

            // An empty SVD_File still produces an empty element, and reading it back gives an
            // empty InnerText.
            w.WriteElementString("CMSIS_SVD_File", this.SVD_File);

            w.WriteElementString("Datasheet", this.Datasheet_File);

            IEnumerable<CyIdeExportDataLinkerFile> links = GetLinkerFiles();
            w.WriteStartElement("LinkerFiles");
            foreach (var link in links)
                link.WriteXml(w);
            w.WriteEndElement();

            {
                IEnumerable<CyIdeExportDataFolder> folders = GetFolders();
                w.WriteStartElement("Folders");
                foreach (var folder in folders)
                    folder.WriteXml(w, this.Path);
                w.WriteEndElement();
            }
            
            w.WriteEndElement();
        }

        /// <summary>
        /// Reads the XmlNode and populates this class with the data contained therein.
        /// </summary>
        /// <param name="node"></param>
        /// <returns>True if success, false if failure.</returns>
        internal bool ReadXml_Project_v1(System.Xml.XmlNode node)
        {
            // b records any failure, but reading goes on, so one missing attribute still lets the
            // other fields and children load.
            bool b = true;
            string att = String.Empty;
            
            bool success  = CyIdeExportDataUtils.ReadAttribute(node, "Name", out att, false);
            if (success) this.Name = att;
            else b = false;

            success = CyIdeExportDataUtils.ReadAttribute(node, "Path", out att, false);
            if (success) this.Path = att;
            else b = false;

            success = CyIdeExportDataUtils.ReadAttribute(node, "Version", out att, false);
            if (success) this.Version = att;
            else b = false;

            success = CyIdeExportDataUtils.ReadAttribute(node, "Type", out att, false);
            // The text written by ProjectTypeToString maps back to its type; any other value
            // sets NORMAL.
            if (success) this.Type = StringToProjectType(att);
            else b = false;

            // Any child element other than the four known names sets the result to false without
            // stopping the loop.
            foreach (System.Xml.XmlNode child in node.ChildNodes)
            {
                switch (child.Name)
                {
                    case "Folders": b &= this.ReadXml_ProjectFolders_v1(child, this); break;
                    case "LinkerFiles": b &= this.ReadXml_LinkerFiles_v1(child, this); break;
                    case "CMSIS_SVD_File": SVD_File = child.InnerText; break;
                    case "Datasheet": Datasheet_File = child.InnerText; break;
                    default: b = false; break;
                }
            }

            return b;
        }

        private bool ReadXml_ProjectFolders_v1(System.Xml.XmlNode node, CyIdeExportDataProject proj)
        {
            bool b = true;

            foreach (System.Xml.XmlNode child in node.ChildNodes)
            {
                switch (child.Name)
                {
                    case "Folder":
                        CyIdeExportDataFolder fldr = new CyIdeExportDataFolder();
                        // A folder that fails to parse is not added, and its failure is folded
                        // into the result.
                        bool res = fldr.ReadXml_v1(child);
                        if (res)
                            proj.AddFolder(fldr);
                        b &= res;
                        break;
                    default: b = false; break;
                }
            }

            return b;
        }

        private bool ReadXml_LinkerFiles_v1(System.Xml.XmlNode node, CyIdeExportDataProject proj)
        {
            bool b = true;

            foreach (System.Xml.XmlNode child in node.ChildNodes)
            {
                switch (child.Name)
                {
                    case "LinkerFile":
                        CyIdeExportDataLinkerFile lnkr = new CyIdeExportDataLinkerFile();
                        // A linker file that fails to parse is not added, but parsing continues
                        // with later siblings.
                        bool res = lnkr.ReadXml_v1(child);
                        if (res)
                            proj.AddLinkerFile(lnkr);
                        b &= res;
                        break;
                    default: b = false; break;
                }
            }

            return b;
        }
        #endregion
        #region Constructors
        #region Default Constructor
        /// <summary>
        /// Both collections are created here, so the Add and Get methods never see null; Version
        /// starts as "Unknown" and Type as UNSUPPORTED.
        /// </summary>
        public CyIdeExportDataProject()
        {
            Folders = new HashSet<CyIdeExportDataFolder>();
            LinkerFiles = new List<CyIdeExportDataLinkerFile>();
            this.SVD_File = String.Empty;
            this.Datasheet_File = String.Empty;
            this.Name = String.Empty;
            this.Path = String.Empty;
            this.Version = "Unknown";
            this.Type = CyIDEExportProjectTypeEnum.UNSUPPORTED;
        }
        #endregion
        #endregion
        #endregion
    }
    #endregion // public class CyIdeExportDataProject
}
