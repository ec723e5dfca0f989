/*
 * Exception type that CyCParser.Parse catches without adding a further error, so a parse ended by
 * it returns only the errors gathered before it.
 */
using System;
using System.Runtime.Serialization;

namespace NorleNo.Common.Base.CParser
{
    [Serializable]
    public class CyBailParseException : Exception
    {
        public CyBailParseException() { }
        public CyBailParseException(string message) : base(message) { }
        public CyBailParseException(string message, Exception innerException) : base(message, innerException) { }
        protected CyBailParseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
