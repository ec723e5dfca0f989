/*
 * Manages the application's single loaded project: it creates new projects by copying a template
 * folder or a library project, loads a project by XML-deserializing a CyXmlSerializer root whose
 * Target is the project model, writes that root back on save, and runs build, clean and rebuild on
 * the model. Init wires menu command names to the private handlers. Most handlers first check
 * whether the lifecycle state machine m_prjlifesm reports NotLoaded, then call the public
 * operation, and the operation moves that state machine on according to the result. The recently
 * used project list lives in the application settings and is merged with its stored copy on load,
 * close and link removal. A catalog of library projects is read once, at construction, into a
 * DataTable. A GPIF II project can also be turned into a library project by rewriting its XML and
 * copying help files beside it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.XPath;
using CalreVia.Common.Framework;
using CalreVia.Common.CommonLibrary;
using CalreVia.Common.PrjMgmt.Model;
using System.Windows.Forms;
using System.Reflection;
using System.Xml;
using System.Data;
using System.Xml.Serialization;
using System.Linq;

namespace CalreVia.Common.PrjMgmt
{
    /// <summary>
    /// Implements both the plugin contract and the build monitor contract, and BuildProject,
    /// CleanProject and RebuildProject pass this instance to the project's Build and Clean calls.
    /// </summary>
    public class CyPrjMgr : ICyPlugin, ICyBuildMonitor
    {
        /// <summary>
        /// Identifies the plugin in m_info, and its string form is the key that GetAppPlugin looks
        /// up in the application's DataRepository.
        /// </summary>
        private static readonly Guid m_guid = new Guid("7d237afc-d944-11da-aaba-00164119d63b");
        /// <summary>
        /// Built once in the constructor from the assembly version and resource strings, then
        /// returned unchanged by PluginInfo.
        /// </summary>
        private CyPluginInfo m_info;
        /// <summary>
        /// Holds the full path of the library folder, resolved against the folder of the running
        /// executable.
        /// </summary>
        private string m_examplesDir = String.Empty;
        /// <summary>
        /// The loaded project model, or null when none is loaded. LoadProjectFromFile sets it, a
        /// failed document Load clears it, and a successful close clears it.
        /// </summary>
        private CyPrjMgmtProject m_currentprj;
        /// <summary>
        /// Tracks the project's lifecycle. The command handlers gate on CurrentState being
        /// NotLoaded, and each operation feeds it an ActionResult.
        /// </summary>
        private CyProjectFileLifeCycle m_prjlifesm;
        /// <summary>
        /// Left null under unit tests because the constructor skips reading settings then. It is
        /// refreshed after each add or remove of a recent entry.
        /// </summary>
        private CyRecentlyUsedList m_recentprjs;
        /// <summary>
        /// Library catalog with five string columns (name, path, ver, type, desc), filled only by
        /// InitPrjMgmtLibrary.
        /// </summary>
        private DataTable m_prjmgmtlibrary;

        /// <summary>
        /// Root object from the last load. SerializeProject writes this same object back, so the
        /// saved file keeps the wrapper it was loaded with, and the project model is its Target.
        /// </summary>
        private CyXmlSerializer serializer;

        public CyPrjMgr()
        {
            // The plugin info must exist before anything else, because PluginInfo can be read as
            // soon as the instance is registered.
            m_info = new CyPluginInfo(GetType(), m_guid, CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())), cyprjmgmtresource.PluginName, cyprjmgmtresource.CompanyName, cyprjmgmtresource.PluginDescription);
            
            m_examplesDir = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), cyprjmgmtresource.RelativeLocOfLibrary));

            m_prjlifesm = new CyProjectFileLifeCycle();
            // Under unit tests the settings store is not read, so m_recentprjs stays null and
            // RecentProjects returns null.
            if (!CyApp.GetCurrentApp().IsUnitTest)
            {
                m_recentprjs = CyApp.AquireSettings<CyPrjMgmtSettings>().RecentPrjs;
            }
            InitPrjMgmtLibrary();
        }

        /// <summary>
        /// Builds the catalog table and fills it from the catalog XML in the library folder. The
        /// expected shape is a catalog root whose element children each carry name and persistent
        /// attributes, plus version, type and description child elements. Each row's path is the
        /// library folder combined with persistent, for example folder D:\lib and persistent
        /// sub\a.cyfx give D:\lib\sub\a.cyfx. If the catalog file is absent, the table keeps its
        /// columns and no rows.
        /// </summary>
        private void InitPrjMgmtLibrary()
        {
            m_prjmgmtlibrary = new DataTable();

            DataColumn namecol = new DataColumn();
            // Type.GetType("System.String") resolves to typeof(string), so every column holds
            // strings and missing values are stored as empty strings rather than DBNull.
            namecol.DataType = System.Type.GetType("System.String");
            namecol.ColumnName = "name";
            m_prjmgmtlibrary.Columns.Add(namecol);

            DataColumn pathcol = new DataColumn();
            pathcol.DataType = Type.GetType("System.String");
            pathcol.ColumnName = "path";
            m_prjmgmtlibrary.Columns.Add(pathcol);

            DataColumn vercol = new DataColumn();
            vercol.DataType = Type.GetType("System.String");
            vercol.ColumnName = "ver";
            m_prjmgmtlibrary.Columns.Add(vercol);

            DataColumn typecol = new DataColumn();
            typecol.DataType = Type.GetType("System.String");
            typecol.ColumnName = "type";
            m_prjmgmtlibrary.Columns.Add(typecol);

            DataColumn desccol = new DataColumn();
            desccol.DataType = Type.GetType("System.String");
            desccol.ColumnName = "desc";
            m_prjmgmtlibrary.Columns.Add(desccol);

            // Computed the same way as m_examplesDir in the constructor, so the catalog and its
            // entry paths are resolved against one folder.
            String libdir = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), cyprjmgmtresource.RelativeLocOfLibrary));
            String mosaiclibcatalog = Path.Combine(libdir, cyprjmgmtresource.LibCatalogFile);
            if (File.Exists(mosaiclibcatalog))
            {
                XmlDocument libcatalog = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the catalog are not
                // fetched while loading.
                libcatalog.XmlResolver = null;
                libcatalog.Load(mosaiclibcatalog);
                XPathNavigator nav = libcatalog.CreateNavigator();
                // The navigator starts at the document node. It steps into the catalog element and
                // then onto its first child, so the outer loop walks the entries as siblings.
                nav.MoveToChild("catalog", "");
                nav.MoveToFirstChild();

                do
                {
                    // Comments and processing instructions among the entries are skipped, and only
                    // elements become candidate rows.
                    if (nav.NodeType == XPathNodeType.Element)
                    {
                        // GetAttribute returns an empty string for a missing attribute, so an
                        // entry with no persistent attribute points at the library folder itself
                        // and fails the later File.Exists check.
                        String entryname = nav.GetAttribute("name", "");
                        String entrypersistent = nav.GetAttribute("persistent", "");
                        String entrypath = Path.Combine(libdir, entrypersistent);
                        String entryvers = String.Empty;
                        String entrytype = String.Empty;
                        String entrydesc = String.Empty;

                        // Steps into the entry's children to read its fields. Value is the trimmed
                        // text of the whole child, and a repeated field name keeps its last
                        // occurrence.
                        nav.MoveToFirstChild();
                        do
                        {
                            if (nav.Name == "version")
                            {
                                entryvers = nav.Value.Trim();
                            }
                            if (nav.Name == "type")
                            {
                                entrytype = nav.Value.Trim();
                            }
                            if (nav.Name == "description")
                            {
                                entrydesc = nav.Value.Trim();
                            }
                        } while (nav.MoveToNext());
                        // Returns to the entry element so that the outer MoveToNext continues with
                        // the next entry, not with the entry's children.
                        nav.MoveToParent();

                        // Entries whose file is not on disk are dropped without any message, so
                        // the table lists only libraries that can be opened.
                        if (File.Exists(entrypath))
                        {
                            DataRow entry = m_prjmgmtlibrary.NewRow();
                            entry["name"] = entryname;
                            entry["path"] = entrypath;
                            entry["ver"] = entryvers;
                            entry["type"] = entrytype;
                            entry["desc"] = entrydesc;

                            m_prjmgmtlibrary.Rows.Add(entry);
                        }
                    }
                } while (nav.MoveToNext());
            }
        }

        #region ICyProjectMgr implementation

        /// <summary>
        ///  This property indictes the project creation default Location. This is settable and maintained in the app settings
        /// </summary>
        public string DefaultProjectPath
        {
            // Reads straight from the shared settings object on every call. Nothing is cached
            // here.
            get
            {
                return CyApp.AquireSettings<CyPrjMgmtSettings>().DefaultLocation;
            }
            // Changes only the in-memory settings. The value reaches disk when some other path
            // calls Save on the settings.
            set
            {
                CyApp.AquireSettings<CyPrjMgmtSettings>().DefaultLocation = value;
            }

        }

        public LoadableFileLifeCycle CurrentState
        {
            get
            {
                return m_prjlifesm.CurrentState;
            }
        }

        /// <summary>
        /// Reports NotLoaded whenever the state machine does, and otherwise asks the model whether
        /// its documents are saved. This relies on m_currentprj being set whenever the state is not
        /// NotLoaded.
        /// </summary>
        public LoadableFileLifeCycle CurrentProjectDocumentsState
        {
            get
            {
                if (m_prjlifesm.CurrentState == LoadableFileLifeCycle.NotLoaded)
                {
                    return LoadableFileLifeCycle.NotLoaded;
                }
                return (m_currentprj.AreProjectDocsSaved()) ? LoadableFileLifeCycle.Saved : LoadableFileLifeCycle.NotSaved;
            }
        }

        /// <summary>
        /// For a ProjectFile of D:\work\demo\demo.cyfx this gives demo, CurrentProjectName gives
        /// demo.cyfx, and CurrentProjectFullName gives the whole path. All three give an empty
        /// string when nothing is loaded.
        /// </summary>
        public string CurrentProjectNameWithoutExtension
        {
            get
            {
                if (m_currentprj != null)
                {
                    return Path.GetFileNameWithoutExtension(m_currentprj.ProjectFile);
                }
                return string.Empty;
            }
        }

        public string CurrentProjectName
        {
            get
            {
                if (m_currentprj != null)
                {
                    return Path.GetFileName(m_currentprj.ProjectFile);
                }
                return string.Empty;
            }
        }

        public string CurrentProjectFullName
        {
            get
            {
                if (m_currentprj != null)
                {
                    return m_currentprj.ProjectFile;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Undefined stands for no loaded project.
        /// </summary>
        public CyPrjType CurrentProjectType
        {
            get
            {
                if (m_currentprj != null)
                {
                    return m_currentprj.ProjectType;
                }
                return CyPrjType.Undefined;
            }
        }

        /// <summary>
        /// Enumerable.Cast throws at once on a null source, so when m_recentprjs is null (for
        /// example under unit tests) the catch turns that into a null result.
        /// </summary>
        public IEnumerable<string> RecentProjects
        {
            get
            {
                try
                {
                    return m_recentprjs.Cast<String>().Select(prj => prj);
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the table built in the constructor. Later changes to the library folder are not
        /// reflected here.
        /// </summary>
        public DataTable GaldeniaLibraryCatalog
        {
            get
            {
                return m_prjmgmtlibrary;
            }
        }

        /// <summary>
        /// Depth-first collection of *.cyfx files. The current folder's files are appended first,
        /// then each subfolder is searched in the order Directory.GetDirectories returns them.
        /// </summary>
        private void FindFiles(string dir, ref List<string> Allfiles)
        {
            Allfiles.AddRange(new DirectoryInfo(dir).GetFiles("*.cyfx").Select(fileInfo => fileInfo.FullName).ToList<string>());
            // recursively loop thru subdirs
            foreach (string currDir in Directory.GetDirectories(dir))
                FindFiles(currDir, ref Allfiles);
        }
        /// <summary>
        /// Looks only at the top level of parentDir. Exactly one *.cyfx file gives Ok and its full
        /// path. None, or two or more (for example a.cyfx and b.cyfx), gives an error and an empty
        /// pname.
        /// </summary>
        private CyErr FindProjectFile(string parentDir, out string pname)
        {
            CyErr err;
            err = CyErr.Ok;
            List<string> projectfiles = (new DirectoryInfo(parentDir).GetFiles("*.cyfx")).Select(fileInfo => fileInfo.FullName).ToList<string>();

            if (projectfiles.Count > 1)
            {
                err = new CyErr("Multiple project files idenified");
                pname = String.Empty;
            }
            else if (projectfiles.Count == 1)
            {
                pname = projectfiles[0];
            }
            else
            {
                err = new CyErr("No project files idenified");
                pname = String.Empty;
            }
            return err;
        }
        /// <summary>
        /// Turns a freshly copied plain project into a library project. The model element is
        /// wrapped in a new element, with type_name CyPrjMgmtGpif2Libexe and the current version,
        /// and that wrapper also receives ConstraintFile and Documentation children. The CSV file
        /// and any help files are then copied into the project folder, and the rewritten XML is
        /// saved over prjpath. The XML is built in memory while the read stream is open, and it is
        /// saved only after that stream has been disposed, so the same file can be reopened for
        /// writing.
        /// </summary>
        private void UpgradeToGPIFIILib(string prjpath, string csvfile, string datasheetpath, string dynamichelppath, out CyErr err)
        {
            err = CyErr.Ok;
            XmlDocument xmldoc;
            using (Stream prjstr = new FileStream(prjpath, FileMode.Open, FileAccess.Read))
            {
                xmldoc = new XmlDocument();
                xmldoc.Load(XmlReader.Create(prjstr));
                XmlElement root = xmldoc.DocumentElement;

                // Looks for the model node in the plain layout. The upgrade handler rejects source
                // projects that lack this node before copying them here.
                XmlNode model4srt = root.SelectSingleNode("/CyXmlSerializer/CyGuid_7d237aff-d944-11da-aaba-00164119d63b");

                XmlNode target = xmldoc.CreateElement("CyGuid_7d237b05-d944-11da-aaba-00164119d63b");
                XmlAttribute typeatt = xmldoc.CreateAttribute("type_name");

                // The wrapper records the library model type by name, and its version comes from
                // TypeCurrentVersions.
                typeatt.Value = "CalreVia.Common.PrjMgmt.Model.CyPrjMgmtGpif2Libexe";
                target.Attributes.Append(typeatt);
                XmlAttribute verionatt = xmldoc.CreateAttribute("version");
                verionatt.Value = TypeCurrentVersions.CyPrjMgmtGpif2LibexeVersion.ToString();
                target.Attributes.Append(verionatt);

                XmlNode constraint = xmldoc.CreateElement("ConstraintFile");
                // The constraint item refers to its file by a path relative to the project folder.
                constraint.InnerXml = "<CyGuid_7d237b03-d944-11da-aaba-00164119d63b type_name=\"CalreVia.Common.PrjMgmt.Model.CyPrjMgmtItem\" name=\"gpif2constraint.xml\" persistent=\"./projectfiles/gpif2constraint.xml\" target=\"7d237b02-d944-11da-aaba-00164119d63b\"><Hidden v=\"False\" /></CyGuid_7d237b03-d944-11da-aaba-00164119d63b>";

                XmlNode documents = xmldoc.CreateElement("Documentation");
                // A documentation entry is added only for a help file that exists, which matches
                // the copy step further down. With neither file, Documentation is left as an empty
                // element.
                if(datasheetpath != String.Empty && File.Exists(datasheetpath))
                {
                    documents.InnerXml += "<CyGuid_7d237b03-d944-11da-aaba-00164119d63b type_name=\"CalreVia.Common.PrjMgmt.Model.CyPrjMgmtItem\" name=\"datasheet.html\" persistent=\"./documentation/datasheet.html\" target=\"7d237b06-d944-11da-aaba-00164119d63b\"><Hidden v=\"False\" /></CyGuid_7d237b03-d944-11da-aaba-00164119d63b>";
                }
                if (dynamichelppath != String.Empty && File.Exists(dynamichelppath))
                {
                    documents.InnerXml += "<CyGuid_7d237b03-d944-11da-aaba-00164119d63b type_name=\"CalreVia.Common.PrjMgmt.Model.CyPrjMgmtItem\" name=\"dynamichelp.html\" persistent=\"./documentation/dynamichelp.html\" target=\"7d237b06-d944-11da-aaba-00164119d63b\"><Hidden v=\"False\" /></CyGuid_7d237b03-d944-11da-aaba-00164119d63b>";
                }
                // Set the target attribute of gpif2view.xml document inside ProjectDocs Node.
                XmlNode projectdocs = model4srt.SelectSingleNode("/CyXmlSerializer/CyGuid_7d237aff-d944-11da-aaba-00164119d63b/CyGuid_7d237b00-d944-11da-aaba-00164119d63b/ProjectDocs");
                // Only the gpif2view.xml entry is retargeted, to the same target value that the
                // documentation entries use. Other ProjectDocs children keep their target.
                foreach (XmlNode node in projectdocs.ChildNodes)
                {
                    if (node.Attributes["name"].Value == "gpif2view.xml")
                    {
                        node.Attributes["target"].Value = "7d237b06-d944-11da-aaba-00164119d63b";
                    }
                }
                // The model is detached from the root and placed under the wrapper, so the root
                // ends with one wrapper holding, in order, the model, the constraint file and the
                // documentation.
                root.RemoveChild(model4srt);
                target.AppendChild(model4srt);
                target.AppendChild(constraint);
                target.AppendChild(documents);
                root.AppendChild(target);

            }
            //Update help entries
            DirectoryInfo parentdir;
            // If the parent folder cannot be resolved, no files are copied, err stays Ok, and the
            // rewritten XML is still saved.
            if (CyDirectory.GetParent(prjpath, out parentdir).IsOk)
            {
                String parentpath = parentdir.FullName;

                String prjloc = Path.Combine(parentpath, cyprjmgmtresource.ProjectFilesDir);
                // A failed pin file copy ends the upgrade. After that, err is overwritten by each
                // help copy, so it holds only the result of the last copy attempted.
                CyFile.Copy(csvfile, Path.Combine(prjloc, cyprjmgmtresource.CSVFile), true, out err);
                if (err.IsNotOk)
                {
                    // Returning here also skips the final save, so the project file on disk keeps
                    // its plain, un-upgraded content.
                    return;
                }

                String helploc = Path.Combine(parentpath, cyprjmgmtresource.HelpDir);
                String resourcedir = String.Empty;
                //Copy documentation files based on the names passed
                if (datasheetpath != String.Empty && File.Exists(datasheetpath))
                {
                    if (!Directory.Exists(helploc))
                    {
                        CyDirectory.CreateDirectory(helploc);
                    }
                    CyFile.Copy(datasheetpath, Path.Combine(helploc, cyprjmgmtresource.DataSheetFile), true, out err);
                    // Documentation resources are taken from the folder beside the help file. When
                    // both help files are given, the dynamic help's folder is used, because it is
                    // assigned last.
                    resourcedir = Path.Combine((Directory.GetParent(datasheetpath)).FullName, cyprjmgmtresource.DocumentationResDir);
                }
                if (dynamichelppath != String.Empty && File.Exists(dynamichelppath))
                {
                    if (!Directory.Exists(helploc))
                    {
                        CyDirectory.CreateDirectory(helploc);
                    }
                    CyFile.Copy(dynamichelppath, Path.Combine(helploc, cyprjmgmtresource.DynamicHelpFile), true, out err);
                    resourcedir = Path.Combine((Directory.GetParent(dynamichelppath)).FullName, cyprjmgmtresource.DocumentationResDir);
                }
                // With no help file given, resourcedir is still an empty string, Directory.Exists
                // returns false for it, and no resources are copied.
                if (Directory.Exists(resourcedir))
                {
                    CopyDirectory(resourcedir, Path.Combine(helploc, cyprjmgmtresource.DocumentationResDir));
                }
            }
            // By default make the project file as normal if they are readonly.
            File.SetAttributes(prjpath, FileAttributes.Normal);

            // save the modified xml to file
            xmldoc.Save(prjpath);
        }
        /// <summary>
        /// Replaces the project file inside a newly created project folder with the default GPIF II
        /// template file. The target path follows the layout CreateProjectDocs creates:
        /// destLocation, then destFileName plus ParentDirExtension, then destFileName plus
        /// PrjExtension. Any exception becomes a CyErr carrying its message.
        /// </summary>
        private void UpgradeToGPIFII(string destLocation, string destFileName, out CyErr err)
        {
            try
            {
                err = CyErr.Ok;
                // Uses the same expression as CreateProject and ResetSettingOfProjectFile, so all
                // three resolve the same template folder.
                String startupPath = Path.GetFullPath(Path.Combine(Application.ExecutablePath, cyprjmgmtresource.RelativeLocOfGPIF2PrjFiles));
                String gpif2srcfile = Path.Combine(startupPath, cyprjmgmtresource.GPIF2DefaultPrjName + cyprjmgmtresource.PrjExtension);
                String gpif2destfile = Path.Combine(destLocation, Path.Combine(destFileName + cyprjmgmtresource.ParentDirExtension, destFileName + cyprjmgmtresource.PrjExtension));
                if (File.Exists(gpif2srcfile))
                {
                    // File.Copy without the overwrite flag throws if the target exists, so the
                    // copied project file is deleted first.
                    File.Delete(gpif2destfile);
                    File.Copy(gpif2srcfile, gpif2destfile);
                }
                else
                {
                    err = new CyErr("Default Project is not available");
                }
            }
            catch (System.Exception ex)
            {
                err = new CyErr(ex.Message);
            }
        }
        // Overwrites the Settings node of the new project file with the settings of the default project template.
        private void ResetSettingOfProjectFile(string destLocation, string destFileName, out CyErr err)
        {
            // If the template is missing, srcsettingsnode stays null. The destination's settings
            // are then left as they are, but the file is still read-only-cleared and rewritten.
            err = CyErr.Ok;
            XmlDocument destxmldoc;
            XmlNode srcsettingsnode = null;
            String startupPath = Path.GetFullPath(Path.Combine(Application.ExecutablePath, cyprjmgmtresource.RelativeLocOfGPIF2PrjFiles));
            String gpif2srcfile = Path.Combine(startupPath, cyprjmgmtresource.GPIF2DefaultPrjName + cyprjmgmtresource.PrjExtension);
            if (File.Exists(gpif2srcfile))
            {
                using (Stream srcprjfilestr = new FileStream(gpif2srcfile, FileMode.Open, FileAccess.Read))
                {
                    XmlDocument srcxmldoc = new XmlDocument();
                    srcxmldoc.Load(XmlReader.Create(srcprjfilestr));
                    XmlElement srcroot = srcxmldoc.DocumentElement;
                    // The node stays usable after the using block, because the whole document is
                    // already in memory and only the stream is closed.
                    srcsettingsnode = srcroot.SelectSingleNode("/CyXmlSerializer/CyGuid_7d237aff-d944-11da-aaba-00164119d63b/Settings");
                }
            }

            String gpif2destfile = Path.Combine(destLocation, Path.Combine(destFileName + cyprjmgmtresource.ParentDirExtension, destFileName + cyprjmgmtresource.PrjExtension));
            using (Stream destprjfilestr = new FileStream(gpif2destfile, FileMode.Open, FileAccess.Read))
            {
                destxmldoc = new XmlDocument();
                destxmldoc.Load(XmlReader.Create(destprjfilestr));
                XmlElement destroot = destxmldoc.DocumentElement;
                // Tries the plain layout first, then the layout in which the model sits under the
                // library wrapper that UpgradeToGPIFIILib adds.
                XmlNode destmodel = destroot.SelectSingleNode("/CyXmlSerializer/CyGuid_7d237aff-d944-11da-aaba-00164119d63b");
                if(destmodel == null)
                {
                    destmodel = destroot.SelectSingleNode("/CyXmlSerializer/CyGuid_7d237b05-d944-11da-aaba-00164119d63b/CyGuid_7d237aff-d944-11da-aaba-00164119d63b");
                }
                XmlNode destsettingsnode = destmodel.SelectSingleNode("Settings");
                if (destsettingsnode != null && srcsettingsnode != null)
                {
                    // Replaces only the children of the destination Settings element. The element
                    // itself and its attributes stay as they were.
                    destsettingsnode.InnerXml = srcsettingsnode.InnerXml;
                }
            }
            // By default make the project file as normal if they are readonly.
            File.SetAttributes(gpif2destfile, FileAttributes.Normal);
            destxmldoc.Save(gpif2destfile);
        }

        // To copy the src folder to destination location. This function is used to copy the documentation resource to new location.
        private void CopyDirectory(String Src, String Dst)
        {
            // A trailing separator makes the string joins below form child paths. For example, Dst
            // D:\h\res becomes D:\h\res\, and a file a.css is copied to D:\h\res\a.css.
            if (Dst[Dst.Length - 1] != Path.DirectorySeparatorChar)
            {
                Dst += Path.DirectorySeparatorChar;
            }
            if (!Directory.Exists(Dst))
            {
                // Directory.CreateDirectory also creates any missing parent folders of Dst.
                Directory.CreateDirectory(Dst);
            }
            String[] fileEntries = Directory.GetFileSystemEntries(Src);
            // Subfolders are copied recursively and files overwrite existing ones, so copying into
            // a folder that already has content merges the two.
            foreach (String item in fileEntries)
            {
                if (Directory.Exists(item))
                    CopyDirectory(item, Dst + Path.GetFileName(item));
                // else copy the file
                else
                    File.Copy(item, Dst + Path.GetFileName(item), true);
                
            }
        }

        /// <summary>
        /// Creates a new plain project folder named destName plus ParentDirExtension under
        /// destFolder. It copies the srcName+ext file as destName+ext and, from the ProjectFilesDir
        /// subfolder, only the model, view and timing simulation files. It returns the new project
        /// file's path, or an empty string with err set, and each failure is also reported through
        /// prj.ProjectCreationFailure. All three checks run before anything is created on disk.
        /// </summary>
        private string CreateProjectDocs(string sourceFolder, string destFolder, string srcName, string destName, string ext, out CyErr err)
        {
            err = CyErr.Ok;
            if (!File.Exists(Path.Combine(sourceFolder,srcName + ext)))
            {
                prj.ProjectCreationFailure(CyApp.CurrentMsgMgr, Path.Combine(destFolder, destName + cyprjmgmtresource.ParentDirExtension), cyprjmgmtresource.SrcFileNotFound);
                err = new CyErr(cyprjmgmtresource.ErrorCreatingProjectDiskRelatedError);
                return string.Empty;
            }
            // When the name is invalid, err keeps the error returned by CyFile.IsValidName.
            if ((err = CyFile.IsValidName(destName)).IsNotOk)
            {
                prj.ProjectCreationFailure(CyApp.CurrentMsgMgr, Path.Combine(destFolder, destName + cyprjmgmtresource.ParentDirExtension), err.Message);
                return string.Empty;
            }
            // Refuses an existing target folder, so a new project never merges into or overwrites
            // an earlier one.
            if (Directory.Exists(Path.Combine(destFolder, destName + cyprjmgmtresource.ParentDirExtension)))
            {
                prj.ProjectCreationFailure(CyApp.CurrentMsgMgr, Path.Combine(destFolder, destName + cyprjmgmtresource.ParentDirExtension), cyprjmgmtresource.DirectoryExists);
                err = new CyErr(cyprjmgmtresource.ErrorCreatingProjectDiskRelatedError);
                return string.Empty;
            }
   
            string result;
            try
            {
                // From here on destFolder is the new project folder, so the failure messages below
                // name it directly.
                destFolder = Path.GetFullPath(Path.Combine(destFolder, destName + cyprjmgmtresource.ParentDirExtension));
                err = CyDirectory.CreateDirectory(destFolder);
                if (err.IsNotOk)
                {
                    prj.ProjectCreationFailure(CyApp.CurrentMsgMgr, destFolder, err.Message);
                    return string.Empty;
                }
                else
                {
                    string prjpath = string.Empty;
                    // Path.GetExtension includes the leading dot, so a file matches only when ext
                    // carries the dot too, and both comparisons are case-sensitive.
                    string[] origfiles = Directory.GetFiles(sourceFolder);
                    foreach (string origfile in origfiles)
                    {
                        string origfilename = Path.GetFileNameWithoutExtension(origfile);
                        if (origfilename == srcName && Path.GetExtension(origfile) == ext)
                        {
                            string newfilename = Path.Combine(destFolder, destName + ext);
                            // File.Copy runs without overwrite, which is sufficient because the
                            // target folder was just created empty.
                            File.Copy(origfile, newfilename);
                            prjpath = newfilename;
                        }
                    }
                    // Subfolders other than ProjectFilesDir are not copied.
                    string[] origprjfolders = Directory.GetDirectories(sourceFolder);
                    foreach (string origprjfolder in origprjfolders)
                    {
                        string DirName = new DirectoryInfo(origprjfolder).Name;
                        if (cyprjmgmtresource.ProjectFilesDir.Equals(DirName))
                        {
                            string newprjfolder = Path.Combine(destFolder, DirName);
                            err = CyDirectory.CreateDirectory(newprjfolder);
                            if (err.IsNotOk)
                            {
                                prj.ProjectCreationFailure(CyApp.CurrentMsgMgr, destFolder, err.Message);
                                return string.Empty;
                            }
                            foreach (FileInfo origprjfilesfolders in (new DirectoryInfo(origprjfolder)).GetFiles())
                            {
                                // Any other file in the project files folder, such as a pin CSV,
                                // is left behind. Only the library variant copies that.
                                if (origprjfilesfolders.Name == cyprjmgmtresource.GPIF2ModelFile ||
                                   origprjfilesfolders.Name == cyprjmgmtresource.GPIF2ViewFile ||
                                   origprjfilesfolders.Name == cyprjmgmtresource.GPIF2TimingSimulation)
                                {
                                    origprjfilesfolders.CopyTo(Path.Combine(newprjfolder, origprjfilesfolders.Name));
                                }
                            }
                        }
                    }
                    result = prjpath;
                }
            }
            catch (Exception ex)
            {
                err = new CyErr(cyprjmgmtresource.ErrorCreatingDocs + " " + ex.Message);
                prj.ProjectCreationFailure(CyApp.CurrentMsgMgr, destFolder, err.Message);
                result = string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Same steps as CreateProjectDocs, but for library projects. From ProjectFilesDir it also
        /// copies the CSV file, and it copies the HelpDir subfolder with the datasheet, the dynamic
        /// help and the documentation resource folder. New-from-library, project copy and save-as
        /// of a library project all go through here.
        /// </summary>
        private string CreateLibraryProjectDocs(string sourceFolder, string destFolder, string srcName, string destName, string ext, out CyErr err)
        {
            err = CyErr.Ok;
            if (!File.Exists(Path.Combine(sourceFolder, srcName + ext)))
            {
                prj.ProjectCreationFailure(CyApp.CurrentMsgMgr, Path.Combine(destFolder, destName + cyprjmgmtresource.ParentDirExtension), cyprjmgmtresource.SrcFileNotFound);
                err = new CyErr(cyprjmgmtresource.ErrorCreatingProjectDiskRelatedError);
                return string.Empty;
            }
            if ((err = CyFile.IsValidName(destName)).IsNotOk)
            {
                prj.ProjectCreationFailure(CyApp.CurrentMsgMgr, Path.Combine(destFolder, destName + cyprjmgmtresource.ParentDirExtension), err.Message);
                return string.Empty;
            }
            if (Directory.Exists(Path.Combine(destFolder, destName + cyprjmgmtresource.ParentDirExtension)))
            {
                prj.ProjectCreationFailure(CyApp.CurrentMsgMgr, Path.Combine(destFolder, destName + cyprjmgmtresource.ParentDirExtension), cyprjmgmtresource.DirectoryExists);
                err = new CyErr(cyprjmgmtresource.ErrorCreatingProjectDiskRelatedError);
                return string.Empty;
            }
            string result;
            try
            {
                destFolder = Path.GetFullPath(Path.Combine(destFolder, destName + cyprjmgmtresource.ParentDirExtension));
                err = CyDirectory.CreateDirectory(destFolder);
                if (err.IsNotOk)
                {
                    // On this path and the later failure paths, the reported location is built
                    // from the already-combined destFolder.
                    prj.ProjectCreationFailure(CyApp.CurrentMsgMgr, Path.Combine(destFolder, destName + cyprjmgmtresource.ParentDirExtension), err.Message);
                    return string.Empty;
                }
                else
                {
                    string prjpath = string.Empty;
                    string[] origfiles = Directory.GetFiles(sourceFolder);
                    foreach (string origfile in origfiles)
                    {
                        string origfilename = Path.GetFileNameWithoutExtension(origfile);
                        if (origfilename == srcName && Path.GetExtension(origfile) == ext)
                        {
                            string newfilename = Path.Combine(destFolder, destName + ext);
                            File.Copy(origfile, newfilename);
                            prjpath = newfilename;
                        }
                    }
                    string[] origprjfolders = Directory.GetDirectories(sourceFolder);
                    foreach (string origprjfolder in origprjfolders)
                    {
                        string DirName = new DirectoryInfo(origprjfolder).Name;
                        if (cyprjmgmtresource.ProjectFilesDir.Equals(DirName))
                        {
                            string newprjfolder = Path.Combine(destFolder, DirName);
                            err = CyDirectory.CreateDirectory(newprjfolder);
                            if (err.IsNotOk)
                            {
                                prj.ProjectCreationFailure(CyApp.CurrentMsgMgr, Path.Combine(destFolder, destName + cyprjmgmtresource.ParentDirExtension), err.Message);
                                return string.Empty;
                            }
                            foreach (FileInfo origprjfilesfolders in (new DirectoryInfo(origprjfolder)).GetFiles())
                            {
                                if (origprjfilesfolders.Name == cyprjmgmtresource.GPIF2ModelFile ||
                                   origprjfilesfolders.Name == cyprjmgmtresource.GPIF2ViewFile ||
                                   origprjfilesfolders.Name == cyprjmgmtresource.CSVFile ||
                                   origprjfilesfolders.Name == cyprjmgmtresource.GPIF2TimingSimulation)
                                {
                                    origprjfilesfolders.CopyTo(Path.Combine(newprjfolder, origprjfilesfolders.Name));
                                }
                            }
                        }
                        // The help folder gets the same treatment as the project files folder: a
                        // new subfolder, and then only the named files.
                        if (cyprjmgmtresource.HelpDir.Equals(DirName))
                        {
                            string newhelpfolder = Path.Combine(destFolder, DirName);
                            err = CyDirectory.CreateDirectory(newhelpfolder);
                            if (err.IsNotOk)
                            {
                                prj.ProjectCreationFailure(CyApp.CurrentMsgMgr, Path.Combine(destFolder, destName + cyprjmgmtresource.ParentDirExtension), err.Message);
                                return string.Empty;
                            }
                            foreach (FileInfo helpfolders in (new DirectoryInfo(origprjfolder)).GetFiles())
                            {
                                if (helpfolders.Name == cyprjmgmtresource.DataSheetFile || helpfolders.Name == cyprjmgmtresource.DynamicHelpFile)
                                {
                                    helpfolders.CopyTo(Path.Combine(newhelpfolder, helpfolders.Name));
                                }
                            }
                            // The resource folder is copied with all its subfolders, because help
                            // pages can refer to nested assets.
                            String resourceFolder = Path.Combine(origprjfolder, cyprjmgmtresource.DocumentationResDir);
                            if (Directory.Exists(resourceFolder))
                            {
                                CopyDirectory(resourceFolder, Path.Combine(newhelpfolder, cyprjmgmtresource.DocumentationResDir));
                            }
                               
                        }
                    }
                    result = prjpath;
                }
            }
            catch (Exception ex)
            {
                err = new CyErr(cyprjmgmtresource.ErrorCreatingDocs + " " + ex.Message);
                prj.ProjectCreationFailure(CyApp.CurrentMsgMgr, Path.Combine(destFolder, destName + cyprjmgmtresource.ParentDirExtension), err.Message);
                result = string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Merges the in-memory recent project list with the stored one after reloading settings.
        /// The upgrade flag, the recent list and the default location are read before Reload and
        /// written back afterwards, so Reload does not discard the in-memory values of those three.
        /// Callers that want the result on disk call Save afterwards.
        /// </summary>
        private void SyncRecentProjectsList()
        {
            bool saveUpgradeFlag = CyApp.AquireSettings<CyPrjMgmtSettings>().UpgradeRequired;
            CyRecentlyUsedList inmemory = CyApp.AquireSettings<CyPrjMgmtSettings>().RecentPrjs;
            String deflocation = CyApp.AquireSettings<CyPrjMgmtSettings>().DefaultLocation;
            // clients must sync to disk version
            CyPrjMgmtSettings cursetting = CyApp.AquireSettings<CyPrjMgmtSettings>();
            cursetting.Reload();
            CyRecentlyUsedList ondisk = cursetting.RecentPrjs;

            CyRecentlyUsedList cleanstaging = inmemory;

            // Adds stored entries that are missing in memory and whose file still exists. For
            // example, memory [A] and disk [A,B,C], with C deleted, gives [A,B].
            for (int i = 0; i < ondisk.Count; i++)
            {
                if (!cleanstaging.Contains(ondisk[i]) && (File.Exists(ondisk[i])))
                {
                    cleanstaging.Add(ondisk[i]);
                }
            }

            // cleanstaging2 is also the same object as cleanstaging. Removing items inside the
            // loop below shifts the later items down, so the loop runs from the end to visit
            // every item.
            CyRecentlyUsedList cleanstaging2 = cleanstaging;

            // Drops entries that are neither stored nor backed by a file. For example, memory
            // [A,X] and disk [A], with X deleted, gives [A]. An entry found on disk is kept even
            // if its file is gone.
            for (int i = cleanstaging.Count - 1; i >= 0; i--)
            {
                if (!ondisk.Contains(cleanstaging[i]) && (!File.Exists(cleanstaging[i])))
                {
                    cleanstaging2.Remove(cleanstaging[i]);
                }
            }
            CyApp.AquireSettings<CyPrjMgmtSettings>().UpgradeRequired = saveUpgradeFlag;
            CyApp.AquireSettings<CyPrjMgmtSettings>().RecentPrjs = cleanstaging2;
            CyApp.AquireSettings<CyPrjMgmtSettings>().DefaultLocation = deflocation;
        }

        /// <summary>
        /// Goes through the settings property, assigning the list back and refreshing m_recentprjs,
        /// so both views hold the same list. The change is not saved to disk here.
        /// </summary>
        private void AddRecentlyUsedProjectEntry(string entryName)
        {
            CyRecentlyUsedList mrulist = CyApp.AquireSettings<CyPrjMgmtSettings>().RecentPrjs;
            mrulist.Add(entryName);
            CyApp.AquireSettings<CyPrjMgmtSettings>().RecentPrjs = mrulist;
            m_recentprjs = CyApp.AquireSettings<CyPrjMgmtSettings>().RecentPrjs;
        }

        /// <summary>
        /// Mirrors AddRecentlyUsedProjectEntry for removal. RemoveRecentProjectLinkHandler saves
        /// the settings afterwards.
        /// </summary>
        private void RemoveRecentlyUsedProjectEntry(string entryName)
        {
            CyRecentlyUsedList mrulist = CyApp.AquireSettings<CyPrjMgmtSettings>().RecentPrjs;
            mrulist.Remove(entryName);
            CyApp.AquireSettings<CyPrjMgmtSettings>().RecentPrjs = mrulist;
            m_recentprjs = CyApp.AquireSettings<CyPrjMgmtSettings>().RecentPrjs;
        }

        /// <summary>
        /// Saves the project's documents first. Only if that succeeds does it rewrite the project
        /// file from the serializer that was loaded with the project, using UTF-8 encoding and
        /// FileMode.Create, which truncates the file.
        /// </summary>
        private void SerializeProject(out CyErr error)
        {
            error = CyErr.Ok;
            m_currentprj.Save(out error);
            if (error.IsNotOk)
            {
                prj.ProjectSaveFailed(CyApp.CurrentMsgMgr, error.Message);
                // Documents that fail to save leave the project file untouched, and the state
                // machine records SaveFailed.
                m_prjlifesm.MoveToNextState(ActionResult.SaveFailed);
                return;
            }

            // FileStream with FileMode.Create does not create missing folders, so a removed
            // project folder is recreated first.
            if (!Directory.Exists(Path.GetDirectoryName(m_currentprj.ProjectFile)))
            {
                if ((error = CyDirectory.CreateDirectory(Path.GetDirectoryName(m_currentprj.ProjectFile))).IsNotOk)
                {
                    prj.ProjectSaveFailed(CyApp.CurrentMsgMgr, error.Message);
                    return;
                }
            }

            FileStream writer = null;
            StreamWriter swriter = null;
            try
            {
                CyXmlSerializer osink = serializer;
                // The serializer is built for the root object's runtime type, so it matches the
                // type that LoadProjectFromFile deserialized.
                System.Xml.Serialization.XmlSerializer s = new System.Xml.Serialization.XmlSerializer(osink.GetType());
                writer = new FileStream(m_currentprj.ProjectFile, FileMode.Create, FileAccess.Write);
                swriter = new StreamWriter(writer, Encoding.UTF8);
                s.Serialize(swriter, osink);
                writer.Close();
            }
            catch (Exception ex)
            {
                if (writer != null)
                {
                    writer.Close();
                }
                prj.ProjectSaveFailed(CyApp.CurrentMsgMgr, ex.Message);
                error = new CyErr(ex);
                return;
            }

            // Only this path reports success and moves the state machine to SaveSuccess.
            prj.ProjectSaveSuccessful(CyApp.CurrentMsgMgr);
            m_prjlifesm.MoveToNextState(ActionResult.SaveSuccess);
        }

        /// <summary>
        /// Writes data to path combined with name, overwriting any existing file, and registers the
        /// file with the loaded project as an output item, using the target Guid's string form. It
        /// returns the full path, or an empty string and err holding the exception message.
        /// </summary>
        public string CreateAndWriteToFile(string version, string name, string path, Guid target, string data, out CyErr err)
        {
            err = CyErr.Ok;
            try
            {
                string fullpath = Path.GetFullPath(Path.Combine(path, name));
                File.WriteAllText(fullpath, data);
                m_currentprj.AddOutputItem(name, fullpath, target.ToString());
                return fullpath;
            }
            catch (Exception ex)
            {
                err = new CyErr(ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Finds the registered instance of this plugin in the application's DataRepository. It
        /// returns null when there is no current app, when no entry exists for the key, or when the
        /// entry is not a CyPrjMgr.
        /// </summary>
        public static CyPrjMgr GetAppPlugin()
        {
            object output;
            CyApp app = CyApp.GetCurrentApp();
            if (app != null)
            {
                if (app.DataRepository.TryGetValue(m_guid.ToString(), out output))
                {
                    return output as CyPrjMgr;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the GPIF2 type is created here, from the default template. Any other type returns
        /// an empty path with err still Ok, which NewProjectHandler treats as nothing to load.
        /// </summary>
        public string CreateProject(string prjName, string prjLocation, CyPrjType prjType, out CyErr err)
        {
            string prjpath = string.Empty;
            err = CyErr.Ok;
            if (prjType == CyPrjType.GPIF2)
            {
                
                string startupPath = Path.GetFullPath(Path.Combine(Application.ExecutablePath, cyprjmgmtresource.RelativeLocOfGPIF2PrjFiles));
                prjpath = CreateProjectDocs(startupPath, prjLocation, cyprjmgmtresource.GPIF2DefaultPrjName,prjName, cyprjmgmtresource.PrjExtension, out err);
            }
            return prjpath;
        }

        /// <summary>
        /// The folder of srcPrj is the template folder, and its file name without extension names
        /// the file to copy. The result is a library-style copy named destName.
        /// </summary>
        public string CopyGPIF2LibProject(string srcPrj, string destLoc, string destName, out CyErr err)
        {
            string prjpath = string.Empty;
            err = CyErr.Ok;

            prjpath = CreateLibraryProjectDocs(Directory.GetParent(srcPrj).FullName, Path.GetFullPath(destLoc), Path.GetFileNameWithoutExtension(srcPrj), destName, cyprjmgmtresource.PrjExtension, out err);
            
            return prjpath;
        }

        /// <summary>
        /// Loads one project file: it deserializes the wrapper, takes its Target as the model, runs
        /// Init, sets ProjectFile, runs Load, and then updates the recent list and the lifecycle.
        /// Every outcome is reported through the message manager and ends in either LoadSuccess or
        /// LoadFailed.
        /// </summary>
        public void LoadProjectFromFile(string canonicalname, out CyErr err)
        {
            Stream stream = null;
            if (!File.Exists(canonicalname))
            {
                // Only reports the missing file. Execution continues, the FileStream open below
                // throws, and the catch block records the load failure.
                prj.FileNotFound(CyApp.CurrentMsgMgr, canonicalname);
            }
            try
            {
                stream = new FileStream(canonicalname, FileMode.Open, FileAccess.Read);
                err = CyErr.Ok;
                System.Xml.Serialization.XmlSerializer deserializer = new System.Xml.Serialization.XmlSerializer(typeof(CyXmlSerializer));
                serializer = (CyXmlSerializer)deserializer.Deserialize(stream);
                // A cast failure here, because Target is of another type, lands in the catch block
                // like any other load error.
                m_currentprj = (CyPrjMgmtProject)serializer.Target;
                if (m_currentprj != null)
                {
                    m_currentprj.Init();

                    //Resetting ProjectFile to use the canonical name
                    m_currentprj.ProjectFile = Path.GetFullPath(canonicalname);
                    m_currentprj.Load(out err);
                    if (err.IsNotOk)
                    {
                        // The deserialized serializer root is kept, but clearing the model makes
                        // the accessors report no project.
                        m_currentprj = null;
                        prj.ProjectLoadFailed(CyApp.CurrentMsgMgr, canonicalname, cyprjmgmtresource.ErrorLoadingDocs);
                        m_prjlifesm.MoveToNextState(ActionResult.LoadFailed);
                    }
                    else
                    {
                        // The recent list is updated, merged with the stored list and saved to
                        // disk, in that order, so that the opened file appears on the stored list.
                        AddRecentlyUsedProjectEntry(canonicalname);
                        SyncRecentProjectsList();
                        
                        //Save the setting in case the recent used project list updated.
                        CyApp.AquireSettings<CyPrjMgmtSettings>().Save();
                        prj.ProjectLoadSuccessful(CyApp.CurrentMsgMgr, canonicalname);

                        m_prjlifesm.MoveToNextState(ActionResult.LoadSuccess);
                    }
                }
                else
                {
                    err = new CyErr(cyprjmgmtresource.ErrorPrjNotInstantiated);//Empty project file.
                    prj.ProjectLoadFailed(CyApp.CurrentMsgMgr, canonicalname, cyprjmgmtresource.InvalidPrjFileContent);
                    m_prjlifesm.MoveToNextState(ActionResult.LoadFailed);
                }
                stream.Close();
            }
            catch (Exception ex)
            {
                if (stream != null)
                {
                    stream.Close();
                }
                // XmlSerializer wraps parse errors in an InvalidOperationException, so the inner
                // message is the one that names the actual problem.
                string failureInfo = (ex.InnerException == null) ? ex.Message : ex.InnerException.Message;
                err = new CyErr(failureInfo);
                prj.ProjectLoadFailed(CyApp.CurrentMsgMgr, canonicalname, failureInfo);
                m_prjlifesm.MoveToNextState(ActionResult.LoadFailed);
            }
        }

        public void SaveProject(out CyErr err)
        {
            err = CyErr.Ok;
            // Forces a full garbage collection before saving, on each save request.
            GC.Collect();
            if (m_currentprj != null)
            {
                SerializeProject(out err);
            }
            else
            {
                // With no model, the state machine records SaveFailed while err stays Ok.
                m_prjlifesm.MoveToNextState(ActionResult.SaveFailed);
            }
        }

        /// <summary>
        /// Copies the current project's folder from disk into a new folder under destLoc, then
        /// resets the new copy's settings to the template's. Unsaved in-memory changes are not part
        /// of the copy, and the loaded project does not change.
        /// </summary>
        public void SaveProjectAs(string destLoc, string destName, out CyErr err)
        {
            err = CyErr.Ok;
            if (m_currentprj is CyPrjMgmtGpif2Libexe)
            {
                CreateLibraryProjectDocs(Directory.GetParent(CurrentProjectFullName).FullName, Path.GetFullPath(destLoc), Path.GetFileNameWithoutExtension(CurrentProjectFullName), destName, cyprjmgmtresource.PrjExtension, out err);
            }
            else if (m_currentprj is CyPrjMgmtGpif2exe)
            {
                CreateProjectDocs(Directory.GetParent(CurrentProjectFullName).FullName, Path.GetFullPath(destLoc), Path.GetFileNameWithoutExtension(CurrentProjectFullName), destName, cyprjmgmtresource.PrjExtension, out err);
            }
            // Reset the project settings of the new project from the default project template.
            if (err.IsOk)
            {
                ResetSettingOfProjectFile(Path.GetFullPath(destLoc), destName, out err);
            }
           
        }

        /// <summary>
        /// Only a library project is handled. It is copied as a plain project, and then its project
        /// file is replaced by the default GPIF II template. For other project types, nothing
        /// happens and err stays Ok.
        /// </summary>
        public void SaveProjectAsGpif2(string destLoc, string destName, out CyErr err)
        {
            err = CyErr.Ok;
            if (m_currentprj is CyPrjMgmtGpif2Libexe)
            {
                CreateProjectDocs(Directory.GetParent(CurrentProjectFullName).FullName, Path.GetFullPath(destLoc), Path.GetFileNameWithoutExtension(CurrentProjectFullName), destName, cyprjmgmtresource.PrjExtension, out err);
                if (err.IsOK) // Proceed only if the prj.xml is created.
                {
                    UpgradeToGPIFII(Path.GetFullPath(destLoc), destName, out err);
                }
            }
        }

        /// <summary>
        /// Builds and then always serializes the project. A save error replaces the build error, so
        /// the caller sees the build result only when the save succeeds.
        /// </summary>
        public void BuildProject(out CyErr err)
        {
            if (m_currentprj != null)
            {
                m_currentprj.Build(this, out err);
                // Don't want to do this, relying on the signal
                // from the underlying core service
                CyErr saveErr;
                SerializeProject(out saveErr);
                if (saveErr.IsNotOK)
                {
                    err = saveErr;
                }
            }
            else
            {
                err = new CyErr("No project loaded");
            }
        }

        /// <summary>
        /// Same pattern as BuildProject, but with Clean.
        /// </summary>
        public void CleanProject(out CyErr err)
        {
            if (m_currentprj != null)
            {
                m_currentprj.Clean(this, out err);
                // Don't want to do this, relying on the signal
                // from the underlying core service
                CyErr saveErr;
                SerializeProject(out saveErr);
                if (saveErr.IsNotOK)
                {
                    err = saveErr;
                }
            }
            else
            {
                err = new CyErr("No project loaded");
            }
        }

        public void RebuildProject(out CyErr err)
        {
            if (m_currentprj != null)
            {
                // Build runs only after a successful clean. A save error takes the place of an
                // earlier error.
                m_currentprj.Clean(this, out err);
                if (err.IsOk)
                {
                    m_currentprj.Build(this, out err);
                }
                // Don't want to do this, relying on the signal
                // from the underlying core service
                CyErr saveErr;
                SerializeProject(out saveErr);
                if (saveErr.IsNotOK)
                {
                    err = saveErr;
                }
            }
            else
            {
                err = new CyErr("No project loaded");
            }
        }

        /// <summary>
        /// With nothing loaded, every setting reads as an empty string.
        /// </summary>
        public string GetProjectSetting(string name)
        {
            if (m_prjlifesm.CurrentState == LoadableFileLifeCycle.NotLoaded)
            {
                return string.Empty;
            }
            return m_currentprj.GetProjectSetting(name);
        }

        /// <summary>
        /// Ignored when no project is loaded. Otherwise the value is stored on the model, and the
        /// state machine is told that a setting changed.
        /// </summary>
        public void SetProjectSetting(string name, string value)
        {
            if (m_currentprj == null)
                return;

            m_currentprj.SetProjectSetting(name, value);
            m_prjlifesm.MoveToNextState(ActionResult.SettingUpdated);
        }

        #endregion ICyProjectMgr implementation

        #region ICyPlugin implementation

        public CyPluginInfo PluginInfo
        {
            get
            {
                return m_info;
            }
        }

        /// <summary>
        /// Registers fifteen menu command names, each bound to one private handler that takes the
        /// click arguments and returns a CyErr.
        /// </summary>
        public void Init(BrisaTor framework)
        {
            framework.RegisterHandlers(cyprjmgmtresource.NewPrjMenu, NewProjectHandler);
            framework.RegisterHandlers(cyprjmgmtresource.OpenPrjMenu, OpenProjectHandler);
            framework.RegisterHandlers(cyprjmgmtresource.OpnPrjFromDirMenu, OpenProjectFromDirHandler);
            framework.RegisterHandlers(cyprjmgmtresource.CopyPrjMenu, CopyProjectHandler);
            framework.RegisterHandlers(cyprjmgmtresource.SavePrjMenu, SaveProjectHandler);
            framework.RegisterHandlers(cyprjmgmtresource.SavePrjAsMenu, SaveProjectAsHandler);
            framework.RegisterHandlers(cyprjmgmtresource.SavePrjAsGpif2Menu, SaveProjectAsGpif2Handler);
            framework.RegisterHandlers(cyprjmgmtresource.SaveClosePrjMenu, SaveCloseProjectHandler);
            framework.RegisterHandlers(cyprjmgmtresource.NoSaveClosePrjMenu, NoSaveCloseProjectHandler);
            framework.RegisterHandlers(cyprjmgmtresource.BuildPrjMenu, BuildProjectHandler);
            framework.RegisterHandlers(cyprjmgmtresource.CleanPrjMenu, CleanProjectHandler);
            framework.RegisterHandlers(cyprjmgmtresource.RebuildPrjMenu, RebuildProjectHandler);
            framework.RegisterHandlers(cyprjmgmtresource.ToolOptionsMenu, ToolOptionsHandler);
            framework.RegisterHandlers(cyprjmgmtresource.RemoveLinkMenu, RemoveRecentProjectLinkHandler);
            framework.RegisterHandlers(cyprjmgmtresource.UpgradeGPIFII, UpgradeGPIFIItoGPIFIILibPrjHandler);

        }

        /// <summary>
        /// No work is needed once all plugins are loaded.
        /// </summary>
        public void PostPluginsLoadedInit()
        {

        }

        /// <summary>
        /// Returns Ok to let the application close.
        /// </summary>
        public CyClosingResult Closing()
        {
            return CyClosingResult.Ok; // close the app
        }

        /// <summary>
        /// Nothing to release when the application has closed.
        /// </summary>
        public void Closed()
        {
        }
        #endregion ICyPlugin implementation

        #region ICyBuildMonitor implementation
        /// <summary>
        /// Maps the build outcome onto the lifecycle: Ok gives BuildSuccess, and anything else
        /// gives BuildFailed.
        /// </summary>
        public void ProjectBuildComplete(CyErr err)
        {
            if (err.IsOk)
            {
                m_prjlifesm.MoveToNextState(ActionResult.BuildSuccess);
            }
            else
            {
                m_prjlifesm.MoveToNextState(ActionResult.BuildFailed);
            }
        }

        /// <summary>
        /// Maps the clean outcome onto CleanSuccess or CleanFailed.
        /// </summary>
        public void ProjectCleanComplete(CyErr err)
        {
            if (err.IsOk)
            {
                m_prjlifesm.MoveToNextState(ActionResult.CleanSuccess);
            }
            else
            {
                m_prjlifesm.MoveToNextState(ActionResult.CleanFailed);
            }
        }

        #endregion ICyBuildMonitor implementation

        #region ICyToolCommands implementation
        /// <summary>
        /// Works only when no project is loaded. The type argument is compared with the enum names.
        /// GPIF2 creates a project from the default template. LIBEXE copies the chosen library
        /// project under the given name. Any other type leaves the path empty. A project is loaded
        /// only when creation gave Ok and a path. Log start and finish calls bracket the whole
        /// action.
        /// </summary>
        private CyErr NewProjectHandler(CyCmdClickedEventArgs e)
        {
            CyErr err = CyErr.Ok;
            String prjFileToLoad = string.Empty;
            CyApp.GetCurrentApp().LogMgr.Starting(CyLogAction.PRJ_NEW);
            if (m_prjlifesm.CurrentState == LoadableFileLifeCycle.NotLoaded)
            {
                if (e.GetArgument(cyprjmgmtresource.PrjTypeIdentifier) == CyPrjType.GPIF2.ToString())
                {
                    prjFileToLoad = CreateProject(e.GetArgument(cyprjmgmtresource.PrjNameIdentifier), e.GetArgument(cyprjmgmtresource.PrjPathIdentifier), CyPrjType.GPIF2, out err);
                }
                else if (e.GetArgument(cyprjmgmtresource.PrjTypeIdentifier) == CyPrjType.LIBEXE.ToString())
                {
                    prjFileToLoad = CopyGPIF2LibProject(e.GetArgument(cyprjmgmtresource.SrcPrjIdentifier), e.GetArgument(cyprjmgmtresource.PrjPathIdentifier), e.GetArgument(cyprjmgmtresource.PrjNameIdentifier), out err);
                }
                if (err.IsOk && prjFileToLoad != string.Empty)
                {
                    LoadProjectFromFile(prjFileToLoad, out err);
                }
            }
            else
            {
                err = new CyErr(cyprjmgmtresource.ToolLoaded);
            }
            CyApp.GetCurrentApp().LogMgr.Finished(CyLogAction.PRJ_NEW);
            return err;
        }
        /// <summary>
        /// Opens the given project file only when no project is loaded. Otherwise it returns the
        /// ToolLoaded error.
        /// </summary>
        private CyErr OpenProjectHandler(CyCmdClickedEventArgs e)
        {
            CyErr err = CyErr.Ok;
            CyApp.GetCurrentApp().LogMgr.Starting(CyLogAction.PRJ_OPEN);
            if (m_prjlifesm.CurrentState == LoadableFileLifeCycle.NotLoaded)
            {
                LoadProjectFromFile(e.GetArgument(cyprjmgmtresource.PrjFileIdentifier), out err);
            }
            else
            {
                err = new CyErr(cyprjmgmtresource.ToolLoaded);
            }
            CyApp.GetCurrentApp().LogMgr.Finished(CyLogAction.PRJ_OPEN);
            return err;
        }
        /// <summary>
        /// Same gate as opening a file, but the file is found as the single *.cyfx file at the top
        /// level of the given folder.
        /// </summary>
        private CyErr OpenProjectFromDirHandler(CyCmdClickedEventArgs e)
        {
            CyErr err = CyErr.Ok;
            CyApp.GetCurrentApp().LogMgr.Starting(CyLogAction.PRJ_OPEN);
            if (m_prjlifesm.CurrentState == LoadableFileLifeCycle.NotLoaded)
            {
                String prjdir = e.GetArgument(cyprjmgmtresource.ProjectDirIdentifier);
                String prjFileToLoad;
                // If no single project file is found, nothing is loaded and the lookup error is returned.
                if ((err = FindProjectFile(prjdir, out prjFileToLoad)).IsOk)
                {
                    LoadProjectFromFile(prjFileToLoad, out err);
                }
            }
            else
            {
                err = new CyErr(cyprjmgmtresource.ToolLoaded);
            }
            CyApp.GetCurrentApp().LogMgr.Finished(CyLogAction.PRJ_OPEN);
            return err;
        }
        /// <summary>
        /// The copy keeps the source project's file name, so only the destination folder differs.
        /// The copy is loaded only if creating it succeeded.
        /// </summary>
        private CyErr CopyProjectHandler(CyCmdClickedEventArgs e)
        {
            CyErr err = CyErr.Ok;
            CyApp.GetCurrentApp().LogMgr.Starting(CyLogAction.PRJ_COPY);
            String prjFileToLoad = string.Empty;
            if (m_prjlifesm.CurrentState == LoadableFileLifeCycle.NotLoaded)
            {
                prjFileToLoad = CopyGPIF2LibProject(e.GetArgument(cyprjmgmtresource.SrcPrjIdentifier), e.GetArgument(cyprjmgmtresource.DestPrjPathIdentifier), Path.GetFileNameWithoutExtension(e.GetArgument(cyprjmgmtresource.SrcPrjIdentifier)), out err);
                if (err.IsOk)
                {
                    LoadProjectFromFile(prjFileToLoad, out err);
                }
            }
            else
            {
                err = new CyErr(cyprjmgmtresource.ToolLoaded);
            }
            CyApp.GetCurrentApp().LogMgr.Finished(CyLogAction.PRJ_COPY);
            return err;
        }
        /// <summary>
        /// Checks the inputs in order: the source model node, the CSV file, then the optional help
        /// files. It then copies the source as a plain project named LibName under LibLoc, and
        /// upgrades that copy to a library project. Unlike the other handlers, it neither checks
        /// the lifecycle state, nor logs, nor loads the result.
        /// </summary>
        private CyErr UpgradeGPIFIItoGPIFIILibPrjHandler(CyCmdClickedEventArgs e)
        {
            CyErr err = CyErr.Ok;
            String prjFileToLoad = string.Empty;
            // Validate old project xml.
            using (Stream gpif2srcprjfilestr = new FileStream(e.GetArgument("SrcPrjPath"), FileMode.Open, FileAccess.Read))
            {
                XmlDocument gpif2xmldoc = new XmlDocument();
                gpif2xmldoc.Load(XmlReader.Create(gpif2srcprjfilestr));
                XmlElement gpif2root = gpif2xmldoc.DocumentElement;
                XmlNode model = gpif2root.SelectSingleNode("/CyXmlSerializer/CyGuid_7d237aff-d944-11da-aaba-00164119d63b");
                if (model == null)
                {
                    err = new CyErr(cyprjmgmtresource.InvalidGPIF2prj);
                    prj.InvalidGPIFIIDesignProject(CyApp.CurrentMsgMgr);
                    return err;
                }
            }
            if (!File.Exists(e.GetArgument("CSVPath")))
            {
                err = new CyErr("CSV file not found");
                prj.FileNotFound(CyApp.CurrentMsgMgr, e.GetArgument("CSVPath"));
                return err;
            }
            // The datasheet and dynamic help paths are optional. An empty string skips them, and a
            // non-empty path must exist.
            if (e.GetArgument("DataSheetPath") != String.Empty && !File.Exists(e.GetArgument("DataSheetPath")))
            {
                err = new CyErr("Data sheet not found");
                prj.FileNotFound(CyApp.CurrentMsgMgr, e.GetArgument("DataSheetPath"));
                return err;
            }
            if (e.GetArgument("DynamicHelpPath") != String.Empty && !File.Exists(e.GetArgument("DynamicHelpPath")))
            {
                err = new CyErr("Dynamic Help not found");
                prj.FileNotFound(CyApp.CurrentMsgMgr, e.GetArgument("DynamicHelpPath"));
                return err;
            }
            prjFileToLoad = CreateProjectDocs(Directory.GetParent(e.GetArgument("SrcPrjPath")).FullName, Path.GetFullPath(e.GetArgument("LibLoc")), Path.GetFileNameWithoutExtension(e.GetArgument("SrcPrjPath")), e.GetArgument("LibName"), cyprjmgmtresource.PrjExtension, out err);
            if (err.IsNotOk)
            {
                return err;
            }
            UpgradeToGPIFIILib(prjFileToLoad, e.GetArgument("CSVPath"), e.GetArgument("DataSheetPath"), e.GetArgument("DynamicHelpPath"), out err);
            if (err.IsNotOk)
            {
                return err;
            }
            return err;
        }
        /// <summary>
        /// Refuses to save when nothing is loaded, and wraps the save in log start and finish
        /// calls.
        /// </summary>
        private CyErr SaveProjectHandler(CyCmdClickedEventArgs e)
        {
            CyErr err = CyErr.Ok;
            CyApp.GetCurrentApp().LogMgr.Starting(CyLogAction.PRJ_SAVE);
            if (m_prjlifesm.CurrentState != LoadableFileLifeCycle.NotLoaded)
            {
                SaveProject(out err);
            }
            else
            {
                err = new CyErr(cyprjmgmtresource.ToolNotLoaded);
            }
            CyApp.GetCurrentApp().LogMgr.Finished(CyLogAction.PRJ_SAVE);
            return err;
        }
        /// <summary>
        /// Save-as needs a loaded project and passes on the destination folder and name from the
        /// arguments.
        /// </summary>
        private CyErr SaveProjectAsHandler(CyCmdClickedEventArgs e)
        {
            CyErr err = CyErr.Ok;
            if (m_prjlifesm.CurrentState != LoadableFileLifeCycle.NotLoaded)
            {
                SaveProjectAs(e.GetArgument(cyprjmgmtresource.DestPrjPathIdentifier), e.GetArgument(cyprjmgmtresource.DestPrjNameIdentifier), out err);
            }
            else
            {
                err = new CyErr(cyprjmgmtresource.ToolNotLoaded);
            }
            return err;
        }
        /// <summary>
        /// Same gate as save-as. The conversion to a GPIF II project happens inside
        /// SaveProjectAsGpif2.
        /// </summary>
        private CyErr SaveProjectAsGpif2Handler(CyCmdClickedEventArgs e)
        {
            CyErr err = CyErr.Ok;
            if (m_prjlifesm.CurrentState != LoadableFileLifeCycle.NotLoaded)
            {
                SaveProjectAsGpif2(e.GetArgument(cyprjmgmtresource.DestPrjPathIdentifier), e.GetArgument(cyprjmgmtresource.DestPrjNameIdentifier), out err);
            }
            else
            {
                err = new CyErr(cyprjmgmtresource.ToolNotLoaded);
            }
            return err;
        }
        /// <summary>
        /// Merges the recent list first, whether or not a project is loaded. Then it serializes the
        /// project and lets the model close. The model is dropped and CloseSuccess recorded only
        /// when both succeed. Any failure, including nothing being loaded, records CloseFailed and
        /// keeps the model.
        /// </summary>
        private CyErr SaveCloseProjectHandler(CyCmdClickedEventArgs e)
        {
            CyErr err = CyErr.Ok;
            SyncRecentProjectsList();
            if (m_prjlifesm.CurrentState != LoadableFileLifeCycle.NotLoaded)
            {
                SerializeProject(out err);
                if (err.IsOk)
                {
                    m_currentprj.SaveClose(out err);
                    if (err.IsOk)
                    {
                        m_currentprj = null;
                        m_prjlifesm.MoveToNextState(ActionResult.CloseSuccess);
                        return err;
                    }
                }
            }
            else
            {
                err = new CyErr(cyprjmgmtresource.ToolNotLoaded);
            }
            m_prjlifesm.MoveToNextState(ActionResult.CloseFailed);
            return err;
        }
        /// <summary>
        /// Same as SaveCloseProjectHandler, without serializing, so unsaved changes are discarded
        /// by the model's NoSaveClose.
        /// </summary>
        private CyErr NoSaveCloseProjectHandler(CyCmdClickedEventArgs e)
        {
            CyErr err = CyErr.Ok;
            SyncRecentProjectsList();
            if (m_prjlifesm.CurrentState != LoadableFileLifeCycle.NotLoaded)
            {
                m_currentprj.NoSaveClose(out err);
                if (err.IsOk)
                {
                    m_currentprj = null;
                    m_prjlifesm.MoveToNextState(ActionResult.CloseSuccess);
                    return err;
                }
            }
            else
            {
                err = new CyErr(cyprjmgmtresource.ToolNotLoaded);
            }
            m_prjlifesm.MoveToNextState(ActionResult.CloseFailed);
            return err;
        }
        /// <summary>
        /// Build, clean and rebuild handlers share one shape: a log start, a check against the
        /// NotLoaded state, the operation, and a log finish.
        /// </summary>
        private CyErr BuildProjectHandler(CyCmdClickedEventArgs e)
        {
            CyErr err = CyErr.Ok;
            CyApp.GetCurrentApp().LogMgr.Starting(CyLogAction.PRJ_BUILD);
            if (m_prjlifesm.CurrentState != LoadableFileLifeCycle.NotLoaded)
            {
                BuildProject(out err);
            }
            else
            {
                err = new CyErr(cyprjmgmtresource.ToolNotLoaded);
            }
            CyApp.GetCurrentApp().LogMgr.Finished(CyLogAction.PRJ_BUILD);
            return err;
        }
        private CyErr CleanProjectHandler(CyCmdClickedEventArgs e)
        {
            CyErr err = CyErr.Ok;
            CyApp.GetCurrentApp().LogMgr.Starting(CyLogAction.PRJ_CLEAN);
            if (m_prjlifesm.CurrentState != LoadableFileLifeCycle.NotLoaded)
            {
                CleanProject(out err);
            }
            else
            {
                err = new CyErr(cyprjmgmtresource.ToolNotLoaded);
            }
            CyApp.GetCurrentApp().LogMgr.Finished(CyLogAction.PRJ_CLEAN);
            return err;
        }
        private CyErr RebuildProjectHandler(CyCmdClickedEventArgs e)
        {
            CyErr err = CyErr.Ok;
            CyApp.GetCurrentApp().LogMgr.Starting(CyLogAction.PRJ_REBUILD);
            if (m_prjlifesm.CurrentState != LoadableFileLifeCycle.NotLoaded)
            {
                RebuildProject(out err);
            }
            else
            {
                err = new CyErr(cyprjmgmtresource.ToolNotLoaded);
            }
            CyApp.GetCurrentApp().LogMgr.Finished(CyLogAction.PRJ_REBUILD);
            return err;
        }

        private CyErr ToolOptionsHandler(CyCmdClickedEventArgs e)
        {
            // Updates the default project location in the in-memory settings only.
            DefaultProjectPath = e.GetArgument(cyprjmgmtresource.PrjLocation);
            return CyErr.Ok;
        }

        private CyErr RemoveRecentProjectLinkHandler(CyCmdClickedEventArgs e)
        {
            // Removes the link, merges with the stored list and saves to disk. The merge keeps a
            // removed entry if it is still on the stored list, or if it is missing in memory while
            // its file exists.
            RemoveRecentlyUsedProjectEntry(e.GetArgument(cyprjmgmtresource.PrjFN));
            SyncRecentProjectsList();
            CyApp.AquireSettings<CyPrjMgmtSettings>().Save();
            return CyErr.Ok;
        }

        #endregion ICyCommands implementation
    }
}
