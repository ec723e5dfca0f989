/*
 * Converts a project-management workspace, and a generic item container, to and from versioned
 * XML. The workspace constructor takes a snapshot of a live workspace: its top-level files,
 * folders, project paths and two dependency maps. WriteXml writes these under a start element
 * tagged with the type, carrying a structure version and a separate contents version. Reading goes
 * through the static Deserialize factories, which create an empty instance, set state that parsing
 * needs, then call ReadXml. ReadXml dispatches each child element by local name to a helper that
 * replaces the matching property, and it steps past children it does not recognise.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Toolchains;
namespace NorleNo.Common.ProjMgmt.Model
{
    //=================================================
    // CyPrjMgmtWorkspaceSerialize
    //=================================================

    [CyTypeMapperAttribute]
    [GuidAttribute("2867D519-54D2-4c01-9830-C51CB08BC3DD")]
    public class CyPrjMgmtWorkspaceSerialize : CyPrjMgmtItemSerialize, IXmlSerializable
    {
        /// <summary>
        /// Persistent path of the current project, relative to the workspace's virtual directory;
        /// an empty string when the workspace has no current project, and written that way.
        /// </summary>
        public string CurrentProject { get; private set; }
        public Guid WorkspaceID { get; private set; }
		public System.Version AppVersionLastSavedWith { get; private set; }
        public string AppVersionLastSavedWithPretty { get; private set; }
        /// <summary>
        /// The snapshot constructor wraps this in a read-only collection, while ReadXml stores the
        /// plain list that DeserializeList returns.
        /// </summary>
        public IList<CyPrjMgmtFileSerialize> Files { get; private set; }
        public IList<CyPrjMgmtWkspFolderSerialize> Folders { get; private set; }
        public IList<String> Projects { get; private set; }
        /// <summary>
        /// Each pair maps a project key to the projects it depends on; for example ("A", ["B",
        /// "C"]) is written as two wrkspc_dependency elements with project="A", and DeserializeDeps
        /// groups them back under "A".
        /// </summary>
        public IList<KeyValuePair<String, IList<String>>> UserDeps { get; private set; }
        public IList<KeyValuePair<String, IList<String>>> IgnoreDeps { get; private set; }
        /// <summary>
        /// Set only by DeserializeCurToolchain, which runs when the contents version is below 1; it
        /// holds Guid.Empty when the platform attribute gives neither a known tool name nor a
        /// parsable GUID.
        /// </summary>
        public Guid DeserializedLegacyToolchain { get; private set; }
        /// <summary>
        /// The snapshot constructor sets this from the workspace's VirtualName and Deserialize sets
        /// it from its argument; DeserializeProjectDeps resolves old relative dependency paths
        /// against it.
        /// </summary>
        public string CanonicalFile { get; private set; }
        /// <summary>
        /// Recomputed on every access from CanonicalFile, taking Value from the conversion result
        /// without checking it.
        /// </summary>
        public CyAbsPath CanonicalFileAbsPath { get { return CyAbsPath.Convert(this.CanonicalFile).Value; } }
        public bool DeserializeProjectsUsingFactory { get; set; }

        /// <summary>
        /// Snapshot constructor: copies the workspace's identity, version fields and top-level
        /// children into immutable lists, ready for WriteXml.
        /// </summary>
        public CyPrjMgmtWorkspaceSerialize(CyPrjMgmtWrkspc wksp)
            : base(wksp)
        {
            this.CurrentProject = string.Empty;
            if (wksp.CurrentProject != null)
            {
                var app = CyApp.GetCurrentApp();
                // The same persistent-path conversion is applied to each project in the Projects
                // list below, so the current project and the project entries use one form.
                this.CurrentProject = app.PathUtil.CreatePersistent(wksp.CurrentProject.VirtualName, wksp.VirtualDirectoryName);
            }

            Name = wksp.DisplayName;
            // Both flags are combined, so the persistent name carries identifiable and
            // transferable data together.
            PersistentName = wksp.CalcPersistentNameString(CyPersistentFlags.PERSIST_IDENTIFIABLE_DATA | CyPersistentFlags.PERSIST_TRANSFERABLE_DATA);
            WorkspaceID = wksp.WorkspaceID;
			AppVersionLastSavedWith = wksp.AppVersionLastSavedWith;
            AppVersionLastSavedWithPretty = wksp.AppVersionLastSavedWithPretty;
            CanonicalFile = wksp.VirtualName;
            
            {
                List<CyPrjMgmtFileSerialize> _fs = new List<CyPrjMgmtFileSerialize>();
                // Only items at the top level of the workspace are gathered, not items nested
                // further down.
                foreach(CyPrjMgmtFile f in wksp.AllItems<CyPrjMgmtFile>(SearchOption.TopDirectoryOnly, false))
                {
                    _fs.Add(new CyPrjMgmtFileSerialize(f));
                }
                this.Files = new ReadOnlyCollection<CyPrjMgmtFileSerialize>(_fs);
            }
            
            {
                List<CyPrjMgmtWkspFolderSerialize> _folders = new List<CyPrjMgmtWkspFolderSerialize>();
                foreach(CyPrjMgmtWrkspcFolder folder in wksp.AllItems<CyPrjMgmtWrkspcFolder>(SearchOption.TopDirectoryOnly, true))
                {
                    _folders.Add(new CyPrjMgmtWkspFolderSerialize(folder));
                }
                this.Folders = new ReadOnlyCollection<CyPrjMgmtWkspFolderSerialize>(_folders);
            }
            
            {
                var pathUtil = CyApp.GetCurrentApp().PathUtil;
                List<string> _projects = new List<string>();
                foreach (CyPrjMgmtProject proj in wksp.AllItems<CyPrjMgmtProject>(SearchOption.TopDirectoryOnly, false))
                {
                    string persistentName = pathUtil.CreatePersistent(proj.VirtualName, wksp.VirtualDirectoryName);
                    _projects.Add(persistentName);
                }
                this.Projects = new ReadOnlyCollection<string>(_projects);

                // The dependency lists from the workspace are wrapped as they are, so each key
                // keeps its own list of dependency strings.
                this.UserDeps = new ReadOnlyCollection<KeyValuePair<string, IList<string>>>(wksp.GetDependencyList());
                this.IgnoreDeps = new ReadOnlyCollection<KeyValuePair<string, IList<string>>>(wksp.GetIgnoredSystemDepsList());
            }
        }

        /// <summary>
        /// Base constructor
        /// </summary>
        protected CyPrjMgmtWorkspaceSerialize()
        {
            // These defaults stay in place after ReadXml if the file has no
            // WriteAppVersionLastSavedWith or WriteAppMarketingVersionLastSavedWith element,
            // because ReadXml overwrites them only when those elements appear.
            this.AppVersionLastSavedWith = CyPrjMgr.PreBeta5BuildVersion;
            this.AppVersionLastSavedWithPretty = "1.0_Beta_4.0";
        }

        //
        // Tags & Attributes
        //
        private const int VERSION = 5;        // latest serialized xml version
        /// <summary>
        /// Written as the xml_contents_version attribute; on read, a value below 3 makes projects
        /// load as a name/value list, and a value below 1 triggers reading the legacy platform
        /// attribute.
        /// </summary>
        private const int VERSION_CONTENTS = 3; // added more robust version that reads project list
        /// <summary>
        /// On read, version 1 of the dependency list is rejected, versions 2 to 4 are accepted, and
        /// lists below 4 have their dependency paths converted to persistent form.
        /// </summary>
        private const int VERSION_USER_DEPS = 4; // changed project dependencies such that the project keys are stored persistently
        /// <summary>
        /// The ignored-dependency list is accepted only at version 1, and its entries are kept
        /// without any path conversion.
        /// </summary>
        private const int VERSION_IGNORE_DEPS = 1; // add support for ignoring dependencies

        //------------------------------------------------------------------
        // CyPrjMgmtWorkspaceSerialize
        //------------------------------------------------------------------
        internal static CyPrjMgmtWorkspaceSerialize Deserialize(string canonicalFile, XmlReader reader)
        {
            // CanonicalFile must be assigned before ReadXml, because DeserializeProjectDeps uses
            // it to rebase dependency paths from lists older than version 4.
            CyPrjMgmtWorkspaceSerialize ret = new CyPrjMgmtWorkspaceSerialize();
            ret.CanonicalFile = canonicalFile;
            ret.ReadXml(reader);
            return ret;
        }

        //------------------------------------------------------------------
        // ReadXml
        //------------------------------------------------------------------

        public override void ReadXml(XmlReader reader)
        {
            int version;
            string endName;
            // If the start element is not read as this type, the body is skipped and only the
            // end-element check below runs.
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyPrjMgmtWorkspaceSerialize), out endName, out version))
            {
                int contentsVersion;
                // TryParse leaves 0 when the attribute is missing or not an integer, so such files
                // are treated as contents version 0 and take the legacy toolchain path.
                int.TryParse(reader["xml_contents_version"], out contentsVersion); // <1 is similar for contents as version 1..

                switch (version)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                        {
                            Name = reader["name"];
                            PersistentName = reader["persistent"];

                            // This must run before ReadToContent moves the reader off the start
                            // element, since it reads that element's platform attribute.
                            if (contentsVersion < 1) DeserializeCurToolchain(reader);


                            // The two dependency lists are recognised by a local name built from
                            // the GUID of their nested marker class; these are the same types that
                            // WriteDependenciesList passes to WriteTypeStartElement.
                            var ignoredDepsGuid = typeof(CyIgnoredSystemDepsList).GUID;
                            var projectDepsGuid = typeof(CyPrjDependencyList).GUID;

                            var ignoredDepsString = CyXmlSerializableTools.CreateGuidString(ignoredDepsGuid);
                            var projectDepsString = CyXmlSerializableTools.CreateGuidString(projectDepsGuid);

                            CyXmlSerializableTools.ReadToContent(reader);
                            // Every branch of the loop must move the reader forward, or the marker
                            // would never report done; the two dependency branches move it inside
                            // their helpers.
                            CyXmlSubtreeMarker marker = new CyXmlSubtreeMarker(reader);
                            while (!marker.IsDone())
                            {
                                if (reader.LocalName == "current_project")
                                {
                                    this.CurrentProject = reader["name"];
                                    CyXmlSerializableTools.ReadToContent(reader);
                                }
                                else if (reader.LocalName == "wrkspc_folders")
                                {
                                    // Replaces any folder list set earlier; an empty element
                                    // yields an empty list.
                                    Folders = this.DeserializeList<CyPrjMgmtWkspFolderSerialize>(reader, "wrkspc_folders");
                                    CyXmlSerializableTools.ReadToContent(reader);
                                }
                                else if (reader.LocalName == "files")
                                {
                                    Files = this.DeserializeList<CyPrjMgmtFileSerialize>(reader, "files");
                                    CyXmlSerializableTools.ReadToContent(reader);
                                }
                                else if (reader.LocalName == "projects")
                                {
                                    DeserializeWrkspcProjects(reader, contentsVersion);
                                    CyXmlSerializableTools.ReadToContent(reader);
                                }
                                else if (reader.LocalName == projectDepsString)
                                {
                                    // No ReadToContent here, because DeserializeProjectDeps
                                    // already reads past the list's end element.
                                    DeserializeProjectDeps(reader);
                                }
                                else if (reader.LocalName == ignoredDepsString)
                                {
                                    DeserializeIgnoredSystemDeps(reader);
                                }
                                else if (reader.LocalName == "workspace_id")
                                {
                                    var id = reader["v"];
                                    // The Guid constructor throws FormatException if v is missing
                                    // or malformed, and that aborts the whole read.
                                    WorkspaceID = new Guid(id);
                                    CyXmlSerializableTools.ReadToContent(reader);
                                }
                                else if (reader.LocalName == "WriteAppVersionLastSavedWith")
                                {
									// System.Version throws on a null or unparsable string, so a
									// malformed version element stops deserialization.
									this.AppVersionLastSavedWith = new System.Version(reader["v"]);
                                    CyXmlSerializableTools.ReadToContent(reader);
                                }
                                else if (reader.LocalName == "WriteAppMarketingVersionLastSavedWith")
                                {
									this.AppVersionLastSavedWithPretty = reader["v"];
                                    CyXmlSerializableTools.ReadToContent(reader);
                                }
                                else
                                {
                                    // Children with unrecognised names are stepped over, so they
                                    // do not stop the read.
                                    CyXmlSerializableTools.ReadToContent(reader);
                                }
                            }
                        }
                        break;
                    default:
                        // Structure versions outside 1 to 5 are rejected, reporting the reader
                        // depth to locate the element.
                        throw new CyXmlUnknownVersion(typeof(CyPrjMgmtWorkspaceSerialize).ToString(), version, reader.Depth);
                }
            }
            // Runs whether or not the start element matched, and checks that the reader is at the
            // element named by endName before moving on.
            CyXmlSerializableTools.CheckEndElement(reader, endName);
            CyXmlSerializableTools.ReadToContent(reader);
        }

        //------------------------------------------------------------------
        // WriteXml
        //------------------------------------------------------------------
        public override void WriteXml(XmlWriter writer)
        {
            // Attributes must be written before any child element, so the XmlWriter accepts them;
            // the child order below need not match reading, because ReadXml dispatches by name.
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyPrjMgmtWorkspaceSerialize), VERSION);
            writer.WriteAttributeString("xml_contents_version", VERSION_CONTENTS.ToString());
            writer.WriteAttributeString("name", Name);
			writer.WriteAttributeString("persistent", PersistentName);
            // Files written here always carry contents version 3, so DeserializeCurToolchain never
            // reads this attribute back from them.
            writer.WriteAttributeString("platform", "NOT_USED");
            
            writer.WriteStartElement("current_project");
            writer.WriteAttributeString("name", this.CurrentProject);
            writer.WriteEndElement(); // current_project
            
            CyXmlSerializableTools.WriteSerializableListNoCount<CyPrjMgmtWkspFolderSerialize>(writer, "wrkspc_folders", this.Folders);
            CyXmlSerializableTools.WriteSerializableListNoCount<CyPrjMgmtFileSerialize>(writer, "files", this.Files);
            CyXmlSerializableTools.WriteStringListNoCount(writer, "projects", this.Projects);
            // Guid.ToString produces the default hyphenated form, which new Guid in ReadXml parses
            // back.
            CyPrjMgmtItemSerialize.WriteElement(writer, "workspace_id", this.WorkspaceID.ToString());
            CyPrjMgmtItemSerialize.WriteElement(writer, "WriteAppVersionLastSavedWith", this.AppVersionLastSavedWith.ToString());
            CyPrjMgmtItemSerialize.WriteElement(writer, "WriteAppMarketingVersionLastSavedWith", this.AppVersionLastSavedWithPretty);

            WriteDependenciesList(writer, typeof(CyPrjDependencyList), VERSION_USER_DEPS, UserDeps);
            WriteDependenciesList(writer, typeof(CyIgnoredSystemDepsList), VERSION_IGNORE_DEPS, IgnoreDeps);

            writer.WriteEndElement(); // CyPrjMgmtWorkspaceSerialize
        }

        /// <summary>
        /// Flattens each key-to-list pair into one wrkspc_dependency element per dependency. A
        /// project whose list is empty writes nothing, so after a round trip its key is absent;
        /// empty input writes an empty wrkspc_dependencies element.
        /// </summary>
        private void WriteDependenciesList(XmlWriter writer, Type type, int ver, IList<KeyValuePair<string, IList<string>>> deps)
        {            
            CyXmlSerializableTools.WriteTypeStartElement(writer, type, ver);

            writer.WriteStartElement("wrkspc_dependencies");

            foreach(var kvp in deps)
            {
                foreach(string depProj in kvp.Value)
                {
                    writer.WriteStartElement("wrkspc_dependency");
                    writer.WriteAttributeString("project", kvp.Key);
                    writer.WriteAttributeString("dependency", depProj);
                    writer.WriteEndElement(); // wrkspc_dependency
                }
            }
            writer.WriteEndElement(); // wrkspc_dependencies
            writer.WriteEndElement(); // CyPrjDependencyList
        }

        /// <summary>
        /// Resolves the legacy platform attribute in order: first as a tool name known to the
        /// toolchain manager, then empty or missing as Guid.Empty, then parsed as a GUID; for
        /// example, "abc" that matches no tool name fails to parse and falls back to Guid.Empty.
        /// </summary>
        private void DeserializeCurToolchain(XmlReader reader)
        {
            var tlMgr = CyToolchainMgr.GetAppPlugin();
            Guid tlGuid;
            if (!tlMgr.GetToolGuidFromName(reader["platform"], out tlGuid))
            {
                if (string.IsNullOrEmpty(reader["platform"]))
                    tlGuid = Guid.Empty;
                else
                {
                    try
                    {
                        tlGuid = new Guid(reader["platform"]);
                    }
                    catch (FormatException)
                    {
                        tlGuid = Guid.Empty; // subsequent code will need to handle assigning this project's toolchain to the default toolchain
                    }
                }
            }            
            DeserializedLegacyToolchain = tlGuid;
        }

        /// <summary>
        /// The version argument is the contents version, not the structure version. Below 3,
        /// project entries are the values of a name/value list; from 3 on, they are a plain string
        /// list. An empty projects element gives an empty list and leaves the reader in place for
        /// the caller's ReadToContent.
        /// </summary>
        private void DeserializeWrkspcProjects(XmlReader reader, int version)
        {
            XmlNodeType nt = reader.MoveToContent();

            IEnumerable<string> vals;
            if (!reader.IsEmptyElement)
            {
                if (nt != XmlNodeType.Element || reader.LocalName != "projects")
                {
                    // A non-empty node that is not a projects element stops the read, instead of
                    // being taken as a project list.
                    throw new CyXmlUnexpectedElement(reader.LocalName, "projects", reader.Depth);
                }

                vals = version < 3 ? CyXmlSerializableTools.ReadNameValList(reader).Values : CyXmlSerializableTools.ReadStringListNoCount(reader, "projects");
            }
            else
            {
                vals = new string[0];
            }
            this.Projects = new ReadOnlyCollection<string>(new List<string>(vals));
        }

        /// <summary>
        /// Leaves an empty element unread and returns an empty list, so the caller's following
        /// ReadToContent is what moves past it.
        /// </summary>
        private IList<T> DeserializeList<T>(XmlReader reader, string tag) where T : IXmlSerializable
        {
            reader.MoveToContent();
            List<T> ret = new List<T>();
            if (!reader.IsEmptyElement)
            {
                CyXmlSerializableTools.ReadXmlListNoCount<T>(reader, tag, ret);
            }
            return ret;
        }

        /// <summary>
        /// Reads the user dependency list and replaces UserDeps. Versions 2 to 4 are parsed by
        /// DeserializeDeps; if the list is older than 4, each dependency path is made canonical
        /// relative to CanonicalFile, then persistent relative to that file's directory. Paths that
        /// fail to resolve are dropped, so a key whose paths all fail keeps an empty list.
        /// </summary>
        private void DeserializeProjectDeps(XmlReader reader)
        {
            // Prepare data structure
            XmlNodeType nt = reader.MoveToContent();
            // The type is read before the node type is checked, so it is available for the error
            // message when the node is not an element.
            Type type = CyXmlSerializableTools.ReadType(reader);
            if (XmlNodeType.Element == nt)
            {
                var deps = new Dictionary<String, IList<String>>();
                string endName;
                int version;
                {
                    if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyPrjDependencyList), out endName, out version))
                    {
                        switch (version)
                        {
                            case 1:
                                // Version 1 lists are refused outright rather than converted.
                                throw new Exception("Version 1 of this class is no longer supported");
                            case 2:
                            case 3:
                            case 4:
                                DeserializeDeps(reader, endName, deps);
                                break;
                            default:
                                throw new CyXmlUnknownVersion(typeof(CyPrjDependencyList).ToString(), version, reader.Depth);
                        }
                    }
                    CyXmlSerializableTools.CheckEndElement(reader, endName);
                    CyXmlSerializableTools.ReadToContent(reader);
                }
                // Convert all of the project dependency strings to the new persistent format for version 4.
                if (version < 4)
                {
                    CyPathUtil pathUtil = CyApp.Current.PathUtil;
                    var newDeps = new Dictionary<String, IList<String>>();
                    foreach (var kvp in deps)
                    {
                        var newPaths = new List<string>();
                        foreach (var pathStr in kvp.Value)
                        {
                            CyErr err;
                            string newAbsPath = pathUtil.CreateCanonical(pathStr, this.CanonicalFile, out err);
                            // When CreateCanonical reports an error, that entry is skipped without
                            // any message, and the rest of the key's list is still converted.
                            if (err.IsOk)
                            {
                                string persistentPath = pathUtil.CreatePersistent(newAbsPath, Path.GetDirectoryName(this.CanonicalFile));
                                newPaths.Add(persistentPath);
                            }
                        }
                        newDeps.Add(kvp.Key, newPaths);
                    }
                    deps = newDeps;
                }
                
                {
                    // The dictionary's pairs are copied into a list so they can be exposed through
                    // the same read-only list type that the snapshot constructor uses.
                    List<KeyValuePair<string, IList<string>>> lDeps = new List<KeyValuePair<string,IList<string>>>(deps);
                    UserDeps = new ReadOnlyCollection<KeyValuePair<string, IList<string>>>(lDeps);
                }
            }
            else
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, type.ToString(), reader.Depth);
            }
        }

        /// <summary>
        /// Same structure as DeserializeProjectDeps, but for the ignored-dependency list: only
        /// version 1 is accepted and entries are stored as read, replacing IgnoreDeps.
        /// </summary>
        private void DeserializeIgnoredSystemDeps(XmlReader reader)
        {
            // Prepare data structure
            XmlNodeType nt = reader.MoveToContent();
            Type type = CyXmlSerializableTools.ReadType(reader);
            if (XmlNodeType.Element == nt)
            {
                var deps = new Dictionary<String, IList<String>>();
                {
                    int version;
                    string endName;
                    if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyIgnoredSystemDepsList), out endName, out version))
                    {
                        switch (version)
                        {
                            case 1:
                                DeserializeDeps(reader, endName, deps);
                                break;
                            default:
                                throw new CyXmlUnknownVersion(typeof(CyIgnoredSystemDepsList).ToString(), version, reader.Depth);
                        }
                    }
                    CyXmlSerializableTools.CheckEndElement(reader, endName);
                    CyXmlSerializableTools.ReadToContent(reader);
                }

                {
                    List<KeyValuePair<string, IList<string>>> lDeps = new List<KeyValuePair<string, IList<string>>>(deps);
                    IgnoreDeps = new ReadOnlyCollection<KeyValuePair<string, IList<string>>>(lDeps);
                }
            }
            else
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, type.ToString(), reader.Depth);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "tag")]
        private void DeserializeDeps(XmlReader reader, string tag, Dictionary<String, IList<String>> deps)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            CyXmlSerializableTools.ReadToContent(reader);
            CyXmlSubtreeMarker marker = new CyXmlSubtreeMarker(reader);
            while (!marker.IsDone())
            {
                switch (reader.LocalName)
                {
                    //
                    // project dependency list
                    //
                    case "wrkspc_dependencies":
                        {
                            if (!reader.IsEmptyElement)
                            {
                                // ReadToContent returns the node type it stops on; it is checked
                                // before each entry so that reaching the end of input (None) ends
                                // the loop.
                                XmlNodeType ntE = CyXmlSerializableTools.ReadToContent(reader);
                                // The loop stops at the first sibling not named wrkspc_dependency,
                                // and that node is left for the outer subtree loop.
                                while (CyBasic.StringEqual(reader.LocalName, "wrkspc_dependency"))
                                {
                                    if (XmlNodeType.None == ntE)
                                    {
                                        break;
                                    }

                                    // Extract project dependencies
                                    if (XmlNodeType.Element != ntE)
                                    {
                                        throw new CyXmlUnexpectedNodeType(ntE.ToString(), XmlNodeType.Element.ToString(), reader.Depth);
                                    }
                                    // Check to make sure it's a proper element
                                    if (reader.LocalName != "wrkspc_dependency")
                                    {
                                        throw new CyXmlUnexpectedElement(reader.LocalName, "wrkspc_dependency", reader.Depth);
                                    }
                                    string projKey = reader["project"];
                                    string depProj = reader["dependency"];
                                    IList<String> depList;
                                    // The first entry for a project key creates its list; later
                                    // entries for that key reuse it, preserving the order they
                                    // appear in.
                                    if (!deps.TryGetValue(projKey, out depList))
                                    {
                                        depList = new List<String>();
                                        deps.Add(projKey, depList);
                                    }
                                    depList.Add(depProj);

                                    // Next element
                                    ntE = CyXmlSerializableTools.ReadToContent(reader);
                                }
                            }
                        }
                        break;
                    default:
                        {
                            break;
                        }
                }
                // Moves past each child of the list, whether it was handled or not, so the subtree
                // marker can reach its end.
                CyXmlSerializableTools.ReadToContent(reader);
            }
              
        }

        #region Xml Serialization Classes
        /// <summary>
        /// These marker classes have no members; their GUIDs give the element names and type
        /// identity of the two dependency lists, as matched in ReadXml and written by
        /// WriteDependenciesList.
        /// </summary>
        [Guid("DCBD9771-0334-43dc-9CC3-FE99DC3C5316")]
        [CyTypeMapper]
        private class CyPrjDependencyList { }

        [GuidAttribute("63B68103-67F5-4406-8DA6-5C8625765B82")]
        [CyTypeMapper]
        private class CyIgnoredSystemDepsList { }
        #endregion
    }

    //=================================================
    // CyPrjMgmtBaseContainerSerialize
    //=================================================
    [CyTypeMapperAttribute]
    [GuidAttribute("2F73275C-45BF-46ba-B3B1-00A2FE0C8DD8")]
    public class CyPrjMgmtBaseContainerSerialize : CyPrjMgmtItemSerialize, IXmlSerializable
    {
        /// <summary>
        /// Serialized form of the container's items; ReadXml sets it only when an item-list child
        /// is present, and WriteXml writes it after the base item data.
        /// </summary>
        public CyPrjMgmtItemListSerialize ItemList { get; private set; }

        public CyPrjMgmtBaseContainerSerialize(CyPrjMgmtBaseContainer container)
            : base(container)
        {
            // Wraps the container's Items when the snapshot is taken.
            ItemList = new CyPrjMgmtItemListSerialize(container.Items);
        }

        /// <summary>
        /// Parameterless constructor used by Deserialize, which fills the object through ReadXml.
        /// </summary>
        protected CyPrjMgmtBaseContainerSerialize() : base() { }

        //
        // Tags & Attributes
        //
        private const int VERSION = 1;        // latest serialized xml version

        //------------------------------------------------------------------
        // Deserialize
        //------------------------------------------------------------------
        internal static CyPrjMgmtBaseContainerSerialize Deserialize(XmlReader reader)
        {
            CyPrjMgmtBaseContainerSerialize ret = new CyPrjMgmtBaseContainerSerialize();
            ret.ReadXml(reader);
            return ret;
        }

        //------------------------------------------------------------------
        // ReadXml
        //------------------------------------------------------------------
        public override void ReadXml(XmlReader reader)
        {
            int version;
            string endName;
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyPrjMgmtBaseContainerSerialize), out endName, out version))
            {
                {
                    CyXmlSerializableTools.ReadToContent(reader);
                    // The base item data is read before the version switch, so it is consumed for
                    // any version, even one the switch then rejects.
                    base.ReadXml(reader);
                }

                switch (version)
                {
                    case VERSION:
                        {
                            CyXmlSubtreeMarker marker = new CyXmlSubtreeMarker(reader);
                            Type itemListType = typeof(CyPrjMgmtItemListSerialize);
                            while (!marker.IsDone())
                            {
                                // The item list child is read by ItemList.ReadXml, which advances
                                // the reader; any other child is skipped.
                                if (reader.LocalName == CyXmlSerializableTools.CreateGuidString(itemListType.GUID))
                                {
                                    // The type read from the element must be exactly
                                    // CyPrjMgmtItemListSerialize; passing true to
                                    // Activator.CreateInstance lets it use a non-public
                                    // parameterless constructor.
                                    Type type = CyXmlSerializableTools.ReadType(reader);
                                    if (!itemListType.Equals(type))
                                    {
                                        throw new CyXmlUnexpectedType(type.ToString(), itemListType.ToString(), reader.Depth);
                                    }
                                    ItemList = Activator.CreateInstance(type, true) as CyPrjMgmtItemListSerialize;
                                    ItemList.ReadXml(reader);
                                }
                                else
                                {
                                    CyXmlSerializableTools.ReadToContent(reader);
                                }
                            }
                        }
                        break;
                    default:
                        // Only VERSION is accepted; any other container version throws once the
                        // base data has been read.
                        throw new CyXmlUnknownVersion(typeof(CyPrjMgmtBaseContainerSerialize).ToString(), version, reader.Depth);
                }
            }
            CyXmlSerializableTools.CheckEndElement(reader, endName);
            CyXmlSerializableTools.ReadToContent(reader);
        }

        //------------------------------------------------------------------
        // WriteXml
        //------------------------------------------------------------------
        public override void WriteXml(XmlWriter writer)
        {
            // Writes base data and then the item list, matching ReadXml, which reads the base data
            // before looping over the children for the item list.
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyPrjMgmtBaseContainerSerialize), VERSION);
            base.WriteXml(writer);
            ItemList.WriteXml(writer);
            writer.WriteEndElement();
        }
    }
}
