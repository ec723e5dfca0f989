/*
 * Holds a set of display settings for table view elements (colors, alignment, font, padding,
 * wrapping, borders, disabled look) and records which of them have been explicitly assigned. Each
 * property setter stores the value, ORs the matching CyProperties flag into m_setProperties and
 * raises StyleChanged with that flag, so listeners learn which single setting moved. Callers can
 * then ask StylePropSet or SetProperties which settings were assigned, which tells a style that
 * sets only a few values apart from one whose fields merely hold defaults. The copy constructor
 * carries both the values and the set-flag mask over.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Carries which style setting changed and an element; the setters in CyTableViewStyle always
    /// pass null for Element, so only Property is filled by them.
    /// </summary>
    public class CyTableViewStyleChangedEventArgs : EventArgs
    {
        public readonly CyTableViewStyle.CyProperties Property;
        public readonly CyTableViewElement Element;

        public CyTableViewStyleChangedEventArgs(CyTableViewElement element, CyTableViewStyle.CyProperties property)
        {
            this.Element = element;
            this.Property = property;
        }
    }

    public class CyTableViewStyle
    {
        /// <summary>
        /// Each member from BackColor to CustomRightBorder is a single distinct bit, so members
        /// combine with |; All is 0xfffff, the OR of all twenty bits, and None is zero.
        /// </summary>
        [Flags]
        public enum CyProperties
        {
            None = 0,
            BackColor = 0x1,
            ForeColor = 0x2,
            SelectionBackColor = 0x4,
            SelectionForeColor = 0x8,
            Alignment = 0x10,
            LineAlignment = 0x20, 
            NullValue = 0x40,
            Font = 0x80,
            Padding = 0x100,
            LineWrap = 0x200,
            BorderStyle = 0x400,
            BorderColor = 0x800,
            ShowDisabledOnReadonly = 0x1000,
            DisabledBackColor = 0x2000,
            DisabledForeColor = 0x4000,
            UnfocusedSelectionBackColor = 0x8000,
            UnfocusedSelectionForeColor = 0x10000,
            BorderSides = 0x20000,
            CustomBottomBorder = 0x40000,
            CustomRightBorder = 0x80000,
            All = 0xfffff
        }

        /// <summary>
        /// Raised after every property set, even when the new value equals the old one, with
        /// Property naming that single setting and Element null.
        /// </summary>
        public event EventHandler<CyTableViewStyleChangedEventArgs> StyleChanged;

        /// <summary>
        /// Fields start at their type defaults and the set-flag mask is None, so StylePropSet
        /// returns false for every single property until a setter runs.
        /// </summary>
        public CyTableViewStyle()
        {
        }

        /// <summary>
        /// Copies every field and the set-flag mask, but not StyleChanged subscribers, so the copy
        /// notifies no one until handlers are added. Color, Padding and StringAlignment are value
        /// types and are duplicated; Font is a reference type, so both styles share one Font
        /// object. Raises no event, and throws NullReferenceException if style is null.
        /// </summary>
        public CyTableViewStyle(CyTableViewStyle style)
        {
            m_backColor = style.m_backColor;
            m_foreColor = style.m_foreColor;
            m_selectionBackColor = style.m_selectionBackColor;
            m_selectionForeColor = style.m_selectionForeColor;
            m_alignment = style.m_alignment;
            m_lineAlignment = style.m_lineAlignment;
            m_nullValue = style.m_nullValue;
            m_font = style.m_font;
            m_padding = style.m_padding;
            m_lineWrap = style.m_lineWrap;
            m_borderStyle = style.m_borderStyle;
            m_borderSides = style.m_borderSides;
            m_borderColor = style.m_borderColor;
            m_showDisabledOnReaadonly = style.m_showDisabledOnReaadonly;
            m_disabledBackColor = style.m_disabledBackColor;
            m_disabledForeColor = style.m_disabledForeColor;
            m_unfocusedSelectionBackColor = style.m_unfocusedSelectionBackColor;
            m_unfocusedSelectionForeColor = style.m_unfocusedSelectionForeColor;
            m_customBottomBorder = style.m_customBottomBorder;
            m_customRightBorder = style.m_customRightBorder;
            
            // Copying the mask keeps the copy's StylePropSet answers equal to the source's;
            // without it the copy would hold the values but report none of them as set.
            m_setProperties = style.m_setProperties;
        }

        /// <summary>
        /// Every property below follows this pattern: the getter returns the field, the setter
        /// stores the value, ORs its own flag into m_setProperties and raises StyleChanged. No
        /// member clears a flag, so setting a value back to its default still counts as set.
        /// </summary>
        public Color BackColor 
        { 
            get { return m_backColor; }
            set
            {
                m_backColor = value;
                m_setProperties |= CyProperties.BackColor;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.BackColor));
            }
        }

        public Color ForeColor
        {
            get { return m_foreColor; }
            set
            {
                m_foreColor = value;
                m_setProperties |= CyProperties.ForeColor;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.ForeColor));
            }
        }

        public Color SelectionBackColor
        {
            get { return m_selectionBackColor; }
            set
            {
                m_selectionBackColor = value;
                m_setProperties |= CyProperties.SelectionBackColor;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.SelectionBackColor));
            }
        }

        public Color SelectionForeColor
        {
            get { return m_selectionForeColor; }
            set
            {
                m_selectionForeColor = value;
                m_setProperties |= CyProperties.SelectionForeColor;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.SelectionForeColor));
            }
        }

        public Color UnfocusedSelectionBackColor
        {
            get { return m_unfocusedSelectionBackColor; }
            set
            {
                m_unfocusedSelectionBackColor = value;
                m_setProperties |= CyProperties.UnfocusedSelectionBackColor;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.UnfocusedSelectionBackColor));
            }
        }

        public Color UnfocusedSelectionForeColor
        {
            get { return m_unfocusedSelectionForeColor; }
            set
            {
                m_unfocusedSelectionForeColor = value;
                m_setProperties |= CyProperties.UnfocusedSelectionForeColor;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.UnfocusedSelectionForeColor));
            }
        }

        public StringAlignment Alignment
        {
            get { return m_alignment; }
            set
            {
                m_alignment = value;
                m_setProperties |= CyProperties.Alignment;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.Alignment));
            }
        }

        public StringAlignment LineAlignment
        {
            get { return m_lineAlignment; }
            set
            {
                m_lineAlignment = value; 
                m_setProperties |= CyProperties.LineAlignment;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.LineAlignment));
            }
        }

        /// <summary>
        /// Stored as object with no type check; any value, including null, is accepted and marks
        /// NullValue as set.
        /// </summary>
        public object NullValue 
        { 
            get { return m_nullValue; }
            set
            {
                m_nullValue = value;
                m_setProperties |= CyProperties.NullValue;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.NullValue));
            }
        }

        public Font Font
        {
            get { return m_font; }
            set
            {
                m_font = value;
                m_setProperties |= CyProperties.Font;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.Font));
            }
        }

        public Padding Padding 
        { 
            get { return m_padding; }
            set
            {
                m_padding = value;
                m_setProperties |= CyProperties.Padding;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.Padding));
            }
        }

        public bool LineWrap
        {
            get { return m_lineWrap; }
            set
            {
                m_lineWrap = value;
                m_setProperties |= CyProperties.LineWrap;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.LineWrap));
            }
        }

		public ButtonBorderStyle BorderStyle
        { 
            get { return m_borderStyle; }
            set
            {
                m_borderStyle = value;
                m_setProperties |= CyProperties.BorderStyle;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.BorderStyle));
            }
        }

        public CyTableViewBorderSides BorderSides
        {
            get { return m_borderSides; }
            set
            {
                m_borderSides = value;
                m_setProperties |= CyProperties.BorderSides;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.BorderSides));
            }
        }

        public Color BorderColor 
        { 
            get { return m_borderColor; }
            set
            {
                m_borderColor = value;
                m_setProperties |= CyProperties.BorderColor;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.BorderColor));
            }
        }

        public CyTableViewBorder CustomBottomBorder {
            get { return m_customBottomBorder; }
            set
            {
                m_customBottomBorder = value;
                m_setProperties |= CyProperties.CustomBottomBorder;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.CustomBottomBorder));
            }
        }

        public CyTableViewBorder CustomRightBorder
        {
            get { return m_customRightBorder; }
            set
            {
                m_customRightBorder = value;
                m_setProperties |= CyProperties.CustomRightBorder;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.CustomRightBorder));
            }
        }

        public bool ShowDisabledOnReadonly 
        { 
            get { return m_showDisabledOnReaadonly; }
            set
            {
                m_showDisabledOnReaadonly = value;
                m_setProperties |= CyProperties.ShowDisabledOnReadonly;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.ShowDisabledOnReadonly));
            }
        }

        public Color DisabledBackColor 
        { 
            get { return m_disabledBackColor; }
            set
            {
                m_disabledBackColor = value;
                m_setProperties |= CyProperties.DisabledBackColor;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.DisabledBackColor));
            }
        }

        public Color DisabledForeColor 
        { 
            get { return m_disabledForeColor; }
            set
            {
                m_disabledForeColor = value;
                m_setProperties |= CyProperties.DisabledForeColor;
                this.OnStyleChanged(new CyTableViewStyleChangedEventArgs(null, CyProperties.DisabledForeColor));
            }
        }

        /// <summary>
        /// True only when every bit of prop is in the mask. Example: after setting BackColor and
        /// Font the mask is 0x81; StylePropSet(BackColor) gives 0x81 &amp; 0x1 == 0x1, true, while
        /// StylePropSet(BackColor | ForeColor) gives 0x81 &amp; 0x3 = 0x1, not 0x3, so false.
        /// StylePropSet(None) is always true, and StylePropSet(All) is true only once all twenty
        /// settings have been assigned.
        /// </summary>
        public bool StylePropSet(CyProperties prop)
        {
            return (m_setProperties & prop) == prop;
        }

        /// <summary>
        /// Passes the mask as an int to CyBasic.GetSetEnumFlags and casts each element of its
        /// result back to CyProperties; Cast is deferred, so the casting happens as the caller
        /// enumerates.
        /// </summary>
        public IEnumerable<CyProperties> SetProperties()
        {
            return CyBasic.GetSetEnumFlags((int)m_setProperties).Cast<CyProperties>();
        }

        /// <summary>
        /// Copies the delegate to a local before the null check so a handler removed between the
        /// check and the call cannot leave a null to invoke. Virtual so a derived style can react
        /// to or suppress change notices.
        /// </summary>
        protected virtual void OnStyleChanged(CyTableViewStyleChangedEventArgs e)
        {
            EventHandler<CyTableViewStyleChangedEventArgs> handler = StyleChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Backing fields for the properties above; written only through their setters and the copy
        /// constructor.
        /// </summary>
        private Color m_backColor;
        private Color m_foreColor;
        private Color m_selectionBackColor;
        private Color m_selectionForeColor;
        private Color m_unfocusedSelectionBackColor;
        private Color m_unfocusedSelectionForeColor;
        private StringAlignment m_alignment;
        private StringAlignment m_lineAlignment;
        private object m_nullValue;
        private Font m_font;
        private Padding m_padding;
        private bool m_lineWrap;
		private ButtonBorderStyle m_borderStyle;
        private CyTableViewBorderSides m_borderSides;
        private Color m_borderColor;
        private bool m_showDisabledOnReaadonly;
        private Color m_disabledBackColor;
        private Color m_disabledForeColor;
        private CyTableViewBorder m_customBottomBorder;
        private CyTableViewBorder m_customRightBorder;

        /// <summary>
        /// Mask of the CyProperties flags whose setters have run; it only grows, through |=.
        /// </summary>
        private CyProperties m_setProperties;
    }
}
