/*
 * Recovers an expiration setting by hashing a key stream with MD5 and XOR-ing the 16-byte digest
 * with a 16-byte encoded stream, which reverses the encoder's step. The result is read as an
 * 8-character UTF-16 string. It is either the never-expires code, giving -1 days, or a yyyyMMdd
 * date that becomes whole days remaining, floored at 0. Format problems come back as a CyRsltOrErr
 * holding a CyErr.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace NorleNo.Common.Base
{
    public class CyExpirationDecoder : CyExpirationBase
    {
        private const int NeverExpiresVal = -1;

        /// <summary>
        /// -1 marks never expires and 0 marks expired, so any positive value is days left and the
        /// two checks cannot both be true.
        /// </summary>
        public bool NeverExpires { get { return DaysUntilExpiration == NeverExpiresVal; } }

        public bool IsExpired { get { return DaysUntilExpiration == 0; } }

        public int DaysUntilExpiration { get; protected set; }

        protected CyExpirationDecoder()
        {
        }

        /// <summary>
        /// Opens both files read-only and delegates to the stream overload. Any exception from
        /// opening or decoding, such as a missing file, is returned as an error result instead of
        /// being thrown.
        /// </summary>
        public static CyRsltOrErr<CyExpirationDecoder> GetDecodedData(CySysPath keyFile, CySysPath encodedFile)
        {
            CyRsltOrErr<CyExpirationDecoder> res = null;

            try
            {
                using (FileStream keyStream = new FileStream(keyFile.ToString(), FileMode.Open, FileAccess.Read))
                {
                    using (FileStream encodedStream = new FileStream(encodedFile.ToString(), FileMode.Open, FileAccess.Read))
                    {
                        res = GetDecodedData(keyStream, encodedStream);
                    }
                }
            }
            catch (Exception ex)
            {
                res = new CyRsltOrErr<CyExpirationDecoder>(ex);
            }

            return res;
        }

        public static CyRsltOrErr<CyExpirationDecoder> GetDecodedData(Stream keyStream, Stream encodedStream)
        {
            var md5Hash = MD5.Create();
            // The key stream is hashed from its current position to its end, giving the 16-byte
            // digest used as the XOR mask.
            byte[] md5Arr = md5Hash.ComputeHash(keyStream);
            
            //read the encoded string
            var encoded = new byte[16];
            int bytesRead = encodedStream.Read(encoded, 0, 16);

            // A short read and a stream longer than 16 bytes are both rejected, so the input must
            // be exactly the size of 8 UTF-16 characters.
            if ((bytesRead != 16) || (encodedStream.Length != 16))
            {
                return new CyRsltOrErr<CyExpirationDecoder>(new CyErr("This installation is corrupted. Please contact Galdenia to get assistance."));
            }
            
            byte[] xoredByte = ExclusiveOrBytes(md5Arr, encoded);

            //get the original string from the encoded one
            string expirationStr = Encoding.Unicode.GetString(xoredByte);

            var decoder = new CyExpirationDecoder();

            if (expirationStr == NeverExpiresCode)
            {
                decoder.DaysUntilExpiration = -1;
            }
            else
            {
                //check if the file has been tampered with
                if (!expirationStr.All(char.IsDigit) || expirationStr.Length != 8)
                {
                    return new CyRsltOrErr<CyExpirationDecoder>(new CyErr("This installation is corrupted. Please contact Galdenia to get assistance."));
                }

                //turn the original string into a datetime
                string isoDate = expirationStr.Substring(0, 4);
                // Inserts dashes so TryParse reads the eight digits as yyyy-MM-dd; an impossible
                // month or day makes the parse fail.
                isoDate += "-";
                isoDate += expirationStr.Substring(4, 2);
                isoDate += "-";
                isoDate += expirationStr.Substring(6, 2);

                DateTime parsedDate;
                bool parsed = DateTime.TryParse(isoDate, out parsedDate);
                if (!parsed)
                {
                    return new CyRsltOrErr<CyExpirationDecoder>(new CyErr("This installation is corrupted. Please contact Galdenia to get assistance."));
                }

                //check if this has expired
                TimeSpan remainingTime = parsedDate - DateTime.Now;
                // The parsed date means midnight at its start, so the count rounds up: with 14
                // hours left, TotalDays is about 0.58, which gives 1.
                int daysOfValidity = (int)Math.Ceiling(remainingTime.TotalDays);

                // Past dates are clamped to 0 so they read as expired, and a negative count can
                // never equal the -1 never-expires marker.
                if (daysOfValidity <= 0)
                {
                    decoder.DaysUntilExpiration = 0;
                }
                else
                {
                    decoder.DaysUntilExpiration = daysOfValidity;
                }
            }

            return new CyRsltOrErr<CyExpirationDecoder>(decoder);
        }
    }
}
