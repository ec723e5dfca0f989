/*
 * Holds design-wide resource settings as a tree of string-keyed entries whose leaves are strings
 * and whose inner nodes are nested dictionaries, and moves that tree to and from disk. Saving
 * walks the tree through WriteDict into indented XML with keys sorted. Loading first tries to
 * parse the input as XML, validates it against an installed schema and rebuilds the tree with
 * ReadNode. If the input is not XML, loading falls back to archiver deserialization. Load and Save
 * also record the file's canonical path and last-write time, and the undo overrides pass
 * modifications to a typed undo host.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework.SCCMgr;
using System.IO;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.DWR
{
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    [Guid ("599B110A-3DBB-466e-98EB-B1D1A434DD36")]
    [DebuggerDisplay("*Count={m_data.Keys.Count} *FileName={m_canonicalPath}")]
    public class CyDWRData : CyUndoObjImpl
    {
        #region Static Fields --------------------------------------------------
        /// <summary>
        /// Top-level key of the format version. It is stored as an ordinary string entry, so a
        /// saved file carries it as a Data element, e.g. key DataVersionKey with value 2.
        /// </summary>
        private const string m_dataVersionKey = "DataVersionKey";

        /// <summary>
        /// XML layout: a DesignWideResources root, Group elements with a key attribute for nested
        /// dictionaries, and Data elements with key and value attributes for string leaves.
        /// </summary>
        private const string ELEM_HEADER = "DesignWideResources";
        private const string ELEM_GROUP = "Group";
        private const string ELEM_DATA = "Data";
        private const string ATTR_KEY = "key";
        private const string ATTR_VALUE = "value";
        #endregion

        private const string XML_NAMESPACE = "http://dwr.example/xsd/cydwr";

        // The root content that this object describes.  The data itself is either
        // non-dictionaries or dictionaries of non-dictionaries.
        private CyDictionary<string, CyResourceEntry> m_data;
        /// <summary>
        /// Gives direct access to the stored dictionary with no cloning, unlike
        /// TryGetAssociatedData.
        /// </summary>
        internal CyDictionary<string, CyResourceEntry> Data
        {
            get { return m_data; }
        }

        /// <summary>
        /// Set by Load, LoadFromStream, Save and UpdateCanonicalName. The archiver skips it.
        /// </summary>
        [CyNonSerializable]
        private string m_canonicalPath = String.Empty;

        /// <summary>
        /// Last-write time in UTC of the file at m_canonicalPath, read after loading or saving. It
        /// stays MinValue until a read succeeds.
        /// </summary>
        [CyNonSerializable]
        private DateTime m_timeStamp = DateTime.MinValue;


        /// <summary>
        /// A fresh instance contains only the version entry. Any data is added afterwards through
        /// the setters or the indexer.
        /// </summary>
        public CyDWRData()
        {
            m_data = new CyDictionary<string, CyResourceEntry>();
            m_data.Add(m_dataVersionKey, new CyResourceEntry("2")); // Current version is 2.
        }

        /// <summary>
        /// Copies the path and timestamp but not the undo id. CopyForUndo sets that id itself.
        /// </summary>
        private CyDWRData(CyDWRData other)
        {
            m_data = new CyDictionary<string, CyResourceEntry>(other.m_data);
            m_canonicalPath = other.m_canonicalPath;
            m_timeStamp = other.m_timeStamp;
        }

        protected CyDWRData(CyArchiver ar)
            : base(ar)
        {
        }

        internal CyDWRData Clone()
        {
            return new CyDWRData(this);
        }

        /// <summary>
        /// Returns 0 when the version key is absent or holds a non-string entry, for example when a
        /// loaded file had no DataVersionKey element. A non-numeric string makes Int32.Parse throw.
        /// </summary>
        public int GetVersion()
        {
            if (m_data.ContainsKey(m_dataVersionKey) && m_data[m_dataVersionKey].IsType<String>())
            {
                return Int32.Parse(m_data[m_dataVersionKey].GetValueAs<String>());
            }

            // Default version
            return 0;
        }

        #region Marketing Launch Hack
        /// <summary>
        /// Taken only while TryGetAssociatedData clones an entry.
        /// </summary>
        [CyNonSerializable]
        private readonly object m_lock = new object();
        #endregion

        /// <summary>
        /// Reads and writes the stored entry itself, with no cloning, so changes to a returned
        /// entry reach this object.
        /// </summary>
        public CyResourceEntry this[string key]
        {
            get
            {
                return m_data[key];
            }
            set
            {
                m_data[key] = value;
            }
        }

        /// <summary>
        /// Fails in two ways, both returning false with default(T): the key is missing, or
        /// GetValueAs&lt;T&gt; throws because the entry holds another type.
        /// </summary>
        public bool TryGetAssociatedData<T>(string key, out T data)
        {
            CyResourceEntry entry;
            bool result = TryGetAssociatedData(key, out entry);
            if (!result)
            {
                data = default(T);
                return false;
            }
            try
            {
                data = entry.GetValueAs<T>();
            }
            catch (Exception)
            {
                // Exception ignored
                data = default(T);
                return false;
            }
            return true;
        }

        /// <summary>
        /// On success, hands back a deep clone made by the archiver, so a caller who edits the
        /// result does not change the stored data.
        /// </summary>
        public bool TryGetAssociatedData(string key, out CyResourceEntry data)
        {

            CyResourceEntry value;
            if (m_data.TryGetValue(key, out value))
            {
                #region Marketing Launch Hack
                lock (m_lock)
                {
                data = (CyResourceEntry)CyArchiver.DeepClone(value);
                }
                #endregion
                return true;
            }
            else
            {
                data = null;
                return false;
            }
        }

        /// <summary>
        /// Follows keyPath one level per key. Each key except the last must name a dictionary
        /// entry. The result is true only when the last entry is a string. Example: with A a group
        /// holding B="x", the path {A, B} yields "x", while {A} yields false because A is a group.
        /// An empty path leaves entry null and returns false.
        /// </summary>
        public bool TryGetValue(IEnumerable<string> keyPath, out string value)
        {
            value = null;
            CyDictionary<string, CyResourceEntry> dict = m_data;
            CyResourceEntry entry = null;
            foreach (string key in keyPath)
            {
                if (dict == null || !dict.TryGetValue(key, out entry))
                {
                    return false;
                }
                // A non-dictionary entry sets dict to null, so any further key in the path fails
                // at the null check.
                dict = entry.IsType<CyDictionary<string, CyResourceEntry>>() ? entry.GetValueAs<CyDictionary<string, CyResourceEntry>>() : null;
            }
            if (entry != null && entry.IsType<string>())
            {
                value = entry.GetValueAs<string>();
                return true;
            }
            return false;
        }

        public void RemoveAssociatedData(string key)
        {
            m_data.Remove(key);
        }

        public void SetAssocaitedData(string key, string data)
        {
            CyResourceEntry entry = new CyResourceEntry(data);
            SetAssocaitedData(key, entry);
        }

        /// <summary>
        /// The dictionary is deep-cloned before it is stored, so later changes to the caller's
        /// dictionary do not reach this object.
        /// </summary>
        public void SetAssocaitedData(string key, CyDictionary<string, CyResourceEntry> data)
        {
            CyDictionary<string,CyResourceEntry> clone = (CyDictionary<string, CyResourceEntry>)CyArchiver.DeepClone(data);
            CyResourceEntry entry = new CyResourceEntry(clone);
            SetAssocaitedData(key, entry);
        }

        /// <summary>
        /// Adds the key or replaces its entry. This overload stores the given entry without cloning
        /// it.
        /// </summary>
        public void SetAssocaitedData(string key, CyResourceEntry data)
        {
            m_data[key] = data;
        }

        /// <summary>
        /// Exposes the top-level keys of the live dictionary, including the version key.
        /// </summary>
        public IEnumerable<string> pvt_RootKeys
        {
            get { return m_data.Keys; }
        }

        private void WriteXml(System.IO.Stream strm)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // XmlWriter.Create leaves the stream open when the writer is disposed, so the caller
            // keeps ownership of strm.
            using (XmlWriter writer = XmlWriter.Create(strm, settings))
            {
                writer.WriteStartDocument();
                // No prefix is given, so the namespace becomes the default namespace. The Group
                // and Data elements that WriteDict writes inherit it.
                writer.WriteStartElement(ELEM_HEADER, XML_NAMESPACE);
                writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");

                WriteDict(writer, m_data);

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        private void WriteDict(XmlWriter writer, CyDictionary<string, CyResourceEntry> dict)
        {
            if (dict == null)
            {
                return;
            }

            var keys = new List<string>(dict.Keys);
            // Sorting with the alphanumeric comparison gives the same element order on every save,
            // whatever the order of the dictionary.
            keys.Sort((string x, string y) => { return CyBasic.CompareAlphaNumericStrings(x, y); });

            foreach (var key in keys)
            {
                CyResourceEntry entry = dict[key];
                // Only dictionary and string entries can be written. Any other entry type aborts
                // the save with a serialization exception.
                if (entry.IsType<CyDictionary<string, CyResourceEntry>>())
                {
                    writer.WriteStartElement(ELEM_GROUP);
                    writer.WriteAttributeString(ATTR_KEY, key);
                    CyDictionary<string, CyResourceEntry> innerDict = entry.GetValueAs<CyDictionary<string, CyResourceEntry>>();
                    WriteDict(writer, innerDict);
                }
                else if (entry.IsType<String>())
                {
                    writer.WriteStartElement(ELEM_DATA);
                    writer.WriteAttributeString(ATTR_KEY, key);
                    writer.WriteAttributeString(ATTR_VALUE, entry.ToString());
                }
                else
                {
                    throw new CySerializationException("Unhandled type");
                }

                // Closes either the Group or the Data element, after a Group's children have been
                // written by the recursive call.
                writer.WriteEndElement();
            }
        }

        private void ReadXml(System.IO.Stream src)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // The whole stream is parsed here. LoadFromStream rewinds it to position 0 before
            // calling this method, because GetXmlDoc has already read it once.
            doc.Load(src);
            XmlNode root = doc.DocumentElement;
            // The root is matched by local name only, so the namespace is not checked here.
            // LoadFromStream validates the schema before this point.
            if (root == null ||
                root.LocalName != ELEM_HEADER)
            {
                throw new CyXmlDeserializationException("Can't find root element");
            }

            CyDictionary<string, CyResourceEntry> tmp;
            ReadNode(root, out tmp);
            // Replaces the whole tree, including the version entry set by the constructor, with
            // what the file contains.
            m_data = tmp;
        }

        /// <summary>
        /// Builds a fresh dictionary for each element, recursing into Group children. Matching uses
        /// local names, so namespaces are ignored. Any other child node, including comments or
        /// text, raises an exception.
        /// </summary>
        private void ReadNode(XmlNode node, out CyDictionary<string, CyResourceEntry> dict)
        {
            dict = new CyDictionary<string, CyResourceEntry>();

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.LocalName == ELEM_GROUP)
                {
                    XmlAttribute keyAttr = child.Attributes[ATTR_KEY];
                    if (keyAttr  == null)
                    {
                        throw new CyXmlDeserializationException(String.Format("{0} attribute is missing", ATTR_KEY));
                    }

                    // An empty Group becomes an empty nested dictionary, not a string entry.
                    if (child.ChildNodes.Count == 0)
                    {
                        dict.Add(keyAttr.Value, new CyResourceEntry(new CyDictionary<string, CyResourceEntry>()));
                    }
                    else
                    {
                        CyDictionary<string, CyResourceEntry> value;
                        ReadNode(child, out value);
                        dict.Add(
                            keyAttr.Value,
                            new CyResourceEntry(value));
                    }
                }
                else if (child.LocalName == ELEM_DATA)
                {
                    XmlAttribute keyAttr = child.Attributes[ATTR_KEY];
                    if (keyAttr == null)
                    {
                        throw new CyXmlDeserializationException(String.Format("{0} attribute is missing", ATTR_KEY));
                    }
                    XmlAttribute valueAttr = child.Attributes[ATTR_VALUE];
                    if (valueAttr == null)
                    {
                        throw new CyXmlDeserializationException(String.Format("{0} attribute is missing", ATTR_VALUE));
                    }
                    dict.Add(keyAttr.Value, new CyResourceEntry(valueAttr.Value));
                }
                else
                {
                    throw new CySerializationException(String.Format("Invalid element {0}", child.LocalName));
                }
            }
        }

        /// <summary>
        /// isfileReadOnly starts true and stays true on every failure path. It becomes false only
        /// when the file exists and its ReadOnly attribute is clear. A relative path is made
        /// canonical against the current directory.
        /// </summary>
        public static CyDWRData Load(string path, out bool isfileReadOnly, out CyErr err)
        {
            CyDWRData data = null;
            isfileReadOnly = true;

            string canonicalPath;

            if (CyPathUtil.IsCanonical(path))
            {
                canonicalPath = path;
            }
            else
            {
                canonicalPath = CyApp.GetCurrentApp().PathUtil.CreateCanonical(path, Environment.CurrentDirectory, out err);
                if (err.IsNotOk)
                {
                    return null;
                }
            }

            bool fileExists = CyFile.Exists(canonicalPath, out err);
            if (err.IsNotOk)
            {
                return null;
            }

            if (fileExists)
            {
                FileAttributes fileAttr = CyFile.GetAttributes(canonicalPath, out err);
                if (err.IsNotOk)
                {
                    return null;
                }

                if ((fileAttr & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    isfileReadOnly = true;
                }
                else
                {
                    isfileReadOnly = false;
                }

                try
                {
                    using (System.IO.FileStream strm = new System.IO.FileStream(canonicalPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        data = LoadFromStream(strm, canonicalPath, out err);
                        if (err.IsNotOk)
                        {
                            return null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    err = new CyErr(ex);
                    return null;
                }
            }
            else
            {
                // A missing file is an error here. Creating a new file is left to
                // CreateDefaultDataFileOnDisk.
                err = new CyErr(CyPrjMgmtResource.FileNotFound);
                return null;
            }

            return data;
        }

        public static CyDWRData LoadFromStream(System.IO.Stream stream, out CyErr err)
        {
            return LoadFromStream(stream, String.Empty, out err);
        }

        /// <summary>
        /// The stream must support seeking, because both branches reset Position to 0 after the
        /// first read attempt.
        /// </summary>
        public static CyDWRData LoadFromStream(System.IO.Stream stream, string canonicalPath, out CyErr err)
        {
            CyDWRData data = null;

            try
            {
                XmlDocument xmlDoc = GetXmlDoc(stream);

                // A null document means the stream did not parse as XML, so the archiver format is
                // tried instead.
                if (xmlDoc != null)
                {
                    err = ValidateXml(xmlDoc);
                    if (err.IsNotOk)
                    {
                        return null;
                    }
                    data = new CyDWRData();
                    stream.Position = 0;
                    data.ReadXml(stream);
                }
                else
                {
                    stream.Position = 0;
                    object obj = CyArchiver.CreateAndDeserialize(stream);
                    if (!(obj is CyDWRData))
                    {
                        err = new CyErr("Information in the stream is not of type CyDWRData.");
                        return null;
                    }
                    data = (CyDWRData)obj;
                }
            }
            catch (Exception ex)
            {
                err = new CyErr(ex);
                return null;
            }

            err = CyErr.Ok;
            data.m_canonicalPath = canonicalPath;
            DateTime timeStamp;
            // The timestamp is read only when a path was given. Stream-only loads keep MinValue.
            if (!String.IsNullOrEmpty(canonicalPath) && CyFile.GetLastWriteTimeUtc(canonicalPath, out timeStamp).IsOk)
            {
                data.m_timeStamp = timeStamp;
            }
            return data;
        }

        public CyErr Save(string canonicalPath, bool overwrite)
        {
            bool userCanceled;
            return Save(canonicalPath, overwrite, out userCanceled);
        }

        /// <summary>
        /// Fails before writing when the file exists and overwrite is false, or when the
        /// source-control checkout fails. Path and timestamp are updated only after a successful
        /// write.
        /// </summary>
        public CyErr Save(string canonicalPath, bool overwrite, out bool userCanceled)
        {
            userCanceled = false;
            CyErr err;
            bool fileExists = CyFile.Exists(canonicalPath, out err);
            if (err.IsNotOk)
            {
                return err;
            }
            if (!overwrite)
            {
                if (fileExists)
                {
                    return new CyErr(CyPrjMgmtResource.FileAlreadyExists);
                }
            }

            err = CySCCMgr.CheckoutIfNeeded(canonicalPath, out userCanceled);
            if (err.IsNotOk)
            {
                return err;
            }

            try
            {
                // FileMode.Create truncates an existing file before the new XML is written.
                using (System.IO.FileStream strm = new System.IO.FileStream(canonicalPath, FileMode.Create))
                {
                    err = this.Save(strm);
                }
            }
            catch (Exception ex)
            {
                return new CyErr(ex.Message);
            }

            if (err.IsNotOk)
            {
                return err;
            }
            m_canonicalPath = canonicalPath;
            err = CyFile.GetLastWriteTimeUtc(canonicalPath, out m_timeStamp);

            return CyErr.Ok;
        }


        /// <summary>
        /// Any exception from writing is returned as an error instead of being thrown.
        /// </summary>
        public CyErr Save(System.IO.Stream dst)
        {
            try
            {
                WriteXml(dst);
            }
            catch (Exception ex)
            {
                return new CyErr(ex);
            }
            return CyErr.Ok;
        }

        internal static XmlDocument GetXmlDoc(System.IO.Stream strm)
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver stops external resources referenced by the document from being
            // fetched while loading.
            doc.XmlResolver = null;
            try
            {
                doc.Load(strm);
            }
            catch
            {
                // Any parse failure is reported as null, which LoadFromStream takes to mean
                // non-XML input.
                return null;
            }
            return doc;
        }

        internal static CyErr ValidateXml(XmlDocument doc)
        {
            string xsdPath;
            try
            {
                // The schema file is read from the dtd folder of the install location. If it is
                // missing, Schemas.Add throws and the method returns an error.
                xsdPath = System.IO.Path.Combine(CyApp.Current.InstallLocation, "dtd", "cydwr.xsd");
                doc.Schemas.Add(XML_NAMESPACE, xsdPath);
                CyErr err = CyErr.Ok;
                // Each callback overwrites err, so only the last message is returned. The severity
                // is not checked, so warnings also turn the result into an error.
                doc.Validate((sender, e) =>
                {
                    err = new CyErr(e.Message);
                    return;
                });
                return err;

            }
            catch (Exception ex)
            {
                return new CyErr(ex);
            }
        }

        /// <summary>
        /// This API creates a new DWR file.  If there's a new DWR manager already provided by a specific
        /// IFF, then that will be saved.
        /// </summary>
        public static CyErr CreateDefaultDataFileOnDisk(string canonicalPath, bool overwrite)
        {
            CyErr err;
            // When a resource manager is available, each model first writes its data into the
            // manager and then the manager saves the file. Otherwise a new instance holding only
            // the version entry is saved.
            var mgr = CyPrjMgmtProjectPrivoNoExe.GetDWRMgr(canonicalPath, out err);

            if (err.IsOk)
            {
                foreach (ICyResourceModel model in mgr.AllModels)
                {
                    model.SaveAllDataInDWRMgr();
                }
                err = mgr.SaveModel(canonicalPath, overwrite);
            }
            else
            {
                CyDWRData data = new CyDWRData();
                err = data.Save(canonicalPath, overwrite);
            }
            return err;
        }

        /// <summary>
        /// The timestamp is refreshed only if the new path's write time can be read. Otherwise the
        /// previous value stays.
        /// </summary>
        public void UpdateCanonicalName(string newCanonicalPath)
        {
            m_canonicalPath = newCanonicalPath;
            DateTime timeStamp;
            if (CyFile.GetLastWriteTimeUtc(m_canonicalPath, out timeStamp).IsOk)
            {
                m_timeStamp = timeStamp;
            }
        }

        public string CanonicalPath
        {
            get
            {
                return m_canonicalPath;
            }
        }

        public DateTime TimeStamp
        {
            get { return m_timeStamp; }
        }

        #region ICyUndoObj --------------------------------------------------------

        /// <summary>
        /// Returns null, so inserting this object records no undo step.
        /// </summary>
        public override ICyUndoObj UndoInsert(ICyUndoHost host)
        {
            return null;
        }

        public override ICyUndoObj UndoRemove(ICyUndoHost host)
        {
            return null;
        }

        public override ICyUndoObj UndoModify(ICyUndoHost host)
        {
            // The cast throws if the host is not typed for CyDWRData.
            ICyUndoHost<CyDWRData> dwrHost = (ICyUndoHost<CyDWRData>)host;
            return dwrHost.UndoModify(this);
        }

        public override ICyUndoObj CopyForUndo()
        {
            // The copy keeps this object's undo id but has no host attached.
            return new CyDWRData(this) { UndoObjId = this.UndoObjId, UndoHost = null };
        }

        public override void RemoveFromHost(ICyUndoHost host)
        {
        }
        #endregion
    }
}
