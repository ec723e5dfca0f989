/*
 * Checks conversion of strings into absolute and relative path kinds, normalization, anchoring,
 * relative paths between folders, comparison, and the canonical and persistent names of
 * CyPathUtil. All paths are built under one folder in the temp directory with the platform's
 * separator, and no test here creates files.
 */
using System.IO;
using NorleNo.Common.Base;
using Xunit;

namespace NorleNo.Tests.Base
{
    public class PathTests
    {
        private static readonly string Sep = Path.DirectorySeparatorChar.ToString();
        /// <summary>
        /// GetFullPath makes Root absolute on any platform.
        /// </summary>
        private static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetTempPath(), "cypathtests"));

        private static string P(params string[] parts)
        {
            return Path.Combine(Root, Path.Combine(parts));
        }

        [Fact]
        public void SysPathConvertTellsAbsoluteFromRelative()
        {
            Assert.IsType<CyAbsPath>(CySysPath.Convert(P("a", "b.c")).Value);
            Assert.IsType<CyRelPath>(CySysPath.Convert(Path.Combine("a", "b.c")).Value);
        }

        [Fact]
        public void EmptyOrWrongKindOfPathIsRefused()
        {
            // Empty and null strings come back as errors.
            Assert.True(CySysPath.Convert("").IsNotOk);
            Assert.True(CySysPath.Convert(null).IsNotOk);
            // Each kind-specific converter refuses the other kind.
            Assert.True(CyAbsPath.Convert(Path.Combine("a", "b")).IsNotOk);
            Assert.True(CyRelPath.Convert(P("a")).IsNotOk);
        }

        [Fact]
        public void ConversionResolvesDotsAndDoubledSeparators()
        {
            // Root/a/./b//../c.h: "." is dropped, the doubled separator collapsed and ".." removes
            // b, leaving Root/a/c.h.
            string messy = Root + Sep + "a" + Sep + "." + Sep + "b" + Sep + Sep + ".." + Sep + "c.h";
            Assert.Equal(P("a", "c.h"), CyAbsPath.Convert(messy).Value.ToString());
            Assert.Equal(Path.Combine("x", "z"), CyRelPath.Convert("x" + Sep + "y" + Sep + ".." + Sep + "z").Value.ToString());
        }

        [Fact]
        public void RelativePathIsTakenFromTheAnchor()
        {
            CyAbsPath anchor = CyAbsPath.Convert(P("prj")).Value;
            // "../lib/x.c" against Root/prj climbs to Root and gives Root/lib/x.c.
            Assert.Equal(P("lib", "x.c"), CyAbsPath.Convert(Path.Combine("..", "lib", "x.c"), anchor).Value.ToString());
            Assert.Equal(P("prj", "src", "m.c"), anchor.Append(CyRelPath.Convert(Path.Combine("src", "m.c")).Value).Value.ToString());
        }

        [Fact]
        public void MakeRelativeWalksUpToTheCommonFolder()
        {
            // From Root/prj/src two steps up reach Root, the common folder, then the path goes
            // down into lib.
            CyAbsPath anchor = CyAbsPath.Convert(P("prj", "src")).Value;
            CyAbsPath file = CyAbsPath.Convert(P("lib", "x.c")).Value;
            CySysPath rel = CySysPath.TryMakeRelative(file, anchor).Value;
            Assert.IsType<CyRelPath>(rel);
            Assert.Equal(Path.Combine("..", "..", "lib", "x.c"), rel.ToString());
        }

        [Fact]
        public void PathsCompareWithoutCaseAndByKind()
        {
            // Equality and hash codes ignore case.
            Assert.Equal(CyAbsPath.Convert(P("Dir", "F.c")).Value, CyAbsPath.Convert(P("dir", "f.c")).Value);
            Assert.Equal(CyAbsPath.Convert(P("Dir")).Value.GetHashCode(), CyAbsPath.Convert(P("DIR")).Value.GetHashCode());
            // A relative and an absolute path are not equal.
            Assert.False(CyRelPath.Convert("a").Value.Equals(CyAbsPath.Convert(P("a")).Value));
        }

        [Fact]
        public void DescendantMeansStrictlyInside()
        {
            CyAbsPath dir = CyAbsPath.Convert(P("prj")).Value;
            Assert.True(dir.IsDescendant(CyAbsPath.Convert(P("prj", "a.c")).Value));
            // A folder is not its own descendant, and prj2 is not inside prj despite the shared
            // prefix.
            Assert.False(dir.IsDescendant(dir));
            Assert.False(dir.IsDescendant(CyAbsPath.Convert(P("prj2", "a.c")).Value));
        }

        [Fact]
        public void CanonicalAndPersistentNamesRoundTrip()
        {
            // The install folder given here is what persistent names are measured against.
            var util = new CyPathUtil(P("install"));
            CyErr err;
            string canonical = util.CreateCanonical(Path.Combine("..", "lib", "x.c"), P("prj"), out err);
            Assert.True(err.IsOk);
            Assert.Equal(P("lib", "x.c"), canonical);
            Assert.True(CyPathUtil.IsCanonical(canonical));

            // Outside the install folder, the persistent name is relative to the project folder.
            Assert.Equal(Path.Combine("..", "lib", "x.c"), util.CreatePersistent(canonical, P("prj")));

            string inInstall = P("install", "cfg", "a.xml");
            string persistent = util.CreatePersistent(inInstall, P("prj"));
            // Inside the install folder, the persistent name starts with $(CyRoot), and
            // CreateCanonical turns it back into the full path.
            Assert.StartsWith("$(CyRoot)", persistent);
            Assert.Equal(inInstall, util.CreateCanonical(persistent, P("prj"), out err));
        }

        [Fact]
        public void RelativeNameWithoutAnchorIsAnError()
        {
            CyErr err;
            // A relative name with a null anchor sets an error.
            new CyPathUtil().CreateCanonical(Path.Combine("a", "b"), null, out err);
            Assert.True(err.IsNotOk);
        }
    }
}
