using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel.Design;

namespace NorleNo.Toolkit.TableView_v1 {
    /// <summary>
    /// A base class for elements of a table
    /// </summary>
    public abstract class CyTableViewElement {
        /// <summary>
        /// Specifies how mouse events should be dispatched
        /// </summary>
        internal enum CyElementEvent {
            MouseEnter,
            MouseLeave,
            MouseHover
        }

        internal enum CyElementMouseEvent {
            MouseMove,
            MouseClick,
            MouseDown,
            MouseUp
        }

        /// <summary>
        /// Mouse input related elements are only returned when positioned in their intersection
        /// </summary>
        internal abstract bool IsFrozen { get; }

        /// <summary>
        /// Returns a computed style for the element.
        /// </summary>
        public abstract CyTableViewStyle InheritedStyle { get; }

        /// <summary>
        /// Return the cordinate system of the bounds (scroll or client).
        /// </summary>
        internal abstract CyTableViewBase.CyCoordinateSystem CoordinateSystem { get; }

        // pointer to the owning CyTable
        private CyTableViewBase m_owningTable;

        // if true, recompute InheritedStyle
        private bool m_inheritedStyleDirty = true;

        // bounds of the element.  Either Row or Column or maybe a Cell object
        private System.Drawing.Rectangle m_bounds;

        // User-Specified Style, or null if not specified
        // if null, table InheritedStyle
        private CyTableViewStyle m_style;

        private object m_tag;
        
        // Readonly properties -- specifies how column readonly should be handled
        private bool m_readonly;
        private bool m_readonlySet;

        // specified if selectable -- one of 3 states
        // 1) explicit setting -- selectableSet true, selectable true/false
        // 2) implicit setting from what inherits -- selectableSet false, selectable starts out true, inherits from parents' selectable
        // 3) implicit setting from what inherits -- selectableSet = false, selectable starts out false, inherits from parents' selectable
        private bool m_selected;
        private bool m_selectable;


        /// <summary>
        /// Create a new instance of an element
        /// </summary>
        protected CyTableViewElement() {
            m_owningTable = null;
            m_style = null;
            m_tag = null;
            m_readonly = false;
            m_readonlySet = false;
            m_selected = false;
            // Elements start selectable but not explicitly set, so inherited rules can still
            // decide.
            m_selectable = true;

            //set default context menustrip for all cell ops
            ContextMenuStrip = null;
        }

        /// <summary>
        /// Associates a contextmenu with a cell or row.
        /// Works only if ContextMenu needed, and not assigned (i.e. if a cell knows enough to return a menu when none assigned)
        /// </summary>
        public ContextMenuStrip ContextMenuStrip {
            get; set;
        }

        #region Common
        /// <summary>
        /// Points to the owning CyTableView
        /// </summary>
        public CyTableViewBase OwningTable {
            get {
                return m_owningTable;
            }
            internal set {
                m_owningTable = value;
                // The style is marked dirty before subclasses are notified, so
                // OnOwningTableChanged already sees that InheritedStyle must be recomputed for the
                // new table.
                InheritedStyleDirty = true;
                OnOwningTableChanged();
            }
        }

        #region Bounds
        /// <summary>
        /// Return the bounds of the element.
        /// </summary>
        public System.Drawing.Rectangle Bounds {
            get {
                return m_bounds;
            }
        }

/// <summary>
/// Tests whether the UI Element should be considered "hit" at the point location
/// </summary>
/// <param name="pt">Point in scroll coordinates</param>
/// <returns>True if the element is to be considered hit, and returned as a hit test result
/// </returns>
public virtual bool IsHitting(Point pt) {
    // Bounds is compared directly with pt, so an override must keep both in the same coordinate
    // system. The documented system is scroll coordinates.
    return Bounds.Contains(pt);
}

        /// <summary>
        /// Set/Retrieve the x left location of the element 
        /// </summary>
        public int Left {
            get {
                return m_bounds.Left;
            }
            internal set {
                m_bounds.X = value;
            }
        }

        /// <summary>
        /// Set/Retrieve the y top location of the element 
        /// </summary>
        public int Top {
            get {
                return m_bounds.Top;
            }
            internal set {
                m_bounds.Y = value;
            }
        }

        /// <summary>
        /// Retrieve the right of the element
        /// </summary>
        public int Right {
            get {
                return m_bounds.Right;
            }
        }

