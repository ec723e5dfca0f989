using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Browses code examples and adds them to the workspace.
    /// </summary>
    public interface ICyAutoPmExPrjBrowser
    {
        /// <summary>
        /// This returns the list of unique device families that have some number of code examples
        /// Examples may be for different devices within the same family, so a device family will only show once here
        /// </summary>
        IEnumerable<string>         AllDeviceFamilies               { get; }
        IEnumerable<string>         AllKeywords                     { get; }
        IEnumerable<ICyAutoPmExPrj> AllExampleProjects              { get; }

        /// <summary>
        /// Results come back as string arrays, not as ICyAutoPmExPrj objects.
        /// </summary>
        CyAutoErr                   FilterExamplePrjs               (CyAutoPmExPrjFilterInfo info, out string[] filteredExPrjs);
        /// <summary>
        /// Filters examples by the component names given.
        /// </summary>
        CyAutoErr                   FilterComponentBasedExamplePrjs (IEnumerable<string> namesToMatch, out string[] filteredExPrjs);
        /// <summary>
        /// Returns the project the example became in the workspace.
        /// </summary>
        CyAutoErr                   AddExamplePrjToWks              (CyAutoPmAddExPrjInfo info, out ICyAutoPmPrj openedPrj);
    }
}
