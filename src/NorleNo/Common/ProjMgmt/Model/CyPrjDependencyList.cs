/*
 * Keeps, per project, a list of dependency names keyed by the project's persistent path, and
 * converts it to and from XML as one wrkspc_dependency element per project and dependency pair
 * inside a wrkspc_dependencies element. The constructors fill the map from a
 * CyProjectDependencyMap, turning absolute project paths into persistent ones relative to an
 * anchor directory. Reading is two-phase: ReadXml records the file version and parses entries. For
 * versions below 4, stored project names are resolved into paths only when DeserializationCleanup
 * is called with the owning workspace. CyIgnoredSystemDepsList reuses the format to store default
 * system dependencies a project lacks.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Containers;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Versions 2 to 4 can be read and version 4 is written; version 1 input throws.
    /// </summary>
    [Guid("DCBD9771-0334-43dc-9CC3-FE99DC3C5316")]
    [CyTypeMapper]
    class CyPrjDependencyList : IXmlSerializable
    {
        private const int m_version = 4;
        /// <summary>
        /// Keys are persistent project paths; values keep dependency strings in file or
        /// construction order, duplicates included. Protected so the derived list can rebuild it in
        /// its constructor.
        /// </summary>
        protected IDictionary<CyPerPath, List<string>> m_projectToDependencyListMap;
        private IDictionary<string, List<string>> m_preVer4DepListMap = new Dictionary<string, List<string>>();
        /// <summary>
        /// Version read by the base ReadXml; it stays -1 when that method has not read the data,
        /// which DeserializeWrkspcDeps and DeserializationCleanup both treat as the current
        /// persistent-path format.
        /// </summary>
        private int m_deserializedVersion = -1;

        /// <summary>
        /// Format string whose {0} receives the project or dependency name that could not be found
        /// in the workspace.
        /// </summary>
        static protected string DepInfoNotFound = "Dependency information for {0} not found.";

        public CyPrjDependencyList()
        {
            m_projectToDependencyListMap = new Dictionary<CyPerPath, List<string>>();
        }

        /// <summary>
        /// Builds the map from only the User dependency set of each project. Each project path and
        /// each dependency is made persistent relative to anchorDirectory; two projects whose
        /// persistent paths are equal make Dictionary.Add throw.
        /// </summary>
        public CyPrjDependencyList(string anchorDirectory, CyProjectDependencyMap projectToDependencyListMap)
        {
            m_projectToDependencyListMap = new Dictionary<CyPerPath, List<string>>();

            CyAbsPath anchorDirectoryPath = CyAbsPath.Convert(anchorDirectory).Value;

            foreach (string depProject in projectToDependencyListMap.AllProjects)
            {
                CyAbsPath canonicalDepPath = CyAbsPath.Convert(depProject).Value;
                CyPerPath persistentDepPath = CyPerPath.Convert(canonicalDepPath, anchorDirectoryPath).Value;

                List<string> persistentDeps = new List<string>();

                IEnumerable<string> deps;
                projectToDependencyListMap.GetDependencies(depProject, CyPrjMgmtDependencySetFlags.User, out deps);
                foreach (string dep in deps)
                {
                    persistentDeps.Add(CyPrjMgr.GetPersistentDependencyName(dep, anchorDirectory));
                }

                m_projectToDependencyListMap.Add(persistentDepPath, persistentDeps);
            }
        }

        public IDictionary<CyPerPath, List<string>> Map
        {
            get
            {
                return m_projectToDependencyListMap;
            }
        }

        #region Serialization

        /// <summary>
        /// An empty type element leaves the map as ReadXml reset it. Otherwise each child is
        /// inspected: wrkspc_dependencies is parsed, and other element names match no case and get
        /// no handling here.
        /// </summary>
        protected void Deserialize(XmlReader reader, string expectedEndTag)
        {
            if (reader.IsEmptyElement)
            {
                return; // No elements in the body
            }

            // Read the body
            CyXmlSerializableTools.ReadToContent(reader);
            CyXmlSubtreeMarker marker = new CyXmlSubtreeMarker(reader);
            while (!marker.IsDone())
            {
                switch (reader.LocalName)
                {
                    case "wrkspc_dependencies":
                        {
                            DeserializeWrkspcDeps(reader);
                            break;
                        }
                }

                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        /// <summary>
        /// Reads consecutive wrkspc_dependency elements and stops at the first node with another
        /// local name, such as the end of wrkspc_dependencies. A node reported as a type other than
        /// Element throws CyXmlUnexpectedNodeType.
        /// </summary>
        void DeserializeWrkspcDeps(XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            XmlNodeType nType = CyXmlSerializableTools.ReadToContent(reader);

            while (CyBasic.StringEqual(reader.LocalName, "wrkspc_dependency"))
            {
                if (nType != XmlNodeType.None)
                {
                    if (XmlNodeType.Element != nType)
                        throw new CyXmlUnexpectedNodeType(nType.ToString(), XmlNodeType.Element.ToString(), reader.Depth);
                    if (reader.LocalName != "wrkspc_dependency")
                        throw new CyXmlUnexpectedElement(reader.LocalName, "wrkspc_dependency", reader.Depth);

                    string dependency = reader["dependency"];
                    List<string> depList;

                    // Versions before 4 store a raw project name that cannot yet be resolved to a
                    // path, so those entries are parked in m_preVer4DepListMap for
                    // DeserializationCleanup. A version of -1 means a derived type that stores
                    // persistent paths.
                    if (m_deserializedVersion >= 0 && m_deserializedVersion < 4)
                    {
                        string project = reader["project"];
                        if (!m_preVer4DepListMap.TryGetValue(project, out depList))
                        {
                            depList = new List<string>();
                            m_preVer4DepListMap.Add(project, depList);
                        }
                    }
                    else
                    {
                        string persistentProject = reader["project"];
                        // Version 4 and derived-list entries are keyed directly by the stored
                        // persistent path.
                        CyPerPath perPath = CyPerPath.Create(persistentProject).Value;
                        if (!m_projectToDependencyListMap.TryGetValue(perPath, out depList))
                        {
                            depList = new List<string>();
                            m_projectToDependencyListMap.Add(perPath, depList);
                        }
                    }
                    // Each element adds one dependency, so two elements with the same project and
                    // dependency yield a duplicate entry in the list.
                    depList.Add(dependency);
                    nType = CyXmlSerializableTools.ReadToContent(reader);
                }
            }
        }

        /// <summary>
        /// Must be called after ReadXml, with the workspace whose projects the file names. Returns
        /// false with errors set at the first name the workspace cannot resolve; entries moved into
        /// the map before that point stay there. For version 4 data the parked map is empty and the
        /// version-2 pass is skipped, so it just returns true.
        /// </summary>
        internal virtual bool DeserializationCleanup(CyPrjMgmtWrkspc parent, out CyErr errors)
        {
            errors = CyErr.Ok;

            if (m_deserializedVersion < 0)
            {
                return true;
            }

            CyAbsPath parentDir = CyAbsPath.Convert(parent.CanonicalDir).Value;
            CyAbsPath parentName = CyAbsPath.Convert(parent.CanonicalName).Value;

            foreach (var projectDepPair in m_preVer4DepListMap)
            {
                string projectName = projectDepPair.Key;
                List<string> deps = projectDepPair.Value;
                List<string> persistentDeps = new List<string>();

                // The stored project name must match a project in the workspace; otherwise loading
                // fails with an error.
                CyPrjMgmtProject project = parent.FindItemByName<CyPrjMgmtProject>(projectName);
                if (project == null)
                {
                    errors = new CyErr(DepInfoNotFound, projectName);
                    return false;
                }

                // The project's own key is rebuilt from its canonical name, made persistent
                // relative to the workspace directory.
                CyAbsPath canonicalProjName = CyAbsPath.Convert(project.CanonicalName).Value;
                CyPerPath persistentProjName = CyPerPath.Convert(canonicalProjName, parentDir).Value;

                // Each stored dependency is resolved to an absolute path against the workspace
                // canonical name, then re-expressed relative to the workspace directory, giving it
                // the same anchor as the project key.
                foreach (string otherProject in deps)
                {
                    CyPerPath otherPath = CyPerPath.Create(otherProject).Value;
                    CyAbsPath otherCanPath = CyAbsPath.Convert(otherPath, parentName).Value;
                    CyPerPath otherPerPath = CyPerPath.Convert(otherCanPath, parentDir).Value;
                    persistentDeps.Add(otherPerPath.ToString());
                }
                // Dictionary.Add throws if two parked names resolve to the same persistent project
                // path.
                m_projectToDependencyListMap.Add(persistentProjName, persistentDeps);
            }

            // For version 2 data, each dependency in the map is looked up as a project name in the
            // workspace and replaced by that project's persistent name relative to the workspace
            // canonical name; an unknown name fails the load.
            if (m_deserializedVersion <= 2)
            {
                CyApp app = CyApp.GetCurrentApp();
                CyPathUtil pathUtil = app.PathUtil;
                // The keys are copied first because the loop assigns new lists into the same
                // dictionary.
                foreach (CyPerPath project in new List<CyPerPath>(m_projectToDependencyListMap.Keys))
                {
                    List<string> correctDependencyList = new List<string>();
                    foreach (string dep in m_projectToDependencyListMap[project])
                    {
                        CyPrjMgmtProject prj = parent.FindItemByName<CyPrjMgmtProject>(dep);
                        if (prj == null)
                        {
                            errors = new CyErr(DepInfoNotFound, dep);
                            return false;
                        }
                        string persistentName = pathUtil.CreatePersistent(prj.CanonicalName, parent.CanonicalName);
                        correctDependencyList.Add(persistentName);
                    }

                    m_projectToDependencyListMap[project] = correctDependencyList;
                }
            }
            return true;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Resets the map so reading replaces, rather than merges with, existing content, and
        /// stores the version number in m_deserializedVersion for later cleanup.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            m_projectToDependencyListMap = new Dictionary<CyPerPath, List<string>>();

            string endTag;
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyPrjDependencyList), out endTag, out m_deserializedVersion))
            {
                // Read the body
                switch (m_deserializedVersion)
                {
                    case 1:
                        {
                            throw new Exception("Version 1 of this class is no longer supported");
                        }
                    case 2:
                    case 3:
                    case 4:
                        {
                            Deserialize(reader, endTag);
                            break;
                        }
                    default:
                        throw new CyXmlUnknownVersion(typeof(CyPrjDependencyList).ToString(), m_deserializedVersion, reader.Depth);
                }
            }
            CyXmlSerializableTools.CheckEndElement(reader, endTag);
            CyXmlSerializableTools.ReadToContent(reader);
        }

        /// <summary>
        /// Writes version 4 for this type; the derived list overrides this to write its own
        /// version.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer)
        {
            WriteXml(m_version, writer);
        }

        /// <summary>
        /// GetType() puts the runtime type into the start element, so a CyIgnoredSystemDepsList is
        /// tagged as its own type with the version passed in. A project whose list is empty writes
        /// no element and is therefore absent after reading back; for example {A: [B, C], D: []}
        /// produces two elements, both with project A.
        /// </summary>
        protected void WriteXml(int version, XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, GetType(), version);
            writer.WriteStartElement("wrkspc_dependencies");

            foreach (KeyValuePair<CyPerPath, List<string>> p in m_projectToDependencyListMap)
            {
                CyPerPath project = p.Key;
                List<string> deps = p.Value;
                foreach (string dep in deps)
                {
                    writer.WriteStartElement("wrkspc_dependency");
                    writer.WriteAttributeString("project", project.ToString());
                    writer.WriteAttributeString("dependency", dep);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        #endregion
    }

    /// <summary>
    /// Records, per project, the default system code dependencies that the project's current system
    /// dependency set does not contain, using the base format under its own version 1.
    /// </summary>
    [Guid("63B68103-67F5-4406-8DA6-5C8625765B82")]
    [CyTypeMapper]
    class CyIgnoredSystemDepsList : CyPrjDependencyList
    {
        private const int m_version = 1;

        public CyIgnoredSystemDepsList()
        {
        }

        /// <summary>
        /// Example: defaults {Core, Io, Net} and a current system set {io} leave {Core, Net}, since
        /// the set ignores case; each remaining name is made persistent relative to
        /// anchorDirectory.
        /// </summary>
        public CyIgnoredSystemDepsList(string anchorDirectory, CyProjectDependencyMap projectToDependencyListMap)
        {
            // The base parameterless constructor already created a map; it is replaced with a
            // fresh one here.
            m_projectToDependencyListMap = new Dictionary<CyPerPath, List<string>>();
            CyPathUtil pathUtil = CyApp.GetCurrentApp().PathUtil;
            CyAbsPath anchorPath = CyAbsPath.Convert(anchorDirectory).Value;

            foreach (string project in projectToDependencyListMap.AllProjects)
            {
                CyHashSet<string> defaultDeps = CyBasic.MakeCaseInsensitiveSet(CyPrjMgr.GetDefaultDependencies(project, CyPrjMgmtDependencySet.System, CyPrjMgmtDependencyTypeFlags.Code));
                IEnumerable<string> deps;
                projectToDependencyListMap.GetDependencies(project, CyPrjMgmtDependencySetFlags.System, out deps);
                defaultDeps.ExceptWith(deps);

                CyAbsPath canonicalPath = CyAbsPath.Convert(project).Value;
                CyPerPath persistentProjPath = CyPerPath.Convert(canonicalPath, anchorPath).Value;

                // Create list of any dependencies which belong in the ignored deps list and put them in the m_projectToDependencyListMap:
                List<string> ignoredDepPathsList = new List<string>();
                foreach (string dep in defaultDeps)
                {
                    ignoredDepPathsList.Add(pathUtil.CreatePersistent(dep, anchorDirectory));
                }
                // Projects with nothing ignored still get an empty list, for which WriteXml writes
                // no element.
                m_projectToDependencyListMap.Add(persistentProjPath, ignoredDepPathsList);
            }
        }

        #region Serialization

        /// <summary>
        /// Accepts only its own type tag at version 1. The version goes into a local, so
        /// m_deserializedVersion keeps -1 and DeserializationCleanup returns at once.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            m_projectToDependencyListMap = new Dictionary<CyPerPath, List<string>>();
            int version;

            string endTag;
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyIgnoredSystemDepsList), out endTag, out version))
            {
                // Read the body
                switch (version)
                {
                    case 1:
                        {
                            // Version 1 entries store persistent paths and go straight into the
                            // map in DeserializeWrkspcDeps, because m_deserializedVersion is still -1.
                            Deserialize(reader, endTag);
                            break;
                        }
                    default:
                        throw new CyXmlUnknownVersion(typeof(CyIgnoredSystemDepsList).ToString(), version, reader.Depth);
                }
            }
            CyXmlSerializableTools.CheckEndElement(reader, endTag);
            CyXmlSerializableTools.ReadToContent(reader);
        }

        /// <summary>
        /// Writes version 1 through the shared base writer.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            WriteXml(m_version, writer);
        }
        #endregion
    }
}
