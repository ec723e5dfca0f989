using System;
using NorleNo.Common.Base;
using System.Diagnostics;

namespace NorleNo.Common.Editors
{
    /// <summary>
    /// Specifies a section of a file delimited by a start and and end file locations.
    /// </summary>
    [DebuggerDisplay("{System.IO.Path.GetFileName(Start.File)}:Start={Start.Line}:{Start.Column}:End={End.Line}:{End.Column}")]
    public class CyFileRange : IComparable<CyFileRange>
    {
        /// <summary>
        /// The first location in the file region being modified
        /// </summary>
        public readonly CyFileLocation1 Start;  // Start of range in file
        /// <summary>
        /// The last location in the file region being modified.
        /// </summary>
        public readonly CyFileLocation1 End;        // End of range in file

        /// <summary>
        /// Constructs an instance of CyFileRange
        /// </summary>
        /// <param name="start">The first location in the file region being modified</param>
        /// <param name="end">The last location in the file region being modified.</param>
        public CyFileRange(CyFileLocation1 start, CyFileLocation1 end)
        {
            Start = start;
            End = end;
        }

        /// <summary>
        /// Method that specifies how a CyFileRange should be compared with another.
        /// </summary>
        /// <param name="other">The other CyFileRange to compare to this CyFileRange.</param>
        /// <returns>A negative number if this CyFileRange comes before, zero if == or a positive number if this CyFileRange comes after.</returns>
        public int CompareTo(CyFileRange other)
        {
            // Any range sorts after null, so nulls come first in a sorted list.
            if (other == null) return 1;
            // Path equality uses CyPathUtil, but ordering of different files falls back to plain
            // string order of Start.File.
            if (!CyPathUtil.ArePathsTheSame(Start.File, other.Start.File)) return Start.File.CompareTo(other.Start.File);
            // After the file, ranges sort by start line, then start column, then end line, then
            // end column; for example 10:4-12:1 comes before 10:4-12:8.
            int result = Start.Line.CompareTo(other.Start.Line);
            if (result != 0) return result;
            result = Start.Column.CompareTo(other.Start.Column);
            if (result != 0) return result;
            result = End.Line.CompareTo(other.End.Line);
            if (result != 0) return result;
            // Zero means the same file and all four positions match.
            result = End.Column.CompareTo(other.End.Column);
            return result;
        }
    }
}
