/*
 * Defines the attributes that mark types and members for the archiver. CySerializable carries a
 * per-type version and capped and deferred flags, CyNonSerializable marks fields, two method-only
 * markers carry no members, and CyDeserializeAs names a replacement type.
 * CySerializable.HasAttribute resolves arrays to their innermost element type and caches each
 * lookup per type in a locked static dictionary, misses included.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false)]
    public sealed class CySerializable : Attribute
    {
        private uint m_version;
        private bool m_isCapped;
        private bool m_isDeferred;

        public static CySerializable HasAttribute (Type type)
        {
            CySerializable csa = null;
			
			if (type.IsArray)
			{
				Type t = type.GetElementType ();
				while (t.IsArray)
					t = t.GetElementType ();
				type = t;
			}
			
			lock (m_typeAttrMap)
			{
				if (!m_typeAttrMap.TryGetValue (type, out csa))
				{
					// Builtin types get the shared default attribute (version 1) and are not
					// cached, so they are checked again on every call.
					if (IsBuiltinType (type))
						return s_defaultSerializableAttr;
					
					object[] attr = type.GetCustomAttributes (typeof(CySerializable), false);
					if (attr.Length > 0)
						csa = (CySerializable)attr[0];
						
					// A null entry is cached too, so a type without the attribute costs only one
					// reflection lookup.
					m_typeAttrMap.Add (type, csa);
				}
			}
            return csa;
        }
		
		/// <summary>
		/// Shared by all threads and guarded by locking on the dictionary itself.
		/// </summary>
		private static Dictionary<Type, CySerializable> m_typeAttrMap = new Dictionary<Type, CySerializable>();
		private static CySerializable s_defaultSerializableAttr = new CySerializable ();

        public CySerializable()
        {
            m_version = 1;
            m_isCapped = false;
            m_isDeferred = false;
        }

        public uint Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

        public bool IsCapped
        {
            get { return m_isCapped; }
            set { m_isCapped = value; }
        }

        public bool IsDeferred
        {
            get { return m_isDeferred; }
            set { m_isDeferred = value; }
        }

        public static bool IsBuiltinType (Type t)
        {
            return t == typeof(Object) || t == typeof(string) || t == typeof(Array) ||
                        t == typeof(ValueType) || t.IsPrimitive || t.IsArray;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false)]
    public sealed class CyNonSerializable : Attribute
    {
        public static bool HasAttribute (System.Reflection.FieldInfo fi)
        {
            // Only attributes declared directly on the field count, since inherit is false.
            object[] attr = fi.GetCustomAttributes (typeof(CyNonSerializable), false);
            return attr.Length > 0;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CyOnDeserializationFixup : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CyOnBeforeSerialization : Attribute
    {
    }
	
    [AttributeUsage(AttributeTargets.Class|AttributeTargets.Struct, AllowMultiple=false)]
    public sealed class CyDeserializeAs : Attribute
    {
		string m_name;
		public CyDeserializeAs (string name)
		{
			m_name = name;
		}
		
		public string Name
		{ get { return m_name; } }
		
		public static System.Type HasAttribute (Type type)
		{
			Type t = null;
			if (type.IsDefined (typeof(CyDeserializeAs), false))
			{
				object[] attr = type.GetCustomAttributes (typeof(CyDeserializeAs), false);
				if (attr.Length > 0)
				{
					string name = ((CyDeserializeAs)attr[0]).m_name;
					// Unless the name is assembly-qualified, Type.GetType searches only the
					// calling assembly and mscorlib; when it finds nothing it returns null, and
					// null is returned after a Trace.Fail.
					t = Type.GetType (name);
					if (t == null)
					{
						System.Diagnostics.Trace.Fail (
							"Could not find replacement type of CyDeserializeAs");
					}
				}
			}
			return t;
		}
    }
}
