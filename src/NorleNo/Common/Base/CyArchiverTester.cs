/*
 * Test helpers for the archiver. TestArchiving round-trips an object through an in-memory
 * serialize and deserialize and returns the copy. TestFastCloner checks that a round-tripped copy
 * and a DeepClone copy serialize to identical bytes, reporting each comparison through the
 * harness.
 */
using System.IO;

namespace NorleNo.Common.Base
{
	public static class CyArchiverTester
	{
		public static void TestFastCloner(ICyTestHarness h, object src)
		{
			object dclone1 = TestArchiving<object> (src);
			object dclone2 = CyArchiver.DeepClone (src);
			using (MemoryStream s1 = new MemoryStream())
			{
				CyArchiver.CreateAndSerialize (s1, dclone1);
				s1.Seek(0, SeekOrigin.Begin);
				using (MemoryStream s2 = new MemoryStream())
				{
					CyArchiver.CreateAndSerialize (s2, dclone2);
					s2.Seek(0, SeekOrigin.Begin);
					byte[] b1 = s1.ToArray();
					byte[] b2 = s2.ToArray();
					// Lengths are compared first, but the byte loop still runs over the common
					// prefix even when the lengths differ.
					h.Check (b1.Length == b2.Length);
					for (int i = 0; i < b1.Length && i < b2.Length; i++)
						h.Check (b1[i] == b2[i]);
				}
			}
		}
		
		public static T TestArchiving<T>(T obj)
		{
			return TestArchiving<T> (obj, CyArchiveType.BINARY_V2);
		}
		
		public static T TestArchiving<T>(T obj, CyArchiveType type)
		{
			MemoryStream s =  new MemoryStream (4096);
			CyArchiver.CreateAndSerialize (s, obj, type);
			// Rewind so deserialization starts at the first written byte.
			s.Seek (0, SeekOrigin.Begin);
			// The cast throws InvalidCastException if the deserialized object is not a T.
			T retval = (T)CyArchiver.CreateAndDeserialize (s);
			s.Close();
			return retval;
		}
	}
}