        /// <summary>
        /// Retrieve the bottom of the element
        /// </summary>
        public int Bottom {
            get {
                return m_bounds.Bottom;
            }
        }

        internal virtual int BoundsWidth {
            get {
                return m_bounds.Width;
            }
            set {
                m_bounds.Width = value;
            }
        }

        internal virtual int BoundsHeight {
            get {
                return m_bounds.Height;
            }
            set {
                m_bounds.Height = value;
            }
        }

        internal void SetBounds(int x, int y, int width, int height) {
            // Width and height go through the virtual properties, so a subclass override of
            // BoundsWidth or BoundsHeight also applies here.
            Left = x;
            Top = y;
            BoundsWidth = width;
            BoundsHeight = height;
        }
        #endregion        
        
        /// <summary>
        /// Queries whether the element is match the criteria.
        /// 
        /// Returns true if it does, false if it doesn't match.
        /// </summary>
        public virtual bool IsMatch(CyTableViewStates state) {
            // At this level only the Displayed flag is checked. Other flags are ignored, and a
            // state with no Displayed flag always matches.
            bool match = true;
            if ((state & CyTableViewStates.Displayed) != 0) {
                match = Displayed;
            }
            return match;
        }

        /// <summary>
        /// The states the element is in; at this level only Displayed, derived elements add theirs.
        /// </summary>
        public virtual CyTableViewStates State {
            get {
                return Displayed ? CyTableViewStates.Displayed : CyTableViewStates.None;
            }
        }

        /// <summary>
        /// Return true if some part of the element is in the display area.
        /// 
        /// The display area is defined by the size of the grid CyTable control, less the locked region at the top and left.
        /// This may not be an easily queried value (that is, we don't know exactly how far we can scroll at any one
        /// point in time).
        /// </summary>
        public virtual bool Displayed {
            get {
                // An element without an owning table is never reported as displayed.
                return OwningTable != null && OwningTable.BoundsIntersectDisplayedArea(this);
            }
        }

        /// <summary>
        /// Return true if the element is selected.
        /// </summary>
        public virtual bool Selected {
            get {
                return m_selected;
            }
            internal set {
                m_selected = value;
            }
        }

        /// <summary>
        /// If true, the element is selectable, false otherwise.
        /// </summary>
        public bool Selectable {
            get {
                return m_selectable;
            }
            set {
                m_selectable = value;
            }
        }

        /// <summary>
        /// If true, the element is readonly, false otherwise.
        /// </summary>
        public virtual bool Readonly {
            get {
                return m_readonly;
            }
            set {
                m_readonly = value;
                // As with Selectable, any assignment marks readonly as explicit, and the flag is
                // never reset here.
                m_readonlySet = true;
            }
        }

        internal bool ReadonlySet {
            get {
                return m_readonlySet;
            }
        }

        /// <summary>
        /// Return the user-specified style, or null if not specified.  If null, the element uses it's inherited style.
        /// </summary>
        protected CyTableViewStyle Style {
            get {
                return m_style;
            }
            set {
                m_style = value;
            }
        }

        /// <summary>
        /// Return true if the the inheritted style is dirty and needs to be recalculated
        /// </summary>
        internal bool InheritedStyleDirty {
            get {
                return m_inheritedStyleDirty;
            }
            set {
                m_inheritedStyleDirty = value;
            }
        }

        /// <summary>
        /// Store arbitrary information or retrieve it.
        /// </summary>
        public object Tag {
            get {
                return m_tag;
            }
            set {
                m_tag = value;
            }
        }
        #endregion

        //return backcolor based on the given style
        protected virtual Color GetBackColor(CyTableViewStyle style) {
            Color color;
            // Selection colours apply only when the element is selected and either the selection
            // is not hidden or the table holds focus. With HideSelection on and no focus, a
            // selected element is drawn with its normal or disabled colours. OwningTable is
            // dereferenced here, so this must not be called before the element has an owner.
            if (Selected && (!OwningTable.HideSelection || OwningTable.ContainsFocus))
            {
                //if there's ContainsFocus, always do focused selected backcolors,
                //if there's no ContainsFocus, return focused selected backcolors if selection is not hidden
                color = (OwningTable.ContainsFocus) ? style.SelectionBackColor : style.UnfocusedSelectionBackColor;
             
            }
            else
            {

                // Readonly shows disabled colours only when the style opts in through
                // ShowDisabledOnReadonly. Selection is checked first, so a selected readonly
                // element gets the selection colour instead.
                if (style.ShowDisabledOnReadonly && Readonly)
                {
                    color = style.DisabledBackColor;
                }
                else
                {
                    color = style.BackColor;
                }
            }
            return color;
        }

