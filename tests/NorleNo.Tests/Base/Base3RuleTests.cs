using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using Xunit;

namespace NorleNo.Tests.Base
{
    [CyTypeMapper, CySerializable, Guid("6B1F3C2A-5D4E-4A7B-9C1D-2E3F4A5B6C21")]
    public class TestTransformed
    {
        public CyMatrix Transform = new CyMatrix();

        public TestTransformed() { }
        protected TestTransformed(CyArchiver ar) { }
    }

    // Mono posts every WindowsFormsSynchronizationContext callback to one control made on the first
    // thread that makes a control: this class makes controls, so it runs with the program's tests
    // (after the fixture's UI thread), or the program's posted callbacks never run.
    [Collection("Shell")]
    public class Base3RuleTests
    {
        static Base3RuleTests()
        {
            // ArchiverTests maps the types of this assembly and of the program once.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ArchiverTests).TypeHandle);
        }

        [Theory]
        [InlineData(CyArchiveType.BINARY_V2)]
        [InlineData(CyArchiveType.Clone)]
        [InlineData(CyArchiveType.XML)]
        public void MatrixChangedInPlaceIsWhatTheArchiverSaves(CyArchiveType type)
        {
            var shape = new TestTransformed();
            shape.Transform.Matrix.Translate(3, 4);
            shape.Transform.Matrix.Scale(2, 2);
            using (var stream = new MemoryStream())
            {
                CyArchiver.CreateAndSerialize(stream, shape, type);
                stream.Position = 0;
                var copy = (TestTransformed)CyArchiver.CreateAndDeserialize(stream);

                Assert.Equal(shape.Transform.Matrix.Elements, copy.Transform.Matrix.Elements);
                Assert.NotSame(shape.Transform.Matrix, copy.Transform.Matrix);
            }
        }

        [Fact]
        public void TableCellsAreFoundByColumnNameAndRowsAddReturnsTheirIndex()
        {
            using (var table = new CyTableView<CyTableViewCellSelector>())
            {
                table.Columns.Add(new CyTableViewColumn { Name = "Name" });
                table.Columns.Add(new CyTableViewColumn { Name = "Value" });
                table.Rows.Add(new CyTableViewRow(new CyTableViewTextCell(false, "a"), new CyTableViewTextCell(false, "1")));
                int index = table.Rows.Add(new CyTableViewRow(new CyTableViewTextCell(false, "b"), new CyTableViewTextCell(false, "2")));

                Assert.Equal(1, index);
                Assert.Equal("2", table.Rows[index].Cells["Value"].Value);
                Assert.Same(table.Rows[index].Cells["Value"], table[1, index]);
            }
        }
    }
}
