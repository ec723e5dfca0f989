/*
 * Writes and reads a tagged binary format in which each value is stored as a GUID string that
 * names its type, followed by the value's bytes from the standard BinaryWriter/BinaryReader.
 * CyBinaryWriter starts every stream with a reader-writer GUID and an Int32 version of 1.
 * CyBinaryReader checks that header when it is constructed. Each Read call then checks the next
 * type GUID before it reads the value, so reads must come in the same order and with the same
 * types as the writes. No method throws: exceptions are caught and returned as CyCustErr values
 * that callers must check.
 */
using System;
using System.IO;
using System.Windows.Forms;
using NorleNo.Extensions;
using NorleNo.Extensions.Common;

namespace NorleNo.Extensions.Common
{
    /// <summary>
    /// Reads values in the same order the matching CyBinaryWriter wrote them. It never seeks back,
    /// so after any failed read the stream position has already moved past whatever bytes were
    /// consumed.
    /// </summary>
    public class CyBinaryReader : CyReaderWriterBase, IDisposable
    {
        /// <summary>
        /// Created over the caller's stream with the default constructor, so it decodes strings and
        /// chars as UTF-8, the same as the writer's default.
        /// </summary>
        BinaryReader m_reader = null;

        //will be set to -1 if invalid stream
        int m_srcVersion;

        /// <summary>
        /// Reads the stream header at once: the reader-writer GUID, then a tagged Int32 version.
        /// Any mismatch or exception leaves SourceVersion at -1 instead of throwing, so callers
        /// must test HasValidHeader before reading.
        /// </summary>
        public CyBinaryReader(System.IO.Stream s)
        {
            m_reader = new System.IO.BinaryReader(s);

            CyCustErr err;

            try
            {
                err = CheckTypeHeader(this.GetType(), CyGUID.m_readerWriterHeader);
                if (err.IsOk)
                {
                    // ReadInt32 does not look at m_srcVersion, so this call works even though the
                    // version is not yet known.
                    err = ReadInt32(out m_srcVersion);
                }
            }
            catch (Exception e)
            {
                // For example, a stream too short to hold a GUID string, or bytes that don't parse
                // as a GUID, end up here.
                err = new CyCustErr(e);
            }

            if (err.IsNotOk)
            {
                // Overwrites any partial version, for example when the GUID matched but the tagged
                // Int32 that follows did not.
                m_srcVersion = -1;
            }
        }

        public int SourceVersion
        {
            get { return m_srcVersion; }
        }

        /// <summary>
        /// False when the constructor could not read the reader-writer GUID and the version. A
        /// stream written by CyBinaryWriter has version 1.
        /// </summary>
        public bool HasValidHeader
        {
            get
            {
                return m_srcVersion != -1;
            }
        }

        /// <summary>
        /// Reads one length-prefixed string and parses it as a GUID. The Guid constructor throws on
        /// text that is not a GUID, and that exception is not caught here. Every caller wraps this
        /// call in its own try block. Parameter t is only used to name the type in the error
        /// message.
        /// </summary>
        CyCustErr CheckTypeHeader(Type t, Guid expected)
        {
            string temp = m_reader.ReadString();
            Guid newGuid = new Guid(temp);
            if (newGuid != expected)
            {
                return new CyCustErr("Malformed data stream! Expected a {0} (Guid '{1}'), got Guid '{2}'.",
                                     t.Name, expected.ToString(), newGuid.ToString());
            }
            return CyCustErr.OK;
        }

