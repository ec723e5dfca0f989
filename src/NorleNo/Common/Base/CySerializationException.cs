/*
 * Exception type for archiver serialization errors; the protected SerializationInfo constructor
 * lets runtime serialization rebuild the exception, as [Serializable] requires.
 */
using System;
using System.Runtime.Serialization;

namespace NorleNo.Common.Base
{
	[Serializable]
	public class CySerializationException : Exception
	{
		public CySerializationException() 
		{
		}

		protected CySerializationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public CySerializationException(string msg)
			: base(msg)
		{
		}

        public CySerializationException(string msg, Exception innerException)
            : base(msg, innerException)
        {
        }
	}
}
