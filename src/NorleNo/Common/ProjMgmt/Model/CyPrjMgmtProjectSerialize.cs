using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Toolchains;

namespace NorleNo.Common.ProjMgmt.Model
{
   /// <summary>
   /// Project CyXmlSerializable class for serialization/deserialization of
   /// CyPrjMgmtProject type
   /// </summary>
   [Guid("49CFD574-032A-4a64-B7BE-D4EEEAF25E43")]
   [CyTypeMapper]
   public class CyPrjMgmtProjectSerialize : CyPrjMgmtBaseContainerSerialize, IXmlSerializable
   {
      #region Constants

      /// <summary>
      /// Version of serialization object
      /// </summary>
      private const int VERSION = 8;

      /// <summary>
      /// Contents of the xml to separate serialization problems
      /// </summary>
      private const int VERSION_CONTENTS = 1;

      #endregion

      #region Members

      /// <summary>
      /// Get the toolchain the project was saved with
      /// </summary>
      public Guid ToolchainID { get; private set; }

      /// <summary>
      /// Processor used in the project
      /// </summary>
      protected CyDcProcessorType m_processorType;

      /// <summary>
      /// Get the last tab selected when the project was saved
      /// </summary>
      public string DefaultTab { get; private set; }

      /// <summary>
      /// Get the version of the application last saved with
      /// </summary>
      public Version AppVersionLastSavedWith { get; private set; }

      /// <summary>
      /// get the marketing version of the application
      /// </summary>
      public string AppVersionLastSavedWithPretty { get; private set; }

      /// <summary>
      /// Public Get, Private set
      /// Project ID for data reporter
      /// </summary>
      public Guid DataReporterProjectID { get; private set; }

      /// <summary>
      /// Public Get, Private set
      /// flag indicating whether the user wants description files to be generated
      /// </summary>
      public bool GenerateDescriptionFiles { get; private set; }

      /// <summary>
      /// Public Get, Private set
      /// Returns the Global Workspace Settings (ie component_dependent_projects_generation and component_generation)
      /// </summary>
      public CyPrjMgmtGlobalProjectSettingsSerialize GlobalSettings { get; private set; }

      /// <summary>
      /// Returns the canonical file name
      /// </summary>
      public string CanonicalFile { get; set; }

      /// <summary>
      /// Public Get
      /// Get the canonical file name
      /// </summary>
      public CyAbsPath CanonicalFileAbsPath
      {
            get
            {
                // Reading .Value means an unconvertible CanonicalFile fails here rather than
                // returning an empty path.
                return CyAbsPath.Convert(CanonicalFile).Value;
            }
         }

      /// <summary>
      /// Private Get/Set
      /// Map<CyToolChainId, List<CyPrjMgmtToolSettingSerialize>>
      /// A collection of ToolChains and their settings
      /// </summary>
      private Dictionary<Guid, List<CyPrjMgmtToolSettingSerialize>> ToolChainSettings { get; set; }  

      /// <summary>
      /// Public Get
      /// Returns all of the Tool chain settings
      /// </summary>
      public IEnumerable<CyPrjMgmtToolSettingSerialize> ToolchainSettings
      {
          get
          {
              // Settings are flattened across all toolchains; the order follows dictionary
              // enumeration.
              foreach(var settingList in ToolChainSettings)
              {
                  foreach (var setting in settingList.Value)
                  {
                      yield return setting;
                  }
              }
          }
      }
      #endregion
      #region ctor

       /// <summary>
      /// Smaller version of the power constructor
      /// </summary>
      /// <param name="project"></param>
      public CyPrjMgmtProjectSerialize(CyPrjMgmtProject project)
            : base(project)
        {
            ToolchainID = project.ToolchainID;
            DefaultTab = project.DefaultTab;
            AppVersionLastSavedWith = project.AppVersionLastSavedWith;
            AppVersionLastSavedWithPretty = project.AppVersionLastSavedWithPretty;
            DataReporterProjectID = project.DataReporterProjectID;
            GenerateDescriptionFiles = project.GenerateDescriptionFiles;

            CanonicalFile = project.VirtualName;

            GlobalSettings = new CyPrjMgmtGlobalProjectSettingsSerialize(project.GlobalSettings);

            // Copy the ToolSettings into a shadow list to be serialized.
            ToolChainSettings = new Dictionary<Guid, List<CyPrjMgmtToolSettingSerialize>>();
            foreach (var toolchainPair in project.ToolChainSettings)
            {
                // Several keys may share one ToolchainID, so their settings are merged into one
                // list per GUID instead of overwriting each other.
                var toolchainTools = CyPrjMgmtToolSettingSerialize.CreateSerializeObjects(
                    toolchainPair.Key, 
                    toolchainPair.Value);
                List<CyPrjMgmtToolSettingSerialize> toolList;
                if (!ToolChainSettings.TryGetValue(toolchainPair.Key.ToolchainID, out toolList))
                {
                    ToolChainSettings[toolchainPair.Key.ToolchainID] = toolList = new List<CyPrjMgmtToolSettingSerialize>();
                }
                toolList.AddRange(toolchainTools);
            }
        }

