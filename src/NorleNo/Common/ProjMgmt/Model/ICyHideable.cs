namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Items that implemenent this interface have a boolean value that specifies whether or not the SetHidden is set.
    /// Other aspects of the system will examine this property to determine whether or not to display the item.
    /// </summary>
    public interface ICyHideable
    {
        /// <summary>
        /// When true, the item is kept out of displays.
        /// </summary>
        bool SetHidden { get; set; }
    }
}
