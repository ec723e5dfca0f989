using System.IO;
namespace NorleNo.Common.Base
{
    public static class CyArchiverTester<T>
    {

	/// <summary>
	/// Archives an existing object and then returns 
        /// the subsequently archived-and-restored version.
	/// </summary>
	/// <param name="obj">object to archive and restore</param>
        /// <returns>archived-and-restored version of object</returns>
        public static T TestArchiving(T obj)
        {
            // Binary version 2 is the default format. Use the two-argument overload to round-trip
            // through another archive type.
            return TestArchiving(obj, CyArchiveType.BINARY_V2);
        }

	/// <summary>
	/// Archives an existing object and then returns 
        /// the subsequently archived-and-restored version.
	/// </summary>
	/// <param name="obj">object to archive and restore</param>
        /// <returns>archived-and-restored version of object</returns>
        public static T TestArchiving(T obj, CyArchiveType type)
	{
	    // use an in-memory stream which skips disk access to 
	    // speed-up our tests
	    using (MemoryStream stream = new MemoryStream(4096))
	    {
                CyArchiver.CreateAndSerialize(stream, obj, type);

	        // Rewind so deserialization starts at the first byte written instead of at the end of
	        // the stream.
	        stream.Seek(0, SeekOrigin.Begin);

                T objUnarchived = (T) CyArchiver.CreateAndDeserialize(stream);

		stream.Close();

		return objUnarchived;
	    }
	}
    }
}
