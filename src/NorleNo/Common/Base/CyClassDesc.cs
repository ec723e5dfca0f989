/*
 * Describes one serializable type as metadata and uses that description to flatten and rebuild its
 * objects. The metadata is a name-sorted map from each declared instance field to its declared
 * type, a link to the base type's descriptor, a version number and a value base. The description
 * is written and read in three formats: the V2 archiver stream (SerializeV2/DeSerializeV2, with
 * recursive type and generic-argument info), XML (WriteXml/ReadXml) and a tagged binary stream
 * (WriteBin/ReadBin). In all three, a base descriptor is written inline the first time and
 * referenced by id after that. On the serializing side, pvt_GetInstDesc walks an object,
 * base-class fields first, into a flat value list where nested objects become their own instance
 * descriptors. Static caches shared by every descriptor and guarded by locks hold name maps,
 * descriptors and handler sets per type, type lookups by name or guid, and emitted deserializers
 * keyed by type and a hash of the field layout.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System.Xml.XPath;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Text;

namespace NorleNo.Common.Base
{
    //----------------------------------------------------------------------
    // CyClassDesc:
    // Describes a given C# CLASS in a meta-data object. This captures all
    // the data members and relevant interfaces.

    [Serializable, Guid("A32BD59F-D2AE-4c7c-9F8D-C46859749073"), CyTypeMapperAttribute()]
    public class CyClassDesc
    {
        /// <summary>
        /// Id the archiver uses to refer to this descriptor. It is -1 unless a class id is passed
        /// in. SerializeV2 and DeSerializeV2 write and read it explicitly.
        /// </summary>
        [NonSerialized]
        int m_id;

        /// <summary>
        /// Index in an instance descriptor's value list where this class's own fields begin, which
        /// is the number of slots used by the base chain. Example: a base with 3 fields and no
        /// further base gives a value base of 3, so this class's field at map index 1 lives in slot
        /// 4.
        /// </summary>
        int m_valueBase;

        /// <summary>
        /// Field name to declared field type, kept sorted by key. A field's position in this order
        /// is its slot offset. The list can be the same instance held in the name-map cache and by
        /// other descriptors of the same type, so it must not be modified in place.
        /// </summary>
        SortedList<string, System.Type> m_map;
        /// <summary>
        /// Class version. It is written by every format and is also part of the deserializer hash,
        /// so a different version leads to separately emitted code.
        /// </summary>
        uint m_version = 0;

        System.Type m_classType;
        /// <summary>
        /// Holds "builtIn" for built-in types, otherwise the guid string from the type mapper.
        /// WriteXml and WriteBin test for "builtIn" to choose how the class type is written.
        /// </summary>
        string m_classTypeGuid = null;

        /// <summary>
        /// Type named by a CyDeserializeAs attribute on the class type, or null. When it is set,
        /// DeSerializeV2 builds handlers for it instead of for ClassType.
        /// </summary>
        System.Type m_replacementType;

        // Base-class type information
        CyClassDesc m_baseDesc;

        // we cache this since it's used for each instance of serialization / deserialization 
        [NonSerialized]
        internal CySerializationHandlers m_handlers;

        internal int ID
        {
            get { return m_id; }
        }

        /// <summary>
        /// True when this type or any type in its base chain has a V2 fixup handler. The value is
        /// computed by SetFixupNeeded.
        /// </summary>
        internal bool NeedsFixupV2
        {
            get { return m_needsFixupV2; }
        }

        /// <summary>
        /// Descriptors whose fast-cloner fixups must run, base-most first with this descriptor last
        /// when it needs one. It is null when none in the chain need it.
        /// </summary>
        internal CyClassDesc[] FastClonerFixups
        {
            get { return m_fastClonerFixupsV2; }
        }

        [NonSerialized]
        bool m_needsFixupV2;
        [NonSerialized]
        CyClassDesc[] m_fastClonerFixupsV2;

        /// <summary>
        /// The shared handlers are prepared first. SetFixupNeeded runs afterwards, so it reads the
        /// handlers' fast-cloner setting as it stands once preparation is done.
        /// </summary>
        internal void PrepareForCloningV2()
        {
            m_handlers.PrepareForCloningV2();

            SetFixupNeeded();
        }

        /// <summary>
        /// DeSerializeV2 reads the matching leading value into deSerVersion and mixes it into the
        /// deserializer hash, so a change in that value produces newly emitted code.
        /// </summary>
        const int SERIALIZATION_V2_SUBVERSION = 1;
        
        // COMPATIBILITY
        // This version needs to be bumped if we modify anything that will break 
        // V2 or V2.N serialization compatibility. 
        const string IMPLEMENTATION_VERSION = "1";

        /// <summary>
        /// V2 archiver kind for each field, at the same index as m_map's entries.
        /// </summary>
        [NonSerialized]
        CyArchiver.SerV2Type[] m_fieldSerTypes;

        /// <summary>
        /// Classifies every mapped field in map order, then takes the value base from the base
        /// descriptor's total slot count. Example: a base whose value base is 2 and which has 3
        /// fields gives this class a value base of 5. With no base, m_value base keeps whatever was
        /// set before the call.
        /// </summary>
        void InitV2()
        {
            m_fieldSerTypes = new CyArchiver.SerV2Type[m_map.Count];
            for( int i = 0; i < m_map.Count; i++ ) {
                Type fieldType = m_map.Values[i];

                CyArchiver.SerV2Type serType = CyArchiver.GetV2ArchiverType( fieldType );
                m_fieldSerTypes[i] = serType;
            }

            if( BaseDesc != null ) {
                m_valueBase = BaseDesc.ValueCount;
            }
        }

        /// <summary>
        /// Emitted deserializer and its debug variant, both built or reused in DeSerializeV2.
        /// Descriptors of the same type with the same layout hash share the same delegates.
        /// </summary>
        [NonSerialized]
        internal DnyamicDeSerDelegateV2 m_dynamicDeSerV2;
        [NonSerialized]
        internal DnyamicDeSerDelegateV2 m_dynamicDeSerDbgV2;

        internal CyArchiver.SerV2Type[] SerTypes
        {
            get { return m_fieldSerTypes; }
        }

        /// <summary>
        /// Writes only when detailed debugging is on. It raises the debug indent, which DbgSerV2End
        /// lowers again, so the two calls must be made as a pair around one descriptor.
        /// </summary>
        void DbgSerV2Start( CyArchiver ar )
        {
            if( ar.DetailedDebugEnabled ) {
                System.IO.TextWriter writer = ar.DbgStream;

                writer.WriteLine( "{0}<<Ser-ClassDesc>>", ar.m_dbgIndent );
                ar.IncreaseDbgIndent();
                writer.WriteLine( "{0}Stream-pos = {1}", ar.m_dbgIndent, ar.Stream.Position );

                writer.WriteLine( "{0}Class-type = {1}", ar.m_dbgIndent, ClassType.FullName );
                writer.WriteLine( "{0}Class-id   = {1}", ar.m_dbgIndent, ID );
                writer.WriteLine( "{0}...", ar.m_dbgIndent );

                writer.Flush();
            }
        }
        void DbgSerV2End( CyArchiver ar )
        {
            if( ar.DetailedDebugEnabled ) {

                System.IO.TextWriter writer = ar.DbgStream;

                writer.WriteLine( "{0}Stream-pos = {1}", ar.m_dbgIndent, ar.Stream.Position );
                ar.DecreaseDbgIndent();
                writer.WriteLine( "{0}<<ClassDesc-End>>", ar.m_dbgIndent );
                writer.Flush();
            }
        }

        /// <summary>
        /// Counterpart of DbgSerV2Start for reading. The class type and id are printed only at the
        /// end, because they are not known until the stream has been read.
        /// </summary>
        void DbgDeSerV2Start( CyArchiver ar )
        {
            if( ar.DetailedDebugEnabled ) {
                System.IO.TextWriter writer = ar.DbgStream;

                writer.WriteLine( "{0}<<DeSer-ClassDesc>>", ar.m_dbgIndent );
                ar.IncreaseDbgIndent();
                writer.WriteLine( "{0}Stream-pos = {1}", ar.m_dbgIndent, ar.Stream.Position );
                writer.WriteLine( "{0}...", ar.m_dbgIndent );

                writer.Flush();
            }
        }
        void DbgDeSerV2End( CyArchiver ar )
        {
            if( ar.DetailedDebugEnabled ) {

                System.IO.TextWriter writer = ar.DbgStream;

                writer.WriteLine( "{0}Class-type = {1}", ar.m_dbgIndent, ClassType.FullName );
                writer.WriteLine( "{0}Class-id   = {1}", ar.m_dbgIndent, ID );
                writer.WriteLine( "{0}Stream-pos = {1}", ar.m_dbgIndent, ar.Stream.Position );
                ar.DecreaseDbgIndent();
                writer.WriteLine( "{0}<<ClassDesc-End>>", ar.m_dbgIndent );
                writer.Flush();
            }
        }

        /// <summary>
        /// Writes the descriptor in a fixed order that DeSerializeV2 reads back field by field:
        /// sub-version, version, id, value base, base id, class name, full type info, then for each
        /// field its name, archiver kind and type info. Handlers are prepared before the hook check
        /// reads them. The type-description timer is resumed here and suspended only on the normal
        /// exit path.
        /// </summary>
        internal void SerializeV2( CyArchiver ar )
        {
            ar.m_miscStats.m_typeDescTimer.Resume();

            m_handlers.PrepareForSerializationV2();

            CheckForHooks();

            DbgSerV2Start( ar );

            // DeSerializeV2 starts reading after this header, with the sub-version value.
            ar.SerializeV2Header( CyArchiver.SerV2Type.tClassDesc );

            //constant byte for future versioning
            ar.SerializeV2Object( 1 );//SERIALIZATION_V2_SUBVERSION
            ar.SerializeV2Object( Version );
            ar.SerializeV2Object( ID );
            ar.SerializeV2Object( ValueBase );
            // int.MinValue marks "no base". DeSerializeV2 maps it back to a null base descriptor.
            ar.SerializeV2Object( BaseDesc != null ? BaseDesc.ID : int.MinValue );
            //no one likes alignment
            ar.SerializeV2Object( ClassType.FullName );

            // Full serialization is requested here, so the class's own type is spelled out rather
            // than given as a reference to an existing class id.
            SerializeTypeInfoV2( ar, ClassType, true );

            // A null map is written as zero fields.
            int length = m_map == null ? 0 : m_map.Count;

            ar.SerializeV2Object( length );
            for( int i = 0; i < length; i++ ) {
                Type t = m_map.Values[i];
                // Interface-typed fields are described as object, which SerializeTypeInfoV2
                // reduces to its header alone. The archiver kind written next still comes from
                // m_fieldSerTypes.
                if( t.IsInterface )
                    t = typeof( object );

                ar.SerializeV2Object( m_map.Keys[i] );

                ar.SerializeV2Object( (byte)m_fieldSerTypes[i] );
                SerializeTypeInfoV2( ar, t, false );
            }

            DbgSerV2End( ar );

            ar.m_miscStats.m_typeDescTimer.Suspend();
        }

        /// <summary>
        /// Only a trace warning is issued for a before-hook without an after-hook. Serialization
        /// continues either way.
        /// </summary>
        void CheckForHooks()
        {
            if( m_handlers.BeforeSerMIV2 != null && m_handlers.AfterSerMIV2 == null ) {
                Trace.TraceWarning( "Has before serialization hook for V2 but no post serialization hook? Type: " + ClassType.FullName );
            }
        }

        /// <summary>
        /// Rebuilds this descriptor from the V2 stream written by SerializeV2. It then sets up
        /// handlers and fixup state, and finds or emits the deserializer delegates for this layout.
        /// It returns this same instance.
        /// </summary>
        internal CyClassDesc DeSerializeV2( CyArchiver ar )
        {
            ar.m_miscStats.m_typeDescTimer.Resume();

            DbgDeSerV2Start( ar );

            int deSerVersion = (int)ar.DeSerializeV2Object();
            m_version = (uint)ar.DeSerializeV2Object();
            m_id = (int)ar.DeSerializeV2Object();
            m_valueBase = (int)ar.DeSerializeV2Object();
            int baseId = (int)ar.DeSerializeV2Object();
            // The base descriptor is resolved by id through the archiver. That descriptor must
            // already be known to the archiver when this one is read.
            m_baseDesc = baseId == int.MinValue ? null : ar.GetClassDesc( baseId );
            // the class name is followed by the full type information
            _ = (string)ar.DeSerializeV2Object();

            // The name string just read is discarded. The type comes from the full type info that
            // follows it.
            m_classType = DeSerializeTypeInfoV2( ar );
            m_replacementType = CyDeserializeAs.HasAttribute( m_classType );

            int length = (int)ar.DeSerializeV2Object();
            // Both the map and the kind array are replaced, not merged. The kinds are stored in
            // stream order.
            m_map = new SortedList<string, System.Type>();
            m_fieldSerTypes = new CyArchiver.SerV2Type[length];
            for( int i = 0; i < length; i++ ) {
                string key = (string)ar.DeSerializeV2Object();
                byte serType = (byte)ar.DeSerializeV2Object();
                m_fieldSerTypes[i] = (CyArchiver.SerV2Type)serType;

                Type fieldType = DeSerializeTypeInfoV2( ar );
                // SortedList.Add throws if the same field name appears twice in the stream.
                m_map.Add( key, fieldType );
            }

            // A replacement type, when present, takes over handler creation so its hooks and
            // constructors are used for deserialization.
            System.Type handlerType = ReplacementType != null ? ReplacementType : ClassType;
            m_handlers = InitHandlers( handlerType );
            m_handlers.PrepareForDeSerializationV2();

            // This must follow handler setup, because SetFixupNeeded reads m_handlers and the base
            // descriptor set above.
            SetFixupNeeded();

            string hashCode = GenerateDeSerHashCode( ar, deSerVersion );

            m_dynamicDeSerV2 = null;
            m_dynamicDeSerDbgV2 = null;

            // A two-level cache keyed by class type and then by layout hash. A hit reuses both
            // delegates. A miss emits both the normal and debug variants once and stores them for
            // later descriptors with the same layout.
            lock( m_deSerializers ) {
                Dictionary<string, CyPair<DnyamicDeSerDelegateV2, DnyamicDeSerDelegateV2>> byHash;
                CyPair<DnyamicDeSerDelegateV2, DnyamicDeSerDelegateV2> pair = null;

                // The first time a class type is seen, an empty inner table is created. The pair
                // stays null, so emission follows below.
                if( false == m_deSerializers.TryGetValue( m_classType, out byHash ) ) {
                    byHash = m_deSerializers[m_classType] = new Dictionary<string, CyPair<DnyamicDeSerDelegateV2, DnyamicDeSerDelegateV2>>();
                }
                else if( byHash.TryGetValue( hashCode, out pair ) ) {
                    m_dynamicDeSerV2 = pair.First;
                    m_dynamicDeSerDbgV2 = pair.Second;
                }

                if( pair == null ) {
                    m_dynamicDeSerV2 = CyArchiver.EmitDeSerializationCode( this, false );
                    m_dynamicDeSerDbgV2 = CyArchiver.EmitDeSerializationCode( this, true );

                    pair = new CyPair<DnyamicDeSerDelegateV2, DnyamicDeSerDelegateV2>( m_dynamicDeSerV2, m_dynamicDeSerDbgV2 );
                    byHash[hashCode] = pair;
                }
            }

            DbgDeSerV2End( ar );

            ar.m_miscStats.m_typeDescTimer.Suspend();

            return this;
        }

        /// <summary>
        /// A fixup is needed if this type has a V2 fixup handler or the base already needs one. The
        /// fast-cloner list copies the base's list and appends this descriptor when its handlers
        /// ask for a fast-cloner fixup. Example: base list [A] with this needing one gives [A,
        /// this]; no base list with this needing one gives [this]; neither gives null. The base
        /// must have run this method first.
        /// </summary>
        void SetFixupNeeded()
        {
            m_needsFixupV2 = false;
            if( OnDeserializationFixupHandlerV2 != null ) {
                m_needsFixupV2 = true;
            }
            else if( BaseDesc != null && BaseDesc.m_needsFixupV2 ) {
                m_needsFixupV2 = true;
            }

            if( BaseDesc != null && BaseDesc.m_fastClonerFixupsV2 != null ) {
                int count = BaseDesc.m_fastClonerFixupsV2.Length;
                if( m_handlers.CallFixupForFastClonerV2 ) {
                    count++;
                }

                m_fastClonerFixupsV2 = new CyClassDesc[count];
                for( int i = 0; i < BaseDesc.m_fastClonerFixupsV2.Length; i++ ) {
                    m_fastClonerFixupsV2[i] = BaseDesc.m_fastClonerFixupsV2[i];
                }

                if( m_handlers.CallFixupForFastClonerV2 ) {
                    m_fastClonerFixupsV2[m_fastClonerFixupsV2.Length - 1] = this;
                }
            }
            else if( m_handlers.CallFixupForFastClonerV2 ) {
                m_fastClonerFixupsV2 = new CyClassDesc[1];
                m_fastClonerFixupsV2[0] = this;
            }
            else {
                m_fastClonerFixupsV2 = null;
            }
        }

        /// <summary>
        /// Constructs a map of local data-members
        /// </summary>
        /// <param name="t">the type for which to generate the map</param>
        /// <returns>a name-to-type map</returns>
        internal static SortedList<string, System.Type> MakeNameMap( System.Type t )
        {
            // The returned list is shared through the cache with every caller for the same type.
            SortedList<string, System.Type> rval;

            lock( m_nameMapCache ) {

                if( false == m_nameMapCache.TryGetValue( t, out rval ) ) {
                    rval = new SortedList<string, System.Type>();

                    // The empty list is stored before it is filled. It is filled while the lock is
                    // still held, so other threads never see it partly built.
                    m_nameMapCache[t] = rval;

                    // Built-in types get an empty field map.
                    if( false == CySerializable.IsBuiltinType( t ) ) {

                        // Iterate through DECLARED, INSTANCE, PUBLIC and NONPUBLIC fields
                        // 
                        System.Reflection.FieldInfo[] fields = t.GetFields( CyClassDesc.BINDING_FLAGS );

                        // Obtain all the events of the class
                        //
                        System.Reflection.EventInfo[] evts = t.GetEvents( CyClassDesc.BINDING_FLAGS );

                        // Fields named like an event are skipped, because a field-like event is
                        // backed by a compiler field with the event's name. Fields marked
                        // CyNonSerializable are skipped as well.
                        foreach( System.Reflection.FieldInfo info in fields ) {

                            bool foundEvent = false;
                            foreach( System.Reflection.EventInfo evt in evts ) {
                                if( evt.Name == info.Name ) {
                                    foundEvent = true;
                                    break;
                                }
                            }

                            if( false == foundEvent && false == CyNonSerializable.HasAttribute( info ) ) {
                                rval.Add( info.Name, info.FieldType );
                            }
                        }
                    }
                }
            }
            
            return rval;
        }

        /// <summary>
        /// Returns an integer which is the index of the given name in the
        /// name-map within this ClassDesc. The value returned includes the
        /// value-base of this class. Hence by using this value, one can
        /// directly access the value in an instance-descriptor of this class
        /// (for e.g. id.m_pvt_values[idx]), where 'id' is the instance-
        /// descriptor of this class.
        /// </summary>
        internal int pvt_GetNameIdx( string name )
        {
            // A missing name keeps IndexOfKey's -1 and is not offset. Example: a value base of 3
            // and a key at sorted index 1 returns 4.
            int rval = m_map.IndexOfKey( name );
            if( rval >= 0 ) {
                rval += m_valueBase;
            }
            return rval;
        }

        /// <summary>
        /// Returns 'true' if there is a valid entry for the given field-name.
        /// </summary>
        internal bool pvt_HasField( string name )
        {
            return m_map.ContainsKey( name );
        }

        /// <summary>
        /// Writes the header for the type's archiver kind. Special kinds and plain object stop
        /// there. Otherwise a marker byte follows: when not a full write and the archiver already
        /// holds a class or enum descriptor, that marker and the descriptor id are written instead
        /// of the name. A full entry covers Guid-attributed class or enum types (flag 0, full name,
        /// guid), other enums with an enum handler (flag 1, assembly-qualified name), and arrays
        /// (assembly-qualified name), followed by generic-argument info. DeSerializeTypeInfoV2
        /// reads this same layout.
        /// </summary>
        internal static void SerializeTypeInfoV2( CyArchiver ar, Type t, bool fullSerialize )
        {
            // enum, class or true type
            CyArchiver.SerV2Type serType = CyArchiver.GetV2ArchiverType( t );

            ar.SerializeV2Header( serType );

            if( CyArchiver.IsSerV2Special( serType ) || serType == CyArchiver.SerV2Type.tPlainObject ) {
                // Special types
                //
                return;
            }

            // if not fullSerialize, we can try to sneak it by as a class or enum
            //
            if( false == fullSerialize ) {
                switch( serType ) {
                    case CyArchiver.SerV2Type.tInstance:
                        CyClassDesc cd = ar.TryGetClassDesc( t );
                        if( cd != null ) {
                            CyArchiver.SerializeItemV2Byte( ar, (byte)ExistingTypeId.ClassId );
                            CyArchiver.SerializeItemV2Int32( ar, cd.ID );
                            return;
                        }
                        break;

                    case CyArchiver.SerV2Type.tEnumValue:
                        CyEnumDesc ed = ar.TryGetEnumDesc( t );
                        if( ed != null ) {
                            CyArchiver.SerializeItemV2Byte( ar, (byte)ExistingTypeId.EnumId );
                            CyArchiver.SerializeItemV2Int32( ar, ed.ID );
                            return;
                        }
                        break;
                }
            }

            // The None marker tells the reader that the type is spelled out below rather than
            // referenced by id.
            CyArchiver.SerializeItemV2Byte( ar, (byte)ExistingTypeId.None );

            // class or enum
            //
            ICyEnumArchiver enumHandler = null;

            switch( serType ) {

                case CyArchiver.SerV2Type.tInstance:
                case CyArchiver.SerV2Type.tEnumValue:

                    // Guid-attributed types are written by full name plus the mapper's guid, and
                    // the reader resolves them through the guid.
                    if( t.IsDefined( typeof( GuidAttribute ), false ) ) {
                        //gen guid
                        ar.SerializeV2Object( (byte)0 );
                        ar.SerializeV2Object( t.FullName );

                        string guid;
                        CyTypeMapper mapper = CyTypeMapper.GetInstance();
                        mapper.GetGuid( t, out guid );

                        ar.SerializeV2Object( guid );
                    }
                    else {

                        if( serType == CyArchiver.SerV2Type.tEnumValue ) {
                            ar.SerializeV2Object( (byte)1 );
                            ar.SerializeV2Object( t.AssemblyQualifiedName );

                            enumHandler = CyTypeMapper.GetInstance().GetEnumHandler( t );
                        }

                        // enumHandler is only assigned for enums, so a class without a Guid
                        // attribute also ends up here and throws.
                        if( enumHandler == null ) {

                            string msg = string.Format( "Type {0} does not have Guid Attribute or have an Enum handler", t.Name );
                            throw new CySerializationException( msg );
                        }
                    }
                     
                    break;

                // Arrays are written by assembly-qualified name. The reader then accepts the array
                // type only if its innermost element type is archivable.
                case CyArchiver.SerV2Type.tArrayObject:
                    ar.SerializeV2Object( t.AssemblyQualifiedName );
                    break;
            }

            // Serialize generic info
            //
            SerializeGenericInfoV2( ar, t );
        }

        /// <summary>
        /// Emitted deserializer pairs shared by all descriptors, keyed by class type and then by
        /// layout hash. Access is under a lock on this dictionary.
        /// </summary>
        [NonSerialized]
        static Dictionary<System.Type, Dictionary<string, CyPair<DnyamicDeSerDelegateV2, DnyamicDeSerDelegateV2>>> m_deSerializers =
            new Dictionary<System.Type, Dictionary<string, CyPair<DnyamicDeSerDelegateV2,DnyamicDeSerDelegateV2>>>();

        /// <summary>
        /// Marker byte after a type header: the type is spelled out (None), or it is given by the
        /// id of an enum descriptor or a class descriptor the archiver already holds.
        /// </summary>
        enum ExistingTypeId : byte
        {
            None = 0,
            EnumId = 1,
            ClassId = 2,
        }

        /// <summary>
        /// Reads what SerializeTypeInfoV2 wrote. Special kinds come from the archiver's
        /// special-type table, and plain object maps to typeof(object). Id markers resolve through
        /// the archiver's existing descriptors. Spelled-out types go through NameOrGuidToType, are
        /// checked, and then get any generic arguments applied. A type that cannot be resolved, or
        /// any marker byte other than the three known ones, throws CySerializationException.
        /// </summary>
        internal static System.Type DeSerializeTypeInfoV2( CyArchiver ar )
        {
            CyArchiver.SerV2Type serType;

            System.Type t = null;

            serType = ar.DeSerializeV2Header();
            if( CyArchiver.IsSerV2Special( serType ) ) {
                // Special types
                //
                t = CyArchiver.TryGetSpecialType( serType );
                return t;
            }

            if( serType == CyArchiver.SerV2Type.tPlainObject ) {
                return typeof( object );
            }

            ExistingTypeId enumOrClass = (ExistingTypeId)CyArchiver.DeSerializeItemV2Byte( ar );
            switch( enumOrClass ) {
                case ExistingTypeId.EnumId:
                    int id = CyArchiver.DeSerializeItemV2Int32( ar );
                    CyEnumDesc enDesc = ar.GetEnumDesc( id );
                    t = enDesc.EnumType;
                    return t;

                case ExistingTypeId.ClassId:
                    id = CyArchiver.DeSerializeItemV2Int32( ar );
                    CyClassDesc cdDesc = ar.GetClassDesc( id );
                    t = cdDesc.ClassType;
                    return t;

                case ExistingTypeId.None:
                    // not enum or class, proceed
                    break;

                default:
                    throw new CySerializationException( "unexpected byte encountered while reading typeinfo" );
            }

            // non class or enum type
            //
            string name;

            // Used only in the not-found message. It stays "none" when the type was given by name.
            string guidOrName = "none";
            switch( serType ) {

                case CyArchiver.SerV2Type.tInstance:
                case CyArchiver.SerV2Type.tEnumValue:
                    byte useGuid = (byte)ar.DeSerializeV2Object();
                    // Flag 0 means a guid follows the name. Any other flag means the name is
                    // assembly-qualified and must resolve to an enum with an enum handler.
                    bool guidUsed = useGuid == 0;

                    name = (string)ar.DeSerializeV2Object();
                    if( guidUsed ) {
                        guidOrName = (string)ar.DeSerializeV2Object();
                        t = NameOrGuidToType( guidOrName, true );
                    } 
                    else {
                        t = NameOrGuidToType( name, false );
                        // An unresolved name skips this check and reaches the not-found error
                        // below.
                        if( t != null && false == IsArchivableEnumType( t ) ) {
                            string msg = string.Format( "Type {0} is not an enum with an Enum handler", name );
                            throw new CySerializationException( msg );
                        }
                    }
                    break;

                default:
                    // Every other kind, arrays included, is read by name and must resolve to an
                    // archivable array type.
                    name = (string)ar.DeSerializeV2Object();
                    t = NameOrGuidToType( name, false );
                    if( t != null && false == IsArchivableArrayType( t ) ) {
                        string msg = string.Format( "Type {0} is not a serializable array type", name );
                        throw new CySerializationException( msg );
                    }
                    break;
            }

            if( t == null ) {
                string msg = string.Format( "Type {0} with Guid {1} was not found", name, guidOrName );
                throw new CySerializationException( msg );
            }

            // Generic arguments are read after the base type and applied to it, following
            // SerializeGenericInfoV2.
            t = DeSerializeGenericInfoV2( ar, t );

            return t;
        }

        private static bool IsArchivableEnumType( Type t )
        {
            return t.IsEnum && CyTypeMapper.GetInstance().GetEnumHandler( t ) != null;
        }

        /// <summary>
        /// Unwraps nested array types to the innermost element, so int[][] is judged by int. The
        /// element is accepted if it is built-in, an interface, Guid-attributed, marked
        /// CySerializable, or an enum with a handler.
        /// </summary>
        private static bool IsArchivableArrayType( Type t )
        {
            if( false == t.IsArray ) {
                return false;
            }
            Type e = t;
            while( e.IsArray ) {
                e = e.GetElementType();
            }
            return CySerializable.IsBuiltinType( e ) || e.IsInterface ||
                e.IsDefined( typeof( GuidAttribute ), false ) ||
                CySerializable.HasAttribute( e ) != null ||
                IsArchivableEnumType( e );
        }

        /// <summary>
        /// One cache for both guid strings and type names, keyed by the string alone. Null results
        /// are stored too, so a failed lookup is not retried for the same string.
        /// </summary>
        static Dictionary<string, System.Type> m_assQNameOrGuidToType = new Dictionary<string, System.Type>();

        /// <summary>
        /// Guid strings resolve through the type mapper, and new Guid throws FormatException on a
        /// badly formed string. Names resolve with Type.GetType without throwing, then through the
        /// mapper's renamed-type table, and the result may be null. Results are memoized under the
        /// cache lock.
        /// </summary>
        public static System.Type NameOrGuidToType( string str, bool isGuid )
        {
            System.Type dataType = null;

            lock( m_assQNameOrGuidToType ) {

                if( false == m_assQNameOrGuidToType.TryGetValue( str, out dataType ) ) {

                    if( isGuid ) {
                        // Use the mapper to obtain the type
                        // ----------------------------------
                        CyTypeMapper mapper = CyTypeMapper.GetInstance();
                        dataType = mapper.MapType( new Guid( str ) );

                        m_assQNameOrGuidToType[str] = dataType;
                    }
                    else {
                        // Deserialize using the fully qualified name
                        // ------------------------------------------

                        dataType = Type.GetType( str, false );

                        if( null == dataType ) {

                            // try to get a renamed type
                            CyTypeMapper mapper = CyTypeMapper.GetInstance();

                            string newTypeInfo;

                            if( mapper.TryGetRenamedType( str, out newTypeInfo ) ) {
                                dataType = System.Type.GetType( newTypeInfo, false );
                            }
                        }

                        m_assQNameOrGuidToType[str] = dataType;
                    }
                }
            }

            return dataType;
        }

        // COMPATIBILITY
        // if you touch this function, it will break backward compatibility
        static void SerializeGenericInfoV2( CyArchiver ar, Type t )
        {
            //generic
            bool isGeneric = t.IsGenericType;
            // Layout: a generic flag, then the argument count, then each argument's type info.
            // Arguments are not fully serialized, so they may be written as ids of descriptors the
            // archiver already holds. Nested generic arguments recurse.
            ar.SerializeV2Object( isGeneric );

            if( isGeneric ) {
                Type[] args = t.GetGenericArguments();

                ar.SerializeV2Object( args.Length );

                for( int i = 0; i < args.Length; i++ ) {
                    Type arg = args[i];
                    SerializeTypeInfoV2( ar, arg, false );
                }
            }
        }

        /// <summary>
        /// Counterpart of SerializeGenericInfoV2. It reads the flag, the count and each argument,
        /// then closes the given type over them. MakeGenericType throws ArgumentException if the
        /// count does not match the type's generic parameters.
        /// </summary>
        static Type DeSerializeGenericInfoV2( CyArchiver ar, Type t )
        {
            bool isGeneric = (bool)ar.DeSerializeV2Object();

            if( isGeneric ) {
                int length = (int)ar.DeSerializeV2Object();
                Type[] args = new Type[length];

                for( int i = 0; i < length; i++ ) {
                    Type arg = DeSerializeTypeInfoV2( ar );
                    args[i] = arg;
                }

                Type genericType = t.MakeGenericType( args );
                if( genericType == null ) {
                    string argList = "";

                    for( int i = 0; i < length; i++ ) {
                        if( i != 0 ) {
                            argList += ",";
                        }
                        argList += args[i].FullName;
                    }

                    string msg = string.Format( "Unable to create generic Type {0}<{1}>", t.FullName, argList );
                    throw new CySerializationException( msg );
                }

                return genericType;
            }

            return t;
        }

        /// <summary>
        /// Builds a text of the sub-version and version followed by one "name:type-token" line per
        /// field in map order. It encodes that text as UTF-16, hashes it with the archiver's hash
        /// algorithm and returns the result as Base64. Example: sub-version 1, version 2 and a
        /// single field a gives "12a:" plus a's token and a newline. Any change in field names,
        /// types, order or version yields a different key and therefore separately emitted
        /// deserializers.
        /// </summary>
        string GenerateDeSerHashCode( CyArchiver ar, int deSerVersion )
        {
            StringBuilder strb = new StringBuilder( 1024 );

            // COMPATIBILITY
            // If you modify this algorithm, all the versions will break 
            // serialization compatibilities
            // -------------------------------------------------------------

            strb.Append( deSerVersion );
            strb.Append( Version );

            foreach( KeyValuePair<string,Type> kvp in m_map ) {
                strb.Append( kvp.Key );
                strb.Append( ":" );

                AddTypeHash( ar, strb, kvp.Value );

                strb.Append( "\n" );

            }

            string str = strb.ToString();

            byte[] data = Encoding.Unicode.GetBytes( str );

            byte[] hash = ar.HashAlgorithm.ComputeHash( data );

            string ret = Convert.ToBase64String( hash );
            
            return ret;
        }

        /// <summary>
        /// Type token for the layout hash. Special kinds give their numeric kind, classes and enums
        /// give the mapper's guid, arrays give Type.Name (for example "Int32[]"), and plain object
        /// gives its kind. Any other kind throws.
        /// </summary>
        static void AddTypeHash( CyArchiver ar, StringBuilder strb, Type type )
        {
            ZalroVio.SuppressUnused( ar );

            CyArchiver.SerV2Type serType = CyArchiver.GetV2ArchiverType( type );
            if( CyArchiver.IsSerV2Special( serType ) ) {
                strb.Append( (byte)serType );
                return;
            }

            string guid;
            switch( serType ) {
                case CyArchiver.SerV2Type.tInstance:
                case CyArchiver.SerV2Type.tEnumValue:
                    {
                        CyTypeMapper mapper = CyTypeMapper.GetInstance();
                        mapper.GetGuid( type, out guid );
                        strb.Append( guid );
                    }
                    break;

                case CyArchiver.SerV2Type.tPlainObject:
                    //hopefully this is never encountered since we only call it for enum or instance sub-types
                    strb.Append( (byte)serType );
                    break;

                case CyArchiver.SerV2Type.tArrayObject:
                    strb.Append( type.Name );
                    break;

                default:
                    //we should never get here.
                    string msg = string.Format( "unexpected type {0} during hash generation", type.AssemblyQualifiedName );
                    throw new CySerializationException( msg );
            }
        }

        /// <summary>
        /// These accessors read through m_handlers, so they work only after handlers have been set.
        /// That happens in the type constructor, DeSerializeV2, ReadXml or ReadBin, not in the
        /// parameterless constructor alone.
        /// </summary>
        public MethodInfo OnBeforeSerializationHandler
        {
            get { return m_handlers.OnBeforeSerializationHandler; }
        }

        public MethodInfo OnDeserializationFixupHandler
        {
            get { return m_handlers.OnDeserializationFixupHandler; }
        }

        public OnDeSerDelegateV2 OnDeserializationFixupHandlerV2
        {
            get { return m_handlers.OnDeserializationFixupHandlerV2; }
        }

        public OnSerDelegateV2 OnBeforeSerializationV2
        {
            get { return m_handlers.OnBeforeSerializationHandlerV2; }
        }

        public OnSerDelegateV2 OnAfterSerializationV2
        {
            get { return m_handlers.OnAfterSerializationHandlerV2; }
        }

        public DnyamicSerDelegateV2 DynamicSerV2
        {
            get { return m_handlers.DynamicSerV2; }
        }

        public DnyamicSerDelegateV2 DynamicSerDbgV2
        {
            get { return m_handlers.DynamicSerDbgV2; }
        }

        public DnyamicCloneDelegateV2 ClonerV2
        {
            get { return m_handlers.ClonerV2; }
        }

        public DnyamicCloneDelegateV2 ClonerDbgV2
        {
            get { return m_handlers.ClonerDbgV2; }
        }

        public DnyamicFastCloneDelegateV2 FastClonerV2
        {
            get { return m_handlers.FastClonerV2; }
        }

        public bool CallFixupForFastClonerV2
        {
            get { return m_handlers.CallFixupForFastClonerV2; }
        }
        
        public ConstructorInfo DeserCtor
        {
            get { return m_handlers.DeserCtor; }
        }

        public InstanceCreator DeserCtorDel
        {
            get { return m_handlers.DeserCtorDel; }
        }

        /// <summary>
        /// Unlike the accessors above, the deserializers belong to this descriptor. They are set by
        /// DeSerializeV2 or copied from the cached descriptor.
        /// </summary>
        public DnyamicDeSerDelegateV2 DynamicDeSerV2
        {
            get { return m_dynamicDeSerV2; }
        }

        public DnyamicDeSerDelegateV2 DynamicDeSerDbgV2
        {
            get { return m_dynamicDeSerDbgV2; }
        }

        /// <summary>
        /// The first descriptor built for each type. Later constructions for that type copy its
        /// state instead of reflecting again. Access is under m_cachedCDsLock.
        /// </summary>
        static Dictionary<Type, CyClassDesc> m_cachedCDs = new Dictionary<Type, CyClassDesc>();
        static readonly Object m_cachedCDsLock = new Object();

        /// <summary>
        /// Field maps per type, filled by MakeNameMap under a lock on this dictionary.
        /// </summary>
        private static CyDictionary<System.Type, SortedList<String, System.Type>> m_nameMapCache =
            new CyDictionary<System.Type, SortedList<string, System.Type>>();

        /// <summary>
        /// Copies the shareable state of the cached descriptor for the type, sharing its map,
        /// kinds, handlers and delegates by reference. The id, base descriptor, instance table and
        /// fast-cloner fixup list are not copied, so those come from the constructor. The caller
        /// holds m_cachedCDsLock.
        /// </summary>
        bool InitFromCachedInfo( System.Type type )
        {
            CyClassDesc desc;

            if( m_cachedCDs.TryGetValue( type, out desc ) ) {

                m_classType = desc.m_classType;
                m_classTypeGuid = desc.m_classTypeGuid;
                m_dynamicDeSerDbgV2 = desc.m_dynamicDeSerDbgV2;
                m_dynamicDeSerV2 = desc.m_dynamicDeSerV2;
                m_fieldSerTypes = desc.m_fieldSerTypes;
                m_handlers = desc.m_handlers;
                m_map = desc.m_map;
                m_needsFixupV2 = desc.m_needsFixupV2;
                m_replacementType = desc.m_replacementType;
                m_valueBase = desc.m_valueBase;
                m_version = desc.m_version;

                return true;
            }

            return false;
        }

        public CyClassDesc( System.Type type, uint version, CyClassDesc baseDesc )
            : this( type, version, baseDesc, -1 )
        {
        }

        /// <summary>
        /// Under the cache lock, the descriptor either copies a cached one for the type or builds
        /// the map, guid, replacement type, V2 kinds and handlers itself and then becomes the
        /// cached entry. Validation errors are thrown before caching, so a rejected type fails
        /// again on every construction.
        /// </summary>
        public CyClassDesc( System.Type type, uint version, CyClassDesc baseDesc, int classId ) {

            lock( m_cachedCDsLock ) {

                m_id = classId;
                // Instance descriptors are keyed by object identity, so distinct but equal objects
                // get separate entries and user Equals or GetHashCode overrides are never called.
                m_instDescs = new Dictionary<object,CyInstanceDesc>( new RefComparer() );
                m_baseDesc = baseDesc;

                if( false == InitFromCachedInfo( type ) ) {

                    m_map = MakeNameMap( type );

                    m_version = version;
                    m_classType = type;
                    // Reset here; InitV2 below replaces it with the base descriptor's slot count
                    // when a base is given.
                    m_valueBase = 0;
                    // if this is a builtIn we don't need to dig we've already got the info we need.
                    if( CySerializable.IsBuiltinType( m_classType ) ) {
                        // Marker that WriteXml and WriteBin test to write the class type as a
                        // plain type rather than through the mapper.
                        m_classTypeGuid = "builtIn";
                        // For an array such as Foo[][], the innermost type Foo must be built-in or
                        // carry a Guid attribute.
                        if( m_classType.IsArray ) {
                            // Verify that all the types that this array is the array of, has a CySerializable attribute.
                            Type t = m_classType;
                            while( t.IsArray ) {
                                t = t.GetElementType();
                            }
                            if( false == CySerializable.IsBuiltinType( t ) && false == t.IsDefined( typeof( GuidAttribute ), false ) ) {
                                string msg = "Element Type " + t.Name + " of Array does not have Guid Attribute";
                                throw new CySerializationException( msg );
                            }
                        }

                    }
                    else {
                        // Every non-built-in class type must carry a Guid attribute, which the
                        // mapper turns into m_classTypeGuid.
                        if( m_classType.IsDefined( typeof( GuidAttribute ), false ) ) {

                            CyTypeMapper mapper = CyTypeMapper.GetInstance();
                            mapper.GetGuid( m_classType, out m_classTypeGuid );
                        }
                        else {
                            string msg = string.Format( "Type {0} does not have Guid Attribute", m_classType.Name );
                            throw new CySerializationException( msg );
                        }
                    }

                    m_replacementType = CyDeserializeAs.HasAttribute( type );

                    // InitV2 runs before handler creation and before the descriptor is cached, so
                    // the cached copy carries the field kinds and value base.
                    InitV2();
                    m_handlers = InitHandlers( type );

                    // Reached only after the lookup failed under the same lock, so Add does not
                    // meet an existing key.
                    m_cachedCDs.Add( type, this );
                }
            }
        }

        [NonSerialized]
        Dictionary<object,CyInstanceDesc> m_instDescs;

        /// <summary>
        /// Compares by reference and hashes with RuntimeHelpers.GetHashCode, which ignores any
        /// overrides on the object.
        /// </summary>
        private sealed class RefComparer : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals( object x, object y )
            {
                return ReferenceEquals( x, y );
            }

            int IEqualityComparer<object>.GetHashCode( object obj )
            {
                return RuntimeHelpers.GetHashCode( obj );
            }
        }

        /// <summary>
        /// Empty descriptor, filled by DeSerializeV2, ReadXml or ReadBin. Until then the map, type
        /// and handlers are null.
        /// </summary>
        public CyClassDesc()
        {
            m_instDescs = new Dictionary<object,CyInstanceDesc>( new RefComparer() );
        }
        /// <summary>
        /// Handler sets per type, shared by every descriptor of that type. Access is under a lock
        /// on this dictionary.
        /// </summary>
        [NonSerialized]
        private static Dictionary<System.Type, CySerializationHandlers> m_typeHandlerMap =
            new Dictionary<System.Type, CySerializationHandlers>();

        /// <summary>
        /// Built-in non-struct types other than object get a fresh, uncached handler set built
        /// without binding flags. All other types, object included, share one cached set built with
        /// BINDING_FLAGS.
        /// </summary>
        static CySerializationHandlers InitHandlers( System.Type type ) {

            if( typeof( object ) != type && CySerializable.IsBuiltinType( type ) && false == CyClassDesc.IsStructType( type ) ) {
                return new CySerializationHandlers( type );
            }

            CySerializationHandlers sh;

            lock( m_typeHandlerMap ) {

                if( false == m_typeHandlerMap.TryGetValue( type, out sh ) ) {
                    sh = new CySerializationHandlers( type, BINDING_FLAGS );
                    m_typeHandlerMap[type] = sh;
                }
            }

            return sh;
        }

        /// <summary>
        /// Returns null when the name is not in the field map.
        /// </summary>
        public System.Type LookupType( String name ) {
            System.Type rval;
            m_map.TryGetValue( name, out rval );

            return rval;
        }

        public override string ToString()
        {
            String rval = "[Type name = " + m_classType.Name + "]: ";

            foreach( KeyValuePair<string,Type> kvp in m_map ) {
                rval += "[ " + kvp.Key + " ==> " + kvp.Value.ToString() + " ]\n";
            }

            return rval;
        }

        /// <summary>
        /// True for user structs and decimal, false for primitives such as int and for every enum.
        /// </summary>
        public static bool IsStructType( System.Type t )
        {
            return (t.IsValueType && false == t.IsEnum && false == t.IsPrimitive);
        }

        public System.Type ClassType
        {
            get { return m_classType; }
        }

        public CyClassDesc BaseDesc
        {
            get { return m_baseDesc; }
        }

        public System.Type ReplacementType
        {
            get { return m_replacementType; }
        }

        public int ValueBase
        {
            get { return m_valueBase; }
        }

        /// <summary>
        /// Total slots for an instance of this class. Example: a value base of 3 and 2 own fields
        /// gives 5.
        /// </summary>
        public int ValueCount
        {
            get { return m_valueBase + m_map.Count; }
        }

        public uint Version
        {
            get { return m_version; }
        }

        internal Dictionary<object,CyInstanceDesc> pvt_InstDescs
        {
            get { return m_instDescs; }
        }

        /// <summary>
        /// Memoized per object. The new descriptor is registered before its fields are walked, so
        /// an object reachable from its own fields finds this entry instead of recursing without
        /// end.
        /// </summary>
        internal CyInstanceDesc pvt_GetInstDesc( object obj, CyArchiver ar ) {

            CyInstanceDesc id;
            if( false == m_instDescs.TryGetValue( obj, out id ) ) {

                ArrayList values = new ArrayList();
                id = m_instDescs[obj] = new CyInstanceDesc( this, values );
                GetInstDescHelper( obj, ar, id );
            }

            return id;
        }

        /// <summary>
        /// The innermost element type must be CySerializable or an interface. Each dimension length
        /// is recorded, and then every index tuple is visited; a 2x3 array gives dimensions [2,3]
        /// and 6 values. A null element stays null. Class and struct elements become instance
        /// descriptors of their runtime type, and other values are stored as they are.
        /// </summary>
        private static void HandleArrayType( Array arr, CyInstanceDesc id, ArrayList values, CyArchiver ar ) {

            Type elementType = arr.GetType().GetElementType();

            // check that a CySerializable Attribute is declared on the base type.
            Type baseType = elementType;
            while( baseType.IsArray ) {
                baseType = baseType.GetElementType();
            }
            CyClassDesc.CheckValidAttr( baseType );

            id.m_pvt_dimensions = new int[arr.Rank];

            for( int i = 0; i < arr.Rank; i++ ) {
                id.m_pvt_dimensions[i] = arr.GetUpperBound( i ) + 1;
            }

            CyTupleEnumerator tupEnum = new CyTupleEnumerator( id.m_pvt_dimensions );
            while( tupEnum.MoveNext() ) {

                object obj = arr.GetValue( tupEnum.Current as int[] );

                // we can be null
                if( obj != null ) {

                    Type t = obj.GetType();
                    if( t.IsClass || CyClassDesc.IsStructType( t ) ) {

                        CyClassDesc desc = ar.pvt_GetClassDesc( t );
                        CyInstanceDesc objID = desc.pvt_GetInstDesc( obj, ar );
                        obj = objID;
                    }
                }

                values.Add( obj );
            }
        }

        /// <summary>
        /// The attribute and layout checks apply to the given type even when the referent is null.
        /// A null referent yields a null descriptor.
        /// </summary>
        private static void HandleClassOrStruct( object referent, CyArchiver ar, out CyInstanceDesc referentID, Type typeToUse  ) {

            //type of object could have been overriden
            Type tmpType = typeToUse;

            CyClassDesc.CheckValidAttr( tmpType );
            CyClassDesc.CheckValidLayout( tmpType );

            if( referent != null  ) {

                CyClassDesc desc = ar.pvt_GetClassDesc( tmpType );
                referentID = desc.pvt_GetInstDesc( referent, ar );
            }
            else {
                referentID = null;
            }
        }

        /// <summary>
        /// Fills the value list base-first and returns the index just past this class's slots.
        /// Example: a base returning 3 sets the value base to 3, and 2 own fields make the result
        /// 5. Arrays and strings take their own paths, return 0 and add no field slots. The method
        /// also rewrites this descriptor's value base from the base's result.
        /// </summary>
        private int GetInstDescHelper( object obj, CyArchiver ar, CyInstanceDesc id )
        {
            ArrayList values = id.m_pvt_values;

            // Special case: arrays
            Array arr = obj as System.Array;
            if( null != arr ) {

                HandleArrayType( arr, id, values, ar );
                return 0;
            }

            // since we are no longer allowing literal strings to be sent through the system
            // we need to handle the special case of strings being passed in the object fields.
            if( obj is string ) {
                values.Add( obj );
                return 0;
            }

            // Check whether we have to archive the base class
            
            if( null != m_baseDesc ) {

                m_valueBase = m_baseDesc.GetInstDescHelper( obj, ar, id );
            }

            // At this point, we know the next object should be added to the m_pvt_values list directly.
            foreach( KeyValuePair<string, System.Type> fieldInfo in m_map ) {
                
                // The field is looked up on this class with DeclaredOnly, matching how the map was
                // built. Inherited fields were added by the base call above.
                FieldInfo info = m_classType.GetField( fieldInfo.Key, BINDING_FLAGS );
                System.Type infoType = fieldInfo.Value;

                // just a sanity check
                Trace.Assert( info.FieldType == infoType, "Type system and this object agree" );

                object member = info.GetValue( obj );
                // The member's values can be null.

                System.Type tmpValueType = infoType;
                // The runtime type is used when the value is non-null, so a field declared as an
                // interface or base class is described by the object's actual type. A null value
                // falls back to the declared type.
                if( null != member ) {
                    tmpValueType = member.GetType();
                }

                // Reference, struct and interface values are stored as instance descriptors.
                // Primitives and enums are stored directly.
                if( tmpValueType.IsClass || CyClassDesc.IsStructType( tmpValueType ) || tmpValueType.IsInterface ) {
                    HandleClassOrStruct( member, ar, out CyInstanceDesc memberID, tmpValueType );
                    values.Add( memberID );
                }
                else {
                    values.Add( member );
                }
            }

            // Here, we have slapped in all of our local values.
            // We allow a 'custom serializer' to add additional values.
            if( OnBeforeSerializationHandler != null ) {
                // A custom hook runs after the local fields, with the instance descriptor and this
                // descriptor, and may add named extra values under this descriptor's key in the
                // custom map. Class and struct values found there are then replaced by their
                // instance descriptors.
                OnBeforeSerializationHandler.Invoke( obj, new Object[2] { id, this } );

                // THERE IS A PROBLEM HERE. Dictionary<x,x> is reported to have more elements
                // then are actually in it, after this loop!
                if( id.m_pvt_customMap != null && id.m_pvt_customMap.ContainsKey( this ) ) {

                    Dictionary<string, object> currDict = id.m_pvt_customMap[this];
                    // Replacements are collected in a separate dictionary, because assigning into
                    // a Dictionary while enumerating it throws InvalidOperationException.
                    Dictionary<string, object> newValueMap = new Dictionary<string, object>();

                    foreach( KeyValuePair<string,object> kvp in currDict ) {
                        if( kvp.Value != null ) {
                            Type t = kvp.Value.GetType();

                            if( t.IsClass || CyClassDesc.IsStructType( t ) ) {

                                HandleClassOrStruct( kvp.Value, ar, out CyInstanceDesc memberID, t );
                                newValueMap[kvp.Key] = memberID;
                            }
                        }
                    }

                    foreach( KeyValuePair<string,object> kvp in newValueMap ) {
                        currDict[kvp.Key] = kvp.Value;
                    }
                }
            }

            return m_valueBase + m_map.Count;
        }

        /// <summary>
        /// Rejects only explicit layout; sequential and auto layouts pass.
        /// </summary>
        private static bool HasValidLayout( Type type )
        {
            TypeAttributes info = type.Attributes & TypeAttributes.LayoutMask;

            return (info != TypeAttributes.ExplicitLayout);
        }

        public static void CheckValidLayout( System.Type t ) {
            if( false == HasValidLayout( t ) ) {
                String msg = "Invalid layout attribute specified for Type " + t.FullName;

                throw new CySerializationException( msg );
            }
        }
        /// <summary>
        /// Interfaces are exempt because the concrete type is checked when an actual object is met.
        /// </summary>
        public static void CheckValidAttr( System.Type t ) {

            CySerializable attr = CySerializable.HasAttribute( t );
            if( attr == null && false == t.IsInterface ) {
                String msg = "Source type (" + t.FullName + ") must have CySerializable attribute.";
                throw new CySerializationException( msg );
            }
        }

        /// <summary>
        /// The live, possibly shared field map, not a copy.
        /// </summary>
        internal SortedList<string, Type> pvt_Map {
            get { return m_map; }
        }

        public IEnumerator GetEnumerator()
        {
            return m_map.GetEnumerator();
        }

        // ISerializable implementation
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            throw new Exception( "The method or operation is not implemented." );
        }

        /// <summary>
        /// Writes a CDEF element with version, cVer and vBase attributes. Then come the class type
        /// (as a plain type for built-ins, otherwise through the mapper), an isGen flag with nested
        /// genericInfo for generics, a map element with one mapkvp per field, and a base element.
        /// The base element holds cd 0 for no base, an id already assigned, or a new id followed by
        /// the base's own CDEF nested inside it. DeserializeVersion1 reads the same order.
        /// </summary>
        public void WriteXml( XmlWriter writer, CyIdMap<Object> objIdMap, List<Type> knownTypes, CyArchiver ar )
        {
            writer.WriteStartElement( "CDEF" );
            writer.WriteAttributeString( "version", IMPLEMENTATION_VERSION );
            writer.WriteAttributeString( "cVer", m_version.ToString() );
            writer.WriteAttributeString( "vBase", m_valueBase.ToString() );
            // we don't use pvt_WriteParent as we don't inherit

            // Serialize the type of this class.
            if( false == m_classType.IsGenericType ) {
                if( m_classTypeGuid == "builtIn" ) {
                    CyXmlSerializableTools.WriteTypeInfo( writer, knownTypes, "classType", m_classType );
                }
                else {
                    CyXmlSerializableTools.WriteCyTypeInfo( writer, knownTypes, "classTypeGuid", m_classType );
                }
                writer.WriteAttributeString( "isGen", "false" );
            }
            else {
                if( m_classTypeGuid == "builtIn" ) {
                    CyXmlSerializableTools.WriteTypeInfo( writer, knownTypes, "classType", m_classType );
                }
                else {
                    CyXmlSerializableTools.WriteCyTypeInfo( writer, knownTypes, "classTypeGuid", m_classType );
                }
                writer.WriteAttributeString( "isGen", "true" );

                Type[] args = m_classType.GetGenericArguments();
                WriteXmlGeneric( writer, args, knownTypes, ar );
            }

            // PrivateMap
            writer.WriteStartElement( "map" );
            if( m_map != null ) {
                writer.WriteAttributeString( "count", m_map.Count.ToString() );
                foreach( KeyValuePair<string, Type> kvp in m_map ) {
                    writer.WriteStartElement( "mapkvp" );
                    writer.WriteAttributeString( "key", kvp.Key.ToString() );
                    // we can have nested generic types, and CyTypeMapper only works at the top level, hence
                    // we handle both of these cases here. Recursion for the win!
                    if( kvp.Value.IsGenericType ) {
                        // A generic field type must carry a Guid attribute; its arguments follow
                        // in a genericInfo element.
                        writer.WriteAttributeString( "isGen", "true" );

                        if( kvp.Value.IsDefined( typeof( GuidAttribute ), false ) ) {
                            CyXmlSerializableTools.WriteCyTypeInfo( writer, knownTypes, "guid", kvp.Value );
                        }
                        else {
                            string msg = string.Format( "Type {0} does not have Guid Attribute", kvp.Value.Name );
                            throw new CySerializationException( msg );
                        }

                        Type[] args = kvp.Value.GetGenericArguments();
                        WriteXmlGeneric( writer, args, knownTypes, ar );
                    }
                    else {
                        writer.WriteAttributeString( "isGen", "false" );

                        // Non-generic fields are written as plain type info when built-in and
                        // through the mapper otherwise, and that otherwise requires a Guid
                        // attribute.
                        if( CySerializable.IsBuiltinType( kvp.Value ) ) {
                            CyXmlSerializableTools.WriteTypeInfo( writer, knownTypes, "type", kvp.Value );
                        }
                        else {
                            if( kvp.Value.IsDefined( typeof( GuidAttribute ), false ) ) {
                                CyXmlSerializableTools.WriteCyTypeInfo( writer, knownTypes, "guid", kvp.Value );
                            }
                            else {
                                string msg = string.Format( "Type {0} does not have Guid Attribute", kvp.Value.Name );
                                throw new CySerializationException( msg );
                            }
                        }
                    }
                    writer.WriteEndElement();
                }
            }
            else {
                writer.WriteAttributeString( "count", "0" );
            }
            writer.WriteEndElement();

            // Write out the BaseDesc, if any
            writer.WriteStartElement( "base" );
            if( null != m_baseDesc ) {

                // A positive id means the base was already written, so only a reference is
                // emitted. Otherwise the base is registered first and then written inline.
                int idx = objIdMap[m_baseDesc];

                if( idx > 0 ) {
                    writer.WriteAttributeString( "cd", idx.ToString() );
                }
                else {
                    objIdMap.Add( m_baseDesc, out idx );
                    writer.WriteAttributeString( "cd", idx.ToString() );
                    m_baseDesc.WriteXml( writer, objIdMap, knownTypes, ar );
                }
            }
            else {
                writer.WriteAttributeString( "cd", "0" );
            }
            writer.WriteEndElement();

            writer.WriteEndElement();

            writer.Flush();
        }

        /// <summary>
        /// Writes a genericInfo element with a length and one type element per argument. Built-ins
        /// use the v attribute and Guid-attributed types use guid, with nested genericInfo when
        /// they are generic themselves. Anything else throws.
        /// </summary>
        private void WriteXmlGeneric( XmlWriter writer, Type[] types, List<Type> knownTypes, CyArchiver ar ) {
            // Genericinfo
            writer.WriteStartElement( "genericInfo" );

            writer.WriteAttributeString( "length", types.Length.ToString() );

            foreach( System.Type t in types ) {
                writer.WriteStartElement( "type" );
                if( CySerializable.IsBuiltinType( t ) ) {
                    CyXmlSerializableTools.WriteTypeInfo( writer, knownTypes, "v", t );
                }
                else if( t.IsDefined( typeof( GuidAttribute ), false ) ) {
                    CyXmlSerializableTools.WriteCyTypeInfo( writer, knownTypes, "guid", t );
                    // since this happens at mapping time, we save the mapping time.
                    // Also if the type mapping changes we don't need to remap this since we save
                    // the information.
                    if( t.IsGenericType ) {
                        Type[] args = t.GetGenericArguments();
                        WriteXmlGeneric( writer, args, knownTypes, ar );
                    }
                }
                else {
                    string msg = string.Format( "Non builtin Type {0} used in Generic does not have Guid Attribute", t.Name );
                    throw new CySerializationException( msg );
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// The current node must be an element whose version attribute equals
        /// IMPLEMENTATION_VERSION. Any other version, a missing one included, or a non-element node
        /// throws CySerializationException.
        /// </summary>
        public void ReadXml( XmlReader reader, CyIdMap<Object> objIdMap, Dictionary<int, Type> knownTypes ) {
            XmlNodeType nType = CyXmlSerializableTools.ReadToContent( reader );
            if( XmlNodeType.Element == nType ) {
                String version = reader["version"];

                switch( version ) {
                    
                    case IMPLEMENTATION_VERSION:
                        DeserializeVersion1( reader, objIdMap, knownTypes );
                        return;

                    default:
                        // we don't support this version.
                        String msg = "Unknown version " + version + " of CyClassDesc, can't parse this item.";
                        throw new CySerializationException( msg );
                }
            }

            // otherwise it's the wrong format
            String msg2 = "Invalid file format.";
            throw new CySerializationException( msg2 );
        }

        /// <summary>
        /// Reads the CDEF layout WriteXml produces, in the same order: attributes, class type,
        /// generic arguments, map entries, then base. It finishes by rebuilding the V2 field kinds
        /// and the handlers.
        /// </summary>
        private void DeserializeVersion1( XmlReader reader, CyIdMap<Object> objIdMap, Dictionary<int, Type> knownTypes ) {
            CyTypeMapper mapper = CyTypeMapper.GetInstance();
            m_version = UInt32.Parse( reader["cVer"] );
            m_valueBase = Int32.Parse( reader["vBase"] );

            //using new VERSION_1 serialization we can determine our types, Generic or not.
            m_classType = CyXmlSerializableTools.GetCyTypeInfo( reader, knownTypes, "classTypeGuid", "classType", mapper);
            if( reader["isGen"] == "true" ) {
                m_classType = ReadXmlGeneric( reader, mapper, m_classType, knownTypes );
            }
            // sanity check, should never happen.
            if( m_classType == null ) {
                throw new CySerializationException( "Unable to create type (missing type mapper attribute?)" );
            }

            m_replacementType = CyDeserializeAs.HasAttribute( m_classType );

            // now do mapping serialization
            CyInstanceDesc.ReadToNextContent( reader );
            // Int32.Parse throws if the count attribute is missing or not numeric.
            int count = Int32.Parse( reader["count"] );
            m_map = new SortedList<string, Type>( count );
            for( int i = 0; i < count; i++ ) {
                CyInstanceDesc.ReadToNextContent( reader );
                String key = reader["key"];
                String isBuiltin = reader["guid"];
                Type t;
                if( isBuiltin == "builtin" ) {
                    t = CyXmlSerializableTools.GetTypeInfo( reader, knownTypes, "type" );
                }
                else {
                    t = CyXmlSerializableTools.GetCyTypeInfo( reader, knownTypes, "guid", "type", mapper );
                }

                // are we a Generic type.
                if( reader["isGen"] == "true" ) {
                    t = ReadXmlGeneric( reader, mapper, t, knownTypes );
                }
                // there is a possability for there to be a mapping missing, we should still be able to complete this we just go to a 
                // null Type.
                m_map.Add( key, t );
            }
            CyInstanceDesc.ReadToNextContent( reader );
            // Base desc
            m_baseDesc = null;
            // cd 0 means no base. A known id reuses the descriptor already read. An unknown id
            // creates an empty descriptor, registers it before reading, and then reads the nested
            // CDEF into it.
            int baseidx = Int32.Parse( reader["cd"] );
            if( baseidx != 0 ) {
                m_baseDesc = (CyClassDesc)objIdMap.GetKeyById( baseidx );
                if( m_baseDesc == null ) {
                    objIdMap.Add( m_baseDesc = new CyClassDesc() );
                    m_baseDesc.ReadXml( reader, objIdMap, knownTypes );
                }
            }

            // Runs after the base is read, because InitV2 takes the base's slot count. When a base
            // exists, that count replaces the vBase read above.
            InitV2();
            // InitHookups
            m_handlers = InitHandlers( m_classType );
        }

        /// <summary>
        /// Reads the length, then each argument through a mapper-based lookup, recursing for
        /// arguments that are themselves generic. The base type is then closed over the arguments
        /// in the order read.
        /// </summary>
        private Type ReadXmlGeneric( XmlReader reader, CyTypeMapper mapper, Type genericBase, Dictionary<int, Type> knownTypes ) {
            // Genericinfo
            CyInstanceDesc.ReadToNextContent( reader );
            int length = Int32.Parse( reader["length"] );

            List<Type> typeList = new List<Type>( length );

            for( int i = 0; i < length; i++ ) {
                CyInstanceDesc.ReadToNextContent( reader );
                // We force a mapping lookup as the underlying type will be CySerializable
                Type t = CyXmlSerializableTools.GetCyTypeInfo( reader, knownTypes, "guid", "v", mapper );
                if( t.IsGenericType ) {
                    t = ReadXmlGeneric( reader, mapper, t, knownTypes );
                }
                typeList.Add( t );
            }

            return genericBase.MakeGenericType( typeList.ToArray() );
        }

        /// <summary>
        /// Binary form of the same description: a leading tag byte, the implementation version
        /// string, class version, value base, class type with a tag, a generic flag with argument
        /// block, field count and entries, then the base id. The base id is 0 for none, an existing
        /// id, or a new id followed immediately by the base's own block.
        /// </summary>
        public void WriteBin( Stream stream, CyIdMap<Object> objIdMap, List<Type> knownTypes ) {
            // use notable numbers for clarity
            stream.WriteByte( 17 );

            CyBinaryTools.WriteString( stream, IMPLEMENTATION_VERSION );

            CyBinaryTools.WriteUInt( stream, m_version );
            CyBinaryTools.WriteInt( stream, m_valueBase );

            // Serialize the type of this class.
            if( false == m_classType.IsGenericType ) {
                if( m_classTypeGuid == "builtIn" ) {
                    CyBinaryTools.WriteTypeInfo( stream, knownTypes, 20, m_classType );
                }
                else {
                    CyBinaryTools.WriteCyTypeInfo( stream, knownTypes, 21, m_classType );
                }
                CyBinaryTools.WriteBool( stream, false );
            }
            else {
                if( m_classTypeGuid == "builtIn" ) {
                    CyBinaryTools.WriteTypeInfo( stream, knownTypes, 20, m_classType );
                }
                else {
                    CyBinaryTools.WriteCyTypeInfo( stream, knownTypes, 21, m_classType );
                }
                CyBinaryTools.WriteBool( stream, true );
                
                Type[] args = m_classType.GetGenericArguments();
                WriteBinGeneric( stream, args, knownTypes );
            }

            // Write out the private field map
            if( m_map != null ) {
                CyBinaryTools.WriteInt( stream, m_map.Count );
                foreach( KeyValuePair<string, Type> kvp in m_map ) {
                    // Each entry is the field name, a generic flag, and the type info, with an
                    // argument block when the type is generic.
                    CyBinaryTools.WriteString( stream, kvp.Key );
                    // handle Generic types
                    if( kvp.Value.IsGenericType ) {
                        CyBinaryTools.WriteBool( stream, true );
                        if( kvp.Value.IsDefined( typeof( GuidAttribute ), false ) ) {
                            CyBinaryTools.WriteCyTypeInfo( stream, knownTypes, 22, kvp.Value );
                        }
                        else {
                            string msg = string.Format( "Type {0} does not have Guid Attribute", kvp.Value.Name );
                            throw new CySerializationException( msg );
                        }

                        Type[] args = kvp.Value.GetGenericArguments();
                        WriteBinGeneric( stream, args, knownTypes );
                    }
                    else {
                        CyBinaryTools.WriteBool( stream, false );

                        if( CySerializable.IsBuiltinType( kvp.Value ) ) {
                            CyBinaryTools.WriteTypeInfo(stream, knownTypes, 23, kvp.Value);
                        }
                        else {
                            if( kvp.Value.IsDefined( typeof( GuidAttribute ), false ) ) {
                                CyBinaryTools.WriteCyTypeInfo( stream, knownTypes, 22, kvp.Value );
                            }
                            else {
                                string msg = string.Format( "Type {0} does not have Guid Attribute", kvp.Value.Name );
                                throw new CySerializationException( msg );
                            }
                        }
                    }
                }
            }
            else {
                CyBinaryTools.WriteInt( stream, 0 );
            }

            // Write out the BaseDesc, if any
            if( null != m_baseDesc ) {
                // As in WriteXml, a positive id is emitted as a reference only, and a new base is
                // registered and then written right after its id.
                int idx = objIdMap[m_baseDesc];
                if( idx > 0 ) {
                    CyBinaryTools.WriteInt( stream, idx );
                }
                else {
                    objIdMap.Add( m_baseDesc, out idx );
                    CyBinaryTools.WriteInt( stream, idx );
                    m_baseDesc.WriteBin( stream, objIdMap, knownTypes );
                }
            }
            else {
                CyBinaryTools.WriteInt( stream, 0 );
            }

            stream.Flush();
        }

        /// <summary>
        /// Writes a tag byte, the argument count, then each argument's type info. Guid-attributed
        /// generic arguments carry their own nested block. A non-built-in argument without a Guid
        /// attribute throws.
        /// </summary>
        private void WriteBinGeneric( Stream stream, Type[] types, List<Type> knownTypes ) {
            // Genericinfo
            stream.WriteByte( 25 );

            CyBinaryTools.WriteInt( stream, types.Length );

            foreach( System.Type t in types ) {
                if( CySerializable.IsBuiltinType( t ) ) {
                    CyBinaryTools.WriteTypeInfo( stream, knownTypes, 24, t );
                }
                else if( t.IsDefined( typeof( GuidAttribute ), false ) ) {
                    CyBinaryTools.WriteCyTypeInfo( stream, knownTypes, 22, t );
                    // since this happens at mapping time, we save the mapping time.
                    // Also if the type mapping changes we don't need to remap this since we save
                    // the information.
                    if( t.IsGenericType ) {
                        Type[] args = t.GetGenericArguments();
                        WriteBinGeneric( stream, args, knownTypes );
                    }
                }
                else {
                    string msg = string.Format( "Non builtin Type {0} used in Generic does not have Guid Attribute", t.Name );
                    throw new CySerializationException( msg );
                }
            }
        }

        /// <summary>
        /// The first byte must match the tag WriteBin writes. At end of stream ReadByte returns -1,
        /// which casts to 255, fails the check and reports an invalid format. An unknown version
        /// string throws as well.
        /// </summary>
        public void ReadBin( Stream stream, CyIdMap<Object> objIdMap, Dictionary<int, Type> knownTypes ) {
            // use constant numbers for clarity.
            int tmp = stream.ReadByte();
            byte type = (byte)tmp;
            if(17 == type) {
                String implType = CyBinaryTools.ReadString( stream );
                switch(implType) {
                    case IMPLEMENTATION_VERSION :
                        DeserializeBinVersion1( stream, objIdMap, knownTypes );
                        return;

                    default:
                        // we don't support this version.
                        String msg = "Unknown version " + implType + " of CyClassDesc, can't parse this item.";
                        throw new CySerializationException( msg );
                }
            }

            // otherwise it's the wrong format
            String msg2 = "Invalid file format.";
            throw new CySerializationException( msg2 );
        }

        /// <summary>
        /// Reads the WriteBin layout in order. Base descriptors are resolved or read the same way
        /// as in DeserializeVersion1, and InitV2 runs after the base is known.
        /// </summary>
        private void DeserializeBinVersion1( Stream stream, CyIdMap<Object> objIdMap, Dictionary<int, Type> knownTypes ) {
            CyTypeMapper mapper = CyTypeMapper.GetInstance();
            m_version = CyBinaryTools.ReadUInt( stream );
            m_valueBase = CyBinaryTools.ReadInt( stream );

            //using new VERSION_1 serialization we can determine our types, Generic or not.
            m_classType = CyBinaryTools.GetCyTypeInfo(stream, knownTypes, mapper);
            bool bGen = CyBinaryTools.ReadBool( stream );
            if( bGen ) {
                m_classType = ReadBinGeneric( stream, mapper, m_classType, knownTypes );
            }
            // sanity check, should never happen.
            if( m_classType == null ) {
                throw new CySerializationException( "Unable to create type (missing type mapper attribute?)" );
            }

            m_replacementType = CyDeserializeAs.HasAttribute( m_classType );

            // now do mapping serialization
            int count = CyBinaryTools.ReadInt( stream );
            m_map = new SortedList<string, Type>( count );
            for( int i = 0; i < count; i++ ) {
                String key = CyBinaryTools.ReadString( stream );
                bGen = CyBinaryTools.ReadBool( stream );

                Type t = CyBinaryTools.GetCyTypeInfo( stream, knownTypes, mapper );

                // are we a Generic type.
                if( bGen ) {
                    t = ReadBinGeneric( stream, mapper, t, knownTypes );
                }
                m_map.Add( key, t );
            }
            // Base desc
            m_baseDesc = null;
            // 0 means no base. An unknown id is registered as an empty descriptor before its
            // nested block is read.
            int baseidx = CyBinaryTools.ReadInt( stream );
            if( baseidx != 0 ) {
                m_baseDesc = (CyClassDesc)objIdMap.GetKeyById( baseidx );
                if( m_baseDesc == null ) {
                    objIdMap.Add( m_baseDesc = new CyClassDesc() );
                    m_baseDesc.ReadBin( stream, objIdMap, knownTypes );
                }
            }

            InitV2();
            // InitHookups
            m_handlers = InitHandlers( m_classType );
        }

        /// <summary>
        /// Consumes the leading byte written by WriteBinGeneric, then the count and each argument,
        /// recursing for generic arguments before closing the base type over them.
        /// </summary>
        private Type ReadBinGeneric( Stream stream, CyTypeMapper mapper, Type genericBase, Dictionary<int, Type> knownTypes ) {
            // Genericinfo
            stream.ReadByte(); // Check the tag to verify this is a valid generic.
            int length = CyBinaryTools.ReadInt( stream );

            List<Type> typeList = new List<Type>( length );

            for( int i = 0; i < length; i++ ) {
                // We force a mapping lookup as the underlying type will be CySerializable
                Type t = CyBinaryTools.GetCyTypeInfo( stream, knownTypes, mapper );
                if( t.IsGenericType ) {
                    t = ReadBinGeneric( stream, mapper, t, knownTypes );
                }
                typeList.Add( t );
            }

            return genericBase.MakeGenericType( typeList.ToArray() );
        }

        /// <summary>
        /// DeclaredOnly keeps inherited fields out of a class's own map; those are covered by the
        /// base descriptor chain.
        /// </summary>
        public const BindingFlags BINDING_FLAGS =
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
    
    }
}
