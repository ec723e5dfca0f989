/*
 * Declares the set of text encoding choices and two interfaces through which a language supplies a
 * default opening position and the outlining nodes to expand.
 */
using System.Collections.Generic;
using ActiproSoftware.SyntaxEditor;

namespace NorleNo.Common
{
    public enum EncodingType
    {
        ASCII,
        BigEndianUnicode,
        Unicode,
        UTF32,
        UTF7,
        UTF8,
        Other
    }

    public interface ICyStartDefaultPositionLanguage
    {
        DocumentPosition DefaultOpeningPosition { get; }
    }

    public interface ICyStartDefaultExpansionLanguage
    {
        IEnumerable<OutliningNode> DefaultExpansionNodes { get; }
    }
}
