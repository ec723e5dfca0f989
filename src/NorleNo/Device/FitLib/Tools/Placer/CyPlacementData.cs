#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;

using NorleNo.Common.Base;

#endregion // Using directives

namespace NorleNo.Device.FitLib.Tools.Placer
{
    /// <summary>
    /// A snapshot of one search state: the remaining options, preferred subsets and placements,
    /// together with the option index for this decision level. Clone must be used before changing
    /// it, because the backtrack stack keeps older snapshots.
    /// </summary>
    public class CyPlacementData : ICyBacktrackingPlacementQuery
    {
        #region Constructors

        public CyPlacementData(IDictionary<ICyBacktrackingPlacerCell, IList<ICyBacktrackingBlock>> cells, 
            ICyBacktrackingPlacementRules rules, 
            IDictionary<ICyBacktrackingPlacerCell, IList<ICyBacktrackingBlock>> preferredPlacements = null,
            int backTrackCounter = 0)
        {
            UnplacedCells = cells;
            // Preferred placements default to an empty map so lookups never need a null check.
            PreferredPlacements = preferredPlacements ?? new Dictionary<ICyBacktrackingPlacerCell, IList<ICyBacktrackingBlock>>();
            Rules = rules;
            CellPlacements = new Dictionary<ICyBacktrackingPlacerCell, ICyBacktrackingBlock>();
            BlockContents = new Dictionary<ICyBacktrackingBlock, ICyBacktrackingPlacerCell>();
            m_backTrackCounter = backTrackCounter;
        }

        #endregion

        #region Fields

        // These are public read only fields. They should never change, but everything
        // else can be manipulated.

        public readonly IDictionary<ICyBacktrackingPlacerCell, IList<ICyBacktrackingBlock>> UnplacedCells;
        public readonly IDictionary<ICyBacktrackingPlacerCell, IList<ICyBacktrackingBlock>> PreferredPlacements;
        public readonly IDictionary<ICyBacktrackingPlacerCell, ICyBacktrackingBlock> CellPlacements;
        private readonly IDictionary<ICyBacktrackingBlock, ICyBacktrackingPlacerCell> BlockContents;
        public readonly ICyBacktrackingPlacementRules Rules;
        int m_backTrackCounter;

        #endregion

        #region ICyBacktrackingPlacementQuery Methods


        public ICyBacktrackingPlacerCell GetCellAt (ICyBacktrackingBlock block)
        {
            ICyBacktrackingPlacerCell rslt;
            BlockContents.TryGetValue(block, out rslt);
            return rslt;
        }

        public ICyBacktrackingBlock GetLocation(ICyBacktrackingPlacerCell cell)
        {
            ICyBacktrackingBlock rslt;
            CellPlacements.TryGetValue(cell, out rslt);
            return rslt;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Assign does not check the rules. AddPlacement throws if the cell or block is already
        /// present, so callers check CanPlaceAt first or take blocks from option lists that have
        /// already been filtered.
        /// </summary>
        public CyErr Assign(ICyBacktrackingBlock block, ICyBacktrackingPlacerCell cell)
        {
            AddPlacement(cell, block);
            // The cell is removed before the update, so it does not recompute its own options.
            UnplacedCells.Remove(cell);
            UpdatePlacementAvailability(block); 
            return CyErr.Ok;
        }

        private void AddPlacement(ICyBacktrackingPlacerCell cell, ICyBacktrackingBlock block)
        {
            CellPlacements.Add(cell, block);
            BlockContents.Add(block, cell);
        }

        /// <summary>
        /// Removes the placed block from every list, then asks the rules to recompute each unplaced
        /// cell's valid and preferred options against the current placements. Passing null just
        /// recomputes the lists without removing anything.
        /// </summary>
        public void UpdatePlacementAvailability(ICyBacktrackingBlock justPlaced)
        {
            if (justPlaced != null)
            {
                foreach (var kvp in PreferredPlacements)
                {
                    kvp.Value.Remove(justPlaced);
                }
            }
            // We take a snapshot of the keys where it's not our own algorithm because
            // some other scaffolding allows the cells to be changed while we are in the middle
            // of mutating  the loop.  The correct solution is to make it threadsafe which will
            // be putting some serious syncronization into the algorithms to handle all the case.
            // Throwing ourselves into a bunch of very delicate code for a very minor performance benefit
            // doesn't make sense.

            IList<ICyBacktrackingBlock> valids;
            IList<ICyBacktrackingBlock> preferred;
            // Between constraints like the Boost Pump IO constraint and the Part as One constraints we have quite
            // a bit of pairing of ios together making a cartesian product times for updates.
            using (Rules.SetIntermediatePlacements(this))
            {
                // Enumerates a snapshot because the loop writes back into UnplacedCells.
                foreach (var kvp in UnplacedCells.ToArray())
                {
                    if (justPlaced != null)
                    {
                        kvp.Value.Remove(justPlaced);
                    }
                    Rules.GetUpdatedPlacements(kvp.Key, kvp.Value, this, out valids, out preferred);
                    UnplacedCells[kvp.Key] = valids;
                    // An empty preferred list is dropped, so "has an entry" means "has preferred
                    // blocks".
                    if (preferred.Count > 0)
                    {
                        PreferredPlacements[kvp.Key] = preferred;
                    }
                    else
                    {
                        PreferredPlacements.Remove(kvp.Key);
                    }
                }
            }
        }

        /// <summary>
        /// This is the option index for this level, and it equals the number of times the level has
        /// been backtracked.
        /// </summary>
        public int NextPlacementOption
        {
            get
            {
                return m_backTrackCounter;
            }
        }

        public void Backtrack()
        {
            m_backTrackCounter++;
        }

        public void ResetBacktrackCounter()
        {
            m_backTrackCounter = 0;
        }

        /// <summary>
        /// The lists are copied deeply so later changes cannot reach older snapshots on the
        /// backtrack stack. Cells and blocks are shared, and the option counter is carried over.
        /// </summary>
        public CyPlacementData Clone()
        {
            var newUnplacedCells = CloneDictionary(UnplacedCells);
            var newPreferredCells = CloneDictionary(PreferredPlacements);
            var d = new CyPlacementData(newUnplacedCells, Rules, newPreferredCells, m_backTrackCounter);
            foreach (var kvp in CellPlacements)
            {
                d.AddPlacement(kvp.Key, kvp.Value);
            }
            return d;
        }

        private static Dictionary<Tkey, IList<Tvalue>> CloneDictionary<Tkey, Tvalue>(IDictionary<Tkey, IList<Tvalue>> original)
        {
            var ret = new Dictionary<Tkey, IList<Tvalue>>(original.Count);
            foreach (KeyValuePair<Tkey, IList<Tvalue>> entry in original)
            {
                ret.Add(entry.Key, new List<Tvalue>(entry.Value));
            }
            return ret;
        }
        #endregion

        #region Member Properties

        public IEnumerable<KeyValuePair<ICyBacktrackingPlacerCell, ICyBacktrackingBlock>> CurrentPlacements
        {
            get { return CellPlacements; }
        }

        #endregion // Member Properties
    }
}
