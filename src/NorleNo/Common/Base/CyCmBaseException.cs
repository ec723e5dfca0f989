using System;
using System.Runtime.Serialization;

namespace NorleNo.Common.Base
{

    /// <summary>
    /// Serialization needs this attribute plus the protected (info, context) constructor below.
    /// Every XML loading failure derives from this type, so one catch of it covers all of them.
    /// </summary>
    [Serializable]
    public class CyXmlDeserializationException : Exception
    {
        public CyXmlDeserializationException( )
        {
        }

        public CyXmlDeserializationException( string message )
            : base( message )
        {
        }

        public CyXmlDeserializationException( string message, Exception innerException )
            : base( message, innerException )
        {
        }

        /// <summary>
        /// Formatters call this constructor to rebuild the exception. It only restores the state
        /// that Exception itself stores.
        /// </summary>
        protected CyXmlDeserializationException( SerializationInfo info, StreamingContext context )
            : base( info, context )
        {
        }
    }

    // Reasons to Create CyXmlUnexpectedElement:
    // - If you need to stop XML deserialization because of finding unexpected element. If the parser runs into an unfamiliar element, it has to throw this exception because if ignored,
    // there's no way of telling whether the XML file is missing a portion or not.
    [Serializable]
    public class CyXmlUnexpectedElement : CyXmlDeserializationException
    {
        /// <summary>
        /// Only the (found, expected, depth) constructor sets this. Every other constructor leaves
        /// it at 0, so 0 can mean either top level or no depth given.
        /// </summary>
        public int m_depth;

        /// <summary>
        /// With no arguments the message is the resource default rather than Exception's generic
        /// text.
        /// </summary>
        public CyXmlUnexpectedElement( )
            : base( CyCmBaseResources.XmlUnexpectedElementDefault )
        {
        }

        public CyXmlUnexpectedElement( string message )
            : base( message )
        {
        }

        public CyXmlUnexpectedElement( string message, Exception innerException )
            : base( message, innerException )
        {
        }

        protected CyXmlUnexpectedElement( SerializationInfo info, StreamingContext context )
            : base( info, context )
        {
        }

        /// <summary>
        /// Arguments go to string.Format in the order found, expected. The resource text must use
        /// no placeholder index above 1, or Format throws FormatException.
        /// </summary>
        public CyXmlUnexpectedElement( string found, string expected, int depth )
            : base( string.Format( CyCmBaseResources.XmlUnexpectedElementCustom, found, expected ) )
        {
            this.m_depth = depth;
        }
    }

    // Reasons to Create CyXmlUnexpectedType:
    // - If you need to stop XML deserialization because the XML specifies a type that does not match the expected one.
    [Serializable]
    public class CyXmlUnexpectedType : CyXmlDeserializationException
    {
        public int m_depth;

        public CyXmlUnexpectedType( )
            : base( CyCmBaseResources.XmlUnexpectedTypeDefault )
        {
        }

        public CyXmlUnexpectedType( string message )
            : base( message )
        {
        }

        public CyXmlUnexpectedType( string message, Exception innerException )
            : base( message, innerException )
        {
        }

        protected CyXmlUnexpectedType( SerializationInfo info, StreamingContext context )
            : base( info, context )
        {
        }

        /// <summary>
        /// Same argument order and placeholder limit as the unexpected-element constructor: found
        /// first, then expected.
        /// </summary>
        public CyXmlUnexpectedType( string found, string expected, int depth )
            : base( string.Format( CyCmBaseResources.XmlUnexpectedTypeCustom, found, expected ) )
        {
            this.m_depth = depth;
        }
    }

    // Reasons to Create CyXmlIllFormedVersionException:
    // - If you need to indicate that version strings in the file (potentially a file you just parsed) are wrongly-formed.
    [Serializable]
    public class CyXmlIllFormedVersionException : CyXmlDeserializationException
    {
        /// <summary>
        /// Stays 0 unless the (type, version, depth) constructor is used.
        /// </summary>
        public int m_depth;

        public CyXmlIllFormedVersionException( )
            : base( CyCmBaseResources.XmlVersionInfoMalformedDefault )
        {
        }