        /// <summary>
        /// Default constructor... used for legacy conversions
        /// </summary>
        protected CyPrjMgmtProjectSerialize()
        {
            // Create default global settings
            GlobalSettings = new CyPrjMgmtGlobalProjectSettingsSerialize();
            ToolChainSettings = new Dictionary<Guid, List<CyPrjMgmtToolSettingSerialize>>();
            // These defaults remain only when the XML has no version elements, so older files
            // report the pre-Beta-5 version.
            AppVersionLastSavedWith = CyPrjMgr.PreBeta5BuildVersion;
            AppVersionLastSavedWithPretty = "1.0_Beta_4.0";
        }
      #endregion
      #region Serialization Helper Functions

      /// <summary>
      /// De-Serializes the class object
      /// </summary>
      /// <param name="canonicalFile">Canonical file name</param>
      /// <param name="reader">XmlReader</param>
      /// <returns>CyPrjMgmtProjectSerialize object</returns>
      internal static CyPrjMgmtProjectSerialize Deserialize(string canonicalFile, XmlReader reader)
      {
         CyPrjMgmtProjectSerialize serial = new CyPrjMgmtProjectSerialize();
         // Set before ReadXml so the reading code can already see the file name.
         serial.CanonicalFile = canonicalFile;
         serial.ReadXml(reader);
         return serial;
      }
      #endregion
      #region IXmlSerializable Members

      /// <summary>
      /// Reads and builds from XML
      /// </summary>
      /// <param name="reader">Xml reader</param>
      public override void ReadXml(XmlReader reader)
      {
         string legacyName;
         int version;
         if (reader.ReadTypeStartElement(typeof(CyPrjMgmtProjectSerialize), out legacyName, out version))
         {
            int versionContents;
            // A missing or invalid attribute leaves versionContents at 0; the value is not used
            // after this.
            int.TryParse(reader["xml_contents_version"], out versionContents);
            reader.ReadToContent();
            // The base container data precedes this class's own children, matching the order of
            // base.WriteXml in WriteXml.
            base.ReadXml(reader);
            switch (version)
            {           
               case 1: // Version 1 is no longer supported
               case 2:
                  // Versions 1 and 2 are rejected with the same error as unknown versions;
                  // versions 3 to 8 share a single reader, because later versions only add
                  // elements.
                  throw new CyXmlUnknownVersion(typeof(CyPrjMgmtProjectSerialize).ToString(), version, reader.Depth);
               case 3:
               case 4:
               case 5:
               case 6:
               case 7:
               case VERSION:
                        _deserialize(reader); 
                        break;
               default:
                  throw new CyXmlUnknownVersion(typeof(CyPrjMgmtProjectSerialize).ToString(), version, reader.Depth);
            }
         }

         //This will allow the legacy class to migrate this instance
         reader.CheckEndElement(legacyName);
         reader.ReadToContent();
      }

