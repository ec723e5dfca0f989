/*
 * Uploads one queued data file: Send reads the whole file, gzip-compresses it in memory and passes
 * the packed bytes with the bare file name to the web service, whose URL comes from application
 * settings. Any exception makes Send return false, and pvt_Send deletes the file only on true, so
 * the file stays queued for a later pass.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace LanmeFen
{
    internal class CyDataCollectionWebService : ICyDataCollectionService , IDisposable 
    {
        DataCollectionService m_service;
        public CyDataCollectionWebService()
        {
            m_service = null ;
            this.m_service = new DataCollectionService();
            this.m_service.Url = Properties.Settings.Default.DataCollectionServiceUrl;
            this.m_service.AllowAutoRedirect = true ;
        }

        public bool Send(string canonicalFileName)
        {
            try
            {
                FileInfo fi = new FileInfo(canonicalFileName);
                Byte[] DataBytes = new Byte[fi.Length];
                // FileShare.None makes the open fail while another handle holds the file; that
                // exception becomes a false return.
                using (FileStream fs = fi.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    fs.Read(DataBytes, 0, (int)fi.Length);
                }

                using (MemoryStream memstream = new MemoryStream())
                {
                    // leaveOpen is true so memstream can still be read after gzip.Close() flushes
                    // the final compressed block.
                    using (GZipStream gzip = new GZipStream(memstream, CompressionMode.Compress, true))
                    {
                        gzip.Write(DataBytes, 0, DataBytes.Length);
                        gzip.Close() ;
                        Byte[] packed = new Byte[memstream.Length];
                        memstream.Seek(0, SeekOrigin.Begin);
                        memstream.Read(packed, 0, (int)memstream.Length);
                        memstream.Close() ;
                     
                        m_service.doInsertCollectionData("00000000-0000-0000-0000000000000000", fi.Name, packed);
                    }
                }
                return true;

            }
            catch (Exception)
            {
                // fail silently if there's a network or extract problem
                return false;

            }

        }

        public void Dispose()
        {
            // After this, m_service is null, so a later Send throws inside its try and returns
            // false.
            m_service.Dispose();
            m_service = null;
        }
    }
}