        public CyXmlIllFormedVersionException( string message )
            : base( message )
        {
        }

        public CyXmlIllFormedVersionException( string message, Exception innerException )
            : base( message, innerException )
        {
        }

        protected CyXmlIllFormedVersionException( SerializationInfo info, StreamingContext context )
            : base( info, context )
        {
        }

        /// <summary>
        /// The version is taken as a string because it is the raw text that failed to parse.
        /// </summary>
        public CyXmlIllFormedVersionException( string type, string version, int depth )
            : base( string.Format( CyCmBaseResources.XmlVersionInfoMalformedCustom, type, version ) )
        {
            this.m_depth = depth;
        }
    }

    // Reasons to Create CyXmlUnexpectedNodeType:
    // - If you need to indicate that you're expecting an element node but actually there's some non-element node.
    [Serializable]
    public class CyXmlUnexpectedNodeType : CyXmlDeserializationException
    {
        public int m_depth;

        public CyXmlUnexpectedNodeType( )
            : base( CyCmBaseResources.XmlUnexpectedNodeTypeDefault )
        {
        }

        public CyXmlUnexpectedNodeType( string message )
            : base( message )
        {
        }

        public CyXmlUnexpectedNodeType( string message, Exception innerException )
            : base( message, innerException )
        {
        }

        protected CyXmlUnexpectedNodeType( SerializationInfo info, StreamingContext context )
            : base( info, context )
        {
        }

        public CyXmlUnexpectedNodeType( string found, string expected, int depth )
            : base( string.Format( CyCmBaseResources.XmlUnexpectedNodeTypeCustom, found, expected ) )
        {
            this.m_depth = depth;
        }
    }

    // Reasons to Create CyXmlUnknownVersion:
    // - If you need to indicate that you encountered an unknown version number.
    [Serializable]
    public class CyXmlUnknownVersion : CyXmlDeserializationException
    {
        public int m_depth;

        public CyXmlUnknownVersion( )
            : base( CyCmBaseResources.XmlUnknownVersionDefault )
        {
        }

        public CyXmlUnknownVersion( string message )
            : base( message )
        {
        }

        public CyXmlUnknownVersion( string message, Exception innerException )
            : base( message, innerException )
        {
        }

        protected CyXmlUnknownVersion( SerializationInfo info, StreamingContext context )
            : base( info, context )
        {
        }

        /// <summary>
        /// The version is an int here because it parsed but is not a value the reader handles. It
        /// is boxed into the message through string.Format.
        /// </summary>
        public CyXmlUnknownVersion( string itemType, int version, int depth )
            : base( string.Format( CyCmBaseResources.XmlUnknownVersionCustom, itemType, version ) )
        {
            this.m_depth = depth;
        }
    }

    // Reasons to Create CyXmlInvalidGuidAttr:
    // - Specific indicator for the reading of a GUID value attribute.
    [Serializable]
    public class CyXmlInvalidGuidAttr : CyXmlDeserializationException
    {
        /// <summary>
        /// Unlike the sibling types, depth is exposed only through the read-only Depth property.
        /// Callers cannot change it after construction.
        /// </summary>
        private int m_depth;
        public int Depth
        {
            get
            {
                return this.m_depth;
            }
        }

        public CyXmlInvalidGuidAttr( )
            : base( CyCmBaseResources.XmlInvalidGuidAttributeDefault )
        {
        }

        public CyXmlInvalidGuidAttr( string message )
            : base( message )
        {
        }

        public CyXmlInvalidGuidAttr( string message, Exception innerException )
            : base( message, innerException )
        {
        }

        protected CyXmlInvalidGuidAttr( SerializationInfo info, StreamingContext context )
            : base( info, context )
        {
        }

        /// <summary>
        /// Only one format argument is passed, so the resource text may use placeholder 0 only.
        /// </summary>
        public CyXmlInvalidGuidAttr( string itemType, int depth )
            : base( string.Format( CyCmBaseResources.XmlInvalidGUIDAttributeCustom, itemType ) )
        {
            this.m_depth = depth;
        }
    }
}