        protected virtual Color GetBackColorIgnoringSelection(CyTableViewStyle style)
        {
            Color color;
            // This is the same readonly and normal choice as GetBackColor without the selection
            // branch, so it does not touch OwningTable and works without an owner.
            if (style.ShowDisabledOnReadonly && Readonly)
            {
                color = style.DisabledBackColor;
            }
            else
            {
                color = style.BackColor;
            }
            return color;
        }


        //return forecolor based on the given style
        protected virtual Color GetForeColor(CyTableViewStyle style)
        {
            Color color;
            // The rules match GetBackColor. Selection wins over readonly, and the unfocused colour
            // is used only when selection is not hidden.
            if (Selected && (!OwningTable.HideSelection || OwningTable.ContainsFocus)) {
                //if there's ContainsFocus, always do focused selected forecolors,
                //if there's no ContainsFocus, return focused selected forecolors if selection is not hidden
                color = (OwningTable.ContainsFocus) ? style.SelectionForeColor : style.UnfocusedSelectionForeColor;
            } else {
                if (style.ShowDisabledOnReadonly && Readonly) {
                    color = style.DisabledForeColor;
                } else {
                    color = style.ForeColor;
                }
            }
            return color;
        }

        /// <summary>
        /// Retrieve a rectangle in client coordinates describing the bounds of the element.  The bounds of a table is always in client coordinates already.
        /// </summary>
        public Rectangle ClientBounds() {
            if (OwningTable != null) {
                // The conversion follows the element's own CoordinateSystem. Without an owner the
                // raw bounds are returned unconverted.
                return OwningTable.RectangleToClient(Bounds, CoordinateSystem);
            } else {
                return Bounds;
            }
        }

        /// <summary>
        /// Overridden if the element wants to do something whenever there's a new OwningTable.
        /// </summary>
        protected virtual void OnOwningTableChanged() {
        }

        /// <summary>
        /// Compute a style out of all non-default properties of another style.
        /// 
        /// Every non-default property of style1 will appear as an element in the resultant style.
        /// Properties of style2 that are set in style1 will be replaced.
        /// </summary>
        public static CyTableViewStyle CombineStyles(CyTableViewStyle style1, CyTableViewStyle style2) {
            // Copying style2 means neither input is modified. If both inputs are null the result
            // is a fresh default style, never null.
            CyTableViewStyle newStyle = (style2 != null) ? new CyTableViewStyle(style2) : new CyTableViewStyle();

            if (style1 != null) {
                // Only properties explicitly set in style1 override the copy; everything else
                // keeps style2's value. For example, if style1 sets only ForeColor, the result is
                // style2 with just ForeColor replaced. Any property value missing from this switch
                // is silently kept from style2.
                foreach (CyTableViewStyle.CyProperties i in style1.SetProperties()) {
                    switch (i) {
                        case CyTableViewStyle.CyProperties.None:
                            break;
                        case CyTableViewStyle.CyProperties.Alignment:
                            newStyle.Alignment = style1.Alignment;
                            break;
                        case CyTableViewStyle.CyProperties.BackColor:
                            newStyle.BackColor = style1.BackColor;
                            break;
                        case CyTableViewStyle.CyProperties.BorderSides:
                            newStyle.BorderSides = style1.BorderSides;
                            break;
                        case CyTableViewStyle.CyProperties.BorderColor:
                            newStyle.BorderColor = style1.BorderColor;
                            break;
                        case CyTableViewStyle.CyProperties.ForeColor:
                            newStyle.ForeColor = style1.ForeColor;
                            break;
                        case CyTableViewStyle.CyProperties.Font:
                            newStyle.Font = style1.Font;
                            break;
                        case CyTableViewStyle.CyProperties.LineAlignment:
                            newStyle.LineAlignment = style1.LineAlignment;
                            break;
                        case CyTableViewStyle.CyProperties.LineWrap:
                            newStyle.LineWrap = style1.LineWrap;
                            break;
                        case CyTableViewStyle.CyProperties.NullValue:
                            newStyle.NullValue = style1.NullValue;
                            break;
                        case CyTableViewStyle.CyProperties.Padding:
                            newStyle.Padding = style1.Padding;
                            break;
                        case CyTableViewStyle.CyProperties.SelectionBackColor:
                            newStyle.SelectionBackColor = style1.SelectionBackColor;
                            break;
                        case CyTableViewStyle.CyProperties.SelectionForeColor:
                            newStyle.SelectionForeColor = style1.SelectionForeColor;
                            break;
                        case CyTableViewStyle.CyProperties.UnfocusedSelectionBackColor:
                            newStyle.UnfocusedSelectionBackColor = style1.UnfocusedSelectionBackColor;
                            break;
                        case CyTableViewStyle.CyProperties.UnfocusedSelectionForeColor:
                            newStyle.UnfocusedSelectionForeColor = style1.UnfocusedSelectionForeColor;
                            break;
                        case CyTableViewStyle.CyProperties.ShowDisabledOnReadonly:
                            newStyle.ShowDisabledOnReadonly = style1.ShowDisabledOnReadonly;
                            break;
                        case CyTableViewStyle.CyProperties.DisabledBackColor:
                            newStyle.DisabledBackColor = style1.DisabledBackColor;
                            break;
                        case CyTableViewStyle.CyProperties.DisabledForeColor:
                            newStyle.DisabledForeColor = style1.DisabledForeColor;
                            break;
                        case CyTableViewStyle.CyProperties.BorderStyle:
                            newStyle.BorderStyle = style1.BorderStyle;
                            break;
                        case CyTableViewStyle.CyProperties.CustomBottomBorder:
                            newStyle.CustomBottomBorder = style1.CustomBottomBorder;
                            break;
                        case CyTableViewStyle.CyProperties.CustomRightBorder:
                            newStyle.CustomRightBorder = style1.CustomRightBorder;
                            break;
                    }
                }
            }

            return newStyle;
        }

