/*
 * Checks how process arguments are quoted and joined into a command line, and that a rectangle's
 * union with a point grows to include it.
 */
using System.Drawing;
using NorleNo.Common.Base;
using Xunit;

namespace NorleNo.Tests.Base
{
    public class ProcessAndGeometryTests
    {
        /// <summary>
        /// Quotes appear only for spaces, embedded quotes or empty text; embedded quotes get a
        /// backslash, and a trailing backslash is doubled before the closing quote.
        /// </summary>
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
        public void UnionGrowsToHoldThePoint()
        {
            // The point's y of -5 moves only the top edge.
            Assert.Equal(RectangleF.FromLTRB(0, -5, 10, 10), CyRectangleF.Union(new RectangleF(0, 0, 10, 10), new PointF(5, -5)));
        }
    }
}
