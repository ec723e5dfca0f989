/*
 * Round-trips expiry dates through the encoder and decoder, which share a key read from a stream,
 * and checks that altered, wrongly sized, foreign-key or missing input is refused. A null date
 * encodes data that never expires. Both helpers open a fresh MemoryStream over the key for every
 * call.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using NorleNo.Common.Base;
using Xunit;

namespace NorleNo.Tests.Base
{
    public class ExpirationTests
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("hidden key file contents");

        private static byte[] Encode(DateTime? date)
        {
            // Value takes the encoded data directly, so an encoding error fails the test here.
            return CyExpirationEncoder.GetEncodedData(new MemoryStream(Key), date).Value.ExpiringData.ToArray();
        }

        private static CyRsltOrErr<CyExpirationDecoder> Decode(byte[] data)
        {
            // The result carries either the decoder or an error, so refusals are checked with
            // IsNotOk rather than by catching exceptions.
            return CyExpirationDecoder.GetDecodedData(new MemoryStream(Key), new MemoryStream(data));
        }

        [Fact]
        public void EncodedDatesDecode()
        {
            CyExpirationDecoder later = Decode(Encode(DateTime.Now.AddDays(30))).Value;
            // A range of 29 to 31 days leaves room for rounding and for the time between encoding
            // and decoding.
            Assert.InRange(later.DaysUntilExpiration, 29, 31);
            Assert.False(later.IsExpired);
            Assert.True(Decode(Encode(DateTime.Now.AddDays(-3))).Value.IsExpired);
            Assert.True(Decode(Encode(null)).Value.NeverExpires);
        }

        [Fact]
        public void CorruptDataIsRefused()
        {
            byte[] data = Encode(DateTime.Now.AddDays(30));
            // Flipping one bit of the first byte must make the data fail to decode.
            data[0] ^= 0x40;
            Assert.True(Decode(data).IsNotOk);
            // Zero-filled arrays of 15 and 17 bytes are refused as well.
            Assert.True(Decode(new byte[15]).IsNotOk);
            Assert.True(Decode(new byte[17]).IsNotOk);
        }

        [Fact]
        public void DataMadeWithAnotherKeyIsRefused()
        {
            byte[] data = CyExpirationEncoder.GetEncodedData(new MemoryStream(Encoding.ASCII.GetBytes("other key")), DateTime.Now.AddDays(30))
                .Value.ExpiringData.ToArray();
            Assert.True(Decode(data).IsNotOk);
        }

        [Fact]
        public void MissingFileIsRefused()
        {
            string dir = Path.Combine(Path.GetTempPath(), "cyexpiry_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string keyFile = Path.Combine(dir, "key.bin");
                File.WriteAllBytes(keyFile, Key);
                CySysPath key = CySysPath.Convert(keyFile).Value;
                CySysPath missing = CySysPath.Convert(Path.Combine(dir, "none.dat")).Value;
                // A missing data file and a missing key file are each refused, whichever argument
                // is the missing one.
                Assert.True(CyExpirationDecoder.GetDecodedData(key, missing).IsNotOk);
                Assert.True(CyExpirationDecoder.GetDecodedData(missing, key).IsNotOk);

                string good = Path.Combine(dir, "exp.dat");
                File.WriteAllBytes(good, Encode(null));
                Assert.True(CyExpirationDecoder.GetDecodedData(key, CySysPath.Convert(good).Value).Value.NeverExpires);
            }
            finally
            {
                // Deleting the folder recursively in finally removes the key and data files even
                // when an assertion fails.
                Directory.Delete(dir, true);
            }
        }
    }
}
