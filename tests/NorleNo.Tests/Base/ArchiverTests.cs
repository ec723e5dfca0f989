/*
 * Exercises the archiver on a small object graph built by MakeGraph and checked by AssertGraph.
 * The tests cover a round trip in each listed archive format, several objects in one session, deep
 * cloning with a custom cloner, and refusal of an unmapped type and of broken data. The test types
 * carry type-mapper attributes with fixed Guids, and the static constructor maps them before any
 * test runs. TestBag moves its items through hook methods, with one set marked V2 and one set
 * without, and its Fixups counter shows how many times a fixup ran.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using Xunit;

[assembly: CyTypeMapperAssembly]

namespace NorleNo.Tests.Base
{
    [CyTypeMapper, Guid("6B1F3C2A-5D4E-4A7B-9C1D-2E3F4A5B6C01")]
    public enum TestShade { Light, Dark }

    [CyTypeMapper, CySerializable(Version = 2), Guid("6B1F3C2A-5D4E-4A7B-9C1D-2E3F4A5B6C02")]
    public class TestNode
    {
        public int Id;
        public string Name;
        public double Weight;
        public TestShade Shade;
        /// <summary>
        /// Next and Self let the graph hold a cycle and a self-reference, which the tests require
        /// to come back as the same objects.
        /// </summary>
        public TestNode Next;
        public TestNode Self;
        public int[] Numbers;
        public TestNode[] Kids;

        public TestNode() { }
        /// <summary>
        /// The constructor taking a CyArchiver has an empty body, as in the other test types.
        /// </summary>
        protected TestNode(CyArchiver ar) { }
    }

    // Keeps its items in a list the archiver does not walk; the hooks carry them through.
    [CyTypeMapper, CySerializable, Guid("6B1F3C2A-5D4E-4A7B-9C1D-2E3F4A5B6C03")]
    public class TestBag : TestNode
    {
        [CyNonSerializable] public List<string> Items = new List<string>();
        /// <summary>
        /// An ordinary field, so it is archived. It holds a copy of Items only while the V2 hooks
        /// are working and is null otherwise.
        /// </summary>
        string[] m_serData;
        public int Fixups;

        public TestBag() { }
        protected TestBag(CyArchiver ar) : base(ar) { }

        /// <summary>
        /// On V2 writing, Items is copied into m_serData before the object is written and cleared
        /// afterwards, so the live object keeps no copy.
        /// </summary>
        [CyOnBeforeSerializationV2] void BeforeV2(CyArchiver ar) { m_serData = Items.ToArray(); }
        [CyOnAfterSerializationV2] void AfterV2(CyArchiver ar) { m_serData = null; }
        /// <summary>
        /// On V2 reading, m_serData has already been restored; the fixup appends it to Items and
        /// clears it. AssertGraph requires Fixups to be exactly 1.
        /// </summary>
        [CyOnDeserializationFixupV2] void FixupV2(CyInstanceDesc inst, CyClassDesc cd)
        {
            Fixups++;
            Items.AddRange(m_serData);
            m_serData = null;
        }

        /// <summary>
        /// The other hook set stores the items as a custom field named "items" on the instance
        /// description instead of a real field, and its fixup reads that field back.
        /// </summary>
        [CyOnBeforeSerialization] void Before(CyInstanceDesc inst, CyClassDesc cd) { inst.SetCustomField(cd, "items", Items.ToArray()); }
        [CyOnDeserializationFixup] void Fixup(CyInstanceDesc inst, CyClassDesc cd)
        {
            Fixups++;
            Items.AddRange((string[])inst.GetCustomField(cd, "items"));
        }
    }

    [CyTypeMapper, CySerializable, Guid("6B1F3C2A-5D4E-4A7B-9C1D-2E3F4A5B6C04")]
    public class TestCloned
    {
        public TestNode Shared;
        public TestNode Other;
        public int Copies;

        public TestCloned() { }
        protected TestCloned(CyArchiver ar) { }

        /// <summary>
        /// Custom cloner. Copies is incremented so the test can tell it ran. AddToMap registers the
        /// clone before GetClonedItem is asked for Shared and Other, and the test expects both to
        /// come back as the same clone.
        /// </summary>
        [CyClonerV2]
        TestCloned Cloner(ICyCloneHelper helper)
        {
            TestCloned c = new TestCloned { Copies = Copies + 1 };
            helper.AddToMap(this, c);
            c.Shared = (TestNode)helper.GetClonedItem(Shared);
            c.Other = (TestNode)helper.GetClonedItem(Other);
            return c;
        }
    }

    public class NotArchivable
    {
        public int X;
    }

    public class ArchiverTests
    {
        static ArchiverTests()
        {
            // Maps this assembly's types and those of the program it references; remapping one
            // type marks the mapper done, so it does not walk from the test host's entry assembly.
            CyTypeMapper.pvt_MapTypesFromAssembly(typeof(ArchiverTests).Assembly);
            CyTypeMapper.GetInstance().pvt_RemapType(typeof(TestNode));
        }

        static TestBag MakeGraph()
        {
            // Builds bag 7 "top" whose Self points to itself and whose Next is child, whose Next
            // points back to bag. Kids holds child and a null, and Items holds "a" and "b".
            TestBag bag = new TestBag { Id = 7, Name = "top", Weight = 2.5, Shade = TestShade.Dark, Numbers = new[] { 10, 20, 30 } };
            bag.Items.Add("a");
            bag.Items.Add("b");
            bag.Self = bag;
            TestNode child = new TestNode { Name = "child", Next = bag };
            bag.Next = child;
            bag.Kids = new TestNode[] { child, null };
            return bag;
        }

        static void AssertGraph(TestBag copy)
        {
            Assert.Equal(7, copy.Id);
            Assert.Equal("top", copy.Name);
            Assert.Equal(2.5, copy.Weight);
            Assert.Equal(TestShade.Dark, copy.Shade);
            Assert.Same(copy, copy.Self);
            Assert.Equal("child", copy.Next.Name);
            Assert.Same(copy, copy.Next.Next);
            Assert.Equal(new[] { 10, 20, 30 }, copy.Numbers);
            Assert.Same(copy.Next, copy.Kids[0]);
            Assert.Null(copy.Kids[1]);
            Assert.Equal(new[] { "a", "b" }, copy.Items);
            // A second fixup would append the items again and make Items a, b, a, b, so exactly
            // one is required.
            Assert.Equal(1, copy.Fixups);
        }

        /// <summary>
        /// Every format must reproduce the graph. Clone is listed with the stream formats and goes
        /// through the same serialize and deserialize calls.
        /// </summary>
        [Theory]
        [InlineData(CyArchiveType.BINARY_V2)]
        [InlineData(CyArchiveType.Clone)]
        [InlineData(CyArchiveType.BINARY)]
        [InlineData(CyArchiveType.XML)]
        [InlineData(CyArchiveType.GZIP_XML)]
        public void RoundTripKeepsValuesReferencesAndHookData(CyArchiveType type)
        {
            TestBag bag = MakeGraph();
            using (MemoryStream stream = new MemoryStream()) {
                CyArchiver.CreateAndSerialize(stream, bag, type);
                // Rewinding is needed before reading, because writing left the position at the end
                // of the stream.
                stream.Position = 0;
                TestBag copy = (TestBag)CyArchiver.CreateAndDeserialize(stream);
                Assert.NotSame(bag, copy);
                AssertGraph(copy);
            }
        }

        [Fact]
        public void SessionReturnsObjectsInOrder()
        {
            using (MemoryStream stream = new MemoryStream()) {
                // A session writes several objects to one stream. The reader opens a session too
                // and must get back an int, the graph and a string, in that order.
                CyArchiver writer = new CyArchiver(stream);
                writer.BeginSession();
                writer.Serialize(3);
                writer.Serialize(MakeGraph());
                writer.Serialize("end");
                writer.EndSession();

                stream.Position = 0;
                CyArchiver reader = new CyArchiver(stream);
                reader.BeginSession();
                Assert.Equal(3, (int)reader.Deserialize());
                AssertGraph((TestBag)reader.Deserialize());
                Assert.Equal("end", (string)reader.Deserialize());
                reader.EndSession();
            }
        }

        [Fact]
        public void DeepCloneUsesCustomClonerAndKeepsSharing()
        {
            TestNode shared = new TestNode { Name = "s" };
            TestCloned src = new TestCloned { Shared = shared, Other = shared };
            // src.Copies is 0, so a clone with Copies 1 shows the custom cloner ran exactly once.
            TestCloned clone = (TestCloned)CyArchiver.DeepClone(src);
            Assert.Equal(1, clone.Copies);
            Assert.NotSame(shared, clone.Shared);
            Assert.Equal("s", clone.Shared.Name);
            Assert.Same(clone.Shared, clone.Other);

            TestBag bagClone = (TestBag)CyArchiver.DeepClone(MakeGraph());
            AssertGraph(bagClone);
        }

        [Fact]
        public void BadInputIsRefused()
        {
            // A type without mapper attributes must be refused on writing, and three arbitrary
            // bytes must be refused on reading.
            Assert.Throws<CySerializationException>(() => CyArchiver.CreateAndSerialize(new MemoryStream(), new NotArchivable()));
            Assert.Throws<CySerializationException>(() => CyArchiver.CreateAndDeserialize(new MemoryStream(new byte[] { 1, 2, 3 })));

            byte[] data;
            using (MemoryStream stream = new MemoryStream()) {
                CyArchiver.CreateAndSerialize(stream, MakeGraph());
                data = stream.ToArray();
            }
            // The stream covers only the first half of a valid archive; for a 401-byte archive the
            // reader sees 200 bytes, and this must throw.
            Assert.Throws<CySerializationException>(() => CyArchiver.CreateAndDeserialize(new MemoryStream(data, 0, data.Length / 2)));
        }
    }
}
