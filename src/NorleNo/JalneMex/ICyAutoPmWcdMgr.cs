/*
 * Finds, lists and installs components and examples into a project; lookups return through out
 * parameters alongside a CyAutoErr.
 */
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoPmWcdMgr
    {
        CyAutoErr GetComponentByName(string name, out ICyAutoPmWcdComponent comp);
        CyAutoErr GetAllComponents(bool showHiddenComps, out IEnumerable<ICyAutoPmWcdComponent> comps);
        /// <summary>
        /// The parameterless overload lists installable components without a project, and the other
        /// lists them for a given ICyAutoPmPrj; examples have only the parameterless form.
        /// </summary>
        CyAutoErr GetInstallableComponents(out IEnumerable<ICyAutoPmWcdComponent> comps);
        CyAutoErr GetInstallableComponents(ICyAutoPmPrj prj, out IEnumerable<ICyAutoPmWcdComponent> comps);
        CyAutoErr InstallComponents(ICyAutoPmPrj prj, IEnumerable<ICyAutoPmWcdComponent> comps);

        CyAutoErr GetExampleByName(string name, out ICyAutoPmWcdExample example);
        CyAutoErr GetAllExamples(out IEnumerable<ICyAutoPmWcdExample> examples);
        CyAutoErr GetAllInstallableExamples(out IEnumerable<ICyAutoPmWcdExample> examples);
        CyAutoErr InstallExamples(ICyAutoPmPrj prj, IEnumerable<ICyAutoPmWcdExample> examples);
    }
}
