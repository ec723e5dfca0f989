using System;

namespace NorleNo.Framework.FindReplace
{
    /// <summary>
    /// A span of character offsets in a block of text. The range keeps the offsets in the order it
    /// was given (StartOffset, EndOffset: a backwards search starts at the end) and also in
    /// ascending order (FirstOffset, LastOffset); LastOffset is one past the last character. A
    /// range built from a single offset of -1 stands for "no match".
    /// </summary>
    public class CyRange : IComparable<CyRange>
    {
        public CyRange(int startOffset, int endOffset)
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public CyRange(int offset)
            : this(offset, offset)
        {
        }

        public int StartOffset { get; private set; }

        public int EndOffset { get; private set; }

        public int FirstOffset
        {
            get { return Math.Min(StartOffset, EndOffset); }
        }

        public int LastOffset
        {
            get { return Math.Max(StartOffset, EndOffset); }
        }

        public int Length
        {
            get { return LastOffset - FirstOffset; }
        }

        /// <summary>Whether the offset lies in the range, its end included.</summary>
        public bool IntersectsWith(int offset)
        {
            return FirstOffset <= offset && offset <= LastOffset;
        }

        /// <summary>Whether the two ranges share a character; an empty range counts when it lies in this one.</summary>
        public bool IntersectsWith(CyRange other)
        {
            if (other.Length == 0)
            {
                return IntersectsWith(other.FirstOffset);
            }
            return other.FirstOffset < LastOffset && FirstOffset < other.LastOffset;
        }

        public int CompareTo(CyRange other)
        {
            int result = FirstOffset.CompareTo(other.FirstOffset);
            return result != 0 ? result : LastOffset.CompareTo(other.LastOffset);
        }

        public override string ToString()
        {
            return string.Format("[{0}, {1})", FirstOffset, LastOffset);
        }
    }
}
