/*
 * Unpacks a gzipped, base64 compiled help file into a temporary file, reads its table of contents
 * with CyDmChmParser, and checks the pages it reports. The parser is opened on the path, asked for
 * its pages, and closed before any assertion runs. The checks cover the order of the titles, the
 * location string built for one page, and that page's text. The temporary file is deleted in every
 * case.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Linq;
using NorleNo.Common.DocMgr.SelvaVia;
using Xunit;

namespace NorleNo.Tests.Shell
{
    // The documentation library lists the pages of a compiled help file from its contents.
    public class DocumentationLibraryTests
    {
        // doc.chm (gzip, base64), its contents: Introduction (intro.htm) > Setup (setup.htm);
        // Reference (no page) > Pins (pins.htm), Missing (gone.htm, not in the file);
        // Clocks (clocks.htm). Each page reads "About <name>.".
        private const string DocChm =
            "H4sIAAAAAAACA+2aeVDTSRbHO5HBICDHyOGMhoDIIZALlTMiSTiiRJRELrlCCCRIDpKAGA4BUWZEBGXkFEHAc/AERM4RD5BD" +
            "1xEPRBBREEEREDmERfaH4O7M1lbN7FZtbdVWPl1d73V/3+vuX/3+6ldNodPsFwEA/KAOgzqce/4VZIDyDCzqXOR9leMKIL9R" +
            "5/W7fx7Pxc+huWAjFixded62LNjPsHk7bAh+B4VO2zon0aG+5MuG0N4LZ5iF+Bo35y8sAYKPwL3R2vdVcj/Nn4G+oH9lK9XB" +
            "6ZjiP/K+5GKgAQKzikJ2dyS7wHJh+V9GdCJ0AEiRw6yi0V0oWxxosBoYDFJoHjS6HRXEIfKj5DC6zsRNlC00OgwctVHE+K7y" +
            "dbGzJVPtIAdAEfIYZgifuVOEZou5sPTQDUswHJ5YyP8yPGpjLYcRcHgLopnlEoyIJQ4TzIuR1giMmM9Es9lMWAZmn8syS0sy" +
            "Q8ygCRhMFmYLg8ty4ojEoEDG2uC3Ak3MFzKCWBgqjcTnCoQskYgVgCHxeWIWTwwKiYf8jf9UtJAfMhcFCjauMPzDBEjiUXiB" +
            "fFDghcD8YTRdyOCJAvlCLmb+AwL0fP+NnEgzexLe3GIt1sSCbIozweHIkEfEm5lgsbZYkgXOzoJkRorGUHgiMYPHZM2tO/dz" +
            "Of/lLVxY0J+jM/xDWKBwiTmQIkWKFClSpEiRIkWKFCn/M94BCTAB3wI6myNCMYRMNiechdrFEKF4fDGKywhgofx3o8RsFopK" +
            "QznSqU4oR1aIAOXGF+4UsfkCA6GhgZhriBII+UFCBtcY5R8mnkuwF7JYqK0MEZMRoi9CMdlcFHTD3AldLlGmaDzUFJfMXTE5" +
            "IayAuWiSI5XEDZiXFn2pacgAmQtcuBxQB46OtihXllDE4fNQa9Fma9HmZlg8pOv+qa+DQ2v9vbAAFkF5ZD5zrqgBFkoIYDE0" +
            "N4ciAMr0VTQqbKGOIkWKFClSpEiRIkWKFClSpEj5/wQJ4EABbAc8wAR8wAUCIAQsIIIaCwRAugKgAhog/UtNFupOnu4kOJh/" +
            "iwH/TR0hHjlvI4EZsIfy8cAcWIC1AAtMIEsGpgAHeTiokaG5r9kIqBv8Jtt/8cJysb8/9dd5xJdXIzqLglYDgTPImK0dcpHd" +
            "Sv4RuZ6DbUBHKj5NKi9WaC2+EPp0vanSyX7JRQnG76WLaenD7JqTrsFBP2Uqnv45bSmtSa2zZYBefkXf58wK0AdiT8BM8wEW" +
            "vgozfTylc+q4m88yC7kV/MpXqzPrGnvMC1yGXVRcuqn6t9Z9oxh6M+tedgKifL3CqdnZ2IS50yjIKcAEN8JUT37jZCi7enHT" +
            "EL97CES4a7/r+2i9UX6PzC0j2pu7yMpeZ4yPTeWhVzKe6ckaA39tKkc984SN0Swr4e4zVQhN1x+ySJdy5ZRPNsF+xrunlp0p" +
            "BucOxCMKzp05stEvtz7c6uSgQNLiej/8IDv2LW4H4y3OK24a9z42XIGTeokj777EO6U/sYMpjH/CrLad0OwcHsu8aDt4yc8q" +
            "bGkVaTBuQvP5m5lTuxIIesZRNiMru1JiEieZL2CfNSMQNnrIhBQVef8UlcRu3v7s2vMHNxw84J8/WfAYW/vQvclVB/npwChs" +
            "Oz2Kbdjr0dt30zVr5IUrXauDZLuoI+dN+0yRUnzwiaUtHzMv4pGyR20v5rw6Xsiw1T53ZjcpOsPF+JbVfuO1NqcSi3CPlLvr" +
            "p1ysvbRSG1qITcwe7U+a1mSttES8WdveiWmwXS86Ve0k/LraI9LHbU3AnRZy9q9asg0hSvu7jEu/l/8wXkyIJBr27isrqy5d" +
            "SVc/b5uk4ulZs57bdsT3cFlwkqcdq6LzWsWd84PPq8K9PSK27bi6zyTJ7+pd7jO4cb3Z+Hj9h+jCHeW3z9ul1/Vfr3MsuVZz" +
            "7Vpcurp69HRp9WVHoRAj1NDe1/zixk+ub6vrk11f5pW68Q4bNYZU4N938Fk5lJwcfpaNnKWlmqXR2IMxcb+q8bTb4/PuA5d6" +
            "dmq0lfVf4flFTgRVjLp4d3K8yXc6Eo36tL6zC7vJNBj6oXiZDwokUpqy+t+M+u120uj56TviCeaHrSO4cJV2zRrd8Uw3+niL" +
            "d094IP+clSxGxsrJRyZiPz/YutXMA1mowUGWaMQhZdVVCU7GxJj9mE1WoT6PD/WnBaYcpjw/ZJo2jBxJmzo0eTS+4fOmBmbs" +
            "6l7c9QejmbvPnn6N1Y7SamnKT6wo+BjrSiew1VYr5RRcjyupi+/Y88b4F5upX2HdJJg3cSPou367RPbBYqX2stj0TOxSamVC" +
            "/KXD8ejDqOrxF/hI+KCqKvaE8jcCBrfqTvn+baK3iHZv99oY2LkkMkfzVT9pJFFpcT9OM0UztAN5I0MrYdCBTBpQSbXE2SUr" +
            "uSI6z58p2qJ6Bo2OjS8oC/WPtnQjFP16+LDwiFfYp2zmqr4gRrOR3im18FaZ7Je3tacbs+sPbt6sEiV0SHiXkhLSlvpt/4PN" +
            "kUyd0lBKTBvu4UtmV+VY6/MjmgT881S8h8Jy8fuCq8iYZ6GTjZuSVS02b7rgnWXUoxv4etfmIt0dp+MzhAEu+HCHYl3nC256" +
            "kvg1wZTxEA77cdHFgMZPJV0f0hrvNWbc078/cHbjdq1YTKMRJmKNk06oU++k3j5D2p1UlHpKXsQxyY2Ltdt8m26xe3tGsrIC" +
            "GnWT7jjXFuCzOE+JlLTmscc5V3uJGZQPzat3pzVn4sIHsgT3jq3nP9hdEqjoKYLd7Zl6XWgr0nOw0D315CEdU0FprChven3L" +
            "LimXwuvI/Xbw2Vir5OPoWuO2PaozR098rsHt/rFCEuMKh9te6Myv4GlWLtNcN6uqZiLpu1eYw++qrHhOtRh8PUgYmUC7ReZJ" +
            "qiZ1tlJv1u2988jcQMu6NWJiaKB/hfmYDNVSoqNX7K2yLrRWYnPlcYyTU9P26jL9LZHVaGuJqtZ7guKyKD21szfP3A0PebLG" +
            "akM6dZVD6vCNpyJiajhH0H3/rIAxSGMwnjVe6h6sPUHXpNHeUyaxE+JhbM5H+2KCNrkjkph5h5rt9U7Pe80UwVD/c54qHp6M" +
            "L02pwyUn73O+nSR44D4yWdSSucd/w/ENBLFxZ2jyzUf1acF3X52++2qwNPTHYzJy9rMrrPTzUrRmisqtCTKiv9jPVmk8Lo4E" +
            "GfLoX6/4NgUcWC77qdcIHzaNPWgimdllcbZ5b4KzBzs9wq1hgOw8W5Kf6SNfs3x9TbVJzeUdftXq33u4I6NNy/w3Bk16Bj29" +
            "XB0YM/RoZVdD8O16y59L6FVTbg6NUWaRdX0xebjR3hH03qHiMPuVoszjvlVlkptdvD0hcaGiEEG7J6f3Y5WDWfTS9hsP2xrL" +
            "asvYj4JFcUG+Uet6fUsCY9Mur2veOfRdnvozdK1X9MNxUd1I1+zVde2+ZYQMsQ3XqtlitNWsxDg9zFJhS4a3mDD90gdXs9xg" +
            "9onHdb7bouHJ3O+nCE92Lr5VlpWSW1GxCzPls7fm85U3DUgvvLvHO52xA9E5lteeXqn+EDBxI5x6ueYXP+FMgVr8qbFsxodd" +
            "rUdvy5vTXUtft1nw3o/axA3DpxOUEdrKRO0EIuI/9+wQfwMiCdJj8CkAAA==";

        /// <summary>
        /// Only pages that exist in the file are listed, and each parent comes before its children;
        /// folder entries with no page of their own are left out.
        /// </summary>
        [Fact]
        public void PagesAreListedParentFirstWithoutFoldersOrMissingPages()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each run gets its own file
            // name in the temp folder, with the .chm extension the parser is given.
            string path = Path.Combine(Path.GetTempPath(), "doc" + Guid.NewGuid().ToString("N") + ".chm");
            // The base64 text is decoded into memory and gunzipped as it is read; the nested
            // usings close the file stream before the parser opens the same path.
            using (GZipStream packed = new GZipStream(new MemoryStream(Convert.FromBase64String(DocChm)), CompressionMode.Decompress))
            using (FileStream file = File.Create(path))
            {
                // CopyTo writes the whole decompressed stream, so the file on disk is the complete
                // help file, not a partial buffer.
                packed.CopyTo(file);
            }
            // The try begins only once the file is fully written, so the finally below always has
            // a file to remove.
            try
            {
                // OpenFile must come before GetTOCFiles, since the contents are read from the
                // opened file.
                CyDmChmParser parser = new CyDmChmParser();
                parser.OpenFile(path);
                // The result is an untyped ArrayList; its items are cast to nodes below.
                ArrayList pages = parser.GetTOCFiles();
                // Closing here, before the checks, means a failed assertion still leaves the
                // parser done with the file when the finally deletes it.
                parser.Close();

                // Cast throws if any item is not a CyDmChmParserTOCNode, which fails the test
                // early rather than at a title lookup.
                CyDmChmParserTOCNode[] nodes = pages.Cast<CyDmChmParserTOCNode>().ToArray();
                // Four titles: Reference is missing because it has no page, and Missing is missing
                // because gone.htm is not in the file; Setup follows its parent Introduction.
                Assert.Equal(new[] { "Introduction", "Setup", "Pins", "Clocks" }, nodes.Select(n => n.title).ToArray());
                // Index 2 is Pins once the two entries are dropped; its location is URL_PREFIX,
                // then the temp path, then "::/" and the page name inside the file.
                Assert.Equal(CyDmChmParser.URL_PREFIX + path + "::/pins.htm", nodes[2].fileLocation);
                // Contains only requires the sentence somewhere in the page's contents, whatever
                // surrounds it.
                Assert.Contains("About pins.", nodes[2].fileContents);
            }
            finally
            {
                // Runs whether the test passes or fails, so no help files pile up in the temp
                // folder.
                File.Delete(path);
            }
        }
    }
}
