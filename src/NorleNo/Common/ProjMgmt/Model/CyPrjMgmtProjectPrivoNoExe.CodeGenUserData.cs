/*
 * Adds two things to the PrivoNo executable project: a lazy listing of files under its configured
 * family folder, and a nested per-project record of code-generation dependencies. The record holds
 * the generated, elaboration and warp dependency file lists, the last run time, the top component,
 * a generation counter, the PDL path and the software packages. It round-trips these through XML
 * inside a versioned type element. ReadXml checks the version and then hands each child element to
 * a small reader chosen by the element's name. Elements it does not recognise are kept aside and
 * written back at the end of WriteXml, so they survive a load and save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.IDE;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.PDL;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Represents a project for PrivoNo-based devices
    /// </summary>
    public partial class CyPrjMgmtProjectPrivoNoExe : CyPrjMgmtProjectExe, ICyComponentManager
    {
        private delegate CyErr UpdateProjDel(CyPathDictionary<CyBuildItem> generatedFiles, CyReferencePathDict referencedFiles);

        #region File Search

        /// <summary>
        /// Get all files for this project that are added to the appropriate (configured) family project folder.
        /// </summary>
        /// <returns>The sequence of files</returns>
        public IEnumerable<CyPrjMgmtFile> FamilyProjFolderFiles
        {
            // Because this is an iterator, GetFamilyFolder runs only when enumeration starts, and
            // it runs again on each new enumeration.
            get
            {
                CyPrjMgmtFolder folder = GetFamilyFolder();
                // When no family folder is found, callers get an empty sequence rather than null.
                if (folder == null)
                     yield break;

                // AllDirectories means files in nested subfolders of the family folder are yielded
                // too, not just its direct children.
                foreach(CyPrjMgmtFile item in folder.AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories))
                {
                     yield return item;
                }
            }
        }
        #endregion // File Search

        #region CodeGen User Data
        /// <summary>
        /// Wraps custom data information that we store per project.
        /// </summary>
        [CyTypeMapper, Guid("925CC1E1-309E-4e08-B0A1-09A83C35B157")]
        protected class CyCodeGenDepUserInfo : ICyCustomData, IXmlSerializable
        {
            /// <summary>
            /// WriteXml stamps this number into the start element, and ReadXml accepts only this
            /// value; any other version throws.
            /// </summary>
            private const int m_version = 1;

            public IEnumerable<string> GeneratedFiles 
            {
                get { return m_genFiles; }
                // The setter copies the incoming sequence into a new list, so later changes to the
                // caller's collection do not reach the stored list.
                set { m_genFiles = new List<string>(value); }
            }

            /// <summary>
            /// Get/SET the time when the file list was last updated.
            /// </summary>
            /// <remarks>This UTC based date time</remarks>
            public DateTime LastCodeGenRunTimeUTC 
            { 
                // Values written through the setter are already UTC, so the getter's conversion
                // leaves them unchanged.
                get { return m_lastCodeGenRunTimeUTC.ToUniversalTime(); }
                set { m_lastCodeGenRunTimeUTC = value.ToUniversalTime();  }
            }

            public IEnumerable<string> ElabDeps
            {
                get { return m_depFiles; }
                set { m_depFiles = new List<string>(value);  }
            }

            public IEnumerable<string> WarpDeps
            {
                get { return m_warpDeps; }
                set { m_warpDeps = new List<string>(value);  }
            }

            public string TopComponent { get; set; }

            public int LastGeneration { get; set; }

            public string PdlPath { get; set; }

            /// <summary>
            /// Unlike the list properties, the set assigned here is stored as given rather than
            /// copied; only Clone and DeserializeSwPackages build fresh sets.
            /// </summary>
            public ISet<CyPdlSwPackage> SwPackages { get; set; }

            public CyCodeGenDepUserInfo()
            {
                m_depFiles = new List<string>();
                m_genFiles = new List<string>();
                m_warpDeps = new List<string>();
                // A fresh record reports CyBasic.MinUTCTime until a run or a deserialized time
                // replaces it.
                LastCodeGenRunTimeUTC = CyBasic.MinUTCTime;
                // Clone builds its copy through this constructor, so a clone starts with an empty
                // misc serializer and does not carry over unknown elements kept from reading.
                m_miscSerializer = new CyXmlMiscSerializer();
                // TopComponent starts empty rather than null, while PdlPath is left unassigned.
                this.TopComponent = string.Empty;
                this.LastGeneration = 0;
                this.SwPackages = new HashSet<CyPdlSwPackage>();
            }

            /// <summary>
            /// Field initializers run before the constructor body, and the constructor overwrites
            /// this UtcNow value with CyBasic.MinUTCTime.
            /// </summary>
            private DateTime m_lastCodeGenRunTimeUTC = DateTime.UtcNow;

            private readonly CyXmlMiscSerializer m_miscSerializer;
            private List<string> m_depFiles;
            private List<string> m_genFiles;
            private List<string> m_warpDeps;

            #region ICyCustomData Members

            /// <summary>
            /// XML mode matches the IXmlSerializable implementation below, which does the actual
            /// reading and writing.
            /// </summary>
            public CySerializationMode DataType
            {
                get { return CySerializationMode.XML; }
            }

            public string CanonicalAnchor
            {
                get { return string.Empty; }
                // The setter discards its value, so CanonicalAnchor always reads back as empty.
                set { return; }
            }

            /// <summary>
            /// Nothing here holds a path relative to an anchor, so cleanup has nothing to adjust
            /// and reports Ok.
            /// </summary>
            public CyErr DeserializationCleanup(CyAbsPath canonicalAnchor)
            {
                CyErr err = CyErr.Ok;
                return err;
            }
            #endregion // ICyCustomData Members

            #region ICyCloneable<ICyCustomData> Members
            public ICyCustomData Clone()
            {
                // The object initializer runs after the constructor, so these assignments replace
                // the defaults. Each list and the package set is copied, so changing the clone
                // does not affect the original.
                CyCodeGenDepUserInfo codeGenDepUserInfo = new CyCodeGenDepUserInfo()
                {
                    LastCodeGenRunTimeUTC = this.LastCodeGenRunTimeUTC,
                    m_depFiles = new List<string>(this.m_depFiles),
                    m_genFiles = new List<string>(this.m_genFiles),
                    m_warpDeps = new List<string>(this.m_warpDeps),
                    TopComponent = this.TopComponent,
                    LastGeneration = this.LastGeneration,
                    PdlPath = this.PdlPath,
                    SwPackages = new HashSet<CyPdlSwPackage>(this.SwPackages)
                };

                return codeGenDepUserInfo;
            }

            /// <summary>
            /// The explicit ICloneable implementation forwards to the typed Clone so that both give
            /// the same deep-copied result.
            /// </summary>
            object ICloneable.Clone()
            {
                return Clone();
            }
            #endregion // ICyCloneable<ICyCustomData> Members

            #region IXmlSerializable Members
            public System.Xml.Schema.XmlSchema GetSchema()
            {
                throw new Exception("The method or operation is not implemented.");
            }

            public void ReadXml(XmlReader reader)
            {
                int version;
                string selfTag;
                // This reads the type's start element and returns its tag name, for the end-tag
                // check, and the stored format version.
                CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyCodeGenDepUserInfo), out selfTag, out version);

                switch (version)
                {
                    case m_version:
                        Deserialize(reader);
                        break;
                    default:
                        throw new CyXmlUnknownVersion(typeof(CyPrjMgmtProject).ToString(), version, reader.Depth);
                }

                // The closing tag must match the opening tag read above. ReadToContent then moves
                // the reader on for the caller.
                CyXmlSerializableTools.CheckEndElement(reader, selfTag);

                CyXmlSerializableTools.ReadToContent(reader);
            }

            /// <summary>
            /// The reader and writer share these tag names so they cannot drift apart. "deps_time"
            /// is the one tag written as a literal in both places.
            /// </summary>
            private const string m_depListTag = "deps_list";
            private const string m_genListTag = "gen_list";
            private const string m_warpDepTag = "warp_dep";
            private const string m_topComponentTag = "top_block";
            private const string m_lastGenerationTag = "last_generation";
            private const string m_lastPdlPathTag = "pdl_path";
            private const string m_SwPackagesTag = "sw_packages";

            private void Deserialize(XmlReader reader)
            {
                CyXmlSerializableTools.ReadToContent(reader);

                // The subtree marker limits the loop to this element's children. Each branch must
                // move the reader past the element it handled, or the loop would stop making
                // progress.
                CyXmlSubtreeMarker subtreeMarker = new CyXmlSubtreeMarker(reader);
                while (!subtreeMarker.IsDone())
                {
                    // Dispatching by local name means child order in the file does not matter. If
                    // a tag repeats, the later occurrence replaces the earlier value.
                    switch (reader.LocalName)
                    {
                        case m_warpDepTag:      
                            DeserializeWarpDeps(reader);
                            CyXmlSerializableTools.ReadToContent(reader);
                            break;
                        case m_genListTag:      
                            DeserializeGenList(reader);
                            CyXmlSerializableTools.ReadToContent(reader);
                            break;
                        case m_depListTag:      
                            DeserializeDepList(reader);
                            CyXmlSerializableTools.ReadToContent(reader);
                            break;
                        case "deps_time":
                            DeserializeTime(reader); 
                            CyXmlSerializableTools.ReadToContent(reader);
                            break;
                        case m_topComponentTag:
                            DeserializeTopComponent(reader);
                            CyXmlSerializableTools.ReadToContent(reader);
                            break;
                        case m_lastGenerationTag:
                            DeserializeLastGeneration(reader);
                            CyXmlSerializableTools.ReadToContent(reader);
                            break;
                        case m_lastPdlPathTag:
                            DeserializePdlPath(reader);
                            CyXmlSerializableTools.ReadToContent(reader);
                            break;
                        case m_SwPackagesTag:
                            DeserializeSwPackages(reader);
                            CyXmlSerializableTools.ReadToContent(reader);
                            break;
                        default:
                            // Store the data for serializing later
                            m_miscSerializer.AddData(reader);
                            break;
                    }
                }
            }

            private void DeserializeLastGeneration(XmlReader reader)
            {
                // The indexer returns null when the attribute is missing. int.Parse then throws,
                // and the catch falls back to 0. For example, v="7" gives 7, while v="abc" or no
                // attribute gives 0.
                string vAttr = reader["v"];
                int generation = 0;

                try
                {
                    generation = int.Parse(vAttr);
                }
                catch (Exception)
                {
                    generation = 0;
                }
                finally
                {
                    // The assignment sits in finally, so LastGeneration is set on both the parsed
                    // path and the fallback path.
                    this.LastGeneration = generation;
                }
            }

            private void DeserializeTopComponent(XmlReader reader)
            {
                // A missing "v" attribute leaves TopComponent null, not empty.
                this.TopComponent = reader["v"];
            }

            private void DeserializePdlPath(XmlReader reader)
            {
                this.PdlPath = reader["v"];
            }

            private void DeserializeSwPackages(XmlReader reader)
            {
                // The set is rebuilt rather than merged. Entries that CyPdlSwPackage.Parse rejects
                // are dropped silently, so one bad entry shortens the set instead of failing the
                // load.
                this.SwPackages = new HashSet<CyPdlSwPackage>();
                IEnumerable<string> swPackages = CyXmlSerializableTools.ReadStringListNoCount(reader, m_SwPackagesTag);

                foreach (string swPackage in swPackages)
                {
                    CyRsltOrErr<CyPdlSwPackage> rslt = CyPdlSwPackage.Parse(swPackage);

                    if (rslt.IsOk)
                    {
                        this.SwPackages.Add(rslt.Value);
                    }
                }
            }

            private void DeserializeWarpDeps(XmlReader reader)
            {
                // Reading replaces the whole list, as the gen and deps readers below also do.
                this.m_warpDeps = new List<string>(CyXmlSerializableTools.ReadStringListNoCount(reader, m_warpDepTag));
            }

			private void DeserializeGenList(XmlReader reader)
			{
                this.m_genFiles = new List<string>(CyXmlSerializableTools.ReadStringListNoCount(reader, m_genListTag));
			}

            private void DeserializeDepList(XmlReader reader)
            {
                this.m_depFiles = new List<string>(CyXmlSerializableTools.ReadStringListNoCount(reader, m_depListTag));
            }

            private void DeserializeTime(XmlReader reader)
            {
                long filetime;
                
                // we don't fail if we can't parse the time... we recompute it next generation
                long.TryParse(reader["v"], out filetime);
                try
                {
                    // Negative values parse successfully but make FromFileTimeUtc throw
                    // ArgumentOutOfRangeException. For example, v="-5" ends up as
                    // CyBasic.MinUTCTime.
                    this.LastCodeGenRunTimeUTC = DateTime.FromFileTimeUtc(filetime);
                }
                catch(ArgumentOutOfRangeException)
                {
                    this.LastCodeGenRunTimeUTC = CyBasic.MinUTCTime;
                }
            }

            public void WriteXml(XmlWriter writer)
            {
                // Elements are written in a fixed order: the three lists, the time, top component,
                // generation, PDL path, packages, then preserved data. Deserialize matches by
                // name, so this order is not required when reading.
                CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyCodeGenDepUserInfo), m_version);

				CyXmlSerializableTools.WriteStringListNoCount(writer, m_depListTag, m_depFiles);
				CyXmlSerializableTools.WriteStringListNoCount(writer, m_genListTag, m_genFiles);
				CyXmlSerializableTools.WriteStringListNoCount(writer, m_warpDepTag, m_warpDeps);
                
                // Add the file time of the last run
                writer.WriteStartElement("deps_time");
                // The time is stored as a UTC Windows file time in 100-nanosecond ticks, which is
                // the form DeserializeTime parses back with FromFileTimeUtc.
                long filetime = LastCodeGenRunTimeUTC.ToFileTimeUtc();
                string timeStr = filetime.ToString();
                writer.WriteAttributeString("v", timeStr);
                writer.WriteEndElement();

                writer.WriteStartElement(m_topComponentTag);
                writer.WriteAttributeString("v", this.TopComponent);
                writer.WriteEndElement();

                writer.WriteStartElement(m_lastGenerationTag);
                writer.WriteAttributeString("v", this.LastGeneration.ToString());
                writer.WriteEndElement();

                writer.WriteStartElement(m_lastPdlPathTag);
                writer.WriteAttributeString("v", this.PdlPath);
                writer.WriteEndElement();

                List<string> serializedSwPackages = new List<string>();
                foreach (CyPdlSwPackage pkg in this.SwPackages)
                {
                    // Each package is written as its SerializeableString, which
                    // DeserializeSwPackages passes back to CyPdlSwPackage.Parse. The output order
                    // follows the set's enumeration order.
                    serializedSwPackages.Add(pkg.SerializeableString);
                }

                CyXmlSerializableTools.WriteStringListNoCount(writer, m_SwPackagesTag, serializedSwPackages);

                // Write out any data for other applications that we preserved
                m_miscSerializer.WriteData(writer);

                // This closes the element opened by WriteTypeStartElement, after the preserved
                // unknown elements have been written inside it.
                writer.WriteEndElement();
            }
            #endregion IXmlSerializable Members
        }

		#endregion // CodeGen User Data
    }
}
