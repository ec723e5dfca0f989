using System;

namespace NorleNo.Common.Base {
    /// <summary><para>
    /// Indicates what xml element name to use for a given type.  If a parser encounters
    /// the element name, it might be able to instantiate that type and return it.
    /// </para></summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class CyXmlElementNameAttribute : Attribute {
        /// <summary>
        /// Read by the XML parser to map an element name to the class carrying it.
        /// </summary>
        public string ElementName { get { return m_nodeName; } }
        public CyXmlElementNameAttribute(string elementName) { m_nodeName = elementName; }
        string m_nodeName;
    }

    /// <summary><para>
    /// Indicates which child types a given type allows underneath its 
    /// element tag.
    /// </para></summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum, AllowMultiple = true, Inherited = false)]
    public sealed class CyXmlChildTypesAttribute : Attribute {
        /// <summary>
        /// AllowMultiple is set, so a type may list its child types across several attributes.
        /// </summary>
        public Type[] Types { get { return m_types; } }
        public CyXmlChildTypesAttribute(params Type[] types) { m_types = types; }
        Type[] m_types;
    }

    /// <summary><para>
    /// Indicated which attribute names the owning method can parse.
    /// </para></summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    public sealed class CyXmlAttrMapperAttribute : Attribute { public CyXmlAttrMapperAttribute() { } }

    /// <summary><para>
    /// Indicates that this class can accept and use the default attribute mapper for it's type.
    /// </para></summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class CyXmlUseDefaultAttrMapperAttribute : Attribute { public CyXmlUseDefaultAttrMapperAttribute() { } }

    /// <summary><para>
    /// Indicates a method on the owning type that should be called when a new child is parsed
    /// within its owning element.
    /// </para></summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public sealed class CyXmlChildContentHandlerAttribute : Attribute { public CyXmlChildContentHandlerAttribute() { } }

    /// <summary><para>
    /// Indicates a method on the owning type that should be called when a new child is parsed
    /// within its owning element.
    /// </para></summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public sealed class CyXmlChildAddedHandlerAttribute : Attribute { public CyXmlChildAddedHandlerAttribute() { } }

    /// <summary><para>
    /// Indicates the current element name that should be used to resolve instances
    /// of the owning typename.
    /// </para></summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum, AllowMultiple = false, Inherited = false)]
    public sealed class CyXmlTypeAliasAttribute : Attribute {
        string m_aliasName;
        public CyXmlTypeAliasAttribute(string aliasName) { m_aliasName = aliasName; }
        public string AliasName { get { return m_aliasName; } }
    }

    /// <summary><para>
    /// Indicates the method to call that will instantiate a object of its declared type given 
    /// an xml reader.
    /// </para></summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public sealed class CyXmlCreateHandlerAttribute : Attribute { public CyXmlCreateHandlerAttribute() { } }
}
