/*
 * Holds per-workspace settings saved as XML: the projects left unloaded, the open documents and
 * their layout, the build configuration and an auto-update flag. WriteXml writes the base data and
 * then one tagged element per setting. ReadXml accepts versions 1 to 4 and routes each child
 * element by tag to a matching Deserialize helper, keeping unknown elements in a misc serializer
 * so they are written back. Open-document names and layout are read or stored only when the
 * current app is graphical. MergeData copies another instance's settings over these but keeps the
 * current configuration when the other has none.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using NorleNo.Common.Base;
using System.Runtime.InteropServices;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Model
{
    [Guid("843A90A4-0C4B-4e44-991D-05E7FB117A21")]
    [CyTypeMapperAttribute]
    public class CyPrjMgmtWrkspcCustomData : CyCustomData
    {
        /// <summary>
        /// This version is written into the start element, and ReadXml accepts 1 through 4, so
        /// raising it needs a matching case there.
        /// </summary>
        private readonly int m_version = 4;

        private CyXmlMiscSerializer m_miscSerializer;

        /// <summary>
        /// Holds persistent paths built by CyPathUtil.CreatePersistent from a project's virtual
        /// name and its workspace's virtual directory.
        /// </summary>
        private List<string> m_unloadedProjects;
        private List<string> m_openDocs;
        private string m_config;
        private XmlDocument m_openDocsLayout;
    
        internal List<string> UnloadedProjects
        {
            get
            {
                // Returns a copy so that callers cannot change the stored list.
                return new List<string>(m_unloadedProjects);
            }
        }

        internal List<string> OpenDocs
        {
            get
            {
                List<string> retval = new List<string>();

                CyApp currApp = CyApp.Current;
                // Without a graphical app the getter returns an empty list, even when names were
                // read from XML.
                if (currApp != null && currApp.IsGraphical && m_openDocs != null)
                {
                    retval.AddRange(m_openDocs);
                }

                return retval;
            }

            set
            {
                CyApp currApp = CyApp.Current;
                if (currApp != null && currApp.IsGraphical)
                {   
                    // The setter replaces the list rather than appending to it, and a null value
                    // leaves the list empty. Non-graphical apps ignore the set.
                    m_openDocs = new List<string>();
                    if (value != null)
                        m_openDocs.AddRange(value);
                }
            }
        }

        internal XmlDocument OpenDocsLayout
        {
            get
            {
                CyApp currApp = CyApp.Current;
                // Non-graphical apps get the framework's default layout. Graphical ones get the
                // stored layout, which stays null when none was read or set.
                XmlDocument retval = WellaTo.MainFramework.DefaultDocumentLayoutData;
                if (currApp != null && currApp.IsGraphical)
                {
                    retval = m_openDocsLayout;
                }

                return retval;
            }
            set
            {
                CyApp currApp = CyApp.Current;
                if (currApp != null && currApp.IsGraphical)
                {   
                    m_openDocsLayout = value;
                }
            }
        }

        internal bool AutoUpdate
        {
            get;
            set;
        }

        internal string BuildConfiguration
        {
            get
            {
                // Falls back to "Debug" when no configuration is set. An empty string counts as
                // unset, so assigning "" also yields "Debug".
                string retVal = "Debug";
                if (IsConfigurationSet)
                {
                    retVal = m_config;
                }

                return retVal;
            }
            set
            {
                m_config = value;
            }
        }

        internal bool IsConfigurationSet
        {
            get
            {
                return !string.IsNullOrEmpty(m_config);
            }
        }

        public CyPrjMgmtWrkspcCustomData()
        {
            m_unloadedProjects = new List<string>();
            m_openDocs = new List<string>();
            m_openDocsLayout = null;
            m_config = null;
            m_miscSerializer = new CyXmlMiscSerializer();
            // Auto-update starts on and stays on when the XML has no AutoUpdate element.
            AutoUpdate = true;
        }
    
        internal void AddUnloadedProj(CyPrjMgmtProjectUnloaded proj)
        {
            string name = proj.VirtualName;
            string dir = proj.ParentWrkspc.VirtualDirectoryName;
            CyPathUtil pathUtil = CyApp.GetCurrentApp().PathUtil;
            string persistableFileName = pathUtil.CreatePersistent(name, dir);

            // Skips duplicates using a case-insensitive comparison, so paths that differ only in
            // case are stored once.
            if (!CyBasic.ListContainsStringCaseInsensitive(m_unloadedProjects, persistableFileName))
            {
                m_unloadedProjects.Add(persistableFileName);
            }
        }

        internal void RemoveUnloadedProj(CyPrjMgmtProjectUnloaded proj)
        {
            string name = proj.VirtualName;
            string dir = proj.ParentWrkspc.VirtualDirectoryName;
            CyPathUtil pathUtil = CyApp.GetCurrentApp().PathUtil;
            string persistableFileName = pathUtil.CreatePersistent(name, dir);

            // List.Remove deletes only the first entry equal by ordinary string equality, and does
            // nothing when the path is absent.
            m_unloadedProjects.Remove(persistableFileName);
        }

        #region CyCustomData Members

        public override void MergeData(CyCustomData other)
        {
            base.MergeData(other);

            if (other is CyPrjMgmtWrkspcCustomData)
            {
                CyPrjMgmtWrkspcCustomData prjMgmtData = (CyPrjMgmtWrkspcCustomData)other;
                // The lists and layout are taken by reference, not copied, so later changes
                // through either instance show in both.
                m_openDocs = prjMgmtData.m_openDocs;
                m_openDocsLayout = prjMgmtData.m_openDocsLayout;
                m_unloadedProjects = prjMgmtData.m_unloadedProjects;
                // A null or empty configuration in the other instance leaves this one's value in
                // place.
                if (!String.IsNullOrEmpty(prjMgmtData.m_config))
                {
                    m_config = prjMgmtData.m_config;
                }

                AutoUpdate = prjMgmtData.AutoUpdate;
            }
        }
        #endregion

        #region IXmlSerializable Members
        private const string m_unloadedTag = "Unloaded";
        private const string m_openDocsTag = "OpenDocs";
        private const string m_configTag = "config";
        private const string m_autoUpdateTag = "AutoUpdate";
        private const string m_openDocsLayoutTag = "OpenDocsLayout";

        // deserialize in version 1-4 format
        private void Deserialize(XmlReader reader)
        {
            CyXmlSubtreeMarker marker = new CyXmlSubtreeMarker(reader);

            // For known tags, ReadToContent runs after the helper to move past the element. The
            // default branch hands the reader to the misc serializer. The subtree marker decides
            // when the loop ends.
            while (!marker.IsDone())
            {
                switch (reader.LocalName)
                {
                    case m_unloadedTag:
                        DeserializeUnloaded(reader);
                        CyXmlSerializableTools.ReadToContent(reader);
                        continue;
                    case m_openDocsTag:
                        DeserializeOpenDocs(reader);
                        CyXmlSerializableTools.ReadToContent(reader);
                        continue;
                    case m_openDocsLayoutTag:
                        DeserializeOpenDocsLayout(reader);
                        CyXmlSerializableTools.ReadToContent(reader);
                        continue;
                    case m_configTag:
                        DeserializeConfig(reader);
                        CyXmlSerializableTools.ReadToContent(reader);
                        continue;
                    case m_autoUpdateTag:
                        DeserializeAutoUpdate(reader);
                        CyXmlSerializableTools.ReadToContent(reader);
                        continue;
                    default:
                        {
                            // Unrecognized elements are kept so that WriteXml can write them back
                            // unchanged.
                            m_miscSerializer.AddData(reader);
                            continue;
                        }
                }
            }
        }

        private void DeserializeOpenDocs(XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                // Steps to the first child. Each name element adds its v attribute, and the loop
                // stops at the first node with any other name.
                CyXmlSerializableTools.ReadToContent(reader);

                while (CyBasic.StringEqual(reader.LocalName, "name"))
                {
                    m_openDocs.Add(reader["v"]);
                    CyXmlSerializableTools.ReadToContent(reader);
                }
            }
        }

        private void DeserializeOpenDocsLayout(XmlReader reader)
        {
            // ReadString returns the element's text, which is the CDATA written by WriteXml.
            string str = reader.ReadString();

            m_openDocsLayout = new System.Xml.XmlDocument();
            // A null XmlResolver stops the parser from resolving external entities or DTDs
            // referenced in the stored text.
            m_openDocsLayout.XmlResolver = null;
            m_openDocsLayout.InnerXml = str;
        }

        private void DeserializeConfig(XmlReader reader)
        {
            m_config = reader["v"];
        }

        private void DeserializeAutoUpdate(XmlReader reader)
        {
            string autoUpdate = reader["v"];
            // Any value other than the exact lowercase "true", including a missing attribute, sets
            // the flag to false.
            AutoUpdate = (autoUpdate == "true");
        }

        private void DeserializeUnloaded(XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                CyXmlSerializableTools.ReadToContent(reader);

                while (CyBasic.StringEqual(reader.LocalName, "project"))
                {
                    // save the name to deserialize later
                    m_unloadedProjects.Add(reader["v"]);
                    CyXmlSerializableTools.ReadToContent(reader);
                }
            }
        }   

        public override void ReadXml(XmlReader reader)
        {
            string topLevelTag;
            int version;
            // The version comes from the type's start element. All four accepted versions share
            // one format and one Deserialize path.
            bool successful = CyXmlSerializableTools.ReadTypeStartElement(reader, GetType(), out topLevelTag, out version);

            if (successful)
            {
                CyXmlSerializableTools.ReadToContent(reader);
                base.ReadXml(reader);

                switch (version)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                        {
                            Deserialize(reader);
                            break;
                        }
                    default:
                        {
                            throw new CyXmlUnknownVersion(GetType().ToString(), version, reader.Depth);
                        }
                }
            }

            if (reader.NodeType == XmlNodeType.Element && CyBasic.StringEqual(reader.LocalName, topLevelTag))
            {
                // don't move, already done with element
                return;
            }

            // If the reader is not resting on the start tag, it must be on the closing tag of the
            // top-level element. Otherwise an exception reports the node or element found and the
            // reader depth.
            if (reader.NodeType != XmlNodeType.EndElement)
            {
                throw new CyXmlUnexpectedNodeType(reader.NodeType.ToString(), XmlNodeType.EndElement.ToString(), reader.Depth);
            }

            if (reader.LocalName != topLevelTag)
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, topLevelTag, reader.Depth);
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            // Always writes the current m_version, so files saved here are read back through the
            // version-4 path.
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyPrjMgmtWrkspcCustomData), m_version);

            base.WriteXml(writer);

            writer.WriteStartElement(m_unloadedTag);
            foreach (string projName in m_unloadedProjects)
            {
                writer.WriteStartElement("project");
                writer.WriteAttributeString("v", projName);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement(m_openDocsTag);
            // Writes m_openDocs directly, so names are saved even when the OpenDocs getter would
            // hide them.
            foreach (string docName in m_openDocs)
            {
                writer.WriteStartElement("name");
                writer.WriteAttributeString("v", docName);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            // The layout element is omitted when the layout is null, and on read its absence
            // leaves the layout null.
            if (m_openDocsLayout != null)
            {
                writer.WriteStartElement(m_openDocsLayoutTag);
                // Wraps the layout XML in CDATA so it is stored as text and parsed again by
                // DeserializeOpenDocsLayout.
                writer.WriteCData(m_openDocsLayout.InnerXml);
                writer.WriteEndElement();
            }

            writer.WriteStartElement(m_configTag);
            // m_config may be null. XmlWriter writes a null attribute value as empty, which reads
            // back as an unset configuration.
            writer.WriteAttributeString("v", m_config);
            writer.WriteEndElement();

            writer.WriteStartElement(m_autoUpdateTag);
            string autoUpdate = AutoUpdate ? ("true") : ("false");
            writer.WriteAttributeString("v", autoUpdate);
            writer.WriteEndElement();

            // write all the stuff added by future versions of designer
            m_miscSerializer.WriteData(writer);

            // Closes the type start element opened by WriteTypeStartElement.
            writer.WriteEndElement();
        }
        #endregion
    }
}
