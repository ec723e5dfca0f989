/*
 * Wraps one CyPrjMgmtComponent as a standalone XML manifest that can be written to a temporary
 * file for export and read back from disk. Loading goes through DeserializeComponentManifest,
 * which lets CyXmlSerializer drive ReadXml. It then requires a component, records the manifest's
 * directory, parents the component to the manifest and runs the component's deserialization
 * cleanup, returning null on any failure. ReadXml and WriteXml share a version 1 format: a type
 * start element holding a component element plus any other elements. Those other elements are kept
 * in m_miscSerializer and written back after the component.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Xml.Schema;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Library.ComponentState;
using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt.Model
{
    [Guid("B902E263-07FD-4066-B134-4A56DA1DBCCE")]
    [CyTypeMapper]
    public sealed class CyComponentManifest : ICyComponentManager, ICyBaseContainer, ICyFileContainer, ICyPrjMgmtItem, IEnumerable<CyPrjMgmtItem>, System.Collections.IEnumerable, IXmlSerializable
    {
        private const int Version = 1;
        /// <summary>
        /// Holds every body element other than component met while reading, so WriteXml can emit it
        /// again and a round trip does not drop unrecognized data.
        /// </summary>
        private CyXmlMiscSerializer m_miscSerializer;
        /// <summary>
        /// The wrapped component; null after the parameterless constructor until ReadXml reads a
        /// component element, which replaces it.
        /// </summary>
        private CyPrjMgmtComponent m_component;

        /// <summary>
        /// Both constructors run this (the parameterless one through this(null)), so
        /// m_miscSerializer is set before ReadXml or WriteXml use it.
        /// </summary>
        private void InitComponent()
        {
            m_miscSerializer = new CyXmlMiscSerializer();
        }

        /// <summary>
        /// Creates a manifest with no component; ReadXml supplies one when the manifest is read
        /// from XML.
        /// </summary>
        public CyComponentManifest()
            : this(null)
        {
        }

        public CyComponentManifest(CyPrjMgmtComponent component)
        {
            m_component = component;
            InitComponent();
        }

        #region Private Fucntions
        /// <summary>
        /// Serializes this manifest into the system temp directory under the component's name and
        /// returns that path; for example a component named Counter gives
        /// &lt;temp&gt;/Counter.manifest. Component must be set, since its Name is read before
        /// anything is written, and two exports of the same name target the same path.
        /// </summary>
        internal string CreateExportManifestFile()
        {
            string fileName = String.Empty;
            fileName = Path.Combine(Path.GetTempPath(), Component.Name + ".manifest");
            CyXmlSerializer.Serialize(fileName, this);
            return fileName;
        }
        #endregion

        #region Static Functions
        /// <summary>
        /// Loads a manifest from disk and returns it only when every step succeeded; on failure it
        /// returns null and err carries the last error set. The path's directory becomes
        /// CanonicalDir, so the path passed in should be the canonical file path.
        /// </summary>
        internal static CyComponentManifest DeserializeComponentManifest(string manifestFileCanonicalPath, out CyErr err)
        {
            CyComponentManifest cyMfstFile = null;
            err = CyXmlSerializer.Deserialize(manifestFileCanonicalPath, out cyMfstFile);

            // A manifest that parsed but had no component element is rejected here, replacing
            // whatever err the deserializer returned.
            if (cyMfstFile != null && cyMfstFile.Component == null)
            {
                err = new CyErr("Manifest file contains no component");
                cyMfstFile = null;
            }

            if (cyMfstFile != null)
            {
                // CanonicalDir is set only here; for /libs/comp/comp.manifest it becomes
                // /libs/comp.
                cyMfstFile.CanonicalDir = Path.GetDirectoryName(manifestFileCanonicalPath);
                // The component is attached to the manifest before cleanup runs, and cleanup is
                // skipped if attaching reports an error.
                cyMfstFile.Component.SetParent(cyMfstFile, out err);
                if (err.IsOk)
                {
                    cyMfstFile.Component.DeserializationCleanup(out err);
                }
            }

            // Any error left in err, from deserializing, parenting or cleanup, discards the
            // result, so callers get null rather than a partly set-up manifest.
            if (err.IsNotOk)
            {
                cyMfstFile = null;
            }

            return cyMfstFile;
        }
        #endregion

        #region ICyComponentManager Members
        /// <summary>
        /// Read by WriteXml and CreateExportManifestFile, which both dereference it, so it must be
        /// non-null before writing or exporting.
        /// </summary>
        internal CyPrjMgmtComponent Component
        {
            get
            {
                return m_component;
            }
        }

        #endregion

        #region Serialization
        /// <summary>
        /// Called by ReadXml after it has moved onto the body content; an end element there means
        /// the manifest element had no children. Otherwise it loops until the CyXmlSubtreeMarker
        /// made at the current position reports it done.
        /// </summary>
        private void Deserialize(XmlReader reader, string expectedEndTag)
        {
            if (reader.NodeType == XmlNodeType.EndElement)
            {
                return; // No elements in the body
            }

            // Read the body
            CyXmlSubtreeMarker marker = new CyXmlSubtreeMarker(reader);
            while (!marker.IsDone())
            {
                switch (reader.LocalName)
                {
                    case "component":
                        {
                            // Steps past the component wrapper that WriteXml writes, so
                            // CyPrjMgmtComponent.ReadXml starts at its own content; the second
                            // ReadToContent then moves past the wrapper's end.
                            CyXmlSerializableTools.ReadToContent(reader);
                            // A new component replaces any earlier one, so if the body held
                            // several component elements the last one wins.
                            m_component = new CyPrjMgmtComponent();
                            m_component.ReadXml(reader);
                            CyXmlSerializableTools.ReadToContent(reader);
                            break;
                        }
                    default:
                        {
                            m_miscSerializer.AddData(reader);
                            break;
                        }
                }
            }
        }

        public void ReadXml(XmlReader reader)
        {
            int version;
            string endTag;

            // When the type start element is not accepted the body is skipped, but the end-element
            // check and advance below still run.
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyComponentManifest), out endTag, out version))
            {

                CyXmlSerializableTools.ReadToContent(reader);

                // Read the body
                switch (version)
                {
                    case 1:
                        {
                            Deserialize(reader, endTag);
                            break;
                        }
                    default:
                        // Only version 1 is readable; any other number stops the read with
                        // CyXmlUnknownVersion, reporting the reader depth.
                        throw new CyXmlUnknownVersion(typeof(CyComponentManifest).ToString(), version, reader.Depth);
                }
            }
            CyXmlSerializableTools.CheckEndElement(reader, endTag);
            CyXmlSerializableTools.ReadToContent(reader);
        }

        public void WriteXml(XmlWriter writer)
        {
            // Writes version 1, the only version ReadXml accepts, so the output can be read back
            // by this class.
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyComponentManifest), 1);

            writer.WriteStartElement("component");
            Component.WriteXml(writer);
            writer.WriteEndElement();

            // Extra elements gathered by ReadXml are written after the component, so they follow
            // it again on the next read.
            m_miscSerializer.WriteData(writer);

            // Closes the type element opened by WriteTypeStartElement.
            writer.WriteEndElement();
        }

        #endregion

        /// <summary>
        /// No schema is provided; the format is defined solely by ReadXml and WriteXml.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        #region ICyBaseContainer Members

        public CyPrjMgmtItem FindItemByName(string name)
        {
            return null;
        }

        public T FindItemByName<T>(string name) where T : CyPrjMgmtItem
        {
            return default(T);
        }

        public T FindItemByCanonicalName<T>(string canoncialName) where T : CyPrjMgmtItem
        {
            return default(T);
        }

        public IEnumerable<T> AllItems<T>() where T : class
        {
            return null;
        }

        public IEnumerable<T> AllSubItems<T>() where T : class
        {
            return null;
        }

        public CyErr AddItem(CyPrjMgmtItem item, bool skipSetParent, bool findFilter)
        {
            return new CyErr("Not implemented");
        }

        public CyErr RemoveItem(CyPrjMgmtItem item)
        {
            return new CyErr("Not implemented");
        }

        public void OnItemChanged(ICyBaseContainer container, CyPrjMgmtItem item, bool isAdd)
        {

        }
        #endregion

        #region ICyFileContainer Members

        public IEnumerable<T> GetOwnedItems<T>() where T : class
        {
            return null;
        }

        public CyPrjMgmtFile CreateFile(string fileName, CyBuildType buildType, out CyErr errors)
        {
            errors = new CyErr("Not implemented");
            return null;
        }

        public CyErr AddFile(CyPrjMgmtFile newFile)
        {
            return new CyErr("Not implemented");
        }

        public CyErr AddOrReplaceFile(CyPrjMgmtFile newFile)
        {
            return new CyErr("Not implemented");
        }

        public CyErr RemoveFile(CyPrjMgmtFile fileToRemove)
        {
            return new CyErr("Not implemented");
        }

        public CyErr RemoveFile(string canonicalName)
        {
            return new CyErr("Not implemented");
        }

        public List<CyPrjMgmtFile> GetFilesByAction(params CyBuildType[] action)
        {
            return null;
        }

        #endregion

        #region ICyPrjMgmtItem Members

        public string Name { get { return null; } set { } }
        public string CanonicalName { get { return null; } }
        public string PersistentName { get { return null; } }
        /// <summary>
        /// Only DeserializeComponentManifest sets this; a manifest created through a constructor
        /// keeps it null.
        /// </summary>
        public string CanonicalDir { get; private set; }
        public ICyBaseContainer Parent { get { return null; } }
        public CyPrjMgmtProject Project { get { return null; } }
        public CyPrjMgmtWrkspc Workspace { get { return null; } }
        public int SortPriority { get { return 0; } }
        public bool IsPersister { get { return true; } }
        public bool OnModified() { return false; }
        public ICyAutoPmItem CreateAutomationPrjMgmtItemProxy() { return null; }

        #endregion

        #region IEnumerable<CyPrjMgmtItem> Members

        public IEnumerator<CyPrjMgmtItem> GetEnumerator()
        {
            return null;
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return null;
        }

        #endregion

        public bool ContainsCompsWithNewerVersionsAvailable { get; set; }

        public DralaZatateMap ComponentStateMap { get{return null;} }

        public CyLibrary Library { get{return null;} }

        public CyPrjMgmtComponent CreateComponent(string componentToAdd, out CyErr errors)
        {
            errors = new CyErr("Not implemented");
            return null;
        }

        public CyErr RemoveComponent(CyPrjMgmtComponent componentToRemove)
        {
            return new CyErr("Not implemented");
        }
        public CyDependencyList GetDependencyListCopy()
        {
            return null;
        }

        public IEnumerable<string> GetComponentDependencies(CyPrjMgmtDependencySetFlags dependencySets)
        {
            return null;
        }

        public CyErr SetComponentDependencies(CyPrjMgmtDependencySet dependencySet, IEnumerable<string> dependencies, bool checkForCircularDependencies)
        {
            return new CyErr("Not implemented");
        }

        public CyErr CheckForCircularDependencies()
        {
            return new CyErr("Not implemented");
        }

        public CyExprTypeMgr TypeMgr { get{return null;} }
        public CyExprTypeMgr AggTypeMgr { get{return null;} }
        public ICyProjectTypeCache ProjectTypeCache { get{return null;} }
        public IDralaLixTypeCache DesignTypeCache { get{return null;} }

        public bool BatchUpdateInProgress
        {
            get
            {
                return false;
            }
            set { }
        }

        public DralaZaelector GetSelector(string m_fileName)
        {
            return null;
        }

        public void ProjNameChanged(string oldCanName, string newCanName)
        {

        }

        public void SendPrjEvent(CyRfrMgrAction refreshPrjAction, ICyProjectMarker project)
        {

        }

        public bool AreCustomizersAllowed()
        {
            return false;
        }

        public bool AskUserForPermissionToLoadCustomizer()
        {
            return false;
        }

        public bool HasCustomizer()
        {
            return false;
        }

        public string GetBuildLogFileName(CyBuildContext buildContext, CyBuildAction action)
        {
            return null;
        }
    }
}
