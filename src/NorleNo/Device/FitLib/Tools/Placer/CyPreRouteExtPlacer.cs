/*
 * Lets a placement be changed without writing to the placement it wraps. SetLocation records each
 * change in two dictionaries, one from cell to block and one from block to cell. GetLocation and
 * GetCellAt check those dictionaries first and ask the wrapped placement only when the key is
 * absent. A separate read-only holder passes rules, chip, mapped design and fixed placements
 * through ICyPlacerInputData.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Device.FitLib.Tools;
using NorleNo.Device.FitLib.Tools.Placer;

namespace NorleNo.Device.FitLib.Tools.Placer
{
	public class CyBacktrackingModifiablePlacement : ICyBacktrackingPlacementQuery
	{
		/// <summary>
		/// The wrapped placement is never written here. It answers for any cell or block the
		/// overlay has no key for.
		/// </summary>
		ICyBacktrackingPlacementQuery m_origPlacement;
		Dictionary<ICyBacktrackingPlacerCell,ICyBacktrackingBlock> m_placements = new Dictionary<ICyBacktrackingPlacerCell, ICyBacktrackingBlock> ();

		/// <summary>
		/// This maps each block back to its cell. An entry whose value is null marks a block
		/// displaced by SetLocation. Because the key exists, GetCellAt returns null for that block
		/// instead of asking the wrapped placement.
		/// </summary>
		Dictionary<ICyBacktrackingBlock,ICyBacktrackingPlacerCell> m_reversePlacements = new Dictionary<ICyBacktrackingBlock, ICyBacktrackingPlacerCell> ();

		public CyBacktrackingModifiablePlacement (ICyBacktrackingPlacementQuery origPlacement)
		{
			m_origPlacement = origPlacement;
		}

		/// <summary>
		/// Returns this so calls can be chained. The block previously in cell, from the overlay or
		/// the original, loses its cell. Example: original has A at c1; after SetLocation(c1, B),
		/// GetLocation(c1) is B, GetCellAt(B) is c1 and GetCellAt(A) is null.
		/// </summary>
		public CyBacktrackingModifiablePlacement SetLocation (ICyBacktrackingPlacerCell cell, ICyBacktrackingBlock block)
		{
			ICyBacktrackingBlock oldBlock = GetLocation (cell);
			if (oldBlock != null) {
				m_reversePlacements [oldBlock] = null;
			}

			m_placements [cell] = block;
			m_reversePlacements [block] = cell;
			return this;
		}

		#region ICyBacktrackingPlacementQuery Members

		public ICyBacktrackingPlacerCell GetCellAt (ICyBacktrackingBlock block)
		{
			ICyBacktrackingPlacerCell cell;
			if (!m_reversePlacements.TryGetValue (block, out cell)) {
				cell = m_origPlacement.GetCellAt (block);
			}

			return cell;
		}

		public ICyBacktrackingBlock GetLocation (ICyBacktrackingPlacerCell cell)
		{
			ICyBacktrackingBlock block;
			if (!m_placements.TryGetValue (cell, out block)) {
				block = m_origPlacement.GetLocation (cell);
			}
			return block;
		}

		/// <summary>
		/// Yields the wrapped placement's cells in its order, with the overlay block wherever the
		/// cell was set. A cell set only through SetLocation that the original does not list is not
		/// yielded.
		/// </summary>
		public IEnumerable<KeyValuePair<ICyBacktrackingPlacerCell, ICyBacktrackingBlock>> CurrentPlacements {
			get {
				foreach(var kvp in m_origPlacement.CurrentPlacements) {
					ICyBacktrackingPlacerCell cell = kvp.Key;
					ICyBacktrackingBlock oldPlacement = kvp.Value;
					ICyBacktrackingBlock newPlacment;
					if(m_placements.TryGetValue(cell, out newPlacment)){
						yield return new KeyValuePair<ICyBacktrackingPlacerCell, ICyBacktrackingBlock>(cell, newPlacment);
					} else {
						yield return new KeyValuePair<ICyBacktrackingPlacerCell, ICyBacktrackingBlock> (cell, oldPlacement);
					}
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Immutable holder; each explicit interface member returns the matching readonly field.
	/// </summary>
	public class CyBacktrackingPlacementInput : ICyPlacerInputData
	{
		public readonly ICyBacktrackingPlacementRules Rules;
		public readonly ICyBacktrackingBlockProvider Chip;
		public readonly ICyMappedDesign Design;
		public readonly IEnumerable<KeyValuePair<string, object>> FixedPlacements;

		public CyBacktrackingPlacementInput (ICyBacktrackingPlacementRules rules, ICyBacktrackingBlockProvider chip, ICyMappedDesign design, IEnumerable<KeyValuePair<string, object>> fixedPlacements)
		{
			Rules = rules;
			Chip = chip;
			Design = design;
			FixedPlacements = fixedPlacements;
		}

		#region ICyPlacerInputData Members

		ICyBacktrackingBlockProvider ICyPlacerInputData.Chip {
			get { return Chip; }
		}

		IEnumerable<KeyValuePair<string, object>> ICyPlacerInputData.FixedPlacements {
			get { return FixedPlacements; }
		}

		ICyMappedDesign ICyPlacerInputData.Design {
			get { return Design; }
		}

		ICyBacktrackingPlacementRules ICyPlacerInputData.Rules {
			get { return Rules; }
		}
		#endregion
	}
}