        //Map CyElementEvents to events.
        internal void RaiseEvent(CyElementEvent evnt) {
            switch (evnt) {
                // Values outside the enum fall through here and are ignored without error.
                default:
                    break;
                case CyElementEvent.MouseEnter:
                    OnMouseEnter();
                    break;
                case CyElementEvent.MouseLeave:
                    OnMouseLeave();
                    break;
                case CyElementEvent.MouseHover:
                    OnMouseHover();
                    break;
            }
        }

        //Map CyElementMouseEvents to events.
        internal void RaiseEvent(CyElementMouseEvent evnt, CyTableViewMouseEventArgs e) {
            switch (evnt) {
                // Unknown mouse event values are ignored as well.
                default:
                    break;
                case CyElementMouseEvent.MouseMove:
                    OnMouseMove(e);
                    break;
                case CyElementMouseEvent.MouseDown:
                    OnMouseDown(e);
                    break;
                case CyElementMouseEvent.MouseClick:
                    OnMouseClick(e);
                    break;
                case CyElementMouseEvent.MouseUp:
                    OnMouseUp(e);
                    break;
            }
        }
        //Occurs when the mouse pointer first enters a CyTable element.
        protected virtual void OnMouseEnter() { }
        //Occurs when the mouse pointer first leaves a CyTable element.
        protected virtual void OnMouseLeave() { }
        //Occurs when the mouse pointer moves a CyTable element.
        protected virtual void OnMouseMove(CyTableViewMouseEventArgs e) { }
        //Occurs when the element is clicked by mouse.
        protected virtual void OnMouseClick(CyTableViewMouseEventArgs e) { }
        //Occurs when the mouse pointer is over CyTable element and a mouse-up event occurs
        protected virtual void OnMouseUp(CyTableViewMouseEventArgs e) { }
        //Occurs when the mouse pointer is over CyTable element is pressed.
        protected virtual void OnMouseDown(CyTableViewMouseEventArgs e) { }
        protected virtual void OnMouseHover() {
            // Hover is the only element event surfaced to outside listeners. Copying the handler
            // to a local avoids a null call if it is unsubscribed between the check and the call.
            EventHandler handler = MouseHover;
            if (handler != null) {
                handler(this, EventArgs.Empty);
            }
        }
        //Occurs when the mouse pointer rests on the CyTable element
        public event EventHandler MouseHover;
    }
}
