using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    ///     Provides a data structure for tracking dependencies. Abstracts the CyPrjMgr.DependencySet
    ///     concept away
    ///     and has helper functions that can ensure that dependencies are not set incorrectly.
    /// </summary>
    public class CyDependencyList
    {
        #region Properties

        /// <summary>
        ///     Returns a list of all the dependencies in the specified dependency set.
        /// </summary>
        private List<string> this[CyPrjMgmtDependencySet dependencySet]
        {
            // The enum value minus one is the table slot, so System and User must map to 1 and 2
            // for the two-slot array built in the constructor; any other value throws
            // IndexOutOfRangeException.
            get { return m_dependencyTable[(int) dependencySet - 1]; }
            set { m_dependencyTable[(int) dependencySet - 1] = value; }
        }

        #endregion

        #region Instance Members

        /// <summary>
        ///     Initializes a new instance of the CyDependencyList class. This creates an empty list that
        ///     has an empty list in each dependency set.
        /// </summary>
        public CyDependencyList()
        {
            // Exactly two slots, one per dependency set; adding a set to the enum needs this size
            // raised, or the indexer and every Enum.GetValues loop will go out of range.
            m_dependencyTable = new List<string>[2];
            this[CyPrjMgmtDependencySet.System] = new List<string>();
            this[CyPrjMgmtDependencySet.User] = new List<string>();
        }

        /// <summary>
        ///     Initializes a new instance of the CyDependencyList class. This is populated with
        ///     the specified list,with the component names appearing at the given indexes.
        /// </summary>
        /// <param name="initialDependencies">
        ///     The list of dependencies to initialize the dependency list with.
        ///     The first element of the list is set first, followed by the second and so on.
        /// </param>
        public CyDependencyList(IEnumerable<string> initialDependencies)
            : this()
        {
            foreach (string dependency in initialDependencies)
            {
                // Each entry is routed to its set by CyPrjMgr.GetDependencySet, and a duplicate
                // only yields an error result that is ignored here, so repeated names are silently
                // dropped and the constructor never fails on them.
                AddDependency(dependency);
            }
        }

        /// <summary>
        ///     Iterates over all the dependencies in the specified CyPrjMgmtDependencySetFlags
        /// </summary>
        /// <param name="dependencySets">The dependency sets to iterate</param>
        public IEnumerable<string> GetDependencies(CyPrjMgmtDependencySetFlags dependencySets)
        {
            // User dependencies are always yielded before System ones, whatever the flag order;
            // callers that care about ordering get User first.
            if ((dependencySets & CyPrjMgmtDependencySetFlags.User) != 0)
            {
                foreach (string userDependency in this[CyPrjMgmtDependencySet.User])
                {
                    yield return userDependency;
                }
            }

            if ((dependencySets & CyPrjMgmtDependencySetFlags.System) != 0)
            {
                foreach (string systemDependency in this[CyPrjMgmtDependencySet.System])
                {
                    yield return systemDependency;
                }
            }
        }

        /// <summary>
        ///     Sets all the dependencies in the specified dependency set, replacing whatever was there before
        /// </summary>
        /// <param name="dependencySet">The dependency set to replace</param>
        /// <param name="dependencies">
        ///     The dependenies to set. All of the dependencies are required to be of the
        ///     specified dependency set. When matching, capitalization is ignored.
        /// </param>
        public CyErr SetDependencies(CyPrjMgmtDependencySet dependencySet, IEnumerable<string> dependencies)
        {
            CyErr err;

            // Both checks run over the whole input before the list is touched, so a failing call
            // leaves the existing set unchanged.
            err = AssertCorrectType(dependencySet, dependencies);
            if (!err.IsOk)
            {
                return err;
            }

            err = AssertNonDuplicates(dependencies);
            if (!err.IsOk)
            {
                return err;
            }

            // Clear happens only after validation has passed, which makes the replace
            // all-or-nothing. An empty input is valid and just empties the set.
            this[dependencySet].Clear();
            // The input is enumerated a third time here, so a lazily built sequence must give the
            // same items on every pass.
            this[dependencySet].AddRange(dependencies);

            return CyErr.Ok;
        }

        /// <summary>
        ///     Add the specified dependency to this list of dependencies
        /// </summary>
        /// <param name="dependency">The dependency to add</param>
        /// <returns>An err object indicating success. If there is an error, the dependency is not set</returns>
        public CyErr AddDependency(string dependency)
        {
            CyPrjMgmtDependencySet depSet = CyPrjMgr.GetDependencySet(dependency);

            // Duplicates are matched ignoring case, so "Foo" is refused once "foo" is present, and
            // the first spelling is kept.
            if (CyBasic.ListContainsStringCaseInsensitive(this[depSet], dependency))
            {
                return new CyErr(String.Format("Cannot add {0} as a dependency, it has already been added", dependency));
            }

            this[depSet].Add(dependency);

            return CyErr.Ok;
        }

        /// <summary>
        ///     Removes the given dependency from the list. This function does not require the dependency set
        ///     in which this dependency resides to be specified
        /// </summary>
        /// <param name="dependency">The dependency to remove</param>
        /// <returns>An err object indicating success. If pass, the dependency is removed</returns>
        public CyErr RemoveDependency(string dependency)
        {
            CyPrjMgmtDependencySet depSet = CyPrjMgr.GetDependencySet(dependency);

            // Removal also ignores case, and it only looks in the set the name maps to, so a name
            // cannot be found in the other set.
            bool success = CyBasic.ListRemoveCaseInsensitive(this[depSet], dependency);
            if (success)
            {
                return CyErr.Ok;
            }
            return new CyErr(String.Format("Cannot remove {0} as a dependency, it is not currently a dependency",
                                           dependency));
        }

        /// <summary>
        ///     Determines if the dependencies contains the specified dependency
        /// </summary>
        /// <param name="dependency">The dependency to check for</param>
        /// <returns>True if contained, false otherwise</returns>
        public bool ContainsDependency(string dependency)
        {
            CyPrjMgmtDependencySet depSet = CyPrjMgr.GetDependencySet(dependency);

            return CyBasic.ListContainsStringCaseInsensitive(this[depSet], dependency);
        }

        /// <summary>
        ///     Updates the list to indicate that the 'rename' operation was done on the list. This is required
        ///     as there may be dependencies on this or other components still in the list (if there are any components
        ///     added after it, they may not be added to the list until after this function gets called.
        /// </summary>
        /// <param name="oldDependencyName">The old name of the dependency we are renaming</param>
        /// <param name="newDependencyName">The new name of the dependency we are renaming</param>
        /// <returns>An err object indicating success. If pass, all dependencies also get renamed</returns>
        public CyErr RenameDependency(string oldDependencyName, string newDependencyName)
        {
            // Only the set the old name maps to is searched below, and the new name is neither
            // type-checked nor tested against existing entries, so a rename can leave two equal
            // entries in one set.
            if (CyBasic.StringEqual(oldDependencyName, newDependencyName))
            {
                return CyErr.Ok; // No change, dependencies don't need updating
            }

            foreach (CyPrjMgmtDependencySet dependencySet in Enum.GetValues(typeof (CyPrjMgmtDependencySet)))
            {
                // Every matching entry is replaced, and the position is kept, which matters
                // because component dependency order is significant in ContentsEqual.
                for (int i = 0; i < this[dependencySet].Count; i++)
                {
                    if (CyBasic.StringEqual(oldDependencyName, this[dependencySet][i]))
                    {
                        this[dependencySet][i] = newDependencyName;
                    }
                }
            }

            return CyErr.Ok;
        }

        /// <summary>
        ///     Checks to see if the contents of two dependency lists are equal
        /// </summary>
        /// <param name="x">The first list to compare</param>
        /// <param name="y">The second list to compare</param>
        /// <param name="type">The dependency type, which decides whether order matters</param>
        /// <returns>True if they are the same, false otherwise</returns>
        public static bool ContentsEqual(CyDependencyList x, CyDependencyList y, CyPrjMgmtDependencyType type)
        {
            // Two nulls count as equal here; one null and one list do not.
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            foreach (CyPrjMgmtDependencySet dependencySet in Enum.GetValues(typeof (CyPrjMgmtDependencySet)))
            {
                if (x[dependencySet].Count != y[dependencySet].Count)
                {
                    return false;
                }

                for (int i = 0; i < x[dependencySet].Count; i++)
                {
                    // For component dependencies, order is important
                    if (type == CyPrjMgmtDependencyType.Component)
                    {
                        // Component lists must match position by position, so [a, b] and [b, a]
                        // differ.
                        if (!CyBasic.StringEqual(x[dependencySet][i], y[dependencySet][i]))
                        {
                            return false;
                        }
                    }
                        // For other dependencies, order isn't important
                    else
                    {
                        // Here each entry of x only has to appear somewhere in y with equal
                        // counts, so [a, a, b] and [a, b, b] compare equal.
                        if (!CyBasic.ListContainsStringCaseInsensitive(y[dependencySet], x[dependencySet][i]))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        public void CopyFrom(CyDependencyList other)
        {
            foreach (CyPrjMgmtDependencySet dependencySet in Enum.GetValues(typeof (CyPrjMgmtDependencySet)))
            {
                // Fresh lists are made so later edits to either object do not show through the
                // other; the strings themselves are shared. A null other throws
                // NullReferenceException.
                this[dependencySet] = new List<string>(other[dependencySet]);
            }
        }

        public CyDependencyList Clone()
        {
            CyDependencyList newList = new CyDependencyList();
            foreach (CyPrjMgmtDependencySet dependencySet in Enum.GetValues(typeof (CyPrjMgmtDependencySet)))
            {
                // Both set lists are replaced with copies, so the clone is independent of this
                // instance.
                newList[dependencySet] = new List<string>(this[dependencySet]);
            }
            return newList;
        }

        private static CyErr AssertCorrectType(CyPrjMgmtDependencySet dependencySet,
                                               IEnumerable<string> dependencies)
        {
            foreach (string component in dependencies)
            {
                CyPrjMgmtDependencySet file1Dependency = CyPrjMgr.GetDependencySet(component);
                if (dependencySet != file1Dependency)
                {
                    return new CyErr(String.Format(
                        "Trying to set {0} dependencies, but {1} is a {2} dependency",
                        dependencySet, component, file1Dependency));
                }
            }

            return CyErr.Ok;
        }

        private CyErr AssertNonDuplicates(IEnumerable<string> dependencies)
        {
            // Comparison ignores case to match AddDependency, so "A" and "a" in one input count as
            // a duplicate.
            var dependencySet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (string dependency in dependencies)
            {
                if (dependencySet.Contains(dependency))
                {
                    return new CyErr(String.Format("Cannot set dependencies, there are duplicate entries of {0}",
                                                   dependency));
                }

                dependencySet.Add(dependency);
            }

            return CyErr.Ok;
        }

        #endregion

        #region Instance Variables

        private List<string>[] m_dependencyTable; // Contains the dependecies in all dependency sets

        #endregion
    } // class CyDependencyList
} // namespace NorleNo.Common.ProjMgmt.Model
