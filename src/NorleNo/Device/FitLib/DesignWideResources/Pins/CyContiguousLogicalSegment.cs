/*
 * Models one contiguous run of bit indexes from an instance: one CyLogicalPin per bit, the pad
 * collection currently assigned to the run, and guidance data used to rate candidate assignments.
 * The constructor walks Indexes from the ID's start to its end, in either direction, and builds
 * the pins in that order. GetAssociatedPad relies on the same order to map a bit index to a pad by
 * its position. SetGuidanceData replaces both the sorted guidance and a lookup keyed by pad
 * collection. GetGuidanceFor and AssignmentGuidanceDetails read that lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.DesignWideResources.Pins
{
    public class CyContiguousLogicalSegment
    {
        public readonly CyInst Inst;
        /// <summary>
        /// Width of the whole instance, not of this segment; it is used only for naming, where a
        /// width of 1 gives the bare name with no brackets.
        /// </summary>
        private readonly int InstWidth;
        public readonly CyContiguousSegmentID ID;
        /// <summary>
        /// Holds one pin per index, filled by the constructor in Indexes order.
        /// </summary>
        private readonly List<CyLogicalPin> m_logicalPins;

        public string Aliases
        {
            get
            {
                // A one-bit segment returns its alias as stored, with no index prefix. Wider
                // segments give entries such as "3:foo", joined by ", ", and skip empty aliases,
                // so the result is an empty string when no pin has an alias.
                if (Width == 1)
                {
                    return m_logicalPins[0].Alias;
                }
                var aliases = new List<string>();
                foreach (var logicalPin in LogicalPins)
                {
                    if (!String.IsNullOrEmpty(logicalPin.Alias))
                    {
                        aliases.Add(String.Format("{0}:{1}", logicalPin.Index, logicalPin.Alias));
                    }
                }
                return String.Join(", ", aliases.ToArray());
            }
        }

        public CyPadCollection Assignment { get; private set; }
        public bool AssignmentIsLocked { get; private set; }
        public CyErr Err { get; set; }

        public string AssignmentGuidanceDetails
        {
            get
            {
                // GetGuidanceFor returns null for a null or empty assignment, which shows as an
                // empty string here.
                var guidance = GetGuidanceFor(Assignment);
                return guidance == null ? String.Empty : guidance.DisplayDetails;
            }
        }

        public void ClearAssignment()
        {
            Assignment = null;
            AssignmentIsLocked = false;
            // Clearing also resets Err to Ok; SetAssignment leaves Err unchanged.
            Err = CyErr.Ok;
        }

        public void SetAssignment(CyPadCollection assignment, bool isLocked)
        {
            Assignment = assignment;
            AssignmentIsLocked = isLocked;
        }

        /// <summary>
        /// Both sorted lists need a key for every index from startIndex to endIndex, or the indexer
        /// below throws KeyNotFoundException.
        /// </summary>
        public CyContiguousLogicalSegment(CyInst inst, int instWidth, int startIndex, int endIndex, SortedList<int, bool> isdigitalInputVarient, SortedList<int, string> alias)
        {
            Inst = inst;
            InstWidth = instWidth;
            ID = new CyContiguousSegmentID(Inst.InstGuidPath, startIndex, endIndex);
            Err = CyErr.Ok;

            m_logicalPins = new List<CyLogicalPin>();

            // Indexes reads ID, so ID must be set before this loop runs.
            foreach (var index in Indexes)
            {
                m_logicalPins.Add(new CyLogicalPin(this, index, isdigitalInputVarient[index], alias[index]));
            }

            m_guidance = new Dictionary<CyPadCollection, CyGuidedPinData>();
            m_sortedGuidance = new CyPinGuidanceCollection(isFallback: true);
        }

        /// <summary>
        /// Builds a one-bit segment at index 0 with an instance width of 1, an empty alias and the
        /// digital-input flag false, so its display name is the bare partial fitter name.
        /// </summary>
        public static CyContiguousLogicalSegment CreateCyContiguousLogicalSegmentFm(CyInst inst)
        {
            var instTemp = inst;
            const int INSTWIDTH = 1;
            const int STARTINDEX = 0;
            const int ENDINDEX = 0;
            var isINputDigitalVariant = new SortedList<int, bool>() {{0, false}};
            var alias = new SortedList<int, string>() { { 0, string.Empty } };
            return new CyContiguousLogicalSegment(instTemp, INSTWIDTH, STARTINDEX, ENDINDEX, isINputDigitalVariant, alias);           
        }
        public CyPad GetAssignment(int index)
        {
            return GetAssociatedPad(Indexes, Assignment, index);
        }

        /// <summary>
        /// The pad is chosen by the position of index within indexes. For indexes 7,6,5 and index
        /// 5, i is 2, giving assignment[2] if Count is above 2 and null otherwise. The result is
        /// also null when assignment is null or index is not in the sequence.
        /// </summary>
        public static CyPad GetAssociatedPad(IEnumerable<int> indexes, CyPadCollection assignment, int index)
        {
            if (assignment != null)
            {
                int i = 0;
                foreach (int indexIter in indexes)
                {
                    if (indexIter == index)
                    {
                        return i < assignment.Count ? assignment[i] : null;
                    }
                    i++;
                }
            }
            return null;
        }

        public IEnumerable<int> Indexes
        {
            get
            {
                // Example: start 3 and end 0 give diff -1, so the loop yields 3,2,1 and the final
                // line yields 0. When start equals end, only that one index is yielded.
                int diff = ID.StartIndex < ID.EndIndex ? 1 : -1;
                for (int index = ID.StartIndex; index != ID.EndIndex; index += diff)
                {
                    yield return index;
                }
                yield return ID.EndIndex;
            }
        }

        public string PartialFitterName { get { return Inst.PartialFitterName; } }

        public string DisplayName
        {
            get
            {
                return GenerateDisplayName(InstWidth, PartialFitterName, ID.StartIndex, ID.EndIndex);
            }
        }

        public static string GenerateDisplayName(CyContiguousLogicalSegment segment, int index)
        {
            return GenerateDisplayName(segment.InstWidth, segment.PartialFitterName, index, index);
        }

        /// <summary>
        /// Examples: instWidth 1 gives "name"; start and end both 4 give "name[4]"; start 7 and end
        /// 0 give "name[7:0]". The text then passes through CyRTLUtils.CreateRTLName.
        /// </summary>
        public static string GenerateDisplayName(int instWidth, string partialFitterName, int startIndex, int endIndex)
        {
            string retval;
            if (instWidth == 1)
            {
                retval = partialFitterName;
            }
            else if (Math.Abs(startIndex - endIndex) + 1 == 1)
            {
                retval = String.Format("{0}[{1}]", partialFitterName, startIndex);
            }
            else
            {
                retval = String.Format("{0}[{1}:{2}]", partialFitterName, startIndex, endIndex);
            }

            retval = CyRTLUtils.CreateRTLName(new[] { retval });
            return retval;
        }

        public int Width
        {
            // Both ends are counted, so indexes 7 down to 0 give a width of 8.
            get { return Math.Abs(ID.StartIndex - ID.EndIndex) + 1; }
        }

        public override string ToString()
        {
            return DisplayName;
        }

        public IEnumerable<CyLogicalPin> LogicalPins
        {
            get { return m_logicalPins; }
        }

        private Dictionary<CyPadCollection, CyGuidedPinData> m_guidance;
        private CyPinGuidanceCollection m_sortedGuidance;

        /// <summary>
        /// When two entries share the same Pins, the later one wins in the lookup; the sorted
        /// collection is stored as given.
        /// </summary>
        public void SetGuidanceData(CyPinGuidanceCollection data)
        {
            m_sortedGuidance = data;
            m_guidance = new Dictionary<CyPadCollection, CyGuidedPinData>();
            foreach (var guidance in data.UnsortedGuidance)
            {
                m_guidance[guidance.Pins] = guidance.Data;
            }
        }

        public CyPinGuidanceCollection Guidance
        {
            get { return m_sortedGuidance; }
        }

        public IEnumerable<CyPadCollection> PhysicalPinCollectionsSortedByPort
        {
            get
            {
                foreach (var guidance in m_sortedGuidance.GuidanceSortedByPort)
                {
                    yield return guidance.Pins;
                }
            }
        }

        public IEnumerable<CyPadCollection> PhysicalPinCollectionsSortedByPin
        {
            get
            {
                foreach (var guidance in m_sortedGuidance.GuidanceSortedByPin)
                {
                    yield return guidance.Pins;
                }
            }
        }

        public CyGuidedPinData GetGuidanceFor(CyPadCollection pins)
        {
            if (pins == null || pins.Count == 0) return null;

            CyGuidedPinData ret;
            if (!m_guidance.TryGetValue(pins, out ret))
            {
                // A collection with no guidance entry gets a new SiliconContrained result. The
                // message is "Inconsistent assignment widths." when its count differs from Width,
                // and "Illegal entry." when the count matches.
                return pins.Count != Width
                    ? new CyGuidedPinData(CyGuidedPinState.SiliconContrained,
                        "Inconsistent assignment widths.", false, CyGuidedPinPhase.UPDATED)
                    : new CyGuidedPinData(CyGuidedPinState.SiliconContrained, "Illegal entry.",
                        false, CyGuidedPinPhase.UPDATED);
            }
            return ret;
        }

        /// <summary>
        /// Does a linear scan and returns the first segment whose ID equals id, or null if none
        /// does.
        /// </summary>
        public static CyContiguousLogicalSegment Find(CyContiguousSegmentID id, IEnumerable<CyContiguousLogicalSegment> segs)
        {
            foreach (var seg in segs)
            {
                if (seg.ID.Equals(id))
                {
                    return seg;
                }
            }
            return null;
        }
    }
}
