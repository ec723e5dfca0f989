/*
 * An ArrayList of CyInstanceDesc sessions that writes and reads itself as XML or binary, sharing
 * repeated objects through an id map. When writing, a session already in the map is emitted as its
 * id alone, while a new one is added to the map and written as its id followed by its full body.
 * Reading mirrors this: an id already in the map reuses the earlier object, and otherwise a new
 * CyInstanceDesc is registered and filled from the input.
 */
using System;
using System.Xml;
using System.IO.Compression;
using System.IO;
using NorleNo.Extensions.Common;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NorleNo.Common.Base
{
	[Serializable]
	[Guid("645169ED-D6C3-4155-A1D7-296B22EE9229")]
	[CyTypeMapper]
	internal class PVTArrayList : ArrayList, System.Xml.Serialization.IXmlSerializable 
	{
		[NonSerialized]
		public CyIdMap<Object> m_objIdMap;
		
		[NonSerialized]
		CyArchiver m_ar;
		
		public PVTArrayList ()
		{
			m_objIdMap = new CyIdMap<object> (1, true);
		}
		
		public PVTArrayList (CyArchiver ar) : this()
		{
			m_ar = ar;
		}
		
		#region IXmlSerializable Members

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void WriteXml(System.Xml.XmlWriter writer)
		{
			// Type tables are local to each call, so every write or read starts with none
			// recorded.
			List<Type> usedDeserializers = new List<Type> ();

			CyXmlSerializableTools.WriteTypeStartElement (writer, typeof(PVTArrayList), 1);
			
			writer.WriteAttributeString ("session_count", Count.ToString());
			
			foreach (object obj in this)
			{
				CyInstanceDesc id = obj as CyInstanceDesc;
				if (id != null)
				{
					writer.WriteStartElement ("session");
					// A negative id means this object has not been written yet.
					int idv = m_objIdMap[id];
					if (idv >= 0)
					{
						writer.WriteAttributeString ("id", idv.ToString());
					}
					else
					{
						// The id is assigned before the body is written, and the body receives the
						// same map, so it can refer to objects by id.
						m_objIdMap.Add (id, out idv);
						writer.WriteAttributeString ("id", idv.ToString());
						id.WriteXml (writer, m_objIdMap, usedDeserializers, m_ar);
					}
					writer.WriteEndElement ();					
				}
			}
			writer.WriteEndElement ();
		}

		public void ReadXml(System.Xml.XmlReader reader)
		{
			Dictionary<int, Type> usedDeserializers = new Dictionary<int, Type> ();
			
			int t;
			string name;
			if (CyXmlSerializableTools.ReadTypeStartElement (reader, typeof(PVTArrayList), out name, out t))
			{
				// int.Parse throws if session_count is missing or not an integer.
				int count = int.Parse (reader["session_count"]);
				for (int i = 0; i < count; i++)
				{
					CyInstanceDesc.ReadToNextContent (reader);
					int id = int.Parse (reader["id"]);
					CyInstanceDesc obj = (CyInstanceDesc)m_objIdMap.GetKeyById (id);
					if (obj == null)
					{
						// The new object is registered before its body is read, matching the
						// writer, which added each object to the map before writing its body.
						m_objIdMap.Add ((obj = new CyInstanceDesc()));
						obj.ReadXml (reader, m_objIdMap, usedDeserializers);
					}
					this.Add (obj);
				}
			}
			
		}

		#endregion
		
		public void WriteBin (Stream stream)
		{
            List<Type> usedDeserializers = new List<Type> ();

			// Leading marker byte; ReadBin discards the first byte without checking it.
			stream.WriteByte (26);
			
			CyBinaryTools.WriteTypeStart (stream, typeof(PVTArrayList), 1);

			CyBinaryTools.WriteInt (stream, Count);
			foreach (object obj in this)
			{
				CyInstanceDesc id = obj as CyInstanceDesc;
				if (id != null)
				{
					int idv = m_objIdMap[id];
					if (idv >= 0)
					{
						CyBinaryTools.WriteInt (stream, idv);
					}
					else
					{
						m_objIdMap.Add (id, out idv);
						CyBinaryTools.WriteInt (stream, idv);
						id.WriteBin (stream, m_objIdMap, usedDeserializers);
					}
				}
			}
		}

		public void ReadBin (Stream stream)
		{
			stream.ReadByte ();
			
			Dictionary<int, Type> usedDeserializers = new Dictionary<int, Type> ();
			
			int t;
			// If the type header does not match, nothing more is read and the list stays as it
			// was.
			if (CyBinaryTools.ReadTypeStart (stream, typeof(PVTArrayList), out t))
			{
				int count = CyBinaryTools.ReadInt (stream);
				for (int i = 0; i < count; i++)
				{
					int id = CyBinaryTools.ReadInt (stream);
					CyInstanceDesc obj = (CyInstanceDesc)m_objIdMap.GetKeyById (id);
					if (obj == null)
					{
						m_objIdMap.Add ((obj = new CyInstanceDesc()));
						obj.ReadBin (stream, m_objIdMap, usedDeserializers);
					}
					this.Add (obj);
				}
			}
		}
	}
}