      /// <summary>
      /// Writes the serialized XML content
      /// </summary>
      /// <param name="writer">Serialized writer</param>
      public override void WriteXml(XmlWriter writer)
      {
         writer.WriteTypeStartElement(typeof(CyPrjMgmtProjectSerialize), VERSION);
            writer.WriteAttributeString("xml_contents_version", VERSION_CONTENTS.ToString());
         base.WriteXml(writer);

         WriteGlobalSettings(writer);
         WriteToolchinSettings(writer);

         // Single values go into a "v" attribute, which _deserialize reads back with reader["v"].
         CyPrjMgmtItemSerialize.WriteElement(writer, "project_current_platform", ToolchainID.ToString());
         CyPrjMgmtItemSerialize.WriteElement(writer, "last_selected_tab", DefaultTab);

         // Serialize the value in AppVersionLastSavedWith and AppMarketingVersionLastSavedWith tags
         CyPrjMgmtItemSerialize.WriteElement(writer, "WriteAppVersionLastSavedWith", AppVersionLastSavedWith.ToString());
         CyPrjMgmtItemSerialize.WriteElement(writer, "WriteAppMarketingVersionLastSavedWith", AppVersionLastSavedWithPretty);
         CyPrjMgmtItemSerialize.WriteElement(writer, "project_id", DataReporterProjectID.ToString());
         CyPrjMgmtItemSerialize.WriteElement(writer, "GenerateDescriptionFiles", GenerateDescriptionFiles.ToString());
         writer.WriteEndElement();
      }

      /// <summary>
      /// Use the deserializers to set the values
      /// </summary>
      /// <param name="reader">XmlReader</param>
      private void _deserialize(XmlReader reader)
      {
         // Do not process empty elements
         if (reader.NodeType == XmlNodeType.EndElement)
         {
            return;
         }
         
         CyXmlSubtreeMarker currentElement = new CyXmlSubtreeMarker(reader);
         while (!currentElement.IsDone())
         {
            switch (reader.LocalName)
            {
               case "name":
                  DeserializeGlobalSettings(reader);
                  reader.ReadToContent();
                  break;
               case "platforms":
                  DeserializeToolchains(reader);
                  reader.ReadToContent();
                  break;
               case "project_current_platform":
                  {
                     var buildConfigName = reader["v"];
                     // A missing or malformed GUID throws here and aborts loading the project.
                     ToolchainID = new Guid(buildConfigName);
                     reader.ReadToContent();
                  }
                  break;
               // Obsolete elements are still consumed so older files load.
               case "project_current_config": // no longer used
                  reader.ReadToContent();
                  break;
               case "project_current_processor":
                  DeserializeCurrentProcessorType(reader);
                  reader.ReadToContent();
                  break;
               case "last_selected_tab":
                  DefaultTab = reader["v"];
                  reader.ReadToContent();
                  break;
               case "project_id":
                  {
                     var dataReporterVal = reader["v"];
                     // Same as the platform GUID above: a bad value stops the whole load.
                     DataReporterProjectID = new Guid(dataReporterVal);
                     reader.ReadToContent();
                  }
                  break;
               case "GenerateDescriptionFiles":
                  DeserializeGenerateDescriptionFiles(reader);
                  reader.ReadToContent();
                  break;
               case "WriteAppVersionLastSavedWith":
                  {
                     var versionVal = reader["v"];
                     // The Version constructor throws on a missing or malformed string.
                     AppVersionLastSavedWith = new Version(versionVal);
                     reader.ReadToContent();
                  }
                  break;
               case "WriteAppMarketingVersionLastSavedWith":
                  AppVersionLastSavedWithPretty = reader["v"];
                  reader.ReadToContent();
                  break;
               case "component_generation":
               case "component_dependent_projects_generation":
                  reader.ReadToContent();
                  break;
               case "custom_data":
                  reader.MoveToContent(); 
                  // ReadOuterXml skips the whole subtree, including any children, and leaves the
                  // reader on the next node.
                  reader.ReadOuterXml();
                  break;

               default:
                  // Unknown elements from newer versions are skipped instead of rejected, so files
                  // with extra elements still load.
                  reader.MoveToContent();
                  reader.ReadOuterXml();
                  break;
            }
         }
      }

      /// <summary>
      /// Deserializes the GlobalSettings object
      /// </summary>
      /// <param name="reader">XmlReader</param>
      private void DeserializeGlobalSettings(XmlReader reader)
      {
         var nodeType = reader.MoveToContent();
         // "name" is accepted only when v="GlobalSettings"; any other "name" child at this level
         // is an error.
         if (nodeType != XmlNodeType.Element || !reader.LocalName.Equals("name") || !reader["v"].Equals("GlobalSettings"))
         {
            throw new CyXmlUnexpectedElement(reader.LocalName, "name", reader.Depth);
         }

         // An empty element keeps the default settings created by the constructor.
         if (!reader.IsEmptyElement)
         {
            GlobalSettings = CyPrjMgmtGlobalProjectSettingsSerialize.Deserialize(reader);
         }
      }

