/*
 * Keeps a project's input documents, built output files and string settings, and drives the
 * application's modules through load, save, build, clean and close. A subclass's Init fills the
 * buildable and loadable module lists; CyPrjMgmtGpif2exe takes them from the application's data
 * repository and sorts the buildable ones by BuildOrder. Load and Save resolve each item's
 * relative path against the project file's folder and group the absolute paths by target Guid, and
 * each plugin module receives the list keyed by its own plugin Guid, or null. Build hands the
 * shared settings dictionary to each buildable module in turn, and Clean deletes the recorded
 * output files before cleaning the modules. ReadXml and WriteXml persist the item lists, and the
 * derived class wraps the base element and adds its settings.
 */
namespace CalreVia.Common.PrjMgmt.Model
{
    using System;
    using System.Collections.Generic;
    using CalreVia.Common.CommonLibrary;
    using CalreVia.Common.Framework;
    using System.Windows;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Abstract base for one project kind; a subclass supplies Init and must add its setting keys
    /// in its constructor, because SetProjectSetting only changes keys that already exist.
    /// </summary>
    [CyTypeMapper]
    [Guid("7d237b00-d944-11da-aaba-00164119d63b")]
    public abstract class CyPrjMgmtProject : IXmlSerializable
    {
        #region private/protected

        /// <summary>
        /// Full path of the project file; its parent directory is the base for every relative path,
        /// so it must be set before Load, Save, Clean or SaveClose.
        /// </summary>
        protected string m_projectFile;
        protected CyPrjType m_type;
        /// <summary>
        /// Setting name to value; passed by ref to every buildable module during Build, so a change
        /// made by one module is seen by the modules after it.
        /// </summary>
        protected Dictionary<string, string> m_settings;
        /// <summary>
        /// Run in list order by Build and Clean; the Gpif2exe Init sorts it by ascending
        /// BuildOrder.
        /// </summary>
        protected List<ICyBuildable> m_buildablemods;
        /// <summary>
        /// Closed by both close methods, but only members that also implement ICyPlugin take part
        /// in Load and Save.
        /// </summary>
        protected List<ICyLoadable> m_loadablemods;

        /// <summary>
        /// Input documents read from ProjectDocs; each item's Target Guid selects the plugin module
        /// that receives its absolute path.
        /// </summary>
        private List<CyPrjMgmtItem> m_prjinitems;
        /// <summary>
        /// Output files keyed by relative path; Clean deletes these files and then empties the map.
        /// </summary>
        private Dictionary<string, CyPrjMgmtItem> m_prjoutitems;
        /// <summary>
        /// Extra documents that Load merges into its document map; Save, SaveClose and the XML
        /// methods never touch them.
        /// </summary>
        protected List<CyPrjMgmtItem> m_miscprjinitems;
        internal abstract void Init();


        #endregion

        #region public methods

        /// <summary>
        /// Every collection starts empty and m_projectFile stays null until ProjectFile is set.
        /// </summary>
        public CyPrjMgmtProject(CyPrjType ptype)
        {
            m_type = ptype;
            m_buildablemods = new List<ICyBuildable>();
            m_loadablemods = new List<ICyLoadable>();
            m_prjinitems = new List<CyPrjMgmtItem>();
            m_miscprjinitems = new List<CyPrjMgmtItem>();
            m_prjoutitems = new Dictionary<string, CyPrjMgmtItem>();
            m_settings = new Dictionary<string, string>();
        }

        #endregion

        #region properties

        public string ProjectFile
        {
            get
            {
                return m_projectFile;
            }
            set
            {
                m_projectFile = value;
            }
        }

        public CyPrjType ProjectType
        {
            get
            {
                return m_type;
            }
        }

        #endregion
        #region Project managment methods

