using System.Windows.Forms;

using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Common
{
    /// <summary>
    /// Which browse dialog a property editor opens; NONE means it opens none.
    /// </summary>
    public enum CyColBrowseDialogType
    {
        /// <summary>
        /// Open a directory dialog box
        /// </summary>
        DIRECTORY,

        /// <summary>
        /// Open a file dialog box
        /// </summary>
        FILE,

        NONE
    }

    public enum CyOptimizationLevel
    {
        None,
        Size,
        Speed
    }

}
