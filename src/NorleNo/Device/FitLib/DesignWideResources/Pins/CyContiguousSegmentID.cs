/*
 * Identifies a contiguous segment by an instance path and start and end indices, and gives it
 * value equality so that equal segments can act as the same hash key.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using NorleNo.Common.Base;

using NorleNo.Extensions.Gde;
using NorleNo.Extensions.Common;

namespace NorleNo.Device.FitLib.DesignWideResources.Pins
{
    public class CyContiguousSegmentID : IEquatable<CyContiguousSegmentID>
    {
        public readonly String InstGuidPath;
        public readonly int StartIndex;
        public readonly int EndIndex;

        public CyContiguousSegmentID(String instGuidPath, int startIdx, int endIdx)
        {
            InstGuidPath = instGuidPath;
            StartIndex = startIdx;
            EndIndex = endIdx;
        }

        [SuppressMessage("Microsoft.Usage", "CA2231")]
        public bool Equals(CyContiguousSegmentID other)
        {
            if (other == null)
            {
                return false;
            }

            return CyBasic.StringEqual(InstGuidPath, other.InstGuidPath) &&
                StartIndex == other.StartIndex &&
                EndIndex == other.EndIndex;
        }

        [SuppressMessage("Microsoft.Usage", "CA2231")]
        public override bool Equals(Object obj)
        {
            // A null argument, or an object of another type, becomes null through the cast and so
            // compares unequal.
            return Equals(obj as CyContiguousSegmentID);
        }

        public override int GetHashCode()
        {
            // Because of XOR, (p, 3, 5) and (p, 5, 3) share a hash code, but Equals still tells
            // them apart by comparing each index.
            return InstGuidPath.GetHashCode() ^ StartIndex.GetHashCode() ^ EndIndex.GetHashCode();
        }
    }
}
