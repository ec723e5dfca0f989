/*
 * Caches, per type, the reflection data and emitted delegates the archiver uses. Constructor
 * scanning finds the attributed hook methods and the constructors, and the Prepare methods turn
 * them into IL-emitted delegates through CyArchiver when first needed. Emission is guarded by a
 * per-instance lock and keyed on a null check, so a Prepare call can be repeated and only the
 * first one emits code. The V2 delegate properties stay null until the matching Prepare method has
 * run, so callers must prepare before reading them. PrepareForCloningV2 also runs the other two
 * Prepare methods.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace NorleNo.Common.Base
{
    #region Serialization

    internal class CySerializationHandlers
    {
        /// <summary>
        /// Constructor taking a CyArchiver; it stays null for built-in types, which the scanning
        /// constructor lets through without one.
        /// </summary>
        private ConstructorInfo m_deserCtor;
        private MethodInfo m_onBeforeSerializationHandler;
        private MethodInfo m_onDeserializationFixupHandler;

        /// <summary>
        /// Emitted wrappers around the V2 hook MethodInfos below; they are built by the Prepare
        /// methods and stay null until then, or when the type has no such hook.
        /// </summary>
        private OnSerDelegateV2 m_onBeforeSerializationHandlerV2;
        private OnSerDelegateV2 m_onAfterSerializationHandlerV2;
        private OnDeSerDelegateV2 m_onDeserializationFixupHandlerV2;


        // IL emitted code
        private DnyamicSerDelegateV2 m_dynamicSerV2; // The emitted serialization code
        private DnyamicSerDelegateV2 m_dynamicSerDbgV2; // The emitted serialization code in dbg mode

        private InstanceCreator m_deserCtorDel; // The emitted deserialization ctor code

        // some more IL code
        private MethodInfo m_onBeforeSerMIV2;
        private MethodInfo m_onAfterSerMIV2;
        private MethodInfo m_onDeserializationFixupHandlerMIV2;
        private DnyamicCloneDelegateV2 m_dynClonerV2;
        private DnyamicCloneDelegateV2 m_dynClonerDbgV2;
        /// <summary>
        /// Constructor the emitted instance creator calls: the CyArchiver constructor when present,
        /// otherwise the parameterless one.
        /// </summary>
        private ConstructorInfo m_ctorV2;
        private MethodInfo m_clonerV2;
        private DnyamicFastCloneDelegateV2 m_dynFastClonerV2;
        /// <summary>
        /// Stays true when the type has no CyClonerV2 method, so CallFixupForFastClonerV2 then
        /// depends only on the fixup delegate.
        /// </summary>
        private bool m_clonerCallFixupV2 = true;

        private object m_lock; // a lock for lazy il code emission
        private Type m_type;

        /// <summary>
        /// Sets only the type and the lock; no hooks or constructors are looked up, so every
        /// MethodInfo and ConstructorInfo stays null.
        /// </summary>
        public CySerializationHandlers(Type type)
        {
            m_type = type;
            m_lock = new object();
        }

        /// <summary>
        /// Scans the methods visible under BINDING_FLAGS for the six hook attributes. Each
        /// attribute may mark at most one method, and a second one throws CySerializationException.
        /// A single method carrying several of the attributes fills each matching slot.
        /// </summary>
        public CySerializationHandlers(Type type, BindingFlags BINDING_FLAGS)
        {
            m_type = type;
            m_lock = new object();
            MethodInfo[] smis = type.GetMethods(BINDING_FLAGS);
            foreach (MethodInfo mi in smis)
            {
                object[] attrs = mi.GetCustomAttributes(typeof(CyOnBeforeSerialization), false);
                if (attrs.Length > 0)
                {
                    if (null != m_onBeforeSerializationHandler)
                        throw new CySerializationException("Only one OnBeforeSerialization handler is permitted");
                    m_onBeforeSerializationHandler = mi;
                }

                attrs = mi.GetCustomAttributes(typeof(CyOnDeserializationFixup), false);
                if (attrs.Length > 0)
                {
                    if (null != m_onDeserializationFixupHandler)
                        throw new CySerializationException("Only one OnDeserializationFixup handler is permitted");
                    m_onDeserializationFixupHandler = mi;
                }

                attrs = mi.GetCustomAttributes(typeof(CyOnBeforeSerializationV2), false);
                if (attrs.Length > 0)
                {
                    if (null != m_onBeforeSerMIV2)
                        throw new CySerializationException("Only one CyOnBeforeSerializationV2 handler is permitted");
                    m_onBeforeSerMIV2 = mi;
                }

                attrs = mi.GetCustomAttributes(typeof(CyOnAfterSerializationV2), false);
                if (attrs.Length > 0)
                {
                    if (null != m_onAfterSerMIV2)
                        throw new CySerializationException("Only one CyOnAfterSerializationV2 handler is permitted");
                    m_onAfterSerMIV2 = mi;
                }

                attrs = mi.GetCustomAttributes(typeof(CyOnDeserializationFixupV2), false);
                if (attrs.Length > 0)
                {
                    if (null != m_onDeserializationFixupHandlerMIV2)
                        throw new CySerializationException("Only one CyOnDeserializationFixupV2 handler is permitted");
                    m_onDeserializationFixupHandlerMIV2 = mi;
                }

                attrs = mi.GetCustomAttributes(typeof(CyClonerV2), false);
                if (attrs.Length > 0)
                {
                    if (null != m_clonerV2)
                        throw new CySerializationException("Only one CyClonerV2 handler is permitted");
                    m_clonerV2 = mi;
                    // The attribute's CallFixup, true by default, is kept for
                    // CallFixupForFastClonerV2.
                    CyClonerV2 cloner = (CyClonerV2)attrs[0];
                    m_clonerCallFixupV2 = cloner.CallFixup;
                }
            }

            // If the DeSer hook has not beek found, use the generic one.
            if (null == m_onDeserializationFixupHandlerMIV2)
                m_onDeserializationFixupHandlerMIV2 = m_onDeserializationFixupHandler;

            // Looks for a constructor taking a single CyArchiver; a type lacking one is rejected
            // unless IsBuiltinType holds for it.
            m_deserCtor = type.GetConstructor(BINDING_FLAGS,
                                           null,
                                           new Type[] { typeof(CyArchiver) },
                                           null);
            if (null == m_deserCtor && !CySerializable.IsBuiltinType(type))
            {
                string s = "Cannot locate deserialization constructor for type " + type.FullName;
                throw new CySerializationException(s);
            }

            // Built-in types fall back to a parameterless constructor; a type with neither kind of
            // constructor makes construction throw.
            ConstructorInfo c = m_deserCtor;
            if (null == c)
            {
                c =  type.GetConstructor(BINDING_FLAGS,
                                                null,
                                                Type.EmptyTypes,
                                                null);
                if (null == c )
                {
                    string s = string.Format("No appropriate ctor defined for deserialization for type " + type.FullName);
                    throw new CySerializationException(s);
                }
            }
            m_ctorV2 = c;

        }

        /// <summary>
        /// Emits the serializer and any before and after hooks, on the first call only. The null
        /// check on m_dynamicSerV2 guards all three, so a later call does nothing.
        /// </summary>
        public void PrepareForSerializationV2()
        {
            lock (m_lock)
            {
                if (null == m_dynamicSerV2)
                {
                    m_dynamicSerV2 = CyArchiver.EmitSerializationCode(m_type, false);
                    if (null != m_onAfterSerMIV2)
                        m_onAfterSerializationHandlerV2 = CyArchiver.EmitSerHookDelegate(m_type, m_onAfterSerMIV2, ".AfterSer");
                    if (null != m_onBeforeSerMIV2)
                        m_onBeforeSerializationHandlerV2 = CyArchiver.EmitSerHookDelegate(m_type, m_onBeforeSerMIV2, ".BeforeSer");
                }
            }
        }

        /// <summary>
        /// Emits the normal and debug cloners, plus a fast cloner when a CyClonerV2 method was
        /// found, then prepares serialization and deserialization. Those two calls sit outside this
        /// lock and take it themselves.
        /// </summary>
        public void PrepareForCloningV2()
        {
            lock (m_lock)
            {
                if (null == m_dynClonerV2 )
                {
                    if (m_clonerV2 != null)
                    {
                        m_dynFastClonerV2 = CyArchiver.EmitFastCloningCode(m_type,m_clonerV2);
                    }
                    m_dynClonerV2 = CyArchiver.EmitCloningCode(m_type,false);
                    m_dynClonerDbgV2 = CyArchiver.EmitCloningCode(m_type, true);
                }
            }
            PrepareForSerializationV2();
            PrepareForDeSerializationV2();

        }

        /// <summary>
        /// Emits the instance creator from m_ctorV2 and the V2 fixup hook. That hook may be the V1
        /// fixup method, picked up by the fallback in the scanning constructor.
        /// </summary>
        public void PrepareForDeSerializationV2()
        {
            lock (m_lock)
            {
                if (null == m_deserCtorDel )
                {
                    m_deserCtorDel = CyArchiver.EmitCtorCall(m_type, m_ctorV2);
                    if (null != m_onDeserializationFixupHandlerMIV2)
                        m_onDeserializationFixupHandlerV2 = CyArchiver.EmitDeSerHookDelegate(m_type, m_onDeserializationFixupHandlerMIV2);
                }
            }
        }

        public ConstructorInfo DeserCtor
        {
            get { return m_deserCtor; }

        }

        public MethodInfo OnBeforeSerializationHandler
        {
            get { return m_onBeforeSerializationHandler; }

        }

        public MethodInfo OnDeserializationFixupHandler
        {
            get { return m_onDeserializationFixupHandler; }

        }

        public OnSerDelegateV2 OnBeforeSerializationHandlerV2
        {
            get { return m_onBeforeSerializationHandlerV2; }

        }

        public OnSerDelegateV2 OnAfterSerializationHandlerV2
        {
            get { return m_onAfterSerializationHandlerV2; }
        }

        public OnDeSerDelegateV2 OnDeserializationFixupHandlerV2
        {
            get { return m_onDeserializationFixupHandlerV2; }
        }

        public DnyamicSerDelegateV2 DynamicSerV2
        {
            get { return m_dynamicSerV2; }
        }

        /// <summary>
        /// Unlike the other delegates, the debug serializer is emitted on the first read of this
        /// property rather than by PrepareForSerializationV2.
        /// </summary>
        public DnyamicSerDelegateV2 DynamicSerDbgV2
        {
            get 
            { 
                if (null == m_dynamicSerDbgV2)
                    m_dynamicSerDbgV2 = CyArchiver.EmitSerializationCode(m_type, true);
                return m_dynamicSerDbgV2; 
            }
        }

        public InstanceCreator DeserCtorDel
        {
            get { return m_deserCtorDel; }

        }

        public MethodInfo BeforeSerMIV2
        {
            get { return m_onBeforeSerMIV2; }

        }

        public MethodInfo AfterSerMIV2
        {
            get { return m_onAfterSerMIV2; }

        }
        public MethodInfo DeserializationFixupHandlerMIV2
        {
            get { return m_onDeserializationFixupHandlerMIV2; }
        }

        public DnyamicCloneDelegateV2 ClonerV2
        {
            get { return m_dynClonerV2; }
        }

        public DnyamicCloneDelegateV2 ClonerDbgV2
        {
            get { return m_dynClonerDbgV2; }
        }

        public DnyamicFastCloneDelegateV2 FastClonerV2
        {
            get { return m_dynFastClonerV2; }
        }


        /// <summary>
        /// True only when the cloner allows fixup and a fixup delegate exists. A CyClonerV2 with
        /// CallFixup = false gives false, and so does any type before PrepareForDeSerializationV2
        /// has run.
        /// </summary>
        public bool CallFixupForFastClonerV2
        {
            get { return m_clonerCallFixupV2 && (null != OnDeserializationFixupHandlerV2); }
        }
    }
   
    #endregion // Serialization
}
