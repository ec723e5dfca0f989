/*
 * Helpers for the project management XML format. They load workspace, component manifest and
 * project files into their serialize objects, and turn a serialize object back into the matching
 * model item under a parent container. They also wrap a derived type's own versioned element
 * around content written or read by a base routine. The loaders return CyRsltOrErr, and the
 * generic one turns any exception into an error result. RestoreObject tests the runtime type of
 * the serialize object against a fixed chain, calls that model type's Restore, and re-types the
 * result with Cast.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    class CyPrjMgmtXmlSerializationTools
    {
        #region Deserialize

        internal static CyRsltOrErr<CyPrjMgmtWorkspaceSerialize> DeserializeWorkspace(string canonicalFile)
        {
            return Deserialize<CyPrjMgmtWorkspaceSerialize>(canonicalFile, CyPrjMgmtWorkspaceSerialize.Deserialize);
        }

        internal static CyRsltOrErr<CyComponentManifestSerialize> DeserializeComponentManifest(string canonicalFile)
        {
            return Deserialize<CyComponentManifestSerialize>(canonicalFile, CyComponentManifestSerialize.Deserialize);
        }

        /// <summary>
        /// Projects go through CyXmlSerializer rather than the reader-based path. The file path is
        /// stored on the result only when deserialization succeeds; on failure the CyErr is
        /// returned and nothing is set.
        /// </summary>
        internal static CyRsltOrErr<CyPrjMgmtProjectSerialize> DeserializeProject(string canonicalFile)
        {
            CyPrjMgmtProjectSerialize serializeProject;
            CyErr err = CyXmlSerializer.Deserialize(canonicalFile, out serializeProject);
            if(err.IsOk)
            {
                serializeProject.CanonicalFile = canonicalFile;
                return new CyRsltOrErr<CyPrjMgmtProjectSerialize>(serializeProject);
            }
            return new CyRsltOrErr<CyPrjMgmtProjectSerialize>(err);
        }

        /// <summary>
        /// Opens the file read-only and advances the reader twice with ReadToContent. It then calls
        /// the deserializer with the path and the reader and wraps its return value. Any exception
        /// becomes an error result instead of propagating, whether from a missing file, malformed
        /// XML or the deserializer itself. The using blocks close the reader and the stream in
        /// every case.
        /// </summary>
        static CyRsltOrErr<T> Deserialize<T>(string canonicalFile, Func<string, XmlReader, T> deserializer)
        {
            try
            {
                using(FileStream stream = new FileStream(canonicalFile, FileMode.Open, FileAccess.Read))
                using(XmlReader reader = XmlReader.Create(stream))
                {
                    CyXmlSerializableTools.ReadToContent(reader);
                    CyXmlSerializableTools.ReadToContent(reader);
                    T item = deserializer.Invoke(canonicalFile, reader);

                    return new CyRsltOrErr<T>(item);
                }
            }
            catch(System.Exception ex)
            {
                return new CyRsltOrErr<T>(ex);
            }
        }
        #endregion Deserialize

        #region Restore
        /// <summary>
        /// Returns an error result when the object matches none of the listed types, which includes
        /// a null argument, since is yields false for null. A T that the restored model object
        /// cannot be cast to throws InvalidCastException in Cast instead of producing an error
        /// result.
        /// </summary>
        internal static CyRsltOrErr<T> RestoreObject<T>(ICyBaseContainer parent, IXmlSerializable serialized)
        {
            if(serialized is CyPrjMgmtWorkspaceSerialize)
            {
                // Order matters: each more derived serialize type is tested before its base, for
                // example PrivoNo exe before exe and generated file before plain file, or the base
                // branch would catch the derived object first.
                return Cast<T, CyPrjMgmtWrkspc>(CyPrjMgmtWrkspc.Restore(parent, (CyPrjMgmtWorkspaceSerialize)serialized));
            }
            if(serialized is CyPrjMgmtProjectPrivoNoExeSerialize)
            {
                return Cast<T, CyPrjMgmtProjectPrivoNoExe>(CyPrjMgmtProjectPrivoNoExe.Restore(parent, (CyPrjMgmtProjectPrivoNoExeSerialize)serialized));
            }
            if(serialized is CyPrjMgmtProjectExeSerialize)
            {
                return Cast<T, CyPrjMgmtProjectExe>(CyPrjMgmtProjectExe.Restore(parent, (CyPrjMgmtProjectExeSerialize)serialized));
            }
            if(serialized is CyPrjMgmtProjectPrivoNoLibSerialize)
            {
                return Cast<T, CyPrjMgmtProjectPrivoNoLib>(CyPrjMgmtProjectPrivoNoLib.Restore(parent, (CyPrjMgmtProjectPrivoNoLibSerialize)serialized));
            }
            if(serialized is CyPrjMgmtProjectLibSerialize)
            {
                return Cast<T, CyPrjMgmtProjectLib>(CyPrjMgmtProjectLib.Restore(parent, (CyPrjMgmtProjectLibSerialize)serialized));
            }
            if(serialized is CyPrjMgmtComponentSerialize)
            {
                return Cast<T, CyPrjMgmtComponent>(CyPrjMgmtComponent.Restore(parent, (CyPrjMgmtComponentSerialize)serialized));
            }
            if(serialized is CyPrjMgmtWkspFolderSerialize)
            {
                return Cast<T, CyPrjMgmtWrkspcFolder>(CyPrjMgmtWrkspcFolder.Restore(parent, (CyPrjMgmtWkspFolderSerialize)serialized));
            }
            if(serialized is CyPrjMgmtCustomizerPhysicalSubFolderSerialize)
            {
                return Cast<T, CyPrjMgmtCustomizerPhySubFolder>(CyPrjMgmtCustomizerPhySubFolder.Restore(parent, (CyPrjMgmtCustomizerPhysicalSubFolderSerialize)serialized));
            }
            if(serialized is CyPrjMgmtCustomizerPhysicalFolderSerialize)
            {
                return Cast<T, CyPrjMgmtCustomizerPhyFolder>(CyPrjMgmtCustomizerPhyFolder.Restore(parent, (CyPrjMgmtCustomizerPhysicalFolderSerialize)serialized));
            }
            if(serialized is CyPrjMgmtFolderGeneratedSerialize)
            {
                return Cast<T, CyPrjMgmtFolderGenerated>(CyPrjMgmtFolderGenerated.Restore(parent, (CyPrjMgmtFolderGeneratedSerialize)serialized));
            }
            if(serialized is CyPrjMgmtPhysicalFolderSerialize)
            {
                return Cast<T, CyPrjMgmtPhyFolder>(CyPrjMgmtPhyFolder.Restore(parent, (CyPrjMgmtPhysicalFolderSerialize)serialized));
            }
            if(serialized is CyPrjMgmtMCUFolderSerialize)
            {
                return Cast<T, CyPrjMgmtMCUFolder>(CyPrjMgmtMCUFolder.Restore(parent, (CyPrjMgmtMCUFolderSerialize)serialized));
            }
            if(serialized is CyPrjMgmtFolderSerialize)
            {
                return Cast<T, CyPrjMgmtFolder>(CyPrjMgmtFolder.Restore(parent, (CyPrjMgmtFolderSerialize)serialized));
            }
            if(serialized is CyPrjMgmtNameRestrictedFileSerialize)
            {
                return Cast<T, CyPrjMgmtNameRestrictedFile>(CyPrjMgmtNameRestrictedFile.Restore(parent, (CyPrjMgmtNameRestrictedFileSerialize)serialized));
            }
            if(serialized is CyPrjMgmtFileGeneratedSerialize)
            {
                return Cast<T, CyPrjMgmtFileGenerated>(CyPrjMgmtFileGenerated.Restore(parent, (CyPrjMgmtFileGeneratedSerialize)serialized));
            }
            if(serialized is CyPrjMgmtFileSerialize)
            {
                return Cast<T, CyPrjMgmtFile>(CyPrjMgmtFile.Restore(parent, (CyPrjMgmtFileSerialize)serialized));
            }
            return new CyRsltOrErr<T>(new CyErr("Unable to find item to deserialize into"));
        }
        #endregion

        /// <summary>
        /// Re-types a result: an error is carried over unchanged, and a value is cast through
        /// object. The cast goes through object because C# allows no direct conversion between two
        /// unrelated generic parameters. For example, a successful CyRsltOrErr&lt;CyPrjMgmtFile&gt;
        /// becomes a CyRsltOrErr&lt;object&gt; holding the same instance when T is object.
        /// </summary>
        static CyRsltOrErr<T> Cast<T, U>(CyRsltOrErr<U> item)
        {
            if(item.IsOk == false)
            {
                return new CyRsltOrErr<T>(item.Error);
            }
            return new CyRsltOrErr<T>((T)(object)item.Value);
        }

        /// <summary>
        /// Opens the element for type stamped with version, lets baseWriter write the content
        /// inside it, then closes it. The output is the base content nested in one extra versioned
        /// element.
        /// </summary>
        internal static void WritePointlessXml(XmlWriter writer, Type type, int version,
                                               Action<XmlWriter> baseWriter)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, type, version);

            baseWriter(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the start element for type, moves to its content and hands the reader to
        /// baseReader for the nested content, then checks and passes the closing tag. It must be
        /// called with the same type that was used for writing.
        /// </summary>
        internal static void ReadPointlessXml(XmlReader reader, Type type, int version,
                                              Action<XmlReader> baseReader)
        {
            int inVersion;
            string elementName;
            if(CyXmlSerializableTools.ReadTypeStartElement(reader, type, out elementName, out inVersion))
            {
                CyXmlSerializableTools.ReadToContent(reader);

                baseReader(reader);

                // A file written in a newer version is rejected, but only after baseReader has
                // already read the nested content.
                if(inVersion > version)
                    throw new CyXmlUnknownVersion(type.ToString(), version, reader.Depth);
                if(reader.NodeType != XmlNodeType.EndElement)
                {
                    CyXmlSubtreeMarker marker = new CyXmlSubtreeMarker(reader);
                    while(marker.IsDone() == false);
                }
            }
            CyXmlSerializableTools.CheckEndElement(reader, elementName);
            CyXmlSerializableTools.ReadToContent(reader);
        }
    }
}
