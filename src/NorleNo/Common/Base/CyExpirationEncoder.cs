/*
 * Builds the 16 bytes that the decoder reverses. An 8-character marker is encoded as UTF-16: the
 * never-expires code when no date is given, otherwise the date as yyyyMMdd. The marker is then
 * XOR-ed with the MD5 digest of a key stream. The path overload opens the key file read-only and
 * turns any exception into an error result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace NorleNo.Common.Base
{
    public class CyExpirationEncoder : CyExpirationBase
    {
        public IEnumerable<byte> ExpiringData { get; protected set; }

        protected CyExpirationEncoder()
        {
        }

        public static CyRsltOrErr<CyExpirationEncoder> GetEncodedData(CySysPath keyFile, DateTime? expirationDate = null)
        {
            CyRsltOrErr<CyExpirationEncoder> res = null;

            try
            {

                using (FileStream keyStream = new FileStream(keyFile.ToString(), FileMode.Open, FileAccess.Read))
                {
                    res = GetEncodedData(keyStream, expirationDate);
                }
            }
            catch (Exception ex)
            {
                res = new CyRsltOrErr<CyExpirationEncoder>(ex);
            }

            return res;
        }

        public static CyRsltOrErr<CyExpirationEncoder> GetEncodedData(Stream keyStream, DateTime? expirationDate = null)
        {
            byte[] byteArr;
            // A null date selects the never-expires code, which the decoder maps to -1 days.
            if (expirationDate == null)
            {
                byteArr = Encoding.Unicode.GetBytes(NeverExpiresCode);
            }
            else
            {
                //get the file string with no expire date
                string isoDate = ((DateTime)expirationDate).ToString("O");

                //explicitly separate out the year/month/day
                string expirationStr = isoDate.Substring(0, 4);
                // The round-trip "O" format starts yyyy-MM-ddT, so characters 0-3, 5-6 and 8-9
                // hold year, month and day, and yyyy-MM-dd becomes yyyyMMdd; the time of day is
                // dropped.
                expirationStr += isoDate.Substring(5, 2);
                expirationStr += isoDate.Substring(8, 2);

                byteArr = Encoding.Unicode.GetBytes(expirationStr);
            }


            //takes hidden key file and creates byte array from opened stream
            var md5Hash = MD5.Create();
            byte[] md5Arr = md5Hash.ComputeHash(keyStream);

            // Eight UTF-16 characters take 16 bytes, which matches the digest length, so every
            // marker byte is masked.
            byte[] xoredByte = ExclusiveOrBytes(md5Arr, byteArr);

            return new CyRsltOrErr<CyExpirationEncoder>(
                new CyExpirationEncoder()
                {
                    ExpiringData = xoredByte
                });
        }
    }
}
