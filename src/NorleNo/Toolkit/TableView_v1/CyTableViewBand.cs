using System;

namespace NorleNo.Toolkit.TableView_v1 {
    /// <summary>
    /// Derives from CyTableViewElement.  A row or column inside CyTableView
    /// 
    /// Band could be assigned many values: read-only, frozen, movable, etc..
    /// </summary>
    public abstract class CyTableViewBand : CyTableViewElement {

        #region Internal
        /// <summary>
        /// Returns the cell associated with the band, if a column.  This returns null for rows
        /// </summary>
        /// <returns></returns>
        internal abstract CyTableViewHeaderCell GetHeaderCell();
        #endregion

        #region Common
        /// <summary>
        /// Returns the index of the band, whether it be row, or column.
        /// </summary>
        public abstract int Index { get; }

        public abstract CyTableViewBand GetPrevItem();

        public abstract CyTableViewBand GetNextItem();

        /// <summary>
        /// Returns true if the band is resizable
        /// </summary>
        public abstract bool Resizable { get; set; }

        public bool Reorderable {
            get {
                return m_reorderable;
            }
            set {
                m_reorderable = value;
            }
        }
        private bool m_frozen;
        private bool m_visible;
        private bool m_reorderable;

        /// <summary>
        /// Row, or Column that the UIElement derives from
        /// </summary>
        protected CyTableViewBand() {
            m_frozen = false;
            m_visible = true;
            m_reorderable = false;
            // The default fill weight is 100. The setter does no range check, so zero or negative
            // values are stored as given.
            m_fillWeight = 100;
        }
        #endregion

        #region Packaging UIElement to Visually Display any UIElement
        public override bool Displayed {
            get {
                // A hidden band is never displayed, even when its bounds intersect the display
                // area.
                return Visible && base.Displayed;
            }
        }
        #endregion

        #region Common
        /// <summary>
        /// Set the default cell style associated with this row or column
        /// </summary>
        public CyTableViewStyle DefaultCellStyle {
            get {
                return Style;
            }
            set {
                // The old style is unsubscribed first, so a replaced style no longer reports
                // changes for this band.
                if (Style != null) {
                    Style.StyleChanged -= StyleChanged;
                }
                Style = value;
                if (Style != null) {
                    Style.StyleChanged += StyleChanged;
                }
                // A change is always reported with All, even when the same style or null is
                // assigned, so the table refreshes the whole band.
                StyleChanged(this, new CyTableViewStyleChangedEventArgs(null, CyTableViewStyle.CyProperties.All));
            }
        }

        /// <summary>
        /// Change the nature of the band. 
        /// Frozen bands will always appear at top or left of the table and will not be part of the 
        /// CyTable's scrollable area.
        /// </summary>
        public bool Frozen {
            get {
                return m_frozen;
            }
            set {
                // Unlike Visible, changing Frozen does not notify the owning table.
                m_frozen = value;
            }
        }

        internal override bool IsFrozen {
            get {
                return Frozen;
            }
        }

        /// <summary>
        /// If true, display the column, or band
        /// </summary>
        public virtual bool Visible {
            get {
                return m_visible;
            }
            set {
                // The table is notified only on a real change and only once the band has an owner.
                if (m_visible != value) {
                    m_visible = value;
                    if (OwningTable != null) {
                        OwningTable.OnVisibleChanged();
                    }
                }
            }
        }
        #endregion

        #region Conformance of columns to certain
        /// <summary>
        /// If true, then it conforms to the some state
        /// </summary>
        public override bool IsMatch(CyTableViewStates state) {
            // The requested flags combine as AND. Once any test fails, the later ones are skipped
            // and the result stays false.
            bool match = base.IsMatch(state);
            if (match && (state & CyTableViewStates.Visible) != 0) {
                match = Visible;
            }
            if (match && (state & CyTableViewStates.Frozen) != 0) {
                match = Frozen;
            }
            if (match && (state & CyTableViewStates.Readonly) != 0) {
                match = Readonly;
            }
            if (match && (state & CyTableViewStates.Reorderable) != 0) {
                match = Reorderable;
            }
            if (match && (state & CyTableViewStates.Resizable) != 0) {
                match = Resizable;
            }
            if (match && (state & CyTableViewStates.Selectable) != 0) {
                match = Selectable;
            }
            if (match && (state & CyTableViewStates.Selected) != 0) {
                match = Selected;
            }
            return match;
        }

        private int m_fillWeight;

        /// <summary>
        /// Column's fill weight when positioned in Fill mode.
        /// </summary>
        public int FillWeight {
            get {
                return m_fillWeight;
            }
            set {
                m_fillWeight = value;
            }
        }
        #endregion

        #region Event Notification
        /// <summary>
        /// Callback for when the style has changed. Override to handle
        /// any custom style needs
        /// </summary>
        /// <param name="sender">Style object that changed</param>
        /// <param name="e">Describes the property that changed</param>
        protected virtual void StyleChanged(object sender, CyTableViewStyleChangedEventArgs e) {
            if (OwningTable != null) {
                // The event is re-raised with this band as the element, so the table knows which
                // band changed, while the changed property is kept.
                OwningTable.OnElementStyleChanged(new CyTableViewStyleChangedEventArgs(this, e.Property));
            }
        }
        #endregion
    }
}