        /// <summary>
        /// Get the list of documents and convert relative to absolute paths.
        /// </summary>
        /// <param name="err"></param>
        private Dictionary<Guid, List<string>> PopulateDocuments(int oper, out CyErr err)
        {
            // oper decides what happens to a missing file: 1 stops at the first one with an error,
            // 2 creates an empty file (and its folder) and includes it, any other value skips it.
            // The result maps each target Guid to absolute paths in item order; when an error
            // stops the scan, the partly filled map is still returned.
            err = CyErr.Ok;        
            Dictionary<Guid, List<string>> documents = new Dictionary<Guid, List<string>>();
            string fPath;
            foreach (CyPrjMgmtItem pdoc in m_prjinitems)
            {
                // Example: project file C:\p\a.prj with RelativePath "src\x.c" gives C:\p\src\x.c;
                // GetFullPath also resolves "..", so "..\y.c" gives C:\y.c.
                fPath = System.IO.Path.GetFullPath(Path.Combine(System.IO.Directory.GetParent(ProjectFile).FullName, pdoc.RelativePath));
                if (File.Exists(fPath))
                {
                    if (documents.ContainsKey(pdoc.Target))
                    {
                        documents[pdoc.Target].Add(fPath);
                    }
                    else
                    {
                        List<string> tempStringList = new List<string>();
                        tempStringList.Add(fPath);
                        documents.Add(pdoc.Target, tempStringList);
                    }
                }
                else
                {
                    if (oper == 1)
                    {
                        err = new CyErr("Project documents does not exist.");
                        break;
                    }
                    else if (oper == 2)
                    {
                        // The folder is created first because opening a FileStream fails when its
                        // directory does not exist.
                        if (!Directory.Exists(Path.GetDirectoryName(fPath)))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(fPath));
                        }

                        try
                        {
                            // Opening and closing at once leaves a zero-length file, so the module
                            // later gets a path that exists; this branch only runs when the file
                            // is absent, so nothing is truncated.
                            new FileStream(fPath, FileMode.Create, FileAccess.Write).Close();
                        }
                        catch (Exception e)
                        {
                            // An I/O failure ends the scan; entries gathered before it stay in the
                            // map.
                            err = new CyErr(e.Message);
                            break;
                        }

                        if (documents.ContainsKey(pdoc.Target))
                        {
                            documents[pdoc.Target].Add(fPath);
                        }
                        else
                        {
                            List<string> tempStringList = new List<string>();
                            tempStringList.Add(fPath);
                            documents.Add(pdoc.Target, tempStringList);
                        }
                    }
                }
            }
            return documents;
        }

        /// <summary>
        /// Merges the misc items into the given map with the same path rule as PopulateDocuments,
        /// but a missing misc file is always an error, stops the merge and is never created.
        /// </summary>
        private void AppendMiscDocuments(Dictionary<Guid, List<string>> documents, out CyErr err)
        {
            err = CyErr.Ok;
            string fPath;
            foreach (CyPrjMgmtItem pdoc in m_miscprjinitems)
            {
                fPath = System.IO.Path.GetFullPath(Path.Combine(System.IO.Directory.GetParent(ProjectFile).FullName, pdoc.RelativePath));
                if (File.Exists(fPath))
                {
                    if (documents.ContainsKey(pdoc.Target))
                    {
                        documents[pdoc.Target].Add(fPath);
                    }
                    else
                    {
                        List<string> tempStringList = new List<string>();
                        tempStringList.Add(fPath);
                        documents.Add(pdoc.Target, tempStringList);
                    }
                }
                else
                {
                    err = new CyErr("Project documents doesnot exists");
                    break;
                }
            }
        }
        #endregion
        #region Mods Ordering
        /// <summary>
        /// Comparison for List.Sort: a null entry sorts before a non-null one, and a lower
        /// BuildOrder sorts first, e.g. orders 3 and 1 give +1, so the order-1 module goes ahead.
        /// </summary>
        protected static int CompareByBuildOrder(ICyBuildable x, ICyBuildable y)
        {
            if (x == null)
            {
                if (y == null)
                    return 0; // both are null
                else
                    return -1; //or x is less than y - doesnot make sense 
            }
            if (y == null)
                return +1; //or x is greater than y -doesnot make sense 

            if (x.BuildOrder >= y.BuildOrder)
                return +1;
            else
                return -1;
        }
        #endregion Stuff done
        #region helpers
        /// <summary>
        /// The relative path is the key, so the first registration for a path wins and later ones
        /// with the same path are ignored.
        /// </summary>
        internal void AddOutputItem(string name, string rPath, string target)
        {
            if (!m_prjoutitems.ContainsKey(rPath))
            {
                m_prjoutitems.Add(rPath, new CyPrjMgmtItem(name, rPath, target));
            }
        }

        /// <summary>
        /// A name that is not already a key is ignored rather than added.
        /// </summary>
        internal void SetProjectSetting(string name, string value)
        {
            if (m_settings.ContainsKey(name))
            {
                m_settings[name] = value;
            }
        }

        /// <summary>
        /// An unknown name returns an empty string, the same result as a setting that exists but is
        /// blank.
        /// </summary>
        internal string GetProjectSetting(string name)
        {
            if (m_settings.ContainsKey(name))
            {
                return m_settings[name];
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns false at the first loadable module in the UnSaved state; with no modules it
        /// returns true.
        /// </summary>
        internal bool AreProjectDocsSaved()
        {
            foreach (ICyLoadable mod in m_loadablemods)
            {
                if (mod.CurrentState == LUState.UnSaved)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
        #region Prj Load Save Close
        
        /// <summary>
        /// A missing input document aborts before any module loads. Each plugin module then gets
        /// the paths whose target is its plugin Guid, or null when no document targets it, and the
        /// first module error stops the loop and becomes the returned error. Loadables that are not
        /// plugins are skipped.
        /// </summary>
        internal virtual void Load(out CyErr err)
        {
            err = CyErr.Ok;
            Dictionary<Guid, List<string>> documents = PopulateDocuments(1, out err);
            if (err.IsOk)
            {
                AppendMiscDocuments(documents, out err);
                Guid tempGuid;
                foreach (ICyLoadable mod in m_loadablemods)
                {
                    if (mod is ICyPlugin)
                    {
                        tempGuid = (mod as ICyPlugin).PluginInfo.Guid;
                        if (documents.ContainsKey(tempGuid))
                        {
                            if ((err = mod.Load(documents[tempGuid])).IsNotOk)
                            {
                                break;
                            }
                            continue;
                        }
                        else
                        {
                            if ((err = mod.Load(null)).IsNotOk)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses mode 2 so missing input files are created before the modules save into them; misc
        /// documents are not included. As in Load, each plugin gets its own list or null, and the
        /// first module error stops the loop.
        /// </summary>
        internal virtual void Save(out CyErr err)
        {
            err = CyErr.Ok;
            Dictionary<Guid, List<string>> documents = PopulateDocuments(2, out err);
            if (err.IsOk)
            {
                Guid tempGuid;
                foreach (ICyLoadable mod in m_loadablemods)
                {
                    if (mod is ICyPlugin)
                    {
                        tempGuid = (mod as ICyPlugin).PluginInfo.Guid;
                        if (documents.ContainsKey(tempGuid))
                        {
                            if ((err = mod.Save(documents[tempGuid])).IsNotOk)
                            {
                                break;
                            }
                            continue;
                        }
                        else
                        {
                            if ((err = mod.Save(null)).IsNotOk)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Modules run in list order with the shared settings passed by ref; the first error stops
        /// the loop and the build is reported as failed. The monitor is told last and receives that
        /// error, or Ok.
        /// </summary>
        internal virtual void Build(ICyBuildMonitor monitor, out CyErr err)
        {
            err = CyErr.Ok;
            bool success = true;

            prj.BuildStarted(CyApp.CurrentMsgMgr, DateTime.Now.ToString(cyprjmgmtresource.DateTimeFormat), Path.GetFileNameWithoutExtension(m_projectFile));

            foreach (ICyBuildable mod in m_buildablemods)
            {
                mod.Build(ref m_settings, out err);
                if (err.IsNotOk)
                {
                    success = false;
                    break;
                }
            }
            if (success)
            {
                prj.BuildSucceded(CyApp.CurrentMsgMgr, DateTime.Now.ToString(cyprjmgmtresource.DateTimeFormat));
            }
            else
            {
                prj.BuildFailed(CyApp.CurrentMsgMgr, DateTime.Now.ToString(cyprjmgmtresource.DateTimeFormat));
            }
            monitor.ProjectBuildComplete(err);
        }
        /// <summary>
        /// Output files are deleted before any module cleans. An exception from a delete or a
        /// module is caught into err and marks the clean as failed; when a delete throws, the Clear
        /// below is skipped, so the remaining entries are still listed for the next Clean.
        /// </summary>
        internal virtual void Clean(ICyBuildMonitor monitor, out CyErr err)
        {
            err = CyErr.Ok;
            bool success = true;

            prj.CleanStarted(CyApp.CurrentMsgMgr, DateTime.Now.ToString(cyprjmgmtresource.DateTimeFormat), Path.GetFileNameWithoutExtension(m_projectFile));

            try
            {
                foreach (KeyValuePair<string, CyPrjMgmtItem> item in m_prjoutitems)
                {
                    // Same path rule as the input items: the key is resolved against the project
                    // file's folder.
                    string outPath = System.IO.Path.GetFullPath(Path.Combine(System.IO.Directory.GetParent(ProjectFile).FullName, item.Key));
                    if (File.Exists(outPath))
                    {
                        prj.DeletingFile(CyApp.CurrentMsgMgr, item.Key);
                        File.Delete(outPath);
                    }
                    else
                    {
                        // A missing output file is only reported; it does not fail the clean.
                        prj.FileNotFound(CyApp.CurrentMsgMgr, item.Key);
                    }
                }
                m_prjoutitems.Clear();
                foreach (ICyBuildable mod in m_buildablemods)
                {
                    mod.Clean(out err);
                    if (err.IsNotOk)
                    {
                        success = false;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                success = false;
                err = new CyErr(e.Message);
            }
            if (success)
            {
                prj.CleanSucceded(CyApp.CurrentMsgMgr, DateTime.Now.ToString(cyprjmgmtresource.DateTimeFormat));
            }
            else
            {
                prj.CleanFailed(CyApp.CurrentMsgMgr, DateTime.Now.ToString(cyprjmgmtresource.DateTimeFormat));
            }
            monitor.ProjectCleanComplete(err);
        }

        /// <summary>
        /// Refuses to close while any loadable module is UnSaved, leaving every module open.
        /// Otherwise, if any input file is missing on disk, it saves first so those files get
        /// created, and then closes all modules even when that save returned an error, which is
        /// handed back in err.
        /// </summary>
        internal virtual void SaveClose(out CyErr err)
        {
            err = CyErr.Ok;

            if (!AreProjectDocsSaved())
            {
                err = new CyErr("Some modules are not saved");
                return;
            }

            /*
             * If the modules wasnt present on file system when it was opened,
             * force the project to be saved when closing so that the files would be present.
             */
            bool forceSave = false;
            string fPath;
            foreach (CyPrjMgmtItem pdoc in m_prjinitems)
            {
                fPath = System.IO.Path.GetFullPath(Path.Combine(System.IO.Directory.GetParent(ProjectFile).FullName, pdoc.RelativePath));
                if (!File.Exists(fPath))
                {
                    forceSave = true;
                    break;
                }
            }

            if (forceSave)
            {
                Save(out err);
            }
            // Both lists are emptied, so Load, Save, Build and Clean do nothing until Init fills
            // them again.
            m_buildablemods.Clear();
            foreach (ICyLoadable mod in m_loadablemods)
            {
                mod.Close();
            }
            m_loadablemods.Clear();
        }	

	    /// <summary>
	    /// Closes every loadable module without checking for unsaved state and without writing any
	    /// file.
	    /// </summary>
	    internal virtual void NoSaveClose(out CyErr err)
        {
            err = CyErr.Ok;
            m_buildablemods.Clear();
            foreach (ICyLoadable mod in m_loadablemods)
            {
                mod.Close();
            }
            m_loadablemods.Clear();
        }
        #endregion


        #region ReadXML

        /// <summary>
        /// Reads the children of a ProjectDocs element into m_prjinitems, with the reader
        /// positioned on that start element. Each child's name must begin with CyGuid_, its suffix
        /// is parsed as a Guid, and reading goes on while the next node is an element and that Guid
        /// equals the one taken from CyPrjMgmtItem's GuidAttribute.
        /// </summary>
        private void DeserializeInFiles(XmlReader reader)
        {
            Guid prjDocsGuid = new Guid();
            Guid CyPrjMgmtItemGuid = new Guid();
            //Get the guid of the type.
            MemberInfo iDocSerializableInfo = typeof(CyPrjMgmtItem);
            // WriteXml builds each element name from this same attribute, so the Guid comparison
            // in the loop matches the items this class writes.
            object[] customAttribs = iDocSerializableInfo.GetCustomAttributes(true);
            for (int i = 0; i < customAttribs.Length; ++i)
            {
                if (customAttribs[i].GetType().Equals(typeof(GuidAttribute)))
                {
                    CyPrjMgmtItemGuid = new Guid((customAttribs[i] as GuidAttribute).Value);
                    break;
                }
            }
            // An empty <ProjectDocs/> has no children and no separate end tag.
            if (reader.IsEmptyElement)
            {
                return;
            }
            CyXmlSerializableTools.ReadToContent(reader);

            do
            {
                // The name must begin with the seven-character prefix; e.g. CyGuid_ followed by a
                // Guid passes, and any other element throws.
                string nodeValue = reader.LocalName.Substring(0, "CyGuid_".Length);
                if ("CyGuid_" != nodeValue)
                {
                    throw new CyXmlUnexpectedNodeType(nodeValue, "CyGuid_", reader.Depth);
                }
                string guidString = reader.LocalName.Replace("CyGuid_", string.Empty);
                // A suffix that is not a valid Guid makes this constructor throw a
                // FormatException.
                prjDocsGuid = new Guid(guidString);
                // The item is built from the element's attributes only; the Hidden child is not
                // kept.
                m_prjinitems.Add(new CyPrjMgmtItem(reader.GetAttribute(cyprjmgmtresource.NameIdentifier), reader.GetAttribute(cyprjmgmtresource.PersistenceIdentifier), reader.GetAttribute(cyprjmgmtresource.TargetIdentifier)));
                CyXmlSerializableTools.ReadToContent(reader);//read boolean non taget doc for time being.
                CyXmlSerializableTools.ReadToContent(reader);//the enf of element
                CyXmlSerializableTools.ReadToContent(reader);//the next start element
            } while (XmlNodeType.Element == reader.NodeType && prjDocsGuid.Equals(CyPrjMgmtItemGuid));			
        }

        private void DeserializeOutFiles(XmlReader reader)
        {
            Guid prjDocsGuid = new Guid();
            Guid CyPrjMgmtItemGuid = new Guid();
            //Get the guid of the type.
            MemberInfo iDocSerializableInfo = typeof(CyPrjMgmtItem);
            object[] customAttribs = iDocSerializableInfo.GetCustomAttributes(true);
            for (int i = 0; i < customAttribs.Length; ++i)
            {
                if (customAttribs[i].GetType().Equals(typeof(GuidAttribute)))
                {
                    CyPrjMgmtItemGuid = new Guid((customAttribs[i] as GuidAttribute).Value);
                    break;
                }
            }
            // Handles both <OutputDocs/> and an OutputDocs start tag followed at once by its end
            // tag; either leaves m_prjoutitems unchanged.
            if (!reader.IsEmptyElement)
            {
                CyXmlSerializableTools.ReadToContent(reader);
                if (!(XmlNodeType.EndElement == reader.NodeType && reader.Name.Equals("OutputDocs")))
                {
                    do
                    {
                        string nodeValue = reader.LocalName.Substring(0, "CyGuid_".Length);
                        if ("CyGuid_" != nodeValue)
                        {
                            throw new CyXmlUnexpectedNodeType(nodeValue, "CyGuid_", reader.Depth);
                        }
                        string guidString = reader.LocalName.Replace("CyGuid_", string.Empty);
                        prjDocsGuid = new Guid(guidString);
                        // Goes through AddOutputItem, so a second element with an already-seen
                        // relative path is dropped.
                        AddOutputItem(reader.GetAttribute(cyprjmgmtresource.NameIdentifier), reader.GetAttribute(cyprjmgmtresource.PersistenceIdentifier), reader.GetAttribute(cyprjmgmtresource.TargetIdentifier));
                        CyXmlSerializableTools.ReadToContent(reader);//read boolean non taget doc for time being.
                        CyXmlSerializableTools.ReadToContent(reader);//the enf of element
                        CyXmlSerializableTools.ReadToContent(reader);//the next start element
                    } while (XmlNodeType.Element == reader.NodeType && prjDocsGuid.Equals(CyPrjMgmtItemGuid));
                }
            }
        }

        /// <summary>
        /// Expects ProjectDocs and then OutputDocs, each read only when the reader is on a start
        /// element of that name; the final step moves the reader on so ReadXml can check for the
        /// root's end element.
        /// </summary>
        private void DeserializeVersion1Items(XmlReader reader)
        {
            CyXmlSerializableTools.ReadToContent(reader);
            if (XmlNodeType.Element == reader.NodeType && reader.Name == "ProjectDocs")
            {
                DeserializeInFiles(reader);
            }
            CyXmlSerializableTools.ReadToContent(reader);
            if (XmlNodeType.Element == reader.NodeType && reader.Name == "OutputDocs")
            {
                DeserializeOutFiles(reader);
            }
            CyXmlSerializableTools.ReadToContent(reader);//Read any stand alone items which might be obsolete. No need to care.
        }
        #endregion
        #region IXmlSerializable Members

        public virtual XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Only version 1 of the type element is understood. After the items, the reader must be on
        /// the root's end element, or on the root itself when it is empty; anything else throws.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            int typeVersion;
            string RootElementName;

            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyPrjMgmtProject), out RootElementName, out typeVersion))
            {
                int version = typeVersion;
                if (1 == version)
                {
                    DeserializeVersion1Items(reader);
                }
                else
                {
                    throw new CyXmlUnknownVersion(typeof(CyPrjMgmtGpif2exe).ToString(), typeVersion, reader.Depth);
                }
            }
            // The end element found here must have the name reported when the start element was
            // read.
            if (reader.LocalName != RootElementName)
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, RootElementName, reader.Depth);
            }
            if (reader.IsEmptyElement)
            {
                return;
            }
            if (XmlNodeType.EndElement != reader.NodeType)
            {
                throw new CyXmlUnexpectedNodeType(reader.NodeType.ToString(), XmlNodeType.EndElement.ToString(), reader.Depth);
            }
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            // Each item is written as an element named CyGuid_ plus CyPrjMgmtItem's GuidAttribute
            // value, the same name the reading loops check.
            string guidString = "CyGuid_";
            MemberInfo iDocSerializableInfo = typeof(CyPrjMgmtItem);
            object[] customAttribs = iDocSerializableInfo.GetCustomAttributes(true);
            for (int i = 0; i < customAttribs.Length; ++i)
            {
                if (customAttribs[i].GetType().Equals(typeof(GuidAttribute)))
                {
                    guidString += (customAttribs[i] as GuidAttribute).Value;
                    break;
                }
            }
            // ReadXml accepts only version 1, so the version written here has to stay 1 for these
            // files to be read back.
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyPrjMgmtProject), TypeCurrentVersions.CyPrjMgmtProjectVersion);
            writer.WriteStartElement("ProjectDocs");
            foreach (CyPrjMgmtItem projDoc in m_prjinitems)
            {
                writer.WriteStartElement(guidString);
                writer.WriteAttributeString("type_name", projDoc.GetType().ToString());
                writer.WriteAttributeString("name", projDoc.Name);
                writer.WriteAttributeString("persistent", projDoc.RelativePath);
                writer.WriteAttributeString("target", projDoc.Target.ToString());
                writer.WriteStartElement("Hidden");
                // The Hidden child is always written as false; the reading side steps over it
                // without reading its value.
                writer.WriteAttributeString("v", false.ToString());
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement("OutputDocs");
            
            //Write only the items which were really built.
            CyPrjMgmtItem pItem;
            // Only registered output items are written, so after a Clean the OutputDocs element is
            // empty.
            foreach (KeyValuePair<string, CyPrjMgmtItem> item in m_prjoutitems)
            {
                pItem = item.Value;
                writer.WriteStartElement(guidString);
                writer.WriteAttributeString("type_name", pItem.GetType().ToString());
                writer.WriteAttributeString("name", pItem.Name);
                writer.WriteAttributeString("persistent", pItem.RelativePath);
                writer.WriteAttributeString("target", pItem.Target.ToString());
                writer.WriteStartElement("Hidden");
                writer.WriteAttributeString("v", false.ToString());
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            // Closes the type element opened by WriteTypeStartElement.
            writer.WriteEndElement();
        }
        #endregion
    }

    /// <summary>
    /// Project kind for Gpif2Exe, with three settings: output name, output location and template.
    /// </summary>
    [CyTypeMapper]
    [Guid("7d237aff-d944-11da-aaba-00164119d63b")]
    public class CyPrjMgmtGpif2exe : CyPrjMgmtProject
    {
        #region public methods
        /// <summary>
        /// The three keys are added with empty values so SetProjectSetting and DeSerializeSettings
        /// have keys to update; Load replaces blank values with defaults.
        /// </summary>
        public CyPrjMgmtGpif2exe() : base (CyPrjType.Gpif2Exe)
        {
            m_settings.Add(cyprjmgmtresource.Gpif2OutputName, string.Empty );
            m_settings.Add(cyprjmgmtresource.Gpif2OutputLoc, string.Empty);
            m_settings.Add(cyprjmgmtresource.Gpif2Template, string.Empty );
        }

        /// <summary>
        /// Rebuilds both module lists from the application repository. A processing unit whose
        /// ProjectType flags include Gpif2Exe is initialized and added as buildable and/or
        /// loadable; e.g. flags Gpif2Exe | another type ANDed with Gpif2Exe leave Gpif2Exe, so it
        /// matches. In graphical mode a matching view collection is also initialized, published as
        /// the current design views and added as loadable.
        /// </summary>
        internal override void Init()
        {
            m_buildablemods.Clear();
            m_loadablemods.Clear();

            foreach (KeyValuePair<string, object> item in CyApp.GetCurrentApp().DataRepository)
            {
               if (item.Value is ICyProcessingUnit)
                {
                    if (((item.Value as ICyProcessingUnit).ProjectType & CyPrjType.Gpif2Exe) == CyPrjType.Gpif2Exe)
                    {
                        (item.Value as ICyProcessingUnit).Init();

                        if (item.Value is ICyBuildable)
                        {
                            m_buildablemods.Add(item.Value as ICyBuildable);
                        }

                        if (item.Value is ICyLoadable)
                        {
                            m_loadablemods.Add(item.Value as ICyLoadable);
                        }
                    }
                }
                if ((CyApp.GetCurrentApp()).IsGraphical)
                {
                    if (item.Value is ICyViewCollection)
                    {
                        if (((item.Value as ICyViewCollection).ProjectType & CyPrjType.Gpif2Exe) == CyPrjType.Gpif2Exe)
                        {
                                (item.Value as ICyViewCollection).Init();
                                (CyApp.GetCurrentApp() as CyExtendedApp).CurPrjDesignViews = (item.Value as ICyViewCollection).DesignViews;

                                if (item.Value is ICyLoadable)
                                {
                                    m_loadablemods.Add(item.Value as ICyLoadable);
                                }						
                        }
                    }
                }
            }
            // Sorting here fixes the order in which Build and Clean run the modules: ascending
            // BuildOrder.
            m_buildablemods.Sort(CompareByBuildOrder);
        }
        #endregion

        #region Project managment methods
        /// <summary>
        /// Fills default settings, then runs the base load. The output location becomes the project
        /// folder when blank or equal to "${ProjectDir}", e.g. C:\p\a.prj gives C:\p. The template
        /// is replaced when blank, equal to "cygpif2cheadertemplate" or naming a file that does not
        /// exist, with a path under the executable's folder; the unit-test path is not passed
        /// through GetFullPath.
        /// </summary>
        internal override void Load(out CyErr err)
        {
            if (m_settings[cyprjmgmtresource.Gpif2OutputName] == string.Empty)
            {
                m_settings[cyprjmgmtresource.Gpif2OutputName] = cyprjmgmtresource.DefaultGpif2OutputName;
            }
            if (m_settings[cyprjmgmtresource.Gpif2OutputLoc] == string.Empty || m_settings[cyprjmgmtresource.Gpif2OutputLoc] == "${ProjectDir}")
            {
                m_settings[cyprjmgmtresource.Gpif2OutputLoc] = Directory.GetParent(ProjectFile).FullName;
            }
            if (m_settings[cyprjmgmtresource.Gpif2Template] == string.Empty || m_settings[cyprjmgmtresource.Gpif2Template] == "cygpif2cheadertemplate" || !File.Exists(m_settings[cyprjmgmtresource.Gpif2Template]))
            {
                if (CyApp.GetCurrentApp().IsUnitTest)
                {
                    m_settings[cyprjmgmtresource.Gpif2Template] = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), Path.Combine(cyprjmgmtresource.TemplateUnitTestPath, cyprjmgmtresource.Gpif2CheaderTemplate));
                }
                else
                {
                    m_settings[cyprjmgmtresource.Gpif2Template] = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), Path.Combine(cyprjmgmtresource.TemplatePath, cyprjmgmtresource.Gpif2CheaderTemplate)));
                }
            }
            base.Load(out err);
        }
        #endregion

        #region ReadXML
        /// <summary>
        /// Reads a Settings element that holds one Setting element per entry. Each step advances
        /// the reader, and an element whose name attribute matches one of the three known keys
        /// copies its value attribute; other names are ignored. The loop stops at the first end
        /// element, which for self-closing Setting elements is the closing Settings tag, and the
        /// last read moves past it.
        /// </summary>
        private void DeSerializeSettings(XmlReader reader)
        {
            CyXmlSerializableTools.ReadToContent(reader);
            if (XmlNodeType.Element == reader.NodeType && reader.Name == "Settings")
            {
                do
                {
                    CyXmlSerializableTools.ReadToContent(reader);
                    if (reader.GetAttribute("name") == cyprjmgmtresource.Gpif2OutputName)
                    {
                        m_settings[cyprjmgmtresource.Gpif2OutputName] = reader.GetAttribute("value");
                    }
                    else if (reader.GetAttribute("name") == cyprjmgmtresource.Gpif2OutputLoc)
                    {
                        m_settings[cyprjmgmtresource.Gpif2OutputLoc] = reader.GetAttribute("value");
                    }
                    else if (reader.GetAttribute("name") == cyprjmgmtresource.Gpif2Template)
                    {
                        m_settings[cyprjmgmtresource.Gpif2Template] = reader.GetAttribute("value");
                    }

                } while (reader.Name != "Settings" && reader.NodeType != XmlNodeType.EndElement);
            }
            CyXmlSerializableTools.ReadToContent(reader);
        }

        /// <summary>
        /// Reads its own type element and steps inside it, then hands the nested base element to
        /// the base ReadXml through ReadSubtree, so the base cannot read past that element. Closing
        /// the subtree reader leaves the outer reader on the base element's end.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            int typeVersion;
            string RootElementName;

            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyPrjMgmtGpif2exe), out RootElementName, out typeVersion))
            {
                CyXmlSerializableTools.ReadToContent(reader);
                XmlReader commonProject = reader.ReadSubtree();
                base.ReadXml(commonProject);
                commonProject.Close();

                int version = typeVersion;
                switch (version)
                {
                    case 1:
                        // Version 1 files have no Settings element, so this only moves past the
                        // base element and the setting defaults stay.
                        CyXmlSerializableTools.ReadToContent(reader);
                        break;
                    case 2:
                        DeSerializeSettings(reader);
                        break;
                    default:
                        throw new CyXmlUnknownVersion(typeof(CyPrjMgmtGpif2exe).ToString(), typeVersion, reader.Depth);
                }
            }
            // Both versions must leave the reader on the end element of this type's own root.
            if (XmlNodeType.EndElement != reader.NodeType)//Read beyond the end of set element
            {
                throw new CyXmlUnexpectedNodeType(reader.NodeType.ToString(), XmlNodeType.EndElement.ToString(), reader.Depth);
            }
            if (reader.LocalName != RootElementName)
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, RootElementName, reader.Depth);
            }
        }

        #endregion
        #region Write XML
        /// <summary>
        /// Writes this type's element around the base element, followed by one Setting per
        /// dictionary entry; ReadXml reads settings back only from version 2 files.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyPrjMgmtGpif2exe), TypeCurrentVersions.CyPrjMgmtGpif2exeVersion);
            base.WriteXml(writer);
            writer.WriteStartElement("Settings");
            foreach (KeyValuePair<string, string> item in m_settings)
            {
                writer.WriteStartElement("Setting");
                writer.WriteAttributeString("name", item.Key);
                writer.WriteAttributeString("value", item.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        #endregion
    }
}
