using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
   /// <summary>
   /// Workspace folder CyXmlSerializable class for serialization/deserialization of
   /// CyPrjMgmtWrkspcFolder
   /// </summary>
   [Guid("3D701FC1-2C3A-425c-8638-E8A3348FA282")]   
   [CyTypeMapper]
   public class CyPrjMgmtWkspFolderSerialize : CyPrjMgmtBaseContainerSerialize, IXmlSerializable
   {
      #region Constants

      /// <summary>
      /// Version of serialization object
      /// </summary>
      private const int VERSION = 2;     

      #endregion

      #region Members

      /// <summary>
      /// Public Get, Private set
      /// Get a list of CyPrjMgmtFileSerialize objects. This list represents the files that
      /// are direct members of this object IE: Are not part of other folders
      /// </summary>
      public IList<CyPrjMgmtFileSerialize> Files { get; private set; }

      /// <summary>
      /// Public Get, Private set
      /// Get a list of CyPrjMgmtWkspFolderSerialize objects. This list represents the folder that
      /// are direct members of this object.
      /// </summary>
      public IList<CyPrjMgmtWkspFolderSerialize> Folders { get; private set; }

      /// <summary>
      /// Public Get, Private set
      /// Get a list of <string, string> pairs.  The key is the project's DisplayName
      /// and the value is the canonical project name
      /// </summary>
      public IList<KeyValuePair<string, string>> Projects { get; private set; }
      #endregion
      #region ctor

      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="wkspFolder">Folder that will be serialized</param>
      public CyPrjMgmtWkspFolderSerialize(CyPrjMgmtWrkspcFolder wkspFolder)
         : base(wkspFolder)
      {                  
         // Get all of the file objects
         Files = new List<CyPrjMgmtFileSerialize>();
         foreach(CyPrjMgmtFile file in wkspFolder.AllItems<CyPrjMgmtFile>(SearchOption.TopDirectoryOnly, false))
         {
            Files.Add(new CyPrjMgmtFileSerialize(file));
         }
         // Wrapped read-only so callers cannot change the snapshot; a later read of a "files"
         // element replaces the whole collection rather than adding to it.
         Files = new System.Collections.ObjectModel.ReadOnlyCollection<CyPrjMgmtFileSerialize>(Files);

         // Get all of the subfolder objects
         Folders = new List<CyPrjMgmtWkspFolderSerialize>();
         // Unlike files and projects, the second AllItems argument is true here. Each sub-folder
         // builds its own serializer recursively, so the depth of the saved tree follows the
         // workspace tree.
         foreach(CyPrjMgmtWrkspcFolder subFolder in wkspFolder.AllItems<CyPrjMgmtWrkspcFolder>(SearchOption.TopDirectoryOnly, true))
         {
            Folders.Add(new CyPrjMgmtWkspFolderSerialize(subFolder));
         }         
         Folders = new System.Collections.ObjectModel.ReadOnlyCollection<CyPrjMgmtWkspFolderSerialize>(Folders);

         // Save the project information as canonical names.
         CyPathUtil pu = CyApp.GetCurrentApp().PathUtil;
         Projects = new List<KeyValuePair<string, string>>();
         foreach (CyPrjMgmtProject project in wkspFolder.AllItems<CyPrjMgmtProject>(SearchOption.TopDirectoryOnly, false))
         {
            // Projects are stored by a persistent name relative to this folder's virtual
            // directory, not by absolute path, so the saved layout can still resolve them when the
            // workspace moves.
            string canonicalProjName = pu.CreatePersistent(project.VirtualName, wkspFolder.VirtualDirectoryName);
            // The key is the display name and the value the persistent name; duplicate display
            // names are kept as separate pairs because this is a list, not a dictionary.
            Projects.Add(new KeyValuePair<string, string>(project.DisplayName, canonicalProjName));
         }
         Projects = new System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, string>>(Projects);
      }

      /// <summary>
      /// Default constructor
      /// </summary>
      protected CyPrjMgmtWkspFolderSerialize()
      {
      }
      #endregion

      #region Serialization Helper Functions

      /// <summary>
      /// De-Serializes the class object
      /// </summary>
      /// <param name="reader">XmlReader</param>
      /// <returns>CyPrjMgmtWkspFolderSerialize object</returns>
      internal static CyPrjMgmtWkspFolderSerialize Deserialize(XmlReader reader)
      {
         // The parameterless constructor leaves Files, Folders and Projects null; they stay null
         // after reading unless the matching element is present in the XML.
         CyPrjMgmtWkspFolderSerialize serial = new CyPrjMgmtWkspFolderSerialize();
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
         // A false result means the element belongs to a legacy type; the body is then skipped and
         // only the end element is checked below.
         if (reader.ReadTypeStartElement(typeof(CyPrjMgmtWkspFolderSerialize), out legacyName, out version))
         {            
            switch (version)
            {
               case 1:
                  // Version 1 files cannot be loaded at all; only VERSION (2) is read, and any
                  // other number raises an unknown-version error.
                  throw new Exception("Version 1 of this class is no longer supported");
               case VERSION:
                  // Attributes must be read before ReadToContent moves the reader off the start
                  // element.
                  Name = reader["name"];
                  PersistentName = reader["persistent"];

                  // Do not process empty elements
                  if (reader.NodeType != System.Xml.XmlNodeType.EndElement)
                  {
                     reader.ReadToContent();
                     CyXmlSubtreeMarker currentElement = new CyXmlSubtreeMarker(reader);
                     while (!currentElement.IsDone())
                     {
                        // Unknown child names match no case, so the reader does not advance; the
                        // loop relies on the subtree marker for termination.
                        switch (reader.LocalName)
                        {
                           case "wrkspc_folders":
                              DeserializeWrkspcFolders(reader);                              
                              // Each list reader leaves the reader on the list's end tag; this
                              // steps past it to the next sibling.
                              reader.ReadToContent();
                              break;
                           case "projects":
                              DeserializeWrkspcProjects(reader);                              
                              reader.ReadToContent();
                              break;
                           case "files":
                              DeserializeWrkspcFiles(reader);
                              reader.ReadToContent();
                              break;
                        }
                     }
                  }
                  break;
               default:
                  throw new CyXmlUnknownVersion(typeof(CyPrjMgmtWkspFolderSerialize).ToString(), version, reader.Depth);
            }
         }
         //This will allow the legacy class to migrate this instance
         reader.CheckEndElement(legacyName);
         // Steps past the folder's end tag so the caller resumes at the next sibling.
         reader.ReadToContent();
      }

      /// <summary>
      /// Writes the serialized XML content
      /// </summary>
      /// <param name="writer">Serialized writer</param>
      public override void WriteXml(XmlWriter writer)
      {
         writer.WriteTypeStartElement(typeof(CyPrjMgmtWkspFolderSerialize), VERSION);
         writer.WriteAttributeString("name", Name);
         writer.WriteAttributeString("persistent", PersistentName);

         // Write the wrkspc_folders
         writer.WriteSerializableListNoCount<CyPrjMgmtWkspFolderSerialize>("wrkspc_folders", Folders);

         // Write the files
         writer.WriteSerializableListNoCount<CyPrjMgmtFileSerialize>("files", Files);

         // Write the projects
         writer.WriteStartElement("projects");
         // Written inside its own "projects" element so DeserializeWrkspcProjects can find it by
         // name.
         writer.WriteNameValPairList<string, string>(Projects);
         writer.WriteEndElement();
         
         writer.WriteEndElement();
      }

      /// <summary>
      /// Deserializes the CyPrjMgmtWkspFolderSerialize list of objects
      /// </summary>
      /// <param name="reader">XmlReader</param>
      private void DeserializeWrkspcFolders(XmlReader reader)
      {
         reader.MoveToContent();

         // Are there any wrkspc_folders
         if (reader.IsEmptyElement)
         {
            // An empty element such as <files/> still yields an empty list rather than null, so
            // callers can enumerate it.
            Folders = new System.Collections.ObjectModel.ReadOnlyCollection<CyPrjMgmtWkspFolderSerialize>(new CyPrjMgmtWkspFolderSerialize[0]);
         }
         else
         {
            // There are wrkspc_folders
            List<CyPrjMgmtWkspFolderSerialize> wrkspcFolderList = new List<CyPrjMgmtWkspFolderSerialize>();
            reader.ReadXmlListNoCount<CyPrjMgmtWkspFolderSerialize>("wrkspc_folders", wrkspcFolderList);
            Folders = new System.Collections.ObjectModel.ReadOnlyCollection<CyPrjMgmtWkspFolderSerialize>(wrkspcFolderList);
         }
      }

      /// <summary>
      /// Deserializes the CyPrjMgmtFileSerialize list of objects
      /// </summary>
      /// <param name="reader">XmlReader</param>
      private void DeserializeWrkspcFiles(XmlReader reader)
      {
         reader.MoveToContent();

         // Are there any files
         if (reader.IsEmptyElement)
         {
            Files = new System.Collections.ObjectModel.ReadOnlyCollection<CyPrjMgmtFileSerialize>(new CyPrjMgmtFileSerialize[0]);
         }
         else
         {
            // There are files         
            List<CyPrjMgmtFileSerialize> fileList = new List<CyPrjMgmtFileSerialize>();
            reader.ReadXmlListNoCount<CyPrjMgmtFileSerialize>("files", fileList);
            Files = new System.Collections.ObjectModel.ReadOnlyCollection<CyPrjMgmtFileSerialize>(fileList);
         }
      }

      /// <summary>
      /// Deserialize the list of projects
      /// </summary>
      /// <param name="reader">XmlReader</param>
      private void DeserializeWrkspcProjects(XmlReader reader)
      {
         var nodeType = reader.MoveToContent();

         // Are there any projects
         if (reader.IsEmptyElement)
         {
            Projects = new System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, string>>(new KeyValuePair<string, string>[0]);
         }
         else
         {
            if (XmlNodeType.Element != nodeType)
            {
                // This reports Element as the expected node type, matching the check above.
                throw new CyXmlUnexpectedNodeType(nodeType.ToString(), XmlNodeType.Element.ToString(), reader.Depth);
            }

            if (reader.LocalName != "projects")
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, "projects", reader.Depth);
            }

            var dict = reader.ReadNameValList();
            // If ReadNameValList returns a dictionary, duplicate display names cannot survive a
            // round trip, although the constructor can produce them.
            var list = new List<KeyValuePair<string, string>>(dict);
            Projects = new System.Collections.ObjectModel.ReadOnlyCollection<KeyValuePair<string, string>>(list);
         }
      }

      #endregion
   }
}