      /// <summary>
      /// Deserializes the ToolchainSettings object
      /// </summary>
      /// <param name="reader">XmlReader</param>
      private void DeserializeToolchains(XmlReader reader)
      {
         if (!reader.IsEmptyElement)
         {
            XmlNodeType nodeType = reader.ReadToContent();
            if (XmlNodeType.Element != nodeType || reader.LocalName != "platform")
            {
               throw new CyXmlUnexpectedElement(reader.LocalName, "platform", reader.Depth);
            }

            // Loops while the reader is on a <platform> start tag; each pass reads one
            // name/settings pair and its closing tags.
            while(CyBasic.StringEqual(reader.LocalName, "platform") && XmlNodeType.EndElement != reader.NodeType)
            {                               
               nodeType = reader.ReadToContent();
               if (XmlNodeType.Element != nodeType || reader.LocalName != "name")
               {
                  throw new CyXmlUnexpectedElement(nodeType.ToString(), "name", reader.Depth);
               }
               var key = new Guid(reader["v"]);

               // Dictionary.Add throws on a duplicate platform GUID, so each toolchain may appear
               // only once.
               ToolChainSettings.Add(key, CyPrjMgmtToolSettingSerialize.Deserialize(reader));

               // CyPrjMgmtToolSettingSerialize.Deserialize has to leave the reader on </platform>,
               // or the next check throws.
               nodeType = reader.NodeType;
               if (XmlNodeType.EndElement != nodeType || reader.LocalName != "platform")
               {
                  throw new CyXmlUnexpectedElement(reader.LocalName, "platform", reader.Depth);
               }
               reader.ReadToContent();
            }

            // After the last platform, the reader must be on </platforms>.
            if (XmlNodeType.EndElement != nodeType || reader.LocalName != "platforms")
            {
               throw new CyXmlUnexpectedElement(reader.LocalName, "platforms", reader.Depth);
            }
         }
      }

      /// <summary>
      /// Deserializes the CurrentProcessorType
      /// </summary>
      /// <param name="reader">XmlReader</param>
      private void DeserializeCurrentProcessorType(XmlReader reader)
      {
          var processorType = reader["v"];
          try
          {
              m_processorType = (CyDcProcessorType)Enum.Parse(typeof(CyDcProcessorType), processorType);
          }
          catch (ArgumentException)
          {
              // An unknown processor name falls back to the enum default. A missing attribute is
              // passed to Enum.Parse as null, which raises ArgumentNullException; that exception
              // derives from ArgumentException, so it is caught here too.
              m_processorType = default(CyDcProcessorType);
          }
      }

      /// <summary>
      /// Deserializes the GenerateDescriptionFiles property
      /// </summary>
      /// <param name="reader">XmlReader</param>
      private void DeserializeGenerateDescriptionFiles(XmlReader reader)
      {
         var flagString = reader.GetAttribute("v");

         // A missing attribute keeps the current value; an unparseable one sets false.
         if (flagString != null)
         {
            bool flag;
            if (!bool.TryParse(flagString, out flag))
            {
               flag = false;
            }

            GenerateDescriptionFiles = flag;
         }
      }

      #region Writers

      /// <summary>
      /// Write Global Settings
      /// </summary>
      /// <param name="writer">XmlWriter</param>
      private void WriteGlobalSettings(XmlWriter writer)
      {
         writer.WriteStartElement("name");
         writer.WriteAttributeString("v", "GlobalSettings");
         GlobalSettings.WriteXml(writer);
         writer.WriteEndElement();
      }

      /// <summary>
      /// Write Tool Chain Settings
      /// </summary>
      /// <param name="writer">XmlWriter</param>
      private void WriteToolchinSettings(XmlWriter writer)
      {
         writer.WriteStartElement("platforms");
         foreach (var toolchainPair in ToolChainSettings)
         {
             writer.WriteStartElement("platform");
             writer.WriteStartElement("name");
             // The GUID string written here is parsed back with new Guid in DeserializeToolchains.
             writer.WriteAttributeString("v", toolchainPair.Key.ToString());
             CyPrjMgmtToolSettingSerialize.Serialize(toolchainPair.Value, writer);
             writer.WriteEndElement();
             writer.WriteEndElement();
         }
         writer.WriteEndElement();
      }
      #endregion
      #endregion
   }
}