        /// <summary>
        /// Expects the tag to be the runtime Type.GUID of T, which is the same value that
        /// CyBinaryWriter.WriteTypeHeader&lt;T&gt; writes.
        /// </summary>
        internal CyCustErr CheckTypeHeader<T>()
        {
            try
            {
                Guid typeGuid = typeof(T).GUID;
                return CheckTypeHeader(typeof (T), typeGuid);
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
        }

        /// <summary>
        /// Public counterpart of CheckTypeHeader&lt;T&gt; for callers that hold a Type object. It
        /// pairs with CyBinaryWriter.WriteTypeHeader(Type), for example inside an ICyStorable's
        /// FromBytes.
        /// </summary>
        public CyCustErr CheckTypeHeader(Type t)
        {
            try
            {
                Guid typeGuid = t.GUID;
                return CheckTypeHeader(t, typeGuid);
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
        }


        /// <summary>
        /// Each ReadX method follows the same pattern: it sets the out value to a default, checks
        /// the type GUID for that primitive, and only then reads the raw value. A tag mismatch
        /// returns the error without reading the value bytes.
        /// </summary>
        public CyCustErr ReadBoolean(out bool value)
        {
            value = false;
            // Of all the read methods, only this one refuses to run when the header was invalid.
            if (m_srcVersion == -1)
            {
                return new CyCustErr("Malformed stream.");
            }
            try
            {
                var err = CheckTypeHeader(typeof(bool), CyGUID.m_bool);
                if (err.IsNotOk)
                {
                    return err;
                }

                value = m_reader.ReadBoolean();
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        /// <summary>
        /// Reads one character using the reader's UTF-8 decoding, so one char can take from one to
        /// several bytes.
        /// </summary>
        public CyCustErr ReadChar(out char value)
        {
            value = '\0';
            try
            {
                var err = CheckTypeHeader(typeof(char), CyGUID.m_char);
                if (err.IsNotOk)
                {
                    return err;
                }

                value = m_reader.ReadChar();
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        /// <summary>
        /// On any failure value stays null, so a null result together with an OK error means
        /// nothing here.
        /// </summary>
        public CyCustErr ReadString(out string value)
        {
            value = null;
            try
            {
                var err = CheckTypeHeader(typeof(string), CyGUID.m_string);
                if (err.IsNotOk) {
                    return err;
                }

                // The string is length-prefixed, exactly as the type GUID strings are.
                value = m_reader.ReadString();
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr ReadByte(out Byte value)
        {
            value = 0;
            try
            {
                var err = CheckTypeHeader(typeof(byte), CyGUID.m_byte);
                if (err.IsNotOk)
                {
                    return err;
                }

                value =  m_reader.ReadByte();
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr ReadInt16(out Int16 value)
        {
            value = 0;
            try
            {
                var err = CheckTypeHeader(typeof(short), CyGUID.m_short);
                if (err.IsNotOk)
                {
                    return err;
                }
                value = m_reader.ReadInt16();
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr ReadInt32(out Int32 value)
        {
            value = 0;
            try
            {
                var err = CheckTypeHeader(typeof(int), CyGUID.m_int);
                if (err.IsNotOk)
                {
                    return err;
                }
                value = m_reader.ReadInt32();
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr ReadInt64(out Int64 value)
        {
            value = 0;
            try
            {
                var err = CheckTypeHeader(typeof(long), CyGUID.m_long);
                if (err.IsNotOk)
                {
                    return err;
                }
                value = m_reader.ReadInt64();
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr ReadSByte(out SByte value)
        {
            value = 0;
            try
            {
                var err = CheckTypeHeader(typeof(sbyte), CyGUID.m_sbyte);
                if (err.IsNotOk)
                {
                    return err;
                }
                value = m_reader.ReadSByte();
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr ReadUInt16(out UInt16 value)
        {
            value = 0;
            try
            {
                var err = CheckTypeHeader(typeof(ushort), CyGUID.m_ushort);
                if (err.IsNotOk)
                {
                    return err;
                }
                value = m_reader.ReadUInt16();
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr ReadUInt32(out UInt32 value)
        {
            value = 0;
            try
            {
                var err = CheckTypeHeader(typeof(uint), CyGUID.m_uint);
                if (err.IsNotOk)
                {
                    return err;
                }
                value = m_reader.ReadUInt32();
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr ReadUInt64(out UInt64 value)
        {
            value = 0;
            try
            {
                var err = CheckTypeHeader(typeof(ulong), CyGUID.m_ulong);
                if (err.IsNotOk)
                {
                    return err;
                }
                value = m_reader.ReadUInt64();
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr ReadSingle(out float value)
        {
            value = 0;
            try
            {
                var err = CheckTypeHeader(typeof(float), CyGUID.m_float);
                if (err.IsNotOk)
                {
                    return err;
                }
                value = m_reader.ReadSingle();
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr ReadDouble(out double value)
        {
            value = 0;

            try
            {
                var err = CheckTypeHeader(typeof(Double), CyGUID.m_double);
                if (err.IsNotOk)
                {
                    return err;
                }
                value = m_reader.ReadDouble();
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        /// <summary>
        /// The decimal payload is read as 16 raw bytes after the tag.
        /// </summary>
        public CyCustErr ReadDecimal(out decimal value)
        {
            value = new decimal(0);

            try
            {
                var err = CheckTypeHeader(typeof(Decimal), CyGUID.m_decimal);
                if (err.IsNotOk)
                {
                    return err;
                }
                value = m_reader.ReadDecimal();
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }


        /// <summary>
        /// Hands this reader to the object, which reads its own fields, in the order its ToBytes
        /// wrote them, through the ReadX methods. A null value throws NullReferenceException, which
        /// is returned as an error.
        /// </summary>
        public CyCustErr ReadStorable(ICyStorable value)
        {
            try
            {
                var err = value.FromBytes(this);
                return err;
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
        }

        /// <summary>
        /// Closes the BinaryReader. With the constructor used here, that also closes the stream
        /// that was passed in.
        /// </summary>
        public void Close()
        {
            Dispose();
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

        }
        /// <summary>
        /// Finalizer path: it passes false, so it never touches m_reader, which may already have
        /// been finalized.
        /// </summary>
        ~CyBinaryReader()
        {
            Dispose(false);
        }

        /// <summary>
        /// wasUser is true only for an explicit Close or Dispose call. Subclasses can override this
        /// to release their own resources and should call the base.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                m_reader.Close();
            }
        }

    }




    /// <summary>
    /// Each Write overload emits the type GUID as a length-prefixed string and then the value. For
    /// example, Write(5) writes a one-byte length of 36, the 36-character GUID text, and 4
    /// little-endian bytes: 41 bytes in all.
    /// </summary>
    public class CyBinaryWriter : CyReaderWriterBase, IDisposable
    {
        BinaryWriter m_writer = null;
        /// <summary>
        /// Exposed as WasHeaderWritten, because the constructor reports header failure through this
        /// flag instead of an exception.
        /// </summary>
        bool m_wasHeaderWritten = false;

        /// <summary>
        /// Writes the header that CyBinaryReader's constructor expects: the reader-writer GUID
        /// string, then a tagged Int32 with value 1. The reader reports that value as
        /// SourceVersion.
        /// </summary>
        public CyBinaryWriter(System.IO.Stream s)
        {
            m_writer = new System.IO.BinaryWriter(s);
            CyCustErr err = WriteTypeHeader(CyGUID.m_readerWriterHeader);
            if (err.IsOk) {
                // The literal 1 binds to Write(Int32), so a tag for int is written before the
                // version, matching the reader's ReadInt32.
                err = Write(1);
            }
            if (err.IsOk) {
                m_wasHeaderWritten = true;
            }
            else {
                m_wasHeaderWritten = false;
            }
        }

        /// <summary>
        /// Returns the underlying stream, for example so a caller can get at the written bytes
        /// before closing the writer.
        /// </summary>
        public Stream BaseStream
        {
            get
            {
                return m_writer.BaseStream;
            }
        }

        public bool WasHeaderWritten
        {
            get
            {
                return m_wasHeaderWritten;
            }
        }

        /// <summary>
        /// Writes the GUID in its default 36-character hyphenated form. The reader's Guid parsing
        /// accepts that text back.
        /// </summary>
        CyCustErr WriteTypeHeader(Guid typeGuid)
        {
            try
            {
                // Must stay a string written by BinaryWriter.Write(string), because the reader's
                // m_reader.ReadString expects exactly that length-prefixed encoding.
                m_writer.Write(typeGuid.ToString());
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        /// <summary>
        /// Tags with the runtime Type.GUID of T. It pairs with
        /// CyBinaryReader.CheckTypeHeader&lt;T&gt;.
        /// </summary>
        internal CyCustErr WriteTypeHeader<T>()
        {
            try
            {
                Guid typeGuid = typeof(T).GUID;
                return WriteTypeHeader(typeGuid);
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
        }

        /// <summary>
        /// Public form used to tag custom types. A later CheckTypeHeader(Type) with the same Type
        /// succeeds.
        /// </summary>
        public CyCustErr WriteTypeHeader(Type t)
        {
            try
            {
                Guid typeGuid = t.GUID;
                return WriteTypeHeader(typeGuid);
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
        }

        /// <summary>
        /// Once the tag is written it stays in the stream even when writing the value fails. The
        /// returned error is then the only sign that the stream is incomplete.
        /// </summary>
        public CyCustErr Write(bool value)
        {
            try
            {
                var err = WriteTypeHeader(CyGUID.m_bool);
                if (err.IsNotOk)
                {
                    return err;
                }
                m_writer.Write(value);
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr Write(char value)
        {
            try
            {
                var err = WriteTypeHeader(CyGUID.m_char);
                if (err.IsNotOk)
                {
                    return err;
                }
                m_writer.Write(value);
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        /// <summary>
        /// A null string makes BinaryWriter.Write throw ArgumentNullException after the tag has
        /// been written. The call then returns an error rather than throwing.
        /// </summary>
        public CyCustErr Write(string value)
        {
            try
            {
                var err = WriteTypeHeader(CyGUID.m_string);
                if (err.IsNotOk)
                {
                    return err;
                }
                m_writer.Write(value);
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr Write(Byte value)
        {
            try
            {
                var err = WriteTypeHeader(CyGUID.m_byte);
                if (err.IsNotOk)
                {
                    return err;
                }
                m_writer.Write(value);
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr Write(Int16 value)
        {
            try
            {
                var err = WriteTypeHeader(CyGUID.m_short);
                if (err.IsNotOk)
                {
                    return err;
                }
                m_writer.Write(value);
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr Write(Int32 value)
        {
            try
            {
                var err = WriteTypeHeader(CyGUID.m_int);
                if (err.IsNotOk)
                {
                    return err;
                }
                m_writer.Write(value);
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr Write(Int64 value)
        {
            try
            {
                var err = WriteTypeHeader(CyGUID.m_long);
                if (err.IsNotOk)
                {
                    return err;
                }
                m_writer.Write(value);
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr Write(SByte value)
        {
            try
            {
                var err = WriteTypeHeader(CyGUID.m_sbyte);
                if (err.IsNotOk)
                {
                    return err;
                }
                m_writer.Write(value);
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr Write(UInt16 value)
        {
            try
            {
                var err = WriteTypeHeader(CyGUID.m_ushort);
                if (err.IsNotOk)
                {
                    return err;
                }
                m_writer.Write(value);
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr Write(UInt32 value)
        {
            try
            {
                var err = WriteTypeHeader(CyGUID.m_uint);
                if (err.IsNotOk)
                {
                    return err;
                }
                m_writer.Write(value);
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr Write(UInt64 value)
        {
            try
            {
                var err = WriteTypeHeader(CyGUID.m_ulong);
                if (err.IsNotOk)
                {
                    return err;
                }
                m_writer.Write(value);
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr Write(float value)
        {
            try
            {
                var err = WriteTypeHeader(CyGUID.m_float);
                if (err.IsNotOk)
                {
                    return err;
                }
                m_writer.Write(value);
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr Write(double value)
        {
            try
            {
                var err = WriteTypeHeader(CyGUID.m_double);
                if (err.IsNotOk)
                {
                    return err;
                }
                m_writer.Write(value);
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        public CyCustErr Write(decimal value)
        {
            try
            {
                var err = WriteTypeHeader(CyGUID.m_decimal);
                if (err.IsNotOk)
                {
                    return err;
                }
                m_writer.Write(value);
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
            return CyCustErr.Ok;
        }

        /// <summary>
        /// The object writes its own fields through this writer. Its FromBytes must read them back
        /// in the same order with the same types.
        /// </summary>
        public CyCustErr Write(ICyStorable value)
        {
            try
            {
                var err = value.ToBytes(this);
                return err;
            }
            catch (Exception e)
            {
                return new CyCustErr(e);
            }
        }

        /// <summary>
        /// Closing the BinaryWriter flushes it and, with the constructor used here, also closes the
        /// stream that was passed in.
        /// </summary>
        public void Close()
        {
            Dispose();
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

        }
        /// <summary>
        /// Passes false so the finalizer never calls m_writer.Close. Anything still buffered is not
        /// flushed when the writer is only finalized.
        /// </summary>
        ~CyBinaryWriter()
        {
            Dispose(false);
        }

        /// <summary>
        /// wasUser is true only for an explicit Close or Dispose call, so the managed writer is
        /// closed only on that path.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                m_writer.Close();
            }
        }
    }
}
