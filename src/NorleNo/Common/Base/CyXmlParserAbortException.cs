/*
 * Defines a serializable exception type with four constructors: no arguments, a message, a message
 * with an inner exception, and a protected one for deserialization.
 */
using System;

namespace NorleNo.Common.Base
{
    [Serializable()]
    public class CyXmlParserAbortException : Exception
    {
        public CyXmlParserAbortException()
        { }
        public CyXmlParserAbortException(string msg)
            : base(msg)
        { }
        public CyXmlParserAbortException(string msg, Exception innerException)
            : base(msg, innerException)
        { }
        /// <summary>
        /// The runtime calls this when deserializing; the base constructor restores the message and
        /// inner exception from the SerializationInfo.
        /// </summary>
        protected CyXmlParserAbortException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }
}
