using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Containers;
using Xunit;

namespace NorleNo.Tests.Base
{
    public class ContainerTests
    {
        [Fact]
        public void DictionaryAddRefusesDuplicateButAddOrReplaceOverwrites()
        {
            var d = new CyDictionary<string, int> { { "a", 1 } };
            Assert.Throws<ArgumentException>(() => d.Add("a", 2));
            d.AddOrReplace("a", 3);
            d.AddOrReplace("b", 4);
            Assert.Equal(3, d["a"]);
            Assert.Equal(2, d.Count);
        }

        [Fact]
        public void DictionaryCloneIsIndependentAndKeepsComparer()
        {
            var d = new CyDictionary<string, int>(StringComparer.OrdinalIgnoreCase) { { "Key", 1 } };
            var c = d.ShallowClone();
            c["other"] = 2;
            Assert.True(c.ContainsKey("KEY"));
            Assert.False(d.ContainsKey("other"));
        }

        [Fact]
        public void AppendReplacesEntriesWithTheSameKey()
        {
            var d = new CyDictionary<int, string> { { 1, "one" }, { 2, "two" } };
            d.Append(new Dictionary<int, string> { { 2, "TWO" }, { 3, "three" } });
            Assert.Equal(new[] { "one", "TWO", "three" }, new[] { d[1], d[2], d[3] });
        }

        [Fact]
        public void AddToListAndGetOrCreateMakeTheEntryOnce()
        {
            var d = new CyDictionary<string, List<int>>();
            d.AddToList("x", 1);
            d.AddToList("x", 2);
            Assert.Equal(new[] { 1, 2 }, d["x"]);
            int made = 0;
            d.GetOrCreateEntry("y", () => { made++; return new List<int>(); });
            d.GetOrCreateEntry("y", () => { made++; return new List<int>(); });
            Assert.Equal(1, made);
        }

        [Fact]
        public void ByteStreamAbortRestoresTheBytesReadInATransaction()
        {
            var s = new CyByteStream();
            foreach (byte b in new byte[] { 0x34, 0x12, 0x78, 0x56 }) s.Add(b);
            s.TransactionStart();
            Assert.Equal(0x1234, s.ExtractUInt16());
            s.TransactionAbort();
            Assert.Equal(4, s.Count);
            Assert.Equal(0x56781234u, s.ExtractUInt32());
            Assert.Equal(0, s.Count);
        }
    }
}
