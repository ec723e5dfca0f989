/*
 * Saves object graphs to a stream and loads them back, and copies graphs in memory with the same
 * machinery. A session runs BeginSession, then Serialize or Deserialize calls, then EndSession.
 * The first Serialize writes the six-byte header; the first Deserialize reads it and takes the
 * archive type from it. The V2 path writes each value with a one-byte type code, writes
 * descriptors at first use and writes repeated references as indexes. The version 1 path gathers
 * instance descriptions that EndSession writes as XML, gzip XML or binary. Per-class delegates
 * built by reflection do the field work, and queued fixups run after each graph.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Xml;

// The type mapper only maps the types of assemblies marked with this attribute.
[assembly: NorleNo.Common.Base.CyTypeMapperAssembly]

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The numeric value of each member is the archive-type byte of the header, and ReadHeader
    /// accepts only defined values, so members must keep their values, XML 0 through Clone 4.
    /// </summary>
    public enum CyArchiveType
    {
        XML,
        GZIP_XML,
        BINARY,
        BINARY_V2,
        /// <summary>
        /// The BINARY_V2 format for in-memory copies: the archiver reports IsCloning while the copy
        /// is written and read back.
        /// </summary>
        Clone,
    };

    ///<summary>
    /// The number to the right of the enum indicates the amount of info to
    /// display.
    /// </summary>
    public enum CyArchiveDbgLevel
    {
        None = 0,
        BasicStats = 1,
        AdvancedStats = 2,
        /// <summary>
        /// DetailedDebugEnabled tests DbgLevel &gt;= DbgTrace, so only this level turns on the
        /// per-field trace and the Dbg variants of the class delegates; the members must stay in
        /// ascending order of detail.
        /// </summary>
        DbgTrace = 3,
        COLLECT_OBJECT_STATS = BasicStats,
    };

    /// <summary>
    /// The V2 delegates are hooks for the custom clone and serialization paths of the archiver.
    /// </summary>
    public delegate object DnyamicCloneDelegateV2(CyArchiver ar, object dst, object src);
    public delegate object DnyamicDeSerDelegateV2(CyArchiver ar, object obj, CyInstanceDesc inst);
    /// <summary>
    /// Unlike the other hooks it gets the ICyCloneHelper view of the archiver, which
    /// EmitFastCloningCode passes as the only argument of a class's own clone method.
    /// </summary>
    public delegate object DnyamicFastCloneDelegateV2(ICyCloneHelper ar, object src);
    public delegate void DnyamicSerDelegateV2(CyArchiver ar, object obj);

    /// <summary>
    /// The serializer engine. An archive starts with a short header (magic, archive type, format
    /// version) followed by the objects of one session, one per Serialize call:
    /// - BINARY_V2 and Clone: each object graph is written at once, field by field, with class and
    ///   enum descriptors written the first time a type is met;
    /// - XML, GZIP_XML and BINARY (version 1): each graph becomes an instance description, and all
    ///   of them are written together by EndSession.
    /// Deserialize returns the objects in the same order, each with its fixups done.
    /// </summary>
    public class CyArchiver : ICyCloneHelper
    {
        /// <summary>
        /// Every V2 value starts with one of these codes as a single byte, followed by data whose
        /// layout the code decides.
        /// </summary>
        public enum SerV2Type : byte
        {
            tNull = 0,
            /// <summary>
            /// Codes 1 to 17 are the indexes of s_specialTypes, which lets GetV2ArchiverType cast
            /// the IndexOf result; for example tInt32 is 7 and s_specialTypes[7] is typeof(int), so
            /// both lists must change together.
            /// </summary>
            tBool, tByte, tSByte, tChar, tInt16, tUInt16, tInt32, tUInt32, tInt64, tUInt64,
            tSingle, tDouble, tDecimal, tString, tDateTime, tTimeSpan, tGuid,
            /// <summary>
            /// Codes 18 to 31 are unused; DeSerializeV2Object rejects them as an unexpected type
            /// code.
            /// </summary>
            tPlainObject = 32,
            tInstance,
            tEnumValue,
            tArrayObject,
            tObjectRef,
            /// <summary>
            /// These two codes mark descriptor records, not values; a reader meeting one stores the
            /// descriptor and goes on to the value that follows.
            /// </summary>
            tClassDesc,
            tEnumDesc,
        }

        public enum DeserEventType
        {
            FIXUP_SKIP,
            FIXUP_START,
            FIXUP_RESOLVE,
            FIXUP_END,
        }

        /// <summary>Indexed by SerV2Type: the .NET type of each special (fixed layout) code.</summary>
        static readonly Type[] s_specialTypes = {
            null, typeof(bool), typeof(byte), typeof(sbyte), typeof(char), typeof(short), typeof(ushort),
            typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double),
            typeof(decimal), typeof(string), typeof(DateTime), typeof(TimeSpan), typeof(Guid) };

        /// <summary>
        /// The header is these four bytes, then the archive-type byte, then FORMAT_VERSION: six
        /// bytes in all.
        /// </summary>
        static readonly byte[] s_magic = { (byte)'C', (byte)'y', (byte)'A', (byte)'r' };
        /// <summary>
        /// ReadHeader rejects any other version byte, for every archive type.
        /// </summary>
        const byte FORMAT_VERSION = 1;

        /// <summary>
        /// None until the first Serialize or Deserialize of a session; the switch to Write or Read
        /// is what writes or reads the header, and EndSession sets it back to None.
        /// </summary>
        enum Mode { None, Write, Read }

        readonly Stream m_stream;
        readonly CyArchiverSettings m_settings;
        /// <summary>
        /// Set from the settings, then replaced by the type in the header when an archive is read,
        /// so a reader need not know the type in advance.
        /// </summary>
        CyArchiveType m_type;
        Mode m_mode;
        /// <summary>
        /// True for Clone archives; set again from the header on read.
        /// </summary>
        bool m_isCloning;
        BinaryWriter m_writer;
        BinaryReader m_reader;
        /// <summary>
        /// Created on first use of the HashAlgorithm property.
        /// </summary>
        HashAlgorithm m_hash;

        // type descriptors
        readonly Dictionary<Type, CyClassDesc> m_classDescs = new Dictionary<Type, CyClassDesc>();
        /// <summary>
        /// Types whose descriptor record is already in the V2 stream of this session, so each is
        /// written only once.
        /// </summary>
        readonly Dictionary<Type, CyClassDesc> m_writtenClassDescs = new Dictionary<Type, CyClassDesc>();
        readonly Dictionary<Type, CyEnumDesc> m_writtenEnumDescs = new Dictionary<Type, CyEnumDesc>();
        /// <summary>
        /// Descriptors read from the archive, keyed by the ID stored in their record; tInstance
        /// values and enum values refer to them by that ID.
        /// </summary>
        readonly Dictionary<int, CyClassDesc> m_readClassDescs = new Dictionary<int, CyClassDesc>();
        readonly Dictionary<int, CyEnumDesc> m_readEnumDescs = new Dictionary<int, CyEnumDesc>();
        /// <summary>
        /// Class levels whose PrepareForCloningV2 has run; BeginSession does not clear it, so each
        /// level is prepared once per archiver.
        /// </summary>
        readonly HashSet<CyClassDesc> m_clonePrepared = new HashSet<CyClassDesc>();
        /// <summary>
        /// IDs start at 1 again after every BeginSession.
        /// </summary>
        int m_nextClassId = 1;
        int m_nextEnumId = 1;

        // object identity
        readonly Dictionary<object, int> m_writtenObjects = new Dictionary<object, int>(CyRefComparer.Instance);
        /// <summary>
        /// Objects in the order read. The writer gives each reference object the count of
        /// m_writtenObjects at the moment it is added, and reading appends in the same order, so a
        /// tObjectRef index finds the same object on both sides.
        /// </summary>
        readonly List<object> m_readObjects = new List<object>();
        /// <summary>
        /// Maps each source object to its copy by reference identity; it keeps shared references
        /// shared and cycles finite while cloning, and BeginSession does not clear it.
        /// </summary>
        readonly Dictionary<object, object> m_cloneMap = new Dictionary<object, object>(CyRefComparer.Instance);

        // version 1 sessions
        PVTArrayList m_sessions;
        /// <summary>
        /// m_sessions holds the version 1 instance descriptions, one per Serialize call, or the
        /// whole archive read by the first Deserialize; this is the index of the next one
        /// Deserialize returns.
        /// </summary>
        int m_nextSession;

        /// <summary>
        /// One queue serves both reading and cloning; Deserialize and DeepClone run it, and it
        /// empties itself when run.
        /// </summary>
        readonly CyDeserFixupMgr m_fixupMgr = new CyDeserFixupMgr();

        /// <summary>
        /// Prefix of trace lines; IncreaseDbgIndent and DecreaseDbgIndent change it two spaces at a
        /// time.
        /// </summary>
        internal string m_dbgIndent = string.Empty;
        internal CyArchiverStats m_miscStats = new CyArchiverStats();

        public CyArchiver(Stream stream)
            : this(stream, CyArchiveType.BINARY_V2)
        {
        }

        public CyArchiver(Stream stream, CyArchiveType type)
            : this(stream, new CyArchiverSettings(type))
        {
        }

        /// <summary>
        /// Clone archives report IsCloning from construction on; when an archive is read, the type
        /// and IsCloning are replaced from its header.
        /// </summary>
        public CyArchiver(Stream stream, CyArchiverSettings settings)
        {
            m_stream = stream;
            m_settings = settings;
            m_type = settings.ArchiveType;
            m_isCloning = m_type == CyArchiveType.Clone;
        }

        #region Properties

        public Stream Stream
        {
            get { return m_stream; }
        }

        public CyArchiverSettings Settings
        {
            get { return m_settings; }
        }

        public CyArchiveType ArchiveType
        {
            get { return m_type; }
        }

        /// <summary>True while a Clone archive or a DeepClone is being written or read.</summary>
        public bool IsCloning
        {
            get { return m_isCloning; }
        }

        public bool DetailedDebugEnabled
        {
            // Needs both a debug stream and DbgTrace or higher; it picks between the plain and the
            // Dbg delegates of every class level.
            get { return m_settings.DbgStream != null && m_settings.DbgLevel >= CyArchiveDbgLevel.DbgTrace; }
        }

        public TextWriter DbgStream
        {
            get { return m_settings.DbgStream; }
        }

        public void IncreaseDbgIndent()
        {
            m_dbgIndent += "  ";
        }

        public void DecreaseDbgIndent()
        {
            // A decrease without a matching increase leaves the indent as it is instead of
            // throwing on Substring.
            if (m_dbgIndent.Length >= 2)
                m_dbgIndent = m_dbgIndent.Substring(2);
        }

        internal HashAlgorithm HashAlgorithm
        {
            get { return m_hash ?? (m_hash = MD5.Create()); }
        }

        bool IsV2
        {
            // Clone archives use the BINARY_V2 code paths throughout.
            get { return m_type == CyArchiveType.BINARY_V2 || m_type == CyArchiveType.Clone; }
        }

        #endregion

        #region Static entry points

        public static void CreateAndSerialize(Stream stream, object obj)
        {
            CreateAndSerialize(stream, obj, CyArchiveType.BINARY_V2);
        }

        /// <summary>
        /// EndSession is required even for one object, because version 1 archives are written only
        /// there.
        /// </summary>
        public static void CreateAndSerialize(Stream stream, object obj, CyArchiveType type)
        {
            CyArchiver ar = new CyArchiver(stream, type);
            ar.BeginSession();
            ar.Serialize(obj);
            ar.EndSession();
        }

        /// <summary>Reads the first object of an archive; the archive type comes from its header.</summary>
        public static object CreateAndDeserialize(Stream stream)
        {
            // The constructor's BINARY_V2 is only a default: ReadHeader replaces it with the type
            // stored in the archive. Only the first object is read.
            CyArchiver ar = new CyArchiver(stream);
            ar.BeginSession();
            object obj = ar.Deserialize();
            ar.EndSession();
            return obj;
        }

        /// <summary>
        /// Copies the object graph in memory: shared references stay shared, custom cloners
        /// (CyClonerV2) are used where a class has one, and the V2 hooks and fixups run as they do
        /// for a save and load.
        /// </summary>
        public static object DeepClone(object src)
        {
            // Stream.Null suffices because CloneObject writes nothing; no session is begun, so the
            // fresh archiver's maps are empty.
            CyArchiver ar = new CyArchiver(Stream.Null, CyArchiveType.Clone);
            object clone = ar.CloneObject(src);
            // Fixups run once the whole copy exists, so each one sees its members already copied.
            ar.m_fixupMgr.Run(ar);
            return clone;
        }

        #endregion

        #region Sessions

        /// <summary>
        /// Clears the per-session state but keeps m_type, m_cloneMap, m_clonePrepared and the fixup
        /// queue.
        /// </summary>
        public void BeginSession()
        {
            m_mode = Mode.None;
            m_writer = null;
            m_reader = null;
            m_sessions = null;
            m_nextSession = 0;
            m_classDescs.Clear();
            m_writtenClassDescs.Clear();
            m_writtenEnumDescs.Clear();
            m_readClassDescs.Clear();
            m_readEnumDescs.Clear();
            m_writtenObjects.Clear();
            m_readObjects.Clear();
            m_nextClassId = 1;
            m_nextEnumId = 1;
        }

        /// <summary>
        /// Completes the archive: version 1 archives are written here, V2 ones are flushed.
        /// </summary>
        public void EndSession()
        {
            // Nothing is written unless Serialize was called since the last BeginSession or
            // EndSession.
            if (m_mode == Mode.Write) {
                if (IsV2) {
                    m_writer.Flush();
                }
                else {
                    // Until now, version 1 data exists only as instance descriptions.
                    WriteSessionsV1();
                }
            }
            m_mode = Mode.None;
        }

        /// <summary>Adds one object graph (or a single value) to the archive.</summary>
        public void Serialize(object obj)
        {
            // The first Serialize of a session writes the header: a BINARY_V2 archive, for
            // example, starts with the four magic bytes, then 3, then 1.
            if (m_mode != Mode.Write) {
                m_mode = Mode.Write;
                // leaveOpen true keeps the caller's stream open when the writer is dropped; UTF-8
                // encodes the strings written through it.
                m_writer = new BinaryWriter(m_stream, System.Text.Encoding.UTF8, true);
                m_writer.Write(s_magic);
                m_writer.Write((byte)m_type);
                m_writer.Write(FORMAT_VERSION);
                // WriteSessionsV1 writes to m_stream itself, so the header is flushed first to
                // keep it ahead of the data.
                if (false == IsV2) {
                    m_writer.Flush();
                    m_sessions = new PVTArrayList(this);
                }
            }

            if (IsV2) {
                SerializeV2Object(obj);
            }
            else {
                // This path calls GetType on the object, so it needs a non-null root, unlike V2,
                // which writes tNull.
                Type t = obj.GetType();
                CyClassDesc.CheckValidAttr(t);
                m_sessions.Add(pvt_GetClassDesc(t).pvt_GetInstDesc(obj, this));
            }
        }

        /// <summary>Reads the next object of the archive, with its fixups done.</summary>
        public object Deserialize()
        {
            if (m_mode != Mode.Read) {
                m_mode = Mode.Read;
                m_reader = new BinaryReader(m_stream, System.Text.Encoding.UTF8, true);
                // Also sets m_type and m_isCloning from the header, which chooses the V2 or
                // version 1 branch below.
                ReadHeader();
            }

            object obj;
            if (IsV2) {
                obj = DeSerializeV2Object();
            }
            else {
                if (m_sessions == null) {
                    // The whole version 1 archive is read on the first call; later calls only step
                    // through the list.
                    ReadSessionsV1();
                }
                if (m_nextSession >= m_sessions.Count) {
                    throw new CySerializationException("The archive holds no more objects.");
                }
                CyInstanceDesc id = (CyInstanceDesc)m_sessions[m_nextSession++];
                // Turns the stored description into an object; the Run below then carries out any
                // fixups queued meanwhile.
                obj = id.pvt_GetFixupInstance(this);
            }
            // Fixups run after each object, so the returned object has its fixups done and the
            // queue is empty for the next call.
            m_fixupMgr.Run(this);
            return obj;
        }

        void ReadHeader()
        {
            // A stream shorter than six bytes yields a shorter array, which the length test inside
            // the loop rejects on its first pass.
            byte[] head = m_reader.ReadBytes(s_magic.Length + 2);
            for (int i = 0; i < s_magic.Length; i++) {
                if (head.Length != s_magic.Length + 2 || head[i] != s_magic[i]) {
                    throw new CySerializationException("The data is not an archive.");
                }
            }
            // The version byte, at index 5, is checked before the type byte at index 4.
            if (head[s_magic.Length + 1] != FORMAT_VERSION) {
                throw new CySerializationException(string.Format("Unknown archive format version {0}.", head[s_magic.Length + 1]));
            }
            m_type = (CyArchiveType)head[s_magic.Length];
            // Any byte outside 0 to 4 fails here, since Enum.IsDefined checks the declared
            // members.
            if (false == Enum.IsDefined(typeof(CyArchiveType), m_type)) {
                throw new CySerializationException(string.Format("Unknown archive type {0}.", (int)m_type));
            }
            m_isCloning = m_type == CyArchiveType.Clone;
        }

        void WriteSessionsV1()
        {
            if (m_type == CyArchiveType.BINARY) {
                // BINARY writes its own binary form straight to the stream after the header.
                m_sessions.WriteBin(m_stream);
                m_stream.Flush();
                return;
            }
            XmlWriterSettings xs = new XmlWriterSettings { CloseOutput = false, Indent = true };
            // GZipStream is opened with leaveOpen true, so disposing it later ends the compressed
            // data without closing m_stream.
            Stream target = m_type == CyArchiveType.GZIP_XML ? new GZipStream(m_stream, CompressionMode.Compress, true) : m_stream;
            using (XmlWriter writer = XmlWriter.Create(target, xs)) {
                m_sessions.WriteXml(writer);
            }
            // The XmlWriter is disposed first, so its output reaches the gzip stream before that
            // stream is disposed and writes its end.
            if (target != m_stream) {
                target.Dispose();
            }
            m_stream.Flush();
        }

        void ReadSessionsV1()
        {
            m_sessions = new PVTArrayList(this);
            if (m_type == CyArchiveType.BINARY) {
                m_sessions.ReadBin(m_stream);
                return;
            }
            XmlReaderSettings xs = new XmlReaderSettings { CloseInput = false, IgnoreWhitespace = true, IgnoreComments = true };
            // The same stream choice as WriteSessionsV1, so a GZIP_XML archive is decompressed
            // from after the uncompressed header.
            Stream source = m_type == CyArchiveType.GZIP_XML ? new GZipStream(m_stream, CompressionMode.Decompress, true) : m_stream;
            using (XmlReader reader = XmlReader.Create(source, xs)) {
                m_sessions.ReadXml(reader);
            }
            if (source != m_stream) {
                source.Dispose();
            }
        }

        #endregion

        #region Type descriptors

        /// <summary>
        /// The descriptor of a live type, with its base classes' descriptors chained (a capped
        /// class leaves its base out).
        /// </summary>
        internal CyClassDesc pvt_GetClassDesc(Type t)
        {
            // Base descriptors are made by the recursion before the derived one takes its ID: for
            // a class B : A with nothing cached, object gets 1, A gets 2 and B gets 3. A type
            // without the attribute gets version 1.
            CyClassDesc cd;
            if (false == m_classDescs.TryGetValue(t, out cd)) {
                CySerializable attr = CySerializable.HasAttribute(t);
                CyClassDesc baseDesc = null;
                // A capped class ends the chain here, so its base classes' fields are neither
                // written nor read with it.
                if (t.BaseType != null && (attr == null || false == attr.IsCapped)) {
                    baseDesc = pvt_GetClassDesc(t.BaseType);
                }
                cd = new CyClassDesc(t, attr != null ? attr.Version : 1, baseDesc, m_nextClassId++);
                m_classDescs[t] = cd;
            }
            return cd;
        }

        /// <summary>The descriptor of t if it was already written to this archive, else null.</summary>
        internal CyClassDesc TryGetClassDesc(Type t)
        {
            // Looks only at descriptors written in this session, not at every descriptor made, so
            // null means the record still has to be written.
            CyClassDesc cd;
            m_writtenClassDescs.TryGetValue(t, out cd);
            return cd;
        }

        internal CyEnumDesc TryGetEnumDesc(Type t)
        {
            CyEnumDesc ed;
            m_writtenEnumDescs.TryGetValue(t, out ed);
            return ed;
        }

        /// <summary>A class descriptor read earlier from this archive.</summary>
        internal CyClassDesc GetClassDesc(int id)
        {
            CyClassDesc cd;
            if (false == m_readClassDescs.TryGetValue(id, out cd)) {
                // Reached when an instance refers to an ID whose tClassDesc record has not
                // appeared earlier in the stream.
                throw new CySerializationException(string.Format("Class descriptor {0} is missing from the archive.", id));
            }
            return cd;
        }

        internal CyEnumDesc GetEnumDesc(int id)
        {
            CyEnumDesc ed;
            if (false == m_readEnumDescs.TryGetValue(id, out ed)) {
                throw new CySerializationException(string.Format("Enum descriptor {0} is missing from the archive.", id));
            }
            return ed;
        }

        /// <summary>Writes the descriptor (base classes first) unless it is in the archive already.</summary>
        CyClassDesc WriteClassDescV2(Type t)
        {
            // The base chain is written first, each descriptor once per session, so a derived
            // record follows its bases in the stream.
            CyClassDesc cd = TryGetClassDesc(t);
            if (cd == null) {
                cd = pvt_GetClassDesc(t);
                if (cd.BaseDesc != null) {
                    WriteClassDescV2(cd.BaseDesc.ClassType);
                }
                cd.SerializeV2(this);
                m_writtenClassDescs[t] = cd;
            }
            return cd;
        }

        CyEnumDesc WriteEnumDescV2(Type t)
        {
            CyEnumDesc ed = TryGetEnumDesc(t);
            if (ed == null) {
                // Enum descriptors are made fresh in each session and numbered from m_nextEnumId
                // in the order they are first written.
                ed = new CyEnumDesc(t, m_nextEnumId++);
                ed.SerializeV2(this);
                m_writtenEnumDescs[t] = ed;
            }
            return ed;
        }

        /// <summary>The class levels of a descriptor, base class first.</summary>
        static List<CyClassDesc> Levels(CyClassDesc cd)
        {
            // Inserting at the front reverses the chain: for an uncapped B : A the list is object,
            // A, B, the order in which fields are written and read.
            List<CyClassDesc> levels = new List<CyClassDesc>();
            for (; cd != null; cd = cd.BaseDesc) {
                levels.Insert(0, cd);
            }
            return levels;
        }

        internal CyDeserFixupMgr GetDeserFixupMgr()
        {
            return m_fixupMgr;
        }

        internal void pct_DeserDebug(CyInstanceDesc inst, DeserEventType evt, object info)
        {
            // Trace lines are written only when DetailedDebugEnabled.
            if (DetailedDebugEnabled) {
                DbgStream.WriteLine("{0}{1} {2} {3}", m_dbgIndent, evt, inst, info);
            }
        }

        #endregion

        #region V2 format: type codes and raw items

        public static SerV2Type GetV2ArchiverType(Type t)
        {
            // Index 0 is the null entry, so only a match above 0 is a special type; the remaining
            // checks run in order, so an enum never becomes tInstance.
            int idx = Array.IndexOf(s_specialTypes, t);
            if (idx > 0) return (SerV2Type)idx;
            if (t.IsEnum) return SerV2Type.tEnumValue;
            if (t.IsArray) return SerV2Type.tArrayObject;
            // Declared types that say nothing about layout map to tPlainObject; an interface
            // carrying a GuidAttribute is treated as an instance type instead.
            if (t == typeof(object) || (t.IsInterface && !t.IsDefined(typeof(System.Runtime.InteropServices.GuidAttribute), false)) || t == typeof(ValueType) || t == typeof(Array) || t == typeof(Enum)) {
                return SerV2Type.tPlainObject;
            }
            return SerV2Type.tInstance;
        }

        public static bool IsSerV2Special(SerV2Type t)
        {
            // True only for codes 1 to 17, the fixed-layout values.
            return t > SerV2Type.tNull && (int)t < s_specialTypes.Length;
        }

        public static Type TryGetSpecialType(SerV2Type t)
        {
            return IsSerV2Special(t) ? s_specialTypes[(int)t] : null;
        }

        internal void SerializeV2Header(SerV2Type t)
        {
            m_writer.Write((byte)t);
        }

        internal SerV2Type DeSerializeV2Header()
        {
            return (SerV2Type)DeSerializeItemV2Byte(this);
        }

        internal static void SerializeItemV2Byte(CyArchiver ar, byte b)
        {
            ar.m_writer.Write(b);
        }

        internal static void SerializeItemV2Int32(CyArchiver ar, int i)
        {
            ar.m_writer.Write(i);
        }

        internal static byte DeSerializeItemV2Byte(CyArchiver ar)
        {
            // End of stream (-1) becomes an archive error rather than a byte of 255.
            int b = ar.m_stream.ReadByte();
            if (b < 0) {
                throw new CySerializationException("Unexpected end of the archive.");
            }
            return (byte)b;
        }

        internal static int DeSerializeItemV2Int32(CyArchiver ar)
        {
            try {
                return ar.m_reader.ReadInt32();
            }
            catch (EndOfStreamException e) {
                throw new CySerializationException("Unexpected end of the archive.", e);
            }
        }

        void WriteSpecial(SerV2Type t, object o)
        {
            BinaryWriter w = m_writer;
            switch (t) {
                case SerV2Type.tBool: w.Write((bool)o); break;
                case SerV2Type.tByte: w.Write((byte)o); break;
                case SerV2Type.tSByte: w.Write((sbyte)o); break;
                // A char is written as its 16-bit code instead of through the writer's UTF-8
                // encoding, so every char value, lone surrogates included, keeps a fixed two-byte
                // size; ReadSpecial reads it back as UInt16.
                case SerV2Type.tChar: w.Write((ushort)(char)o); break;
                case SerV2Type.tInt16: w.Write((short)o); break;
                case SerV2Type.tUInt16: w.Write((ushort)o); break;
                case SerV2Type.tInt32: w.Write((int)o); break;
                case SerV2Type.tUInt32: w.Write((uint)o); break;
                case SerV2Type.tInt64: w.Write((long)o); break;
                case SerV2Type.tUInt64: w.Write((ulong)o); break;
                case SerV2Type.tSingle: w.Write((float)o); break;
                case SerV2Type.tDouble: w.Write((double)o); break;
                case SerV2Type.tDecimal: w.Write((decimal)o); break;
                // A length-prefixed UTF-8 string; null strings never get here, since
                // SerializeV2Object writes tNull for them.
                case SerV2Type.tString: w.Write((string)o); break;
                // ToBinary keeps the DateTime's Kind together with its ticks, and FromBinary
                // restores both.
                case SerV2Type.tDateTime: w.Write(((DateTime)o).ToBinary()); break;
                case SerV2Type.tTimeSpan: w.Write(((TimeSpan)o).Ticks); break;
                // Sixteen bytes, which ReadSpecial reads back with ReadBytes(16).
                case SerV2Type.tGuid: w.Write(((Guid)o).ToByteArray()); break;
            }
        }

        object ReadSpecial(SerV2Type t)
        {
            BinaryReader r = m_reader;
            try {
                switch (t) {
                    case SerV2Type.tBool: return r.ReadBoolean();
                    case SerV2Type.tByte: return r.ReadByte();
                    case SerV2Type.tSByte: return r.ReadSByte();
                    case SerV2Type.tChar: return (char)r.ReadUInt16();
                    case SerV2Type.tInt16: return r.ReadInt16();
                    case SerV2Type.tUInt16: return r.ReadUInt16();
                    case SerV2Type.tInt32: return r.ReadInt32();
                    case SerV2Type.tUInt32: return r.ReadUInt32();
                    case SerV2Type.tInt64: return r.ReadInt64();
                    case SerV2Type.tUInt64: return r.ReadUInt64();
                    case SerV2Type.tSingle: return r.ReadSingle();
                    case SerV2Type.tDouble: return r.ReadDouble();
                    case SerV2Type.tDecimal: return r.ReadDecimal();
                    case SerV2Type.tString: return r.ReadString();
                    case SerV2Type.tDateTime: return DateTime.FromBinary(r.ReadInt64());
                    case SerV2Type.tTimeSpan: return new TimeSpan(r.ReadInt64());
                    // Only tGuid reaches this branch, as the single caller passes special codes
                    // only.
                    default: return new Guid(r.ReadBytes(16));
                }
            }
            catch (EndOfStreamException e) {
                // BinaryReader signals a short stream with EndOfStreamException; it becomes the
                // archive's own error type.
                throw new CySerializationException("Unexpected end of the archive.", e);
            }
        }

        #endregion

        #region V2 format: values

        /// <summary>
        /// Writes one value with its type code: a special value, an enum value, a reference to an
        /// object written before, an array or an object with all its fields.
        /// </summary>
        public void SerializeV2Object(object o)
        {
            // A null is the single byte 0.
            if (o == null) {
                SerializeV2Header(SerV2Type.tNull);
                return;
            }
            Type t = o.GetType();
            SerV2Type st = GetV2ArchiverType(t);
            // A fixed-layout value is the code followed by the raw value: an int 5 becomes the
            // byte 7 and then 05 00 00 00, as BinaryWriter is little-endian.
            if (IsSerV2Special(st)) {
                SerializeV2Header(st);
                WriteSpecial(st, o);
                return;
            }
            if (st == SerV2Type.tEnumValue) {
                // The descriptor record goes before the tEnumValue code, so the reader meets and
                // stores it before it needs the ID.
                CyEnumDesc ed = WriteEnumDescV2(t);
                SerializeV2Header(st);
                SerializeItemV2Int32(this, ed.ID);
                // The value follows as a nested value: either what the handler returns, which the
                // reader casts to string, or the underlying integer. An int-based member with
                // value 2 is written as tInt32 and then 2.
                if (ed.Handler != null) {
                    SerializeV2Object(ed.Handler.Serialize(o));
                }
                else {
                    SerializeV2Object(Convert.ChangeType(o, Enum.GetUnderlyingType(t)));
                }
                return;
            }

            int id;
            // A reference object met again is written as its index only, which also ends cycles;
            // boxed value types are never tracked, so each occurrence is written in full.
            if (false == t.IsValueType && m_writtenObjects.TryGetValue(o, out id)) {
                SerializeV2Header(SerV2Type.tObjectRef);
                SerializeItemV2Int32(this, id);
                return;
            }

            // A bare object has no fields, so only the code is written, but it still takes an
            // index so that later references to it resolve.
            if (t == typeof(object)) {
                SerializeV2Header(SerV2Type.tPlainObject);
                m_writtenObjects[o] = m_writtenObjects.Count;
                return;
            }

            if (st == SerV2Type.tArrayObject) {
                Array arr = (Array)o;
                SerializeV2Header(st);
                // The array's type comes first, then its rank and each dimension length, so the
                // reader can allocate the array before reading elements.
                CyClassDesc.SerializeTypeInfoV2(this, t, false);
                int[] dims = new int[arr.Rank];
                m_writer.Write(arr.Rank);
                for (int i = 0; i < arr.Rank; i++) {
                    dims[i] = arr.GetLength(i);
                    m_writer.Write(dims[i]);
                }
                // Registered before its elements, so an element referring back to the array
                // becomes a tObjectRef.
                m_writtenObjects[o] = m_writtenObjects.Count;
                byte[] bytes = o as byte[];
                if (bytes != null) {
                    // Byte arrays are written raw, with no length of their own; the dimension
                    // written above gives the count.
                    m_writer.Write(bytes);
                }
                else if (arr.Length > 0) {
                    // Other arrays write every element as a nested value in the order
                    // CyTupleEnumerator gives, which ReadArrayV2 uses as well; an empty array
                    // writes no elements.
                    CyTupleEnumerator tuples = new CyTupleEnumerator(dims);
                    while (tuples.MoveNext()) {
                        SerializeV2Object(arr.GetValue((int[])tuples.Current));
                    }
                }
                return;
            }

            CyClassDesc.CheckValidAttr(t);
            CyClassDesc.CheckValidLayout(t);
            // Writes the class descriptor and its bases if this session has not written them yet.
            CyClassDesc cd = WriteClassDescV2(t);
            SerializeV2Header(SerV2Type.tInstance);
            SerializeItemV2Int32(this, cd.ID);
            // Registered before any field is written, so fields that lead back to this object are
            // written as references.
            if (false == t.IsValueType) {
                m_writtenObjects[o] = m_writtenObjects.Count;
            }

            List<CyClassDesc> levels = Levels(cd);
            // All Before hooks of all levels run before any field is written, and all After hooks
            // run after the last field, each phase base class first.
            foreach (CyClassDesc level in levels) {
                if (level.OnBeforeSerializationV2 != null) level.OnBeforeSerializationV2(o, this);
            }
            foreach (CyClassDesc level in levels) {
                // Each level writes only the fields it declares; DetailedDebugEnabled picks the
                // variant that also traces each field.
                DnyamicSerDelegateV2 ser = DetailedDebugEnabled ? level.DynamicSerDbgV2 : level.DynamicSerV2;
                if (ser != null) ser(this, o);
            }
            foreach (CyClassDesc level in levels) {
                if (level.OnAfterSerializationV2 != null) level.OnAfterSerializationV2(o, this);
            }
        }

        /// <summary>
        /// Reads one value written by SerializeV2Object; descriptor records met on the way are
        /// read and kept for the values that follow.
        /// </summary>
        public object DeSerializeV2Object()
        {
            // The loop lets descriptor records sit in front of any value: each one is stored, and
            // reading goes on until a value code comes.
            while (true) {
                SerV2Type st = DeSerializeV2Header();
                switch (st) {
                    case SerV2Type.tClassDesc: {
                        CyClassDesc cd = new CyClassDesc().DeSerializeV2(this);
                        m_readClassDescs[cd.ID] = cd;
                        continue;
                    }
                    case SerV2Type.tEnumDesc: {
                        CyEnumDesc ed = new CyEnumDesc().DeSerializeV2(this);
                        m_readEnumDescs[ed.ID] = ed;
                        continue;
                    }
                    case SerV2Type.tNull:
                        return null;
                    case SerV2Type.tEnumValue: {
                        // The enum's ID comes first, then its nested value; with no handler,
                        // Enum.ToObject turns the integer back into the enum type.
                        CyEnumDesc ed = GetEnumDesc(DeSerializeItemV2Int32(this));
                        object v = DeSerializeV2Object();
                        if (ed.Handler != null) {
                            return ed.Handler.DeSerialize((string)v, ed.EnumVersion);
                        }
                        return Enum.ToObject(ed.EnumType, v);
                    }
                    case SerV2Type.tObjectRef: {
                        int id = DeSerializeItemV2Int32(this);
                        // An index outside the objects read so far is rejected, since references
                        // can only point back.
                        if (id < 0 || id >= m_readObjects.Count) {
                            throw new CySerializationException(string.Format("Reference to unknown object {0} in the archive.", id));
                        }
                        return m_readObjects[id];
                    }
                    // A fresh object stands for a bare object written earlier and takes the next
                    // index, as the writer gave it.
                    case SerV2Type.tPlainObject: {
                        object o = new object();
                        m_readObjects.Add(o);
                        return o;
                    }
                    case SerV2Type.tArrayObject:
                        return ReadArrayV2();
                    case SerV2Type.tInstance:
                        return ReadInstanceV2();
                    default:
                        if (IsSerV2Special(st)) {
                            return ReadSpecial(st);
                        }
                        throw new CySerializationException(string.Format("Unexpected type code {0} in the archive.", (int)st));
                }
            }
        }

        object ReadArrayV2()
        {
            Type t = CyClassDesc.DeSerializeTypeInfoV2(this);
            int rank = DeSerializeItemV2Int32(this);
            int[] dims = new int[rank];
            for (int i = 0; i < rank; i++) {
                dims[i] = DeSerializeItemV2Int32(this);
                // Negative lengths are rejected before Array.CreateInstance.
                if (dims[i] < 0) {
                    throw new CySerializationException("Invalid array length in the archive.");
                }
            }
            Array arr = Array.CreateInstance(t.GetElementType(), dims);
            // Added before the elements, to keep the indexes in step with the writer.
            m_readObjects.Add(arr);
            byte[] bytes = arr as byte[];
            if (bytes != null) {
                // The byte array is filled by a single Read of the full length; getting fewer
                // bytes is an error.
                if (m_stream.Read(bytes, 0, bytes.Length) != bytes.Length) {
                    throw new CySerializationException("Unexpected end of the archive.");
                }
            }
            else if (arr.Length > 0) {
                CyTupleEnumerator tuples = new CyTupleEnumerator(dims);
                while (tuples.MoveNext()) {
                    arr.SetValue(DeSerializeV2Object(), (int[])tuples.Current);
                }
            }
            return arr;
        }

        object ReadInstanceV2()
        {
            CyClassDesc cd = GetClassDesc(DeSerializeItemV2Int32(this));
            bool isValueType = cd.ClassType.IsValueType;
            // Created through the class's constructor delegate before any field is read, and
            // registered if it is a reference object, so the index order matches
            // SerializeV2Object.
            object obj = cd.DeserCtorDel(this);
            if (false == isValueType) {
                m_readObjects.Add(obj);
            }

            List<CyClassDesc> levels = Levels(cd);
            // Values are read level by level, base first, as many per level as its descriptor from
            // the archive lists, so they follow the stored layout, not necessarily the current
            // class.
            ArrayList values = new ArrayList(cd.ValueCount);
            foreach (CyClassDesc level in levels) {
                for (int i = 0; i < level.pvt_Map.Count; i++) {
                    values.Add(DeSerializeV2Object());
                }
            }
            // The delegates of each level then copy their share of the stored values into the
            // object; for a struct, obj is a box and the fields are set in it.
            CyInstanceDesc inst = new CyInstanceDesc(cd, values, true, this);
            inst.m_instance = obj;
            foreach (CyClassDesc level in levels) {
                DnyamicDeSerDelegateV2 deser = DetailedDebugEnabled ? level.DynamicDeSerDbgV2 : level.DynamicDeSerV2;
                if (deser != null) deser(this, obj, inst);
            }
            // The fixups of reference objects wait for the end of the graph; a struct's fixups run
            // now, before its box is stored in its owner.
            QueueFixupsV2(levels, obj, inst, isValueType);
            return obj;
        }

        /// <summary>
        /// Fixups of objects wait until the whole graph is read; a struct's fixups run at once,
        /// before the struct is copied into its owner.
        /// </summary>
        void QueueFixupsV2(List<CyClassDesc> levels, object obj, CyInstanceDesc inst, bool runNow)
        {
            // Levels are base first, so their fixups are queued or run in that order.
            foreach (CyClassDesc level in levels) {
                OnDeSerDelegateV2 fixup = level.OnDeserializationFixupHandlerV2;
                if (fixup != null) {
                    if (runNow) fixup(obj, inst, level);
                    else m_fixupMgr.Add(fixup, obj, inst, level);
                }
            }
        }

        #endregion

        #region Cloning

        /// <summary>
        /// Lets a custom cloner record its copy early, so references met while it runs reuse that
        /// copy; the fast-cloner path keeps such an entry rather than overwriting it.
        /// </summary>
        public void AddToMap(object src, object clonedObj)
        {
            m_cloneMap[src] = clonedObj;
        }

        /// <summary>
        /// The ICyCloneHelper entry point: it copies one member through the same map, so sharing
        /// survives custom cloners.
        /// </summary>
        public object GetClonedItem(object item)
        {
            return CloneObject(item);
        }

        object CloneObject(object src)
        {
            if (src == null) return null;
            Type t = src.GetType();
            SerV2Type st = GetV2ArchiverType(t);
            // Special values and enums are returned as they are; strings count as special, so the
            // source and the copy share them.
            if (IsSerV2Special(st) || st == SerV2Type.tEnumValue) return src;

            object clone;
            // A reference object copied before is returned from the map, which keeps shared
            // references shared and ends cycles.
            if (false == t.IsValueType && m_cloneMap.TryGetValue(src, out clone)) return clone;

            if (t == typeof(object)) {
                return m_cloneMap[src] = new object();
            }

            if (st == SerV2Type.tArrayObject) {
                Array arr = (Array)src;
                int[] dims = new int[arr.Rank];
                for (int i = 0; i < dims.Length; i++) dims[i] = arr.GetLength(i);
                Array copy = Array.CreateInstance(t.GetElementType(), dims);
                // The copy is mapped before its elements are cloned, so an element referring to
                // the array gets the copy.
                m_cloneMap[src] = copy;
                if (arr.Length > 0) {
                    CyTupleEnumerator tuples = new CyTupleEnumerator(dims);
                    while (tuples.MoveNext()) {
                        int[] at = (int[])tuples.Current;
                        copy.SetValue(CloneObject(arr.GetValue(at)), at);
                    }
                }
                return copy;
            }

            CyClassDesc.CheckValidAttr(t);
            CyClassDesc.CheckValidLayout(t);
            CyClassDesc cd = pvt_GetClassDesc(t);
            List<CyClassDesc> levels = Levels(cd);
            foreach (CyClassDesc level in levels) {
                // PrepareForCloningV2 runs once per level for the life of the archiver.
                if (m_clonePrepared.Add(level)) level.PrepareForCloningV2();
            }

            // A class with a fast cloner copies itself. Its result is mapped unless the cloner
            // mapped an entry already, and any FastClonerFixups are queued on the fixup manager.
            if (cd.FastClonerV2 != null) {
                clone = cd.FastClonerV2(this, src);
                if (false == t.IsValueType && false == m_cloneMap.ContainsKey(src)) {
                    m_cloneMap[src] = clone;
                }
                CyClassDesc[] fixups = cd.FastClonerFixups;
                if (fixups != null) {
                    CyInstanceDesc fastInst = new CyInstanceDesc(cd, null, true, this);
                    fastInst.m_instance = clone;
                    foreach (CyClassDesc level in fixups) {
                        m_fixupMgr.Add(level.OnDeserializationFixupHandlerV2, clone, fastInst, level);
                    }
                }
                return clone;
            }

            // Otherwise the copy is created through the constructor delegate and mapped before its
            // fields are cloned, so fields that lead back to the source get the copy.
            clone = cd.DeserCtorDel(this);
            if (false == t.IsValueType) {
                m_cloneMap[src] = clone;
            }
            // The save hooks run on the source, as around a save, while the level cloners
            // deep-copy each level's fields into the copy.
            foreach (CyClassDesc level in levels) {
                if (level.OnBeforeSerializationV2 != null) level.OnBeforeSerializationV2(src, this);
            }
            foreach (CyClassDesc level in levels) {
                DnyamicCloneDelegateV2 cloner = DetailedDebugEnabled ? level.ClonerDbgV2 : level.ClonerV2;
                if (cloner != null) cloner(this, clone, src);
            }
            foreach (CyClassDesc level in levels) {
                if (level.OnAfterSerializationV2 != null) level.OnAfterSerializationV2(src, this);
            }
            CyInstanceDesc inst = new CyInstanceDesc(cd, null, true, this);
            inst.m_instance = clone;
            QueueFixupsV2(levels, clone, inst, t.IsValueType);
            return clone;
        }

        #endregion

        #region Code for the class descriptors

        static FieldInfo[] MapFields(Type t)
        {
            // Field order is the sorted key order of MakeNameMap, the same order the class
            // descriptor indexes values by, so writing and reading agree by index.
            SortedList<string, Type> map = CyClassDesc.MakeNameMap(t);
            FieldInfo[] fields = new FieldInfo[map.Count];
            for (int i = 0; i < fields.Length; i++) {
                fields[i] = t.GetField(map.Keys[i], CyClassDesc.BINDING_FLAGS);
            }
            return fields;
        }

        static object Call(MethodBase m, object target, object[] args)
        {
            try {
                // A constructor is invoked with the arguments alone; a method is invoked on the
                // target.
                return m is ConstructorInfo ? ((ConstructorInfo)m).Invoke(args) : m.Invoke(target, args);
            }
            catch (TargetInvocationException e) {
                // Rethrows the inner exception with its first stack trace instead of the
                // reflection wrapper; the throw after it is never reached and only gives the block
                // an exit the language accepts.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        void DbgField(FieldInfo fi, object value)
        {
            if (DetailedDebugEnabled) {
                DbgStream.WriteLine("{0}{1}.{2} = {3}", m_dbgIndent, fi.DeclaringType.Name, fi.Name, value);
            }
        }

        /// <summary>Writes the fields t declares, in the sorted order of its class descriptor.</summary>
        internal static DnyamicSerDelegateV2 EmitSerializationCode(Type t, bool dbg)
        {
            // The field list is built once, when the delegate is made; each call writes the
            // fields' values as nested values.
            FieldInfo[] fields = MapFields(t);
            return delegate(CyArchiver ar, object obj) {
                foreach (FieldInfo fi in fields) {
                    object value = fi.GetValue(obj);
                    if (dbg) ar.DbgField(fi, value);
                    ar.SerializeV2Object(value);
                }
            };
        }

        /// <summary>
        /// Assigns the stored values of one class level to the fields of the same name and type;
        /// fields the archive lacks keep what the constructor set, changed ones are left to the
        /// fixups.
        /// </summary>
        internal static DnyamicDeSerDelegateV2 EmitDeSerializationCode(CyClassDesc cd, bool dbg)
        {
            Type levelType = cd.ClassType;
            // Fields are looked up on the replacement type when the descriptor names one.
            Type target = cd.ReplacementType ?? cd.ClassType;
            List<KeyValuePair<int, FieldInfo>> fields = new List<KeyValuePair<int, FieldInfo>>();
            SortedList<string, Type> map = cd.pvt_Map;
            for (int i = 0; i < map.Count; i++) {
                FieldInfo fi = target.GetField(map.Keys[i], CyClassDesc.BINDING_FLAGS);
                Type stored = map.Values[i];
                // A stored field is used only when the live type has a field of that name with the
                // same type, or an interface-typed field where object was stored; any other stored
                // field is skipped.
                if (fi != null && (fi.FieldType == stored || (stored == typeof(object) && fi.FieldType.IsInterface))) {
                    fields.Add(new KeyValuePair<int, FieldInfo>(i, fi));
                }
            }
            // The ValueBase of the descriptor the delegate was built for; it is used when the
            // instance's chain has no level of this class.
            int defaultBase = cd.ValueBase;
            return delegate(CyArchiver ar, object obj, CyInstanceDesc inst) {
                int valueBase = defaultBase;
                // The instance may come from another descriptor chain, so this level's offset is
                // looked up in it: with valueBase 2, the field at map index 1 takes values[3].
                for (CyClassDesc level = inst.ClassDesc; level != null; level = level.BaseDesc) {
                    if (level.ClassType == levelType) {
                        valueBase = level.ValueBase;
                        break;
                    }
                }
                foreach (KeyValuePair<int, FieldInfo> kvp in fields) {
                    object value = inst.m_pvt_values[valueBase + kvp.Key];
                    FieldInfo fi = kvp.Value;
                    if (dbg) ar.DbgField(fi, value);
                    // A null goes only into reference-type fields, and a non-null value only into
                    // a field whose type accepts it; anything else leaves the field as the
                    // constructor set it.
                    if (value == null ? false == fi.FieldType.IsValueType : fi.FieldType.IsInstanceOfType(value)) {
                        fi.SetValue(obj, value);
                    }
                }
                return obj;
            };
        }

        /// <summary>Deep-copies the fields t declares from src into dst.</summary>
        internal static DnyamicCloneDelegateV2 EmitCloningCode(Type t, bool dbg)
        {
            FieldInfo[] fields = MapFields(t);
            return delegate(CyArchiver ar, object dst, object src) {
                foreach (FieldInfo fi in fields) {
                    // Each field value goes through CloneObject, so nested objects are copied and
                    // shared ones stay shared.
                    object value = ar.CloneObject(fi.GetValue(src));
                    if (dbg) ar.DbgField(fi, value);
                    fi.SetValue(dst, value);
                }
                return dst;
            };
        }

        internal static DnyamicFastCloneDelegateV2 EmitFastCloningCode(Type t, MethodInfo cloner)
        {
            return delegate(ICyCloneHelper helper, object src) {
                // The class's cloner is called on the source itself, with the helper as its only
                // argument.
                return Call(cloner, src, new object[] { helper });
            };
        }

        /// <summary>Calls the deserialization constructor (taking the archiver) or the parameterless one.</summary>
        internal static InstanceCreator EmitCtorCall(Type t, ConstructorInfo ctor)
        {
            // A one-parameter constructor is given the archiver; any other is called with no
            // arguments.
            bool takesArchiver = ctor != null && ctor.GetParameters().Length == 1;
            return delegate(CyArchiver ar) {
                // A class with no usable constructor fails only when an instance is actually
                // created, not when the delegate is made.
                if (ctor == null) {
                    throw new CySerializationException("No constructor to create an instance of " + t.FullName);
                }
                return Call(ctor, null, takesArchiver ? new object[] { ar } : new object[0]);
            };
        }

        internal static OnSerDelegateV2 EmitSerHookDelegate(Type t, MethodInfo hook, string name)
        {
            return delegate(object obj, CyArchiver ar) {
                // The hook gets the archiver; the delegate returns the object it was called with.
                Call(hook, obj, new object[] { ar });
                return obj;
            };
        }

        internal static OnDeSerDelegateV2 EmitDeSerHookDelegate(Type t, MethodInfo hook)
        {
            return delegate(object obj, CyInstanceDesc inst, CyClassDesc cd) {
                // The hook gets the instance description and the class level.
                Call(hook, obj, new object[] { inst, cd });
                return obj;
            };
        }

        #endregion

        /// <summary>
        /// Compares by identity only, so objects that override Equals or GetHashCode are still
        /// tracked one by one; RuntimeHelpers.GetHashCode ignores such overrides.
        /// </summary>
        sealed class CyRefComparer : IEqualityComparer<object>
        {
            public static readonly CyRefComparer Instance = new CyRefComparer();

            bool IEqualityComparer<object>.Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }

    /// <summary>
    /// Fixups queued while a graph is read or cloned, run in the order queued (an object's
    /// members before the object). A struct with a fixup is copied into its owner's field again
    /// once its own fixup has run.
    /// </summary>
    internal class CyDeserFixupMgr
    {
        sealed class Item
        {
            /// <summary>
            /// Handler is set by the MethodInfo overload of Add, and HandlerV2 by the delegate
            /// overload.
            /// </summary>
            public MethodInfo Handler;
            public OnDeSerDelegateV2 HandlerV2;
            public object Obj;
            public CyInstanceDesc Inst;
            public CyClassDesc ClassDesc;
        }

        readonly List<Item> m_items = new List<Item>();
        /// <summary>
        /// Maps a struct's instance description to every owner and field that holds a copy of it.
        /// </summary>
        readonly Dictionary<CyInstanceDesc, List<KeyValuePair<CyInstanceDesc, FieldInfo>>> m_structs =
            new Dictionary<CyInstanceDesc, List<KeyValuePair<CyInstanceDesc, FieldInfo>>>();

        public void Add(MethodInfo handler, CyInstanceDesc inst, CyClassDesc oldCD)
        {
            m_items.Add(new Item { Handler = handler, Inst = inst, ClassDesc = oldCD });
        }

        public void Add(OnDeSerDelegateV2 handler, object obj, CyInstanceDesc inst, CyClassDesc cd)
        {
            m_items.Add(new Item { HandlerV2 = handler, Obj = obj, Inst = inst, ClassDesc = cd });
        }

        public void DeferStructAssignment(CyInstanceDesc structInst, CyClassDesc unifiedCd, CyInstanceDesc owner, FieldInfo fi)
        {
            List<KeyValuePair<CyInstanceDesc, FieldInfo>> owners;
            if (false == m_structs.TryGetValue(structInst, out owners)) {
                m_structs[structInst] = owners = new List<KeyValuePair<CyInstanceDesc, FieldInfo>>();
            }
            owners.Add(new KeyValuePair<CyInstanceDesc, FieldInfo>(owner, fi));
        }

        public void Run(CyArchiver ar)
        {
            // The count is read on every pass, so fixups queued by a running fixup also run in
            // this call.
            for (int i = 0; i < m_items.Count; i++) {
                Item item = m_items[i];
                // Delegate items run directly; struct copies are made only for reflection items.
                if (item.HandlerV2 != null) {
                    item.HandlerV2(item.Obj, item.Inst, item.ClassDesc);
                    continue;
                }
                try {
                    // A reflection handler is called on the object of the instance description,
                    // with the description and the old class descriptor as arguments.
                    item.Handler.Invoke(item.Inst.m_instance, new object[] { item.Inst, item.ClassDesc });
                }
                catch (TargetInvocationException e) {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                List<KeyValuePair<CyInstanceDesc, FieldInfo>> owners;
                // The owner's field holds a copy taken before the fixup, so the fixed-up struct is
                // copied into it again.
                if (m_structs.TryGetValue(item.Inst, out owners)) {
                    foreach (KeyValuePair<CyInstanceDesc, FieldInfo> owner in owners) {
                        owner.Value.SetValue(owner.Key.m_instance, item.Inst.m_instance);
                    }
                }
            }
            // Both lists are emptied after a full run, ready for the next graph.
            m_items.Clear();
            m_structs.Clear();
        }
    }

    /// <summary>Timing figures of an archiver run.</summary>
    internal class CyArchiverStats
    {
        internal CyArchiverTimer m_typeDescTimer = new CyArchiverTimer();
    }

    /// <summary>
    /// Accumulates time over Resume and Suspend pairs, as Stopwatch keeps its total between Start
    /// and Stop.
    /// </summary>
    internal class CyArchiverTimer
    {
        readonly Stopwatch m_watch = new Stopwatch();

        public void Resume()
        {
            m_watch.Start();
        }

        public void Suspend()
        {
            m_watch.Stop();
        }

        public TimeSpan Elapsed
        {
            get { return m_watch.Elapsed; }
        }
    }
}
