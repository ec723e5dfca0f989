using System.Collections.Generic;
using System.Windows.Forms;

namespace NorleNo.Extensions.Common
{
    /// <summary>
    /// A page supplied by a component for AddCustomPage; the host reads its errors through
    /// GetErrors.
    /// </summary>
    public interface ICyParamEditingControl
    {
        #region Properties
        /// <summary>
        /// Control to be displayed on the property form.  
        /// It is assumed to also contain its own Apply button and calling it updates the 
        /// the parameters of the instance passed to it in its constructor.
        /// </summary>
        Control DisplayControl { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Gets a list of all current errors
        /// </summary>
        /// <returns>The list of errors</returns>
        IEnumerable<CyCustErr> GetErrors();
        #endregion
    }

    /// <summary>
    /// Second version of the page contract; a page implementing it is used the same way.
    /// </summary>
    public interface ICyParamEditingControl_v2 : ICyParamEditingControl
    {
    }
}
