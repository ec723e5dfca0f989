using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    #region ICyGetUsedComponentNames

    /// <summary>
    /// This class is used by the component import scanner, which is used to get
    /// a list of components used by the cyscm file passed into UsedComponents
    /// </summary>
    public interface ICyGetUsedComponentNames
    {
        /// <summary>
        /// Gets a list of components used by the .cyscm file passed as a parameter
        /// </summary>
        /// <param name="canonicalScmFile">A full path (absolute path) .cyscm file</param>
        /// <returns>An IEnumerable list of components that are used by the .cyscm file</returns>
        IEnumerable<string> UsedComponents(string canonicalScmFile);
    }
    #endregion
}
