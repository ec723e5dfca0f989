using System;

namespace NorleNo.Common.Base.Controls {
    [Flags]
    public enum CyTreeViewHitTestLocation {
        /// <summary>
        /// None is zero; the other values are single bits that can be combined, for example Image |
        /// Label gives 0x06.
        /// </summary>
        None = 0,

        /// <summary>In the node’s image. Also will be returned if on the space between the node label and plus/minus.</summary>
        Image = 0x02,

        /// <summary>On the node’s label, or if in the space between the label and image.</summary>
        Label = 0x4,

        /// <summary>On the plus/minus thus expanding or collapsing the node.</summary>
        PlusMinus = 0x08,

        /// <summary>On the checkbox that alters the node's checked state.</summary>
        CheckBox = 0x10,
    }
}
