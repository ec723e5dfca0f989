using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Marks the method the V2 archiver calls on an object before its fields are written:
    /// void M(CyArchiver ar).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CyOnBeforeSerializationV2 : Attribute
    {
    }

    /// <summary>
    /// Marks the method the V2 archiver calls on an object after its fields are written:
    /// void M(CyArchiver ar).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CyOnAfterSerializationV2 : Attribute
    {
    }

    /// <summary>
    /// Marks the method the V2 archiver calls once the whole object graph is loaded or cloned:
    /// void M(CyInstanceDesc inst, CyClassDesc oldCD).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CyOnDeserializationFixupV2 : Attribute
    {
    }

    /// <summary>
    /// Marks a custom cloner used by CyArchiver.DeepClone: T M(ICyCloneHelper helper). The clone
    /// registers itself with helper.AddToMap and clones its members through
    /// helper.GetClonedItem. CallFixup tells whether the V2 fixup still runs on the clone.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CyClonerV2 : Attribute
    {
        private bool m_callFixup = true;

        public bool CallFixup
        {
            get { return m_callFixup; }
            set { m_callFixup = value; }
        }
    }

    /// <summary>
    /// Documents that a parameter is only read, never changed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class ConstAttribute : Attribute
    {
    }

    /// <summary>
    /// Documents that a parameter or value may be null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class NullableAttribute : Attribute
    {
    }
}
