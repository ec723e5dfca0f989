/*
 * Holds a device's peripheral clock layout, which its loader fills in through the internal Add
 * calls: dividers, the clock locations for each clock type with their global indices, root clock
 * connection lists and DDFT indexes. Public members read this back, and GetClockLocationInfo and
 * GetClockGlobalIndex return null or -1 for an index outside a type's list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// Summary description for PClkDistribution.
    /// </summary>
    public class CyPClkDistribution
    {
        #region Types

        public enum ClockType
        {
            FF = 0,            
            UDB = 1,
            UAB = 2,
            NONE = 3
        };

        public enum DividerIPType
        {
            SRSS = 0,
            PERI = 1
        }
        #endregion

        #region Data Members
        
        /// <summary>
        /// Set by every AddDivider call, so it holds the type passed last.
        /// </summary>
        DividerIPType m_dividerType;
        List<CyPClkDivider> m_dividers;
        /// <summary>
        /// One list each for FF, UDB and UAB, indexed by the ClockType integer value; each list
        /// keeps the order of AddClock calls.
        /// </summary>
        readonly List<CyPClkLocation>[] m_clocks;
        readonly List<IList<CyFixedFunction>> m_clockRoots;
        /// <summary>
        /// Keyed by location instance, since CyPClkLocation does not override Equals, so a lookup
        /// matches only the same object passed to AddClock.
        /// </summary>
        readonly Dictionary<CyPClkLocation, int> m_clockToGlobalIndex;

        #endregion

        #region Properties

        public CyPClkDistribution()
        {
            m_dividers = new List<CyPClkDivider>();
            m_clocks = new []
                {
                    new List<CyPClkLocation>(),
                    new List<CyPClkLocation>(),
                    new List<CyPClkLocation>()
                };
            m_clockRoots = new List<IList<CyFixedFunction>>();
            m_clockToGlobalIndex = new Dictionary<CyPClkLocation, int>();
            // Empty until AddDdft is called.
            DDFTIndexes = new int[0];
        }

        public DividerIPType DividerType
        {
            get { return m_dividerType;  }
        }

        public ReadOnlyCollection<CyPClkDivider> Dividers 
        { 
            // Each call wraps the live list, so dividers added later show through an earlier
            // wrapper.
            get 
            { 
                // Make a read only collection.
                return new ReadOnlyCollection<CyPClkDivider>(m_dividers);
            } 
        }

        public int FFClockCount
        {
            get { return m_clocks[(int)ClockType.FF].Count; }
        }

        public int UDBClockCount
        {
            get { return m_clocks[(int)ClockType.UDB].Count; }
        }

        public int UABClockCount
        {
            get { return m_clocks[(int)ClockType.UAB].Count; }
        }

        public int[] DDFTIndexes { get; private set; }

        public int RootClockCount
        {
            get { return m_clockRoots.Count; }
        }

        public IList<CyFixedFunction> GetRootClockConnections(int idx)
        {
            // Indexes the list directly; an idx outside 0 to RootClockCount-1 throws
            // ArgumentOutOfRangeException.
            return m_clockRoots[idx];
        }
        #endregion

        #region Methods

        internal void AddDivider(DividerIPType type, uint divIdx, string reg, byte intSize, byte fracSize)
        {
            m_dividerType = type;
            m_dividers.Add(new CyPClkDivider(reg, divIdx, intSize, fracSize));
        }

        internal void AddClock(ClockType type, CyPClkLocation clk, int globalIdx)
        {
            m_clocks[(int)type].Add(clk);
            // Adding the same location again appends it a second time but overwrites its global
            // index.
            m_clockToGlobalIndex[clk] = globalIdx;
        }

        internal void AddClockRoot(IList<CyFixedFunction> connections)
        {
            // ReadOnlyCollection wraps the caller's list without copying, so later changes to that
            // list stay visible.
            m_clockRoots.Add(new ReadOnlyCollection<CyFixedFunction>(connections));
        }

        internal void AddDdft(params int[] indexes)
        {
            // Replaces rather than appends; a call with no arguments leaves an empty array.
            DDFTIndexes = indexes;
        }

        public CyPClkLocation GetClockLocationInfo(ClockType type, int idx)
        {
            var clocks = m_clocks[(int)type];
            if (idx < 0 || idx >= clocks.Count)
            {
                return null;
            }
            return clocks[idx];
        }

        public int GetClockGlobalIndex(ClockType type, int idx)
        {
            var loc = GetClockLocationInfo(type, idx);
            int ret;
            // -1 when idx is out of range or the location has no recorded global index.
            if (loc != null && m_clockToGlobalIndex.TryGetValue(loc, out ret))
            {
                return ret;
            }
            return -1;
        }

        /// <summary>
        /// Gets the clock Locations in their order of consumption.
        /// So, if you iterate over this list, you iterate over the clocks as they are defined.
        /// </summary>
        /// <example>
        /// // Make a mapping between device name and clock names
        /// var clocks = pclk.GetFFClockLocations(CyPClkDistribution.ClockType.FF);
        /// var clockMapping = clocks.Select((loc, idx) => new 
        ///     {
        ///         Regsiter = loc.Register,
        ///         BlockType = loc.BlockType,
        ///         BlockIndex = loc.BlockIndex,
        ///         SingalName = loc.SignalName,
        ///         DeviceName = "PCLK" + idx,
        ///     }).ToList();
        /// </example>
        public IEnumerable<CyPClkLocation> GetFFClockLocations(ClockType type)
        {
            // Returns the live list for whichever type is passed, not only FF.
            return m_clocks[(int)type];
        }

        #endregion
    }
}
