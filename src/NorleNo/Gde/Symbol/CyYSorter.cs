/*
 * Orders schematic terminals by the Y coordinate of their shape's location, smallest first.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Gde.Symbol {
	public class CyYSorter : IComparer<CySchematicTerminal> {

		#region IComparer<CySchematicTerminal> Members

		int IComparer<CySchematicTerminal>.Compare(CySchematicTerminal x, CySchematicTerminal y) {
			if (x.TermShape.Location.Y > y.TermShape.Location.Y) {
				return 1;
			} else if (x.TermShape.Location.Y < y.TermShape.Location.Y) {
				return -1;
			} else {
				// Equal Y falls back to current-culture base-name order, so terminals B and A both
				// at Y 10 sort A first.
				return String.Compare(x.BaseName, y.BaseName);
			}
		}

		#endregion
	}
}
