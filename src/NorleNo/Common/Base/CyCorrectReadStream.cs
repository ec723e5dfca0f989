using System;
using System.IO;
using System.IO.Compression;
using System.Security;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Read-only stream that checks for gzip on the first Read and then decompresses transparently.
    /// It keeps reading across several gzip members concatenated in one stream.
    /// </summary>
    public class CyCorrectReadStream : Stream
    {
        private Stream m_baseStream = null;

        private CyCorrectReadStream()
        {

        }

        public CyCorrectReadStream(Stream baseStream)
        {
            // The input is wrapped so its first byte can be peeked before deciding whether to
            // decompress.
            m_baseStream = new CyBufferedReadStream(baseStream);
        }

        #region Stream methods

        public override bool CanRead
        {
            get { return m_baseStream.CanRead; }
        }

        public override bool CanSeek
        {
            get { return m_baseStream.CanSeek; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override void Flush()
        {
            m_baseStream.Flush();
        }

        public override long Length
        {
            get { return m_baseStream.Length; }
        }

        public override long Position
        {
            get { return m_baseStream.Position; }
            set { m_baseStream.Position = value; }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return m_baseStream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            m_baseStream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            CyBufferedReadStream bufferedStream = m_baseStream as CyBufferedReadStream;
            // Priming happens once, on the first Read. After that m_baseStream is either the
            // buffered stream or a GZipStream layered over it.
            if (bufferedStream != null && !bufferedStream.IsPrimed)
            {
                if (bufferedStream.PrimeStream())
                {
                    // leaveOpen is true so the decompressor does not close the buffered stream
                    // underneath it.
                    m_baseStream = new GZipStream(bufferedStream, CompressionMode.Decompress, true);
                }
            }
            m_baseStream.Flush();
            int bytesRead = m_baseStream.Read(buffer, offset, count);
            // If we got back zero bytes we're  here either because we couldn't read
            // a block header for a gzip sub-stream or because we've consumed all of
            // the bytes from the gzip sub-stream and we need to start another gzip
            // sub-stream.  If we're in the latter case there is probably more bytes in
            // the  real stream.  Try reading one byte from the real stream.  The gzip
            // sub-stream takes a a readonly copy of the stream that it is  decompressing
            // so the reads aren't synchronized anyway.  If there really is  no more
            // data in the stream, there would have been no more in the gzip sub-stream
            // and  we wouldn't be here at all in this situation.
            if (0 == bytesRead)
            {
                // A gzip member that follows the one just ended gets a decompressor of its own.
                GZipStream gzipStream = m_baseStream as GZipStream;
                if (gzipStream != null && ((CyBufferedReadStream)gzipStream.BaseStream).PrimeStream())
                {
                    m_baseStream = new GZipStream(gzipStream.BaseStream, CompressionMode.Decompress, true);
                    return Read(buffer, offset, count);
                }
                int byteRead = m_baseStream.ReadByte();
                if (-1 == byteRead)
                {
                    // No byte is left, so the stream is closed and zero is returned to signal end
                    // of data.
                    m_baseStream.Close();
                }
                else
                {
                    // We read a byte from the stream, and since we're here it must be a
                    // character that marks the beginning of another CDF file so place it
                    // in the buffer and move on to the next file in the stream
                    buffer[offset] = (byte)byteRead;
                    // Returning one byte keeps the caller reading, because a zero return would be
                    // taken as end of stream.
                    bytesRead = 1;
                }
            }
            return bytesRead;
        }

        /// <summary>
        /// Inner stream that owns the BinaryReader used to peek at the first byte.
        /// </summary>
        internal class CyBufferedReadStream : CyCorrectReadStream
        {
            private bool m_isPrimed;                   // Whether base stream has been primed.
            private bool m_isGzip;                    // Is base stream compressed with gzip.
            private BinaryReader m_reader;   // Our buffered reader.
            private int m_peekedByte = -1;   // First byte taken from a non-seekable stream.

            public CyBufferedReadStream(Stream input)
            {
                m_isGzip = false;
                m_isPrimed = false;
                m_reader = new BinaryReader(input);
                // Set the BaseStream property of the  CyCorrectReadStream to be the reader's underlying stream
                m_baseStream = m_reader.BaseStream;
            }

            public bool PrimeStream()
            {
                // Look at the first character of the stream without moving the stream pointer.
                int firstByte;
                if (m_reader.BaseStream.CanSeek)
                {
                    firstByte = m_reader.PeekChar();
                }
                else
                {
                    m_peekedByte = m_reader.BaseStream.ReadByte();
                    firstByte = m_peekedByte;
                }
                // 0x1F is the first byte of a gzip header (of the next member, at a member's end).
                // PeekChar does not move the position, and a byte taken from a non-seekable stream
                // is returned by the next Read, so the decompressor still sees the whole header.
                m_isGzip = firstByte == 0x1F;
                m_isPrimed = true;

                return m_isGzip;
            }

            internal bool IsGzip
            {
                get { return m_isGzip; }
            }

            internal bool IsPrimed
            {
                get { return m_isPrimed; }
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                if (!m_isPrimed)
                {
                    // PrimeStream must run before any Read so the gzip check is never skipped.
                    throw new Exception("Buffer is not primed");
                }
                if (m_peekedByte != -1 && count > 0)
                {
                    buffer[offset] = (byte)m_peekedByte;
                    m_peekedByte = -1;
                    return 1;
                }
                // The decompressor is fed one byte at a time, so it reads no further than the end
                // of its gzip member.
                int bytesRead = m_reader.Read(buffer, offset, m_isGzip ? Math.Min(count, 1) : count);
                return bytesRead;
            }
        }
        #endregion
    }
}
