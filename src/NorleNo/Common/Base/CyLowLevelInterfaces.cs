/*
 * Small, separate contracts: a self-check, a value comparison that carries a CyValueEqualsState, a
 * collapsibility flag for tree nodes, and a keyed lookup.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
	// ---------------------------------------------------------------------
	public interface ICyValidator
	{
		bool Validate();
	}

	// ---------------------------------------------------------------------
	public interface ICyValueEquals
	{
		bool ValueEquals( object obj, CyValueEqualsState state );
	}

	// ---------------------------------------------------------------------
	public interface ICyTreeNode
	{
		bool IsCollapsible { get; }
	}

	// ---------------------------------------------------------------------
	public interface ICyTryGet<TKey, TVal> : IEnumerable<KeyValuePair<TKey, TVal>>
	{
		/// <summary>
		/// Pairs TryGetValue with enumeration of key/value pairs, so one object serves both lookup
		/// and iteration.
		/// </summary>
		bool TryGetValue( TKey key, out TVal value );
	}
}
