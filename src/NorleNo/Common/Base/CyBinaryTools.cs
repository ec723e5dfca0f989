/*
 * Encodes and decodes a tagged binary format in which every value goes onto a Stream as one
 * type-tag byte followed by its payload. Numbers use BitConverter's machine byte order, and
 * strings are UTF-16 with a four-byte byte count. Some readers consume the tag themselves
 * (ReadPrimitive, ReadInt, ReadString, ReadBool, ReadUInt), while GetPrimitiveFromStream expects
 * the caller to have consumed it already. A type is written in full once and afterwards only as an
 * index, so the writer's knownTypes list and the reader's knownTypes dictionary must grow in the
 * same order over one stream. WriteTypeStart and ReadTypeStart frame a GUID-identified type header
 * that carries a version number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;


namespace NorleNo.Common.Base
{
    /// <summary>
    /// Holds no state of its own; the type tables behind index references are passed in by the
    /// caller and mutated here.
    /// </summary>
    public static class CyBinaryTools
    {
        /// <summary>
        /// Tag bytes written ahead of each payload and switched on when reading; tags 1 to 14 are
        /// the primitives GetPrimitiveFromStream handles. The values are part of the stored format,
        /// so renumbering one makes existing streams decode as a different type.
        /// </summary>
        public const byte UNKNOWNTYPE_BINVALUE = 0;
        public const byte STRING_BINVALUE = 1;
        public const byte UINT_BINVALUE = 2;
        public const byte INT_BINVALUE = 3;
        public const byte SBYTE_BINVALUE = 4;
        public const byte BYTE_BINVALUE = 5;
        public const byte CHAR_BINVALUE = 6;
        public const byte SHORT_BINVALUE = 7;
        public const byte USHORT_BINVALUE = 8;
        public const byte LONG_BINVALUE = 9;
        public const byte ULONG_BINVALUE = 10;
        public const byte DECIMAL_BINVALUE = 11;
        public const byte BOOL_BINVALUE = 12;
        public const byte FLOAT_BINVALUE = 13;
        public const byte DOUBLE_BINVALUE = 14;
        public const byte ENUM_BINVALUE = 15;
        public const byte CYINSTANCEDESC_BINVALUE = 16;
        public const byte CYCLASSDESC_BINVALUE = 17;
        public const byte CYINST_BINVALUE = 18;
        public const byte NULLOBJECT_BINVALUE = 19;
        public const byte CLASSTYPE_BINVALUE = 20;
        public const byte CLASSTYPEGUID_BINVALUE = 21;
        public const byte GUID_BINVALUE = 22;
        public const byte TYPE_BINVALUE = 23;
        public const byte V_BINVALUE = 24;
        public const byte GENERICINFO_BINVALUE = 25;
        public const byte PVTARRAYLIST_BINVALUE = 26;

        /// <summary>
        /// Byte count that Guid.ToByteArray produces and new Guid(byte[]) expects; GUIDs are
        /// written raw, with no tag byte in front.
        /// </summary>
        public const byte GUID_SIZE = 16; // 128 bits


        /// <summary>
        /// Writes binType, then an index into knownTypes; only when t is not yet in the list is it
        /// appended and its AssemblyQualifiedName written after the index. The index goes through
        /// WriteInt and so carries its own INT tag: a first write costs 1 + 5 bytes plus a string
        /// record, and a repeat costs 6 bytes. GetCyTypeInfo reads this back for binType CLASSTYPE,
        /// TYPE or V.
        /// </summary>
        public static void WriteTypeInfo(Stream stream, List<Type> knownTypes,  byte binType, Type t) 
        {
            // Note: type MUST be non-null
            int index = knownTypes.IndexOf(t);
            // Write the preamble
            stream.WriteByte(binType);
            // Does this type already exist

            if(index == -1)
            {
                // The new index is the slot the type is about to take, which is the key the reader
                // stores it under on first sight.
                index = knownTypes.Count;
                knownTypes.Add(t);
                // Write the index
                WriteInt(stream, index);
                // Write the type info
                WriteString(stream, t.AssemblyQualifiedName);
            }
            else
            {   // Write the index
                WriteInt(stream, index);
            }
        }

        /// <summary>
        /// Uses the same index scheme as WriteTypeInfo, but the first occurrence carries the type's
        /// 16-byte GUID instead of its name. GetCyTypeInfo resolves that GUID through a
        /// CyTypeMapper for binType CLASSTYPEGUID or GUID.
        /// </summary>
        public static void WriteCyTypeInfo(Stream stream, List<Type> knownTypes, byte binType, Type t)
        {
            // Note: type MUST be non-null
            int index = knownTypes.IndexOf(t);
            // Write the preamble
            stream.WriteByte(binType);
            // Does this type already exist

            if (index == -1 )
            {
                index = knownTypes.Count;
                knownTypes.Add(t);
                // Write the index
                WriteInt(stream, index);
                // Write the type info
                byte[] g = t.GUID.ToByteArray();
                // Raw GUID bytes with no tag; the reader takes exactly GUID_SIZE bytes right after
                // the index.
                stream.Write(g, 0, CyBinaryTools.GUID_SIZE);
            }
            else
            {   // Write the  index
                WriteInt(stream, index);
            }
        }


        /// <summary>
        /// Writes o with the matching typed writer when its runtime type is exactly one of the
        /// fourteen listed types, and otherwise returns false without writing anything. The match
        /// is by exact Type equality, so an enum value falls through to false even though its
        /// underlying type is listed. o must be non-null because GetType is called on it.
        /// </summary>
        public static bool WritePrimitive(Stream stream, object o)
        {
            bool handled = true;
            Type t = o.GetType();
            if (t == typeof(string))
            {
                WriteString(stream, o.ToString());
            }
            else if (t == typeof(uint))
            {
                WriteUInt(stream, (uint)o);
            }
            else if (t == typeof(int))
            {
                WriteInt(stream, (int)o);
            }
            else if (t == typeof(sbyte))
            {
                WriteSByte(stream, (sbyte)o);
            }
            else if (t == typeof(byte))
            {
                WriteByte(stream, (byte)o);
            }
            else if (t == typeof(char))
            {
                WriteChar(stream, (char)o);
            }
            else if (t == typeof(short))
            {
                WriteShort(stream, (short)o);
            }
            else if (t == typeof(ushort))
            {
                WriteUShort(stream, (ushort)o);
            }
            else if (t == typeof(long))
            {
                WriteLong(stream, (long)o);
            }
            else if (t == typeof(ulong))
            {
                WriteULong(stream, (ulong)o);
            }
            else if (t == typeof(decimal))
            {
                WriteDecimal(stream, (decimal)o);
            }
            else if (t == typeof(bool))
            {
                WriteBool(stream, (bool)o);
            }
            else if (t == typeof(float))
            {
                WriteFloat(stream, (float)o);
            }
            else if (t == typeof(double))
            {
                WriteDouble(stream, (double)o);
            }

            else
                handled = false;
            return handled;
        }

        public static void WriteDouble(Stream stream, double p)
        {
            stream.WriteByte(DOUBLE_BINVALUE); // Write the type
            byte[] data = BitConverter.GetBytes(p);
            stream.Write(data, 0, 8);
        }

        public static void WriteFloat(Stream stream, float p)
        {
            stream.WriteByte(FLOAT_BINVALUE); // Write the type
            byte[] data = BitConverter.GetBytes(p);
            stream.Write(data, 0, 4);
        }

        /// <summary>
        /// BitConverter.GetBytes(bool) yields one byte, 1 for true and 0 for false; on read any
        /// nonzero byte counts as true.
        /// </summary>
        public static void WriteBool(Stream stream, bool p)
        {
            stream.WriteByte(BOOL_BINVALUE); // Write the type
            byte[] data = BitConverter.GetBytes(p);
            stream.Write(data, 0, 1);
        }

        /// <summary>
        /// Stored as text rather than bits: the DECIMAL tag is followed by a full WriteString
        /// record with a STRING tag of its own, which GetDecimalFromStream consumes through
        /// ReadString. Both ToString here and decimal.Parse on read use the current culture.
        /// </summary>
        public static void WriteDecimal(Stream stream, decimal p)
        {
            stream.WriteByte(DECIMAL_BINVALUE); // Write the type
            string s = p.ToString(); // Write out as unicode string
            WriteString(stream, s);
        }

        public static void WriteULong(Stream stream, ulong p)
        {
            stream.WriteByte(ULONG_BINVALUE); // Write the type
            byte[] data = BitConverter.GetBytes(p);
            stream.Write(data, 0, 8);
        }

        public static void WriteLong(Stream stream, long p)
        {
            stream.WriteByte(LONG_BINVALUE); // Write the type
            byte[] data = BitConverter.GetBytes(p);
            stream.Write(data, 0, 8);
        }

        public static void WriteUShort(Stream stream, ushort p)
        {
            stream.WriteByte(USHORT_BINVALUE); // Write the type
            byte[] data = BitConverter.GetBytes(p);
            stream.Write(data, 0, 2);
        }

        public static void WriteShort(Stream stream, short p)
        {
            stream.WriteByte(SHORT_BINVALUE); // Write the type
            byte[] data = BitConverter.GetBytes(p);
            stream.Write(data, 0, 2);
        }

        public static void WriteChar(Stream stream, char p)
        {
            stream.WriteByte(CHAR_BINVALUE); // Write the type
            byte[] data = BitConverter.GetBytes(p);
            stream.Write(data, 0, 2);
        }

        public static void WriteByte(Stream stream, byte p)
        {
            stream.WriteByte(BYTE_BINVALUE); // Write the type
            stream.WriteByte(p);
        }

        /// <summary>
        /// BitConverter.GetBytes has no sbyte overload, so p widens to short, a two-byte array
        /// comes back, and only its first byte is written. On a little-endian machine that is the
        /// low byte, so -1 is stored as 0xFF and GetSByteFromStream casts 255 back to -1.
        /// </summary>
        public static void WriteSByte(Stream stream, sbyte p)
        {
            stream.WriteByte(SBYTE_BINVALUE); // Write the type
            byte[] data = BitConverter.GetBytes(p);
            stream.Write(data, 0, 1);
        }

        /// <summary>
        /// Example on a little-endian machine: WriteInt(stream, 5) emits 03 05 00 00 00. Every type
        /// index and version number in this format is written this way, tag included.
        /// </summary>
        public static void WriteInt(Stream stream, int p)
        {
            stream.WriteByte(INT_BINVALUE); // Write the type
            byte[] data = BitConverter.GetBytes(p);
            stream.Write(data, 0, 4);
        }

        public static void WriteUInt(Stream stream, uint p)
        {
            stream.WriteByte(UINT_BINVALUE); // Write the type
            byte[] data = BitConverter.GetBytes(p);
            stream.Write(data, 0, 4);
        }

        /// <summary>
        /// Layout is the STRING tag, then the UTF-16 byte count as four bare bytes, then the bytes;
        /// "AB" becomes 01 04 00 00 00 41 00 42 00 on a little-endian machine. The count is in
        /// bytes, not characters, because that is what GetStringFromStream allocates.
        /// </summary>
        public static void WriteString(Stream stream, string str)
        {
            // Write the type
            stream.WriteByte(STRING_BINVALUE);
            // Write the string length
            UnicodeEncoding encoding = new UnicodeEncoding ();
            byte[] buffer = encoding.GetBytes(str);
            // The length prefix has no INT tag, matching the untagged GetIntFromStream call on the
            // read side.
            byte[] data = BitConverter.GetBytes(buffer.Length);
            stream.Write(data, 0, 4);
            // Write out the string
            stream.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Reads a primitive value from a stream. The stream MUST read the type at the current location
        /// </summary>
        internal static bool ReadPrimitive(Stream stream, out object o)
        {
            // We need to read in the type from the current stream position
            byte type = (byte)stream.ReadByte();
            // The tag byte is consumed even when it is not a primitive, so on a false result the
            // stream sits just past it. At end of stream, ReadByte's -1 casts to 255, which falls
            // to the default case.
            return GetPrimitiveFromStream(stream ,type, out o);
        }

        /// <summary>
        /// Expects the tag to be read already and the stream positioned at the payload. Tags 1 to
        /// 14 dispatch to a reader; any other tag returns false with o set to null, and nothing
        /// more is read.
        /// </summary>
        internal static bool GetPrimitiveFromStream(Stream stream, byte type, out object o)
        {
            bool ret = true;
            switch (type)
            {
                case STRING_BINVALUE:
                    o = CyBinaryTools.GetStringFromStream(stream);
                    break;
                case UINT_BINVALUE:
                    o = CyBinaryTools.GetUIntFromStream(stream);
                    break;
                case INT_BINVALUE:
                    o = CyBinaryTools.GetIntFromStream(stream);
                    break;
                case SBYTE_BINVALUE:
                    o = CyBinaryTools.GetSByteFromStream(stream);
                    break;
                case BYTE_BINVALUE:
                    o = CyBinaryTools.GetByteFromStream(stream);
                    break;
                case CHAR_BINVALUE:
                    o = CyBinaryTools.GetCharFromStream(stream);
                    break;
                case SHORT_BINVALUE:
                    o = CyBinaryTools.GetShortFromStream(stream);
                    break;
                case USHORT_BINVALUE:
                    o = CyBinaryTools.GetUShortFromStream(stream);
                    break;
                case LONG_BINVALUE:
                    o = CyBinaryTools.GetLongFromStream(stream);
                    break;
                case ULONG_BINVALUE:
                    o = CyBinaryTools.GetULongFromStream(stream);
                    break;
                case DECIMAL_BINVALUE:
                    o = CyBinaryTools.GetDecimalFromStream(stream);
                    break;
                case BOOL_BINVALUE:
                    o = CyBinaryTools.GetBoolFromStream(stream);
                    break;
                case FLOAT_BINVALUE:
                    o = CyBinaryTools.GetFloatFromStream(stream);
                    break;
                case DOUBLE_BINVALUE:
                    o = CyBinaryTools.GetDoubleFromStream(stream);
                    break;
                default : 
                    ret = false;
                    o = null;
                    break;

            }
            return ret;
        }

        /// <summary>
        /// The fixed-width readers issue one Stream.Read for the exact payload size and convert
        /// with BitConverter, so they assume the writer's byte order.
        /// </summary>
        private static double GetDoubleFromStream(Stream stream)
        {
            byte[] data = new byte[8];
            stream.Read(data, 0, 8);
            double o = BitConverter.ToDouble(data, 0);
            return o;
        }

        private static float GetFloatFromStream(Stream stream)
        {
            byte[] data = new byte[4];
            stream.Read(data, 0, 4);
            float o = BitConverter.ToSingle(data, 0);
            return o;
        }

        /// <summary>
        /// Skips the tag byte without checking it, then reads the one-byte payload.
        /// </summary>
        public static bool ReadBool(Stream stream)
        {
            stream.ReadByte();
            return CyBinaryTools.GetBoolFromStream(stream);
        }

        public static bool GetBoolFromStream(Stream stream)
        {
            byte[] data = new byte[1];
            stream.Read(data, 0, 1);
            bool o = BitConverter.ToBoolean(data, 0);
            return o;
        }



        /// <summary>
        /// Reads a complete string record, STRING tag included, because WriteDecimal nests one
        /// after its own DECIMAL tag.
        /// </summary>
        private static decimal GetDecimalFromStream(Stream stream)
        {

            string s = CyBinaryTools.ReadString(stream); // Read the unicode string
            decimal o = decimal.Parse(s);
            return o;
        }



        private static ulong GetULongFromStream(Stream stream)
        {
            byte[] data = new byte[8];
            stream.Read(data, 0, 8);
            ulong o = BitConverter.ToUInt64(data, 0);
            return o;
        }

        private static long GetLongFromStream(Stream stream)
        {
            byte[] data = new byte[8];
            stream.Read(data, 0, 8);
            long o = BitConverter.ToInt64(data, 0);
            return o;
        }

        private static ushort GetUShortFromStream(Stream stream)
        {
            byte[] data = new byte[2];
            stream.Read(data, 0, 2);
            ushort o = BitConverter.ToUInt16(data, 0);
            return o;
        }

        private static short GetShortFromStream(Stream stream)
        {
            byte[] data = new byte[2];
            stream.Read(data, 0, 2);
            short o = BitConverter.ToInt16(data, 0);
            return o;
        }

        private static char GetCharFromStream(Stream stream)
        {
            byte[] data = new byte[2];
            stream.Read(data, 0, 2);
            char o = BitConverter.ToChar(data, 0);
            return o;
        }

        private static byte GetByteFromStream(Stream stream)
        {
            int read = stream.ReadByte();
            byte o = (byte)read;
            return o;
        }

        private static sbyte GetSByteFromStream(Stream stream)
        {
            int read = stream.ReadByte();
            sbyte o = (sbyte)read;
            return o;
        }

        private static uint GetUIntFromStream(Stream stream)
        {
            byte[] data = new byte[4];
            stream.Read(data, 0, 4);
            uint o = BitConverter.ToUInt32(data, 0);
            return o;

        }

        /// <summary>
        /// Skips one tag byte unchecked and reads a length-prefixed UTF-16 string; this is the
        /// counterpart wherever the writer called WriteString.
        /// </summary>
        public static string ReadString(Stream stream)
        {
            stream.ReadByte();
            return GetStringFromStream(stream);
        }

        private static string GetStringFromStream(Stream stream)
        {
            // The count is WriteString's byte length, read without a tag; a count of zero yields
            // an empty string.
            int count = CyBinaryTools.GetIntFromStream(stream);
            byte[] data = new byte[count];
            int offset = 0;
            // Stream.Read may return fewer bytes than asked, so this loops until count bytes
            // arrive. If the stream ends first, the loop stops and the unfilled tail stays zero.
            while (offset < count)
            {
                int n = stream.Read(data, offset, count - offset);
                if (n <= 0)
                    break;
                offset += n;
            }
            UnicodeEncoding encoding = new UnicodeEncoding();
            string s = encoding.GetString(data);
            return s;
        }

        /// <summary>
        /// Reads an int from the fixed stream position, skipping the type byte in front of it
        /// </summary>
        public static int  ReadInt(Stream stream)
        {
            stream.ReadByte();
            return GetIntFromStream(stream);
        }

        /// <summary>
        /// Reads only the four payload bytes; it is called directly for WriteString's length prefix
        /// and through ReadInt for tagged ints.
        /// </summary>
        private static int GetIntFromStream(Stream stream)
        {
            byte[] data = new byte[4];
            stream.Read(data, 0, 4);
            int o = BitConverter.ToInt32(data, 0);
            return o;
        }

        public static uint ReadUInt(Stream stream)
        {
            stream.ReadByte();
            return GetUIntFromStream(stream);
        }


        /// <summary>
        /// Reads one type reference written by WriteTypeInfo or WriteCyTypeInfo, consulting and
        /// filling knownTypes so that later references by index resolve without a name or GUID.
        /// Tags CLASSTYPE, TYPE and V take the name path; CLASSTYPEGUID and GUID take the GUID
        /// path. Any other tag returns null after the tag byte has been consumed.
        /// </summary>
        internal static Type GetCyTypeInfo(Stream stream, Dictionary<int, Type> knownTypes, CyTypeMapper mapper)
        {
            byte type = (byte)stream.ReadByte();
            if (type != CyBinaryTools.CLASSTYPE_BINVALUE
                && type != CyBinaryTools.TYPE_BINVALUE
                && type != CyBinaryTools.V_BINVALUE)
            {
                if (type != CyBinaryTools.CLASSTYPEGUID_BINVALUE 
                    && type != CyBinaryTools.GUID_BINVALUE)
                {
                    return null;
                }
                else
                {
                    // Read the index
                    int index = CyBinaryTools.ReadInt(stream);
                    Type theType;
                    // Check if we've seen this type 
                    if (!knownTypes.TryGetValue(index, out theType))
                    {
                        // No - Create the type
                        // Read our info 
                        byte[] guid = new byte[CyBinaryTools.GUID_SIZE];
                        // Only the first sighting of an index carries the GUID, so these 16 bytes
                        // are read only when the index is new to knownTypes.
                        stream.Read(guid, 0, CyBinaryTools.GUID_SIZE);
                        Guid tGuid = new Guid(guid);
                        theType = mapper.MapType(tGuid);
                        knownTypes.Add(index, theType);
                    }
                    return theType;
                }
            }
            else
            {
                // Read the index
                int index = CyBinaryTools.ReadInt(stream);
                Type theType;
                // Check if we've seen this type 
                if (!knownTypes.TryGetValue(index, out theType))
                {
                    // No - Create the type
                    // Read our info 
                    string typeName = CyBinaryTools.ReadString(stream);
                    // Type.GetType resolves the assembly-qualified name written by WriteTypeInfo;
                    // it returns null when the type cannot be loaded, and that result is cached
                    // and returned like any other.
                    theType = Type.GetType(typeName);
                    knownTypes.Add(index, theType);
                }

                return theType;
            }
        }

        /// <summary>
        /// Writes a type header: 16 raw GUID bytes, the type's ToString name as a string record,
        /// and version as an int record. The type must carry exactly one GuidAttribute declared on
        /// itself, since inherited ones are not counted; otherwise CyXmlInvalidGuidAttr is thrown
        /// before anything is written.
        /// </summary>
        public static void WriteTypeStart(Stream stream, Type theType, int version)
        {
            object[] attrs = theType.GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false);
            if (attrs.Length != 1)
                throw new CyXmlInvalidGuidAttr();
            byte[] g = theType.GUID.ToByteArray();
            stream.Write(g, 0, CyBinaryTools.GUID_SIZE);
            CyBinaryTools.WriteString(stream, theType.ToString());
            CyBinaryTools.WriteInt(stream, version);
        }

        /// <summary>
        /// Reads a WriteTypeStart header for an expected type and applies the same
        /// single-GuidAttribute rule. It then compares the stored GUID with theType.GUID and throws
        /// CySerializationException on a mismatch. When it returns, it always returns true, with
        /// version set from the int record.
        /// </summary>
        internal static bool ReadTypeStart(Stream stream, Type theType, out int version)
        {
            object[] attrs = theType.GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false);
            if (1 != attrs.Length)
                throw new CySerializationException("GUID attribute not found");

            // Read raw because WriteTypeStart writes the GUID without a tag.
            byte[] guid = new byte[CyBinaryTools.GUID_SIZE];
            stream.Read(guid, 0, CyBinaryTools.GUID_SIZE);
            Guid g = new Guid(guid);
            
            if (!theType.GUID.Equals(g))
            {
                string s = string.Format("Unknown GUID found. Expected {0}, but got {1}.", theType.GUID.ToString(), g.ToString());
                throw new CySerializationException(s);
            }
            CyBinaryTools.ReadString(stream); // discard type info name. We've already checked the GUID
            version = CyBinaryTools.ReadInt(stream);
            return true;
        }


    }
}
