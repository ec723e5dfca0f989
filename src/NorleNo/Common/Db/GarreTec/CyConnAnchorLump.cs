/*
 * Supplies a do-nothing connectable: every property returns a fixed value, every setter ignores
 * its value, and every method body is empty. CyConnNode keeps one static instance and gives it to
 * each anchor node it builds. The node's forwarding properties therefore read these constants on
 * an anchor: a visible, non-connectable POINT named "ANCHOR" with empty points and box, no sheet,
 * terminal or names, and direction NEVER.
 */
namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Implements ICyConnectable explicitly, so its members are reachable only through the
    /// interface. The enumerators are the only public members.
    /// </summary>
    internal class CyConnAnchorLump : ICyConnectable, System.Collections.Generic.IEnumerable<ICyConnectable>, System.Collections.IEnumerable
    {
        #region ICyConnectable Members

        bool ICyConnectable.Visible
        {
            get { return true; }
        }

        CyConnType ICyConnectable.ConnType
        {
            get { return CyConnType.POINT; }
        }

        bool ICyConnectable.IsConnectable
        {
            get { return false; }
        }

        CyTermDir ICyConnectable.TermDir
        {
            get { return CyTermDir.NEVER; }
        }

        CyTermType ICyConnectable.TermType
        {
            get { return CyTermType.UNDEFINED; }
        }

        bool ICyConnectable.IsTerminal
        {
            get { return false; }
        }

        bool ICyConnectable.IsWire
        {
            get { return false; }
        }

        bool ICyConnectable.IsSheetConn
        {
            get { return false; }
        }

        bool ICyConnectable.IsInstTerm
        {
            get { return false; }
        }

        bool ICyConnectable.IsSchematicTerm
        {
            get { return false; }
        }

        CyTerminal ICyConnectable.AsTerminal
        {
            get { return null; }
        }

        CySheet ICyConnectable.Sheet
        {
            get { return null; }
        }

        string ICyConnectable.ShapeName
        {
            get { return "ANCHOR"; }
        }

        System.Drawing.PointF ICyConnectable.Point1
        {
            get { return System.Drawing.PointF.Empty; }
        }

        System.Drawing.PointF ICyConnectable.Point2
        {
            get { return System.Drawing.PointF.Empty; }
        }

        CyBox ICyConnectable.Box
        {
            get { return CyBox.Empty; }
        }

        /// <summary>
        /// The setters here and on IsDot2, IsConnected and StickyAutoName discard the value, so
        /// SetDots and SetConnectStatus leave no trace on an anchor.
        /// </summary>
        bool ICyConnectable.IsDot1
        {
            get { return false; }
            set {  }
        }

        bool ICyConnectable.IsDot2
        {
            get { return false; }
            set {  }
        }

        bool ICyConnectable.IsConnected
        {
            get { return false; }
            set {  }
        }

        string ICyConnectable.EffectiveName
        {
            get { return null; }
        }

        void ICyConnectable.pvt_SetEffectiveName(string value)
        {
        }

        string ICyConnectable.StickyAutoName
        {
            get { return null;  }
            set {  }
        }

        GarreTecName ICyConnectable.UserName
        {
            get { return null; }
        }

        void ICyConnectable.AcceptConnectable()
        {
            
        }

        void ICyConnectable.RejectConnectable()
        {
            
        }

        void ICyConnectable.ChangedConnectable()
        {
            
        }

        void ICyConnectable.pvt_CleanConnectInfo()
        {
            
        }

        void ICyConnectable.pvt_CleanNeighbors()
        {

        }

        /// <summary>
        /// Returns null, so a node's BackLink read through this connectable yields null.
        /// </summary>
        object ICyConnectable.pvt_ConnNode
        {
            get { return null;  }
        }

        #endregion ICyConnectable Members

        /// <summary>
        /// Returns null instead of an enumerator; it walks nothing.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ICyConnectable> GetScrumEnumerator()
        {
            return null;
        }

        #region IEnumerable Members

        /// <summary>
        /// Forwards to the generic GetEnumerator, so it also returns null.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IEnumerable<ICyConnectable> Members

        public System.Collections.Generic.IEnumerator<ICyConnectable> GetEnumerator()
        {
            return null;
        }

        #endregion
    }
}
