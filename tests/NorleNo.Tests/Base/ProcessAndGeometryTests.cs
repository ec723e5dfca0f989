using System.Drawing;
using NorleNo.Common.Base;
using Xunit;

namespace NorleNo.Tests.Base
{
    public class ProcessAndGeometryTests
    {
        [Theory]
        [InlineData("plain", "plain")]
        [InlineData("two words", "\"two words\"")]
        [InlineData("say \"hi\"", "\"say \\\"hi\\\"\"")]
        [InlineData("C:\\dir with space\\", "\"C:\\dir with space\\\\\"")]
        [InlineData("", "\"\"")]
        public void ArgumentsAreQuotedOnlyWhenNeeded(string arg, string expected)
        {
            Assert.Equal(expected, CyProcess.EscapeArgument(arg));
        }

        [Fact]
        public void CommandLineJoinsEscapedArguments()
        {
            Assert.Equal("-o \"a b.o\" x.c", CyProcess.MakeCommandLine(new[] { "-o", "a b.o", "x.c" }));
        }

        [Fact]
        public void RectangleIsCentredAndCopiedByValue()
        {
            var r = new CyRectangleF(new PointF(10, 20), 4, 6);
            Assert.Equal(new RectangleF(8, 17, 4, 6), r.RectangleF);
            Assert.Equal(new PointF(10, 20), r.Center);
            var copy = r;
            copy.RectangleF = RectangleF.Empty;
            Assert.Equal(4f, r.Width);
            Assert.Equal(CyRectangleF.Empty, copy);
        }

        [Fact]
        public void UnionGrowsToHoldThePoint()
        {
            Assert.Equal(RectangleF.FromLTRB(0, -5, 10, 10), CyRectangleF.Union(new RectangleF(0, 0, 10, 10), new PointF(5, -5)));
        }
    }
}
