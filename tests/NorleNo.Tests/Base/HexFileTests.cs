/*
 * Builds Intel HEX text with a helper, writes it to a temporary file and reads it back, checking
 * how records are sorted by address into sections, how bad or incomplete files fail, and how the
 * bootloader metadata layouts order their bytes. A data record's 32-bit address combines the upper
 * half set by the last type-4 record with the record's own 16-bit offset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorleNo.Common.Base;
using Xunit;

namespace NorleNo.Tests.Base
{
    public class HexFileTests
    {
        /// <summary>An Intel HEX record with its checksum.</summary>
        private static string Record(int type, int offset, params byte[] data)
        {
            // The header is length, offset high then low byte, and record type; the checksum is
            // the two's complement of the byte sum, so Record(1, 0) gives ":00000001FF".
            var bytes = new List<byte> { (byte)data.Length, (byte)(offset >> 8), (byte)offset, (byte)type };
            bytes.AddRange(data);
            bytes.Add((byte)(-bytes.Sum(b => b)));
            return ":" + string.Concat(bytes.Select(b => b.ToString("X2")));
        }

        private static string Upper(int upper16)
        {
            // A type-4 record carries the upper 16 bits of the addresses that follow, high byte
            // first.
            return Record(4, 0, (byte)(upper16 >> 8), (byte)upper16);
        }

        private static CyErr ReadLines(IEnumerable<string> lines, out TelteTiaHexFile hex)
        {
            // A unique file name per call; finally deletes the file even when Read fails.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".hex");
            File.WriteAllLines(path, lines);
            try
            {
                return TelteTiaHexFile.Read(path, out hex);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ReadSplitsRecordsIntoTheSectionsOfTheirAddresses()
        {
            // The first two records come before any type-4 record; ExtractBtldrData later finds
            // the bootloader bytes written there at offset 4.
            byte[] meta = new TelteTiaHexFile.TelteTiaHexMetaData(2, 0x04C81193, 0x11, 1, 0).Data.ToArray();
            byte[] btldr = TelteTiaHexFile.BootloaderMetaData.LayoutBtldrData(true, 0x0102, 1, 2, false, true, false);
            var lines = new List<string>
            {
                Record(0, 0x0000, 0xDE, 0xAD, 0xBE, 0xEF),
                Record(0, 0x0004, btldr),
                Upper(0x9020), Record(0, 0x0004, 0xAA, 0xBB),
                Upper(0x9050), Record(0, 0x0000, meta),
                Record(1, 0),
            };

            TelteTiaHexFile hex;
            Assert.True(ReadLines(lines, out hex).IsOk);

            // The metadata holds the version as two bytes and the silicon ID high byte first.
            Assert.Equal(new byte[] { 0x00, 0x02, 0x04, 0xC8, 0x11, 0x93, 0x11, 0x01, 0, 0, 0, 0 }, hex.MetaData);
            var info = new TelteTiaHexFile.TelteTiaHexMetaData(hex.MetaData);
            Assert.Equal(0x04C81193u, info.SiliconID);
            Assert.Equal((byte)0x11, info.SiliconRev);
            // The EEPROM record sits at offset 4, so four zero bytes fill the section before it.
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0xAA, 0xBB }, hex.EepromData);
            Assert.Empty(hex.CustNvlData);
            Assert.Empty(hex.FlashProtectData);

            // The layout's third argument comes back as sum and its fourth as images.
            TelteTiaHexFile.BootloaderMetaData.ExtractBtldrData(hex, true,
                out ushort ver, out byte images, out byte sum, out bool ecc, out bool copier, out bool launcher);
            Assert.Equal((ushort)0x0102, ver);
            Assert.Equal((byte)2, images);
            Assert.Equal((byte)1, sum);
            Assert.False(ecc);
            Assert.True(copier);
            Assert.False(launcher);
        }

        [Fact]
        public void ReadRefusesARecordWithABadChecksum()
        {
            string bad = Record(0, 0, 1, 2, 3);
            // Replacing the last two hex digits with 00 breaks the checksum of 03 00 00 00 01 02
            // 03, which is F7.
            bad = bad.Substring(0, bad.Length - 2) + "00";

            TelteTiaHexFile hex;
            CyErr err = ReadLines(new[] { Upper(0x9020), bad, Record(1, 0) }, out hex);

            Assert.True(err.IsNotOk);
            Assert.Contains("Line 2", err.Message);
            Assert.Null(hex);
        }

        [Fact]
        public void ReadRefusesAFileWithoutItsEndRecord()
        {
            TelteTiaHexFile hex;
            // Without the type-1 end record the read fails.
            Assert.True(ReadLines(new[] { Record(0, 0, 1, 2) }, out hex).IsNotOk);
        }

        [Fact]
        public void BootloadableVersionMetadataFollowsTheTargetsByteOrder()
        {
            byte[] little = TelteTiaHexFile.BootloaderMetaData.LayoutBootloadableVersionMetadata(true, 0x0102, 0x0304, 0x0506, 0x0708090A, true, 0x10);
            byte[] big = TelteTiaHexFile.BootloaderMetaData.LayoutBootloadableVersionMetadata(false, 0x0102, 0x0304, 0x0506, 0x0708090A, true, 0x10);

            // Each 16-bit value is byte-swapped for the little-endian target and the 32-bit one
            // reversed; the flag is one byte, and the last value fills a four-byte field: 10 00 00
            // 00 little, 00 00 00 10 big.
            Assert.Equal(new byte[] { 0x02, 0x01, 0x04, 0x03, 0x06, 0x05, 0x0A, 0x09, 0x08, 0x07, 1, 0x10, 0, 0, 0 }, little);
            Assert.Equal(new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 1, 0, 0, 0, 0x10 }, big);
        }
    }
}
