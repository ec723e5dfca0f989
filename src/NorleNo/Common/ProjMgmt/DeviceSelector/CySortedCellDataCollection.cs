/*
 * Holds one row of device-selector cells as a list of CyCellData kept in the cells' default sort
 * order, and compares whole rows cell by cell. Each Add sorts the list straight away unless
 * SuspendSorting was called. While sorting is suspended, adds only mark the list dirty, and
 * ResumeSorting does a single sort, so bulk loads should be wrapped in that pair.
 */
namespace NorleNo.Common.ProjMgmt.DeviceSelector {
    internal class CySortedCellDataCollection : System.IComparable {
        private System.Collections.Generic.List<CyCellData> m_values = new System.Collections.Generic.List<CyCellData>();

        private bool m_suspendSorting;

        private bool m_sortDirty;

        public System.Collections.Generic.IEnumerable<CyCellData> Items {
            get {
                return this.m_values;
            }
        }

        public int ItemCount {
            get {
                return this.m_values.Count;
            }
        }

        public bool Contains(CyCellData value) {
            return this.m_values.Contains(value);
        }

        public void Add(object value, object displayValue, string tooltip, string filterDisplayString, System.Comparison<CyCellData> compare) {
            // Convenience overload that tags the new cell as a STRING value.
            this.Add(value, displayValue, tooltip, filterDisplayString, NorleNo.Common.Db.DeviceDb.Catalog.CyDevCatRscValueType.STRING, compare);
        }

        public void Add(object value, object displayValue, string tooltip, string filterDisplayString, NorleNo.Common.Db.DeviceDb.Catalog.CyDevCatRscValueType dataType, System.Comparison<CyCellData> compare) {
            NorleNo.Common.ProjMgmt.DeviceSelector.CyCellData data = new NorleNo.Common.ProjMgmt.DeviceSelector.CyCellData(value, displayValue, tooltip, filterDisplayString, dataType, compare);
            this.Add(data);
        }

        public void Add(NorleNo.Common.ProjMgmt.DeviceSelector.CyCellData data) {
            this.m_values.Add(data);
            // Sorting after every add keeps Items ordered at all times, at the cost of a full sort
            // per item.
            if (!this.m_suspendSorting) {
                this.m_values.Sort();
            } else {
                this.m_sortDirty = true;
            }
        }

        public void SuspendSorting() {
            this.m_suspendSorting = true;
        }

        public void ResumeSorting() {
            this.m_suspendSorting = false;
            // The dirty flag ensures a resume after no adds does no sort at all.
            if (this.m_sortDirty) {
                this.m_values.Sort();
                this.m_sortDirty = false;
            }
        }

        public int CompareTo(object obj) {
            // Nothing is greater than null
            if (obj == null) {
                return 1;
            }
            NorleNo.Common.ProjMgmt.DeviceSelector.CySortedCellDataCollection rhs = obj as NorleNo.Common.ProjMgmt.DeviceSelector.CySortedCellDataCollection;
            // If not right type, than this is greater
            if (rhs == null) {
                return 1;
            }
            //We need to compare two objects of same row
            for (int i = 0; ((i < this.m_values.Count) && (i < rhs.m_values.Count)); i++) {
                int result = this.m_values[i].CompareTo(rhs.m_values[i]);
                // They have not matched yet compare another cell else return the difference
                if (result != 0) {
                    return result;
                }
            }
            //If all the cells matched completely, finally, compare lengths.
            return (this.m_values.Count - rhs.m_values.Count);
        }
    }
}
