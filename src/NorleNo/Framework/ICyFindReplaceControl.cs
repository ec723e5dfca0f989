using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    /// <summary>
    /// Interface for the Find Replace View Control.
    /// </summary>
    internal interface ICyFindReplaceControl
    {
        /// <summary>
        /// The find and replace state currently chosen in the view, read by modules to decide if
        /// they apply.
        /// </summary>
        CyAutoFwkFindReplaceState CurrentUIState { get; }
    }
}
