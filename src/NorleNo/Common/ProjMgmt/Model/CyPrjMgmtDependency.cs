using System;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Has no zero member, so default(CyPrjMgmtDependencyType) is not a valid value.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum CyPrjMgmtDependencyType
    {
        Component = 1,
        Code = 2
    }

    /// <summary>
    /// Flags form of the dependency type; All is 3, both bits set.
    /// </summary>
    [Flags]
    public enum CyPrjMgmtDependencyTypeFlags
    {
        None = 0,
        Component = 1,
        Code = 2,
        All = Component | Code
    }

    /// <summary>
    /// Flags form of CyPrjMgmtDependencySet, so one value can choose both sets; All is 3.
    /// </summary>
    [Flags]
    public enum CyPrjMgmtDependencySetFlags
    {
        None = 0,
        System = 1,
        User = 2,
        All = System | User,
        // Names other parts use: every dependency project is outside the project and may give
        // include files and components to its build, so each stands for both sets.
        Includes = All,
        ExternalOnly = All,
        ALL_COMPONENT_BUILD_DEPENDENCIES = All
    }

    /// <summary>
    /// User takes the value 2, matching the User flag.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum CyPrjMgmtDependencySet
    {
        System = 1,
        User
    }
}
