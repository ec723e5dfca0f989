using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Containers;
using Xunit;

namespace NorleNo.Tests.Base
{
    // The register map's parser reads its schema from the program's folder: the class runs with the
    // program's tests.
    [Collection("Shell")]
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

        // A tree of six items read back (here by a deep copy) takes the removal of all its items
        // (its rebuilt paths had unequal black heights, and a removal's repair ended in a
        // NullReferenceException).
        [Fact]
        public void ATreeReadBackTakesTheRemovalOfAllItsItems()
        {
            var tree = new CyRBTree<string, string>();
            foreach (string s in new[] { "a", "b", "c", "d", "e", "f" }) tree.Add(s);
            var copy = (CyRBTree<string, string>)CyArchiver.DeepClone(tree);
            foreach (string s in new[] { "a", "b", "d", "e", "f", "c" }) Assert.True(copy.RemoveByData(s));
            Assert.Equal(0, copy.Count);
        }

        // A field declared from its low bit to its high one has its reset bits and its start bit
        // counted from its low bit (from 0 to 3 with "0001" gave the reset word 8, and no start bit
        // found it).
        [Fact]
        public void AFieldDeclaredLowToHighCountsFromItsLowBit()
        {
            CyErr err;
            CyBlockRegMap map = CyBlockRegMap.Parse(new StringReader("<blockRegMap><block name='B' BASE='0' SIZE='4'>" +
                "<register name='R' address='0' bitWidth='8'><field name='F' from='0' to='3' access='RW' resetVal='0001'/>" +
                "</register></block></blockRegMap>"), out err);
            Assert.True(err.IsOk, err.Message);
            CyRegister reg = map.GetBlockByName("B").GetRegisterByName("R");
            Assert.Equal(1u, reg.GetResetValue());
            Assert.Equal("F", reg.GetFieldByStartBit(0).Name);
        }
    }
}
