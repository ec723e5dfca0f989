/*
 * String comparer that stores one StringComparison mode and uses it for ordering, equality and
 * hashing, so it can serve both sorted and hashed collections. Instances come only from the static
 * properties, and each access returns a new object. The mode field is excluded from normal
 * serialization. The version-1 hooks write it as its enum name in a custom field and parse it back
 * at fixup. The V2 hooks park the mode in m_serData around serialization and restore it at fixup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    [CyTypeMapper]
    [Guid( "BADDAFCF-A7D2-4708-AF96-53343CCB158D" ) ]
    [CySerializable( Version = 1 )]
    public class CyStringComparer : IComparer<string>, IEqualityComparer<string>, ICyArchiverHooks
    {
        // member vars
        private const string TYPE_FIELD = "cmp_type";
        /// <summary>
        /// Not serialized directly; the hooks below carry it.
        /// </summary>
        [CyNonSerializable] private StringComparison m_type;
        /// <summary>
        /// Holds a value only between the V2 before- and after-serialization hooks, and after V2
        /// deserialization until fixup clears it.
        /// </summary>
        private object m_serData;

        // de/ser
        protected CyStringComparer( StringComparison type )
        {
            m_type = type;
        }

        /// <summary>
        /// Leaves m_type at its default, CurrentCulture (value 0), until a fixup hook restores the
        /// stored mode.
        /// </summary>
        protected CyStringComparer(CyArchiver ar)
        {
            ZalroVio.SuppressUnused( ar );
        }

        [CyOnDeserializationFixup]
		void ICyArchiverHooks.DeserializationFixup( CyInstanceDesc inst, CyClassDesc oldCD )
        {
            var sType = (string)inst.GetCustomField( oldCD, TYPE_FIELD );
            StrToType( sType );
        }

        private void StrToType( string str )
        {
            // A name written by BeforeSerializationHook, such as "OrdinalIgnoreCase", parses back
            // to the same member. A null or unknown name makes Enum.Parse throw.
            m_type = (StringComparison)Enum.Parse(typeof(StringComparison), str);
        }

        [CyOnBeforeSerialization]
        void ICyArchiverHooks.BeforeSerializationHook( CyInstanceDesc inst, CyClassDesc cd )
        {
            inst.SetCustomField( cd, TYPE_FIELD, m_type.ToString() );
        }

        // V2
        [SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode" )]
        [CyOnBeforeSerializationV2]
        private void BeforeSerializationHookV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused( ar );
            // Boxes the mode into m_serData, the field that carries it in V2;
            // AfterSerializationHookV2 clears it again.
            m_serData = m_type;
        }

        [CyOnAfterSerializationV2]
        [SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode" )]
        private void AfterSerializationHookV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused( ar );
            m_serData = null;
        }

        [SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode" )]
        [CyOnDeserializationFixupV2]
        private void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused( inst );
            ZalroVio.SuppressUnused( oldCD );
            // The unboxing cast requires m_serData to hold a StringComparison and throws if it is
            // null.
            m_type = (StringComparison) m_serData;
            m_serData = null;
        }

        // accessors
        public static CyStringComparer CurrentCulture
        {
            get { return new CyStringComparer(StringComparison.CurrentCulture);}
        }

        public static CyStringComparer CurrentCultureIgnoreCase
        {
            get { return new CyStringComparer(StringComparison.CurrentCultureIgnoreCase);}
        }

        public static CyStringComparer InvariantCulture
        {
            get { return new CyStringComparer(StringComparison.InvariantCulture);}
        }
    
    
        public static CyStringComparer InvariantCultureIgnoreCase
        {
            get { return new CyStringComparer(StringComparison.InvariantCultureIgnoreCase);}
        }
        public static CyStringComparer Ordinal
        {
            get { return new CyStringComparer(StringComparison.Ordinal);}
        }
    
        public static CyStringComparer OrdinalIgnoreCase
        {
            get { return new CyStringComparer(StringComparison.OrdinalIgnoreCase);}
        }

        public int Compare(string x, string y)
        {
            return string.Compare(x, y, m_type);
        }

        public bool Equals(string x, string y)
        {
            return string.Equals(x, y, m_type);
        }

        public int GetHashCode(string obj)
        {
            // Hashes with the framework comparer for the same mode, which keeps GetHashCode
            // consistent with Equals. For example, under OrdinalIgnoreCase "abc" and "ABC" are
            // equal and hash alike. A mode outside the six cases hashes every string to 0.
            switch(m_type)
            {
                case StringComparison.CurrentCulture:
                    return StringComparer.CurrentCulture.GetHashCode(obj);
                case StringComparison.CurrentCultureIgnoreCase:
                    return StringComparer.CurrentCultureIgnoreCase.GetHashCode(obj);
                case StringComparison.InvariantCulture:
                    return StringComparer.InvariantCulture.GetHashCode(obj);
                case StringComparison.InvariantCultureIgnoreCase:
                    return StringComparer.InvariantCultureIgnoreCase.GetHashCode(obj);
                case StringComparison.Ordinal:
                    return StringComparer.Ordinal.GetHashCode(obj);
                case StringComparison.OrdinalIgnoreCase:
                    return StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
                default:
                    return 0;
            }

        }
    }
}
