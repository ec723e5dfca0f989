using System.Windows.Forms;
using NorleNo.Framework;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// Tree view node for components
    /// </summary>
    public class CyTreeComponentNode : CyPrjMgmtTreeNode
    {
        #region Override Members
        /// <returns>The key that can be mapped to a bitmap for display.  If the
        /// return value is null, then the object gets the default directory image
        /// </returns>
        public override string CollapsedImageKey
        {
            // Both expanded and collapsed states share one image.
            get { return "Collapsed Component"; }
        }
        public override string ExpandedImageKey
        {
            get { return "Collapsed Component"; }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item">Must be a component object</param>
        public CyTreeComponentNode(CyPrjMgmtItem item)
            :
            base(item)
        {
        }

        #region Overrides
        /// <summary>
        /// Double-clicking a component node deliberately does nothing.
        /// </summary>
        internal override void HandleDoubleClick(WellaTo m_framework)
        {
            // Do nothing - we don't have a specific behavior here
        }
        #endregion Overrides
    }

}
