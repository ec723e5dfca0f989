using System;
using System.Drawing.Design;
using System.Web;
using NorleNo.Common.Base;
using System.Windows.Forms;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// Used by <see cref="CyComponentListItem.ItemGroup"/> and <see cref="CyComponentItem.ItemGroup"/>
    /// to identify a CyComponentListItem or CyComponentItem grouping.
    /// </summary>
    public enum CyComponentItemGroups
    {
        Symbol,
        Api,
        Implementation,
        Library,
        Misc
    }

    /// <summary>
    /// Specifies which parent a component can be placed under
    /// </summary>
    [Flags]
    public enum CyParentType
    {
        /// <summary>
        /// The values are bit flags, so they can be combined. The value 0x01 is never used.
        /// </summary>
        None           = 0x00,
        Wksp           = 0x02,
        Design         = 0x04,
        Library        = 0x08,
        /// <summary>
        /// All three parent kinds combined.
        /// </summary>
        All            = Wksp | Design | Library
    }
}
