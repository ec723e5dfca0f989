/*
 * Keeps an image as PNG bytes and rebuilds a GDI+ Bitmap from them only when the Bitmap getter is
 * first read, caching it until Dispose; the same bytes feed an MD5 hex checksum.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Serializable picture: the image is kept as PNG bytes and turned back into a Bitmap on
    /// first use.
    /// </summary>
    [Guid("9A7C2E41-5B8D-4F36-A0C9-6E1D3B5F8A27")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyBitmap : IDisposable
    {
        private byte[] m_data;

        [CyNonSerializable]
        private Bitmap m_bitmap;

        protected CyBitmap(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public CyBitmap(Image image)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Any source format is re-encoded as PNG.
                image.Save(ms, ImageFormat.Png);
                m_data = ms.ToArray();
            }
        }

        public Bitmap Bitmap
        {
            get
            {
                if (m_bitmap == null && m_data != null)
                {
                    using (MemoryStream ms = new MemoryStream(m_data))
                    using (Image img = Image.FromStream(ms))
                    {
                        // Copying into a new Bitmap detaches it from the stream, which GDI+
                        // otherwise needs open for the image's lifetime.
                        m_bitmap = new Bitmap(img);
                    }
                }
                return m_bitmap;
            }
        }

        /// <summary>
        /// MD5 of the stored image bytes as lowercase hex.
        /// </summary>
        public string ComputeMd5Checksum()
        {
            using (MD5 md5 = MD5.Create())
            {
                // Null data hashes as an empty array instead of throwing.
                byte[] hash = md5.ComputeHash(m_data ?? new byte[0]);
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                // Sixteen hash bytes at two hex digits each give 32 characters.
                foreach (byte b in hash) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        public void Dispose()
        {
            if (m_bitmap != null)
            {
                // Only the cached Bitmap is freed; m_data stays, so a later read rebuilds it.
                m_bitmap.Dispose();
                m_bitmap = null;
            }
        }
    }
}
