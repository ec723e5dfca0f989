using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>      
    /// Extends the CyTableViewTextCell class to provide header rendering capabilities by setting 
    /// certain CyTableViewCell properties by default.
    /// </summary>
    public abstract class CyTableViewHeaderCell : CyTableViewTextCell
    {
        private bool m_active = false;
        private bool m_alwaysDisplayInactive = false;
        
        /// <summary>
        /// Sets the cells Selectable and Readonly properties to false and true respectively.
        /// </summary>        
        protected CyTableViewHeaderCell()
            : base(false)
        {            
            // Readonly needs no setting here because the override always returns true.
            Selectable = false;                     
        }

        private bool Active
        {
            get { return m_active; }
            set 
            { 
                m_active = value;
                if (OwningTable != null)
                {
                    OwningTable.Invalidate(this);
                }
            }
        }

        /// <summary>
        /// True if should not show as active when the mouse is over, false to show 
        /// as active when the mouse is over.
        /// </summary>
        public bool AlwaysDisplayInactive
        {
            get { return m_alwaysDisplayInactive; }
            set { m_alwaysDisplayInactive = value; }
        }

        /// <summary>
        /// The bounds that a header cell expands to when resizing.
        /// </summary>
        public virtual Rectangle RefreshBounds
        {
            get { return Bounds; }
        }

        /// <summary>
        /// True if the cell is hitting the right edge, false if not.
        /// </summary>
        /// <param name="halo">Number of pixels around the edge</param>
        /// <param name="pt">Point to hit test.</param>
        /// <returns>True if hitting else false.</returns>
        public virtual bool IsHittingRightBorder(int halo, Point pt)
        {
            // The hit area is 2*halo pixels wide and as tall as the cell, placed on the right
            // edge; for example halo 3 covers about 3 px on each side of it.
            CyRectangleF rectTest = new CyRectangleF(new PointF(Right, Top + (BoundsHeight / 2f)), 2 * halo, BoundsHeight);
            Rectangle rectTestAsRect = Rectangle.Round(rectTest.RectangleF);
            return rectTestAsRect.Contains(pt);           
        } 
        
        /// <summary>
        /// True if the cell is hitting the bottom edge, false if not.
        /// </summary>
        /// <param name="halo">Number of pixels around the edge</param>
        /// <param name="pt">Point to hit test.</param>
        /// <returns>True if hitting else false.</returns>
        public virtual bool IsHittingBottomBorder(int halo, Point pt)
        {
            // Same test for the bottom edge: as wide as the cell and 2*halo pixels tall, placed on
            // that edge.
            CyRectangleF rectTest = new CyRectangleF(new PointF(Left + BoundsWidth/2f, Bottom), BoundsWidth, 2 * halo);
            return Rectangle.Round(rectTest.RectangleF).Contains(pt);            
        }       

        public virtual bool IntersectsWith(Rectangle rect)
        {
            return Bounds.IntersectsWith(rect);
        }        

        /// <summary>
        /// Headers are always readonly
        /// </summary>
        public override bool Readonly
        {
            get { return true; }
            // Assignments are ignored so a header can never be made editable.
            set { }
        }

        protected override void OnMouseEnter()
        {
            Active = true;
            base.OnMouseEnter();
        }

        protected override void OnMouseLeave()
        {
            Active = false;
            base.OnMouseLeave();
        }

        protected override Color GetBackColor(CyTableViewStyle style)
        {
            // While the mouse is over the header it uses the selection colors, unless
            // AlwaysDisplayInactive is set; this assumes the cell belongs to a table.
            if (!AlwaysDisplayInactive && Active)
            {
                if (this.OwningTable.ContainsFocus)
                {
                    return style.SelectionBackColor;
                }
                else
                {
                    return style.UnfocusedSelectionBackColor;
                }
            }
            else
            {
                return base.GetBackColor(style);
            }
        }

        protected override Color GetForeColor(CyTableViewStyle style)
        {
            if (!AlwaysDisplayInactive && Active)
            {
                if (this.OwningTable.ContainsFocus)
                {
                    return style.SelectionForeColor;
                }
                else
                {
                    return style.UnfocusedSelectionForeColor;
                }
            }
            else
            {
                return base.GetForeColor(style);
            }
        }

        public override ContextMenuStrip GetInheritedContextMenuStrip()
        {
            if (OwningTable != null)
            {
                // Headers have no menu of their own and use the table's menu, or none when the
                // cell is not in a table.
                return OwningTable.ContextMenuStrip;
            }
            return null;
        }

        /// <summary>
        /// If the clickPt is hitting the header cell and that cell causes sorting, return true, else false.
        /// </summary>
        /// <param name="clientPt">Point in client coords.</param>
        /// <returns>True if clicking the cell and causes sort else false.</returns>
        protected internal virtual bool ClickHereCausesSort(Point clientPt)
        {
            // By default any click inside the cell sorts; subclasses can narrow the area, for
            // example to leave room for resizing.
            return ClientBounds().Contains(clientPt);
        }
    }

}
