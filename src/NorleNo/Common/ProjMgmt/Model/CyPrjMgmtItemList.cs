using NorleNo.Common.Base;
using System;
using System.Diagnostics;

namespace NorleNo.Common.ProjMgmt.Model
{
		//..........................................................................................
    ///<summary>
    ///  Interface for CyPrjMgmtItemList object exposed to the outside
    ///</summary>
    [DebuggerDisplay("Count={Count}")]
    public class CyPrjMgmtItemList : CySet<CyPrjMgmtItem>
    {
			///<summary>
      ///  constructor for the CyPrjMgmtItemList object
      ///</summary>
      public CyPrjMgmtItemList(CyPrjMgmtBaseContainer container)
			{
			    Container = container;
			}

			//------------------------------------------------------
      ///<summary>
      ///  the container of the CyPrjMgmtItemList object
      ///</summary>
      public CyPrjMgmtBaseContainer Container
			{
			  get;
			  set;
			}

			/// <summary>
			/// Determines whether this <see cref="CyPrjMgmtItemList"/> contains any items that have idential canonical names to the
			/// indicated <paramref name="item"/> or, if the item's canonical name is null, items that have the same display name as
			/// the indicated <paramref name="item"/>
			/// </summary>
			/// <param name="item">The item.</param>
			/// <returns>
			///   <c>true</c> if this <see cref="CyPrjMgmtItemList"/> contains conflicting item; otherwise, <c>false</c>.
			/// </returns>
			public bool ContainsConflictingName(CyPrjMgmtItem item) {
				// Items with canonical names conflict only with other canonically named items.
				// Items without one are compared only by display name against items that also lack
				// one, so the two groups never conflict with each other.
				bool itemHasCanonicalName = item.CanonicalName != null;
				foreach (CyPrjMgmtItem existing in this) {
					bool existingHasCanonicalName = existing.CanonicalName != null;
					if (itemHasCanonicalName) {
						if (existingHasCanonicalName) {
							if (existing.CanonicalName == item.CanonicalName) {
								return true;
							}
						}
						else {
							// item has a canonical name; existing doesn't
							continue;
						}
					}
					else {
						// 'item' is still 'empty'; compare display names of items without canonical names
						if (!existingHasCanonicalName && CyBasic.StringEqual(existing.DisplayName, item.DisplayName)) {
							return true;
						}
					}
				}
				return false;
			}

			/// <summary>
			/// Return true if any of the items satisfies the indicated <paramref name="predicate"/>
			/// </summary>
			/// <param name="predicate">The predicate.</param>
			/// <returns></returns>
			public bool Any(Func<CyPrjMgmtItem, bool> predicate) {
				// Stops at the first match, so the predicate is not called on the remaining items.
				foreach (CyPrjMgmtItem i in this) {
					if (predicate(i)) {
						return true;
					}
				}
				return false;
			}

			#region IContains

			/// <summary>
      /// Determines whether "this" contains [str].
      /// </summary>
      /// <param name="itemName">The itemName.</param>
      /// <returns>
      ///   <c>true</c> if "this" contains [str]; otherwise, <c>false</c>.
      /// </returns>
			public bool Contains(String itemName)
			{
			  // The name match ignores case, so "Foo" and "FOO" count as the same item here,
			  // unlike the exact canonical-name check above.
			  foreach (CyPrjMgmtItem item in this)
			  {
			    if ( item.DisplayName.Equals(itemName, StringComparison.OrdinalIgnoreCase) )
			    {
			      return true;
			    }
			  }
			  return false;
			}

			/// <summary>
      /// If found, returns the zero-based index of the first occurrence of a [str] in "this".
      /// Otherwise, returns -1.
      /// </summary>
      /// <param name="itemName">The Name.</param>
			/// <returns></returns>
			public int IndexOf(String itemName)

			{
			  // Counts in enumeration order and returns the position of the first case-insensitive
			  // display-name match.
			  int index = 0;
			  foreach (CyPrjMgmtItem item in this)
			  {
			    if ( item.DisplayName.Equals(itemName, StringComparison.OrdinalIgnoreCase) )
			    {
			      return index;
			    }

			    index++;
			  }
			  return -1;
			}
			#endregion
    }
}
