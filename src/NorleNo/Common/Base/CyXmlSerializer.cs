/*
 * Wraps any IXmlSerializable so it can go through XmlSerializer with the concrete type recorded in
 * the file. Writing adds two comments and then delegates to the target. Reading checks the wrapper
 * element, reads the stored type, creates an instance of it and lets it read its own subtree, then
 * checks that the wrapper closes properly. The static helpers report failures as CyErr instead of
 * throwing.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace NorleNo.Common.Base {
    [GuidAttribute("1603DEED-4A7B-4435-9A73-E3B84CE783FD")]
    [CyTypeMapperAttribute]
    public class CyXmlSerializer : IXmlSerializable {
        private IXmlSerializable m_target = null;

        public IXmlSerializable Target {
            get {
                return m_target;
            }
        }

        public CyXmlSerializer() {
            m_target = null;
        }

        public CyXmlSerializer(IXmlSerializable target) {
            m_target = target;
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema() {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// The wrapper element is expected to carry this class's runtime type name, and the wrapped
        /// target is stored only after every check passes.
        /// </summary>
        public void ReadXml(XmlReader reader) {
            string className = GetType().Name;
            if (className != reader.LocalName) {
                throw new CyXmlUnexpectedElement(reader.LocalName, className,
                    reader.Depth);
            }
            if (reader.NodeType != XmlNodeType.Element) {
                throw new CyXmlUnexpectedNodeType(reader.NodeType.ToString(),
                    XmlNodeType.Element.ToString(), reader.Depth);
            }

            // read the element, and its type, easy
            CyXmlSerializableTools.ReadToContent(reader);
            // The concrete type comes from the document, so an instance can be built without
            // knowing it in advance.
            Type readType = CyXmlSerializableTools.ReadType(reader);
            IXmlSerializable target = null;

            // Null, abstract or non-IXmlSerializable types cannot be instantiated and read, so
            // they are rejected before Activator is called.
            if (readType == null || readType.IsAbstract ||
                !typeof(IXmlSerializable).IsAssignableFrom(readType)) {
                throw new XmlException(String.Format("Type '{0}' cannot be read from this file.", readType));
            }
            // true allows a non-public parameterless constructor.
            target = (IXmlSerializable)Activator.CreateInstance(readType, true);
            // The subtree reader confines the target to its own element; closing it moves the
            // outer reader to the end of that subtree.
            XmlReader targetReader = reader.ReadSubtree();
            target.ReadXml(targetReader);
            targetReader.Close();

            // Skips to the next content node, which must be the wrapper's end tag.
            CyXmlSerializableTools.ReadToContent(reader);

            // check that we got out okay (sort of)
            if (reader.LocalName != className) {
                throw new CyXmlUnexpectedElement(reader.LocalName, className,
                    reader.Depth);
            }
            if (reader.NodeType != XmlNodeType.EndElement) {
                throw new CyXmlUnexpectedNodeType(reader.NodeType.ToString(),
                    XmlNodeType.EndElement.ToString(), reader.Depth);
            }
            m_target = target;
        }

        /// <summary>
        /// XmlSerializer writes the wrapper element itself; this method only adds the comments and
        /// the target's content.
        /// </summary>
        public void WriteXml(XmlWriter writer) {
            XmlTextWriter tr = writer as XmlTextWriter;
            if (tr != null) {
                // Indented formatting with zero indentation puts each node on its own line with no
                // leading spaces.
                tr.Indentation = 0;
                tr.Formatting = Formatting.Indented;
            }
            writer.WriteComment("This file is machine generated and read. It is not intended to be edited by hand.");
            writer.WriteComment("Due to this, there is no schema for this file.");
            m_target.WriteXml(writer);
        }
        public static MemoryStream SerializeToMemoryStream(IXmlSerializable source) {
            MemoryStream mStream = new MemoryStream();
            CyXmlSerializer xmlS = new CyXmlSerializer(source);
            XmlSerializer xSer = new XmlSerializer(xmlS.GetType());
            try {
                xSer.Serialize(mStream, xmlS);
                // Rewound so the caller can read the data from the start; on failure the stream is
                // closed and null returned.
                mStream.Position = 0;
            }
            catch(Exception) {
                mStream.Close();
                return null;
            }
            return mStream;
        }
        public static CyErr Deserialize<T>(string fileName, out T target) where T : IXmlSerializable {
            try {
                using (FileStream str = new FileStream(fileName, FileMode.Open,
                                                       FileAccess.Read)) {
                    return Deserialize<T>(str, out target);
                }
            }
            catch (Exception e) {
                target = default(T);
                // A missing file gets its own message; any other failure keeps the original
                // exception.
                if (!File.Exists(fileName)) {
                    return new CyErr(e, "Can't find file " + fileName);
                }
                return new CyErr(e);
            }
        }
        public static CyErr Deserialize<T>(Stream stream, out T target) where T : IXmlSerializable {
            try {
                System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(CyXmlSerializer));
                CyXmlSerializer xmlS = (CyXmlSerializer)ser.Deserialize(stream);
                // If the stored type is not a T, this cast throws and the failure is returned as a
                // CyErr.
                target = ((xmlS.Target != null) ? (T)xmlS.Target : default(T));
            }
            catch (Exception ex) {
                target = default(T);
                // XmlSerializer wraps errors raised while reading; unwrapping once, then once more
                // for a reflection wrapper, reaches the exception thrown by the target's ReadXml.
                if(ex.InnerException != null) {
                    ex = ex.InnerException;
                }
                if(ex is TargetInvocationException && ex.InnerException != null) {
                    ex = ex.InnerException;
                }
                if(ex is CyXmlDeserializationException) {
                    return new CyErr(ex, String.Format("The data was not formatted correctly:  {0}.  This could mean that the data was corrupted or that it was created by an unsupported software version.", ex.Message));
                }

                return new CyErr(ex);
            }
            return CyErr.Ok;
        }

        public static CyErr Serialize<T>(string fileName, T objectToSerialize) where T : IXmlSerializable {
            try {
                using (StreamWriter str = new StreamWriter(fileName)) {
                    return Serialize<T>(str, objectToSerialize);
                }
            }
            catch (Exception ex) {
                return new CyErr(ex);
            }
        }
        public static CyErr Serialize<T>(TextWriter textWriter, T objectToSerialize) where T : IXmlSerializable {
            CyXmlSerializer xmlSer = new CyXmlSerializer(objectToSerialize);
            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(xmlSer.GetType());
            try {
                ser.Serialize(textWriter, xmlSer);
            }
            catch (Exception ex) {
                // The inner exception is preferred because XmlSerializer wraps errors raised by
                // the target's WriteXml.
                if (ex.InnerException != null) {
                    return new CyErr(ex.InnerException);
                }
                return new CyErr(ex);
            }
            return CyErr.Ok;
        }
        #endregion
    }
}
