using System.Windows.Forms;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// Spun off so that text is not interpretted as a file/path
    /// </summary>
    public class CyTreeTextNode : CyPrjMgmtTreeNode
    {
        #region Construction
        /// <summary>
        /// A plain text node not bound to any project item, used for messages such as "Loading...".
        /// </summary>
        public CyTreeTextNode(string text)
            : base(text)
        {
        }
        #endregion Construction

        /// <summary>
        /// Indicates to its callers that this node can never become expandible.
        /// </summary>
        public override bool IsCollapsible
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// There is no model item to reload, so refreshing leaves the text unchanged.
        /// </summary>
        internal override void Refresh(CyPrjMgmtTreeView parent)
        {
            // Do nothing - this is for typed messages, such as "Loading..."
        }

        #region Public Members
        public override string CollapsedImageKey
        {
            get
            {
                // Empty keys mean no image is shown for message nodes.
                return string.Empty;
            }
        }

        public override string ExpandedImageKey
        {
            get
            {
                return string.Empty;
            }
        }
        #endregion

        #region Overrides
        internal override void HandleDoubleClick(WellaTo m_framework)
        {
            // do nothing
        }
        #endregion Overrides
    }
}
