using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Class representing the an entire map of project to dependencies
    /// </summary>
    public class CyProjectDependencyMap
    {
        private const string NoProjectInList = "Dependency list does not contain an entry for {0}.";

        /// <summary>
        /// Keys compare with OrdinalIgnoreCase, so "ProjA" and "proja" name one entry everywhere in
        /// this map. AddProject, AddDependency and SetDependencies refuse links that would close a
        /// cycle. The recursive walks below only end while the lists form no cycle.
        /// </summary>
        private readonly Dictionary<string, CyDependencyList> m_projectToDependencyListMap;

        private readonly CyPrjMgmtDependencyType m_dependencyType;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dependencyType">Dependency type to use</param>
        public CyProjectDependencyMap(CyPrjMgmtDependencyType dependencyType)
        {
            m_projectToDependencyListMap = new Dictionary<string, CyDependencyList>(CyStringComparer.OrdinalIgnoreCase);
            m_dependencyType = dependencyType;
        }

        /// <summary>
        /// Gets the list of all projects in this map
        /// </summary>
        public IEnumerable<string> AllProjects
        {
            get
            {
                return m_projectToDependencyListMap.Keys;
            }
        }

        /// <summary>
        /// Returns whether or not this map has an entry for the given project
        /// </summary>
        /// <param name="project">Project to test</param>
        /// <returns>True if there is...False otherwise</returns>
        public bool ContainsProject(string project)
        {
            return m_projectToDependencyListMap.ContainsKey(project);
        }

        /// <summary>
        /// Gets the number of projects in this map
        /// </summary>
        public int Count
        {
            get
            {
                return m_projectToDependencyListMap.Count;
            }
        }

        /// <summary>
        /// Gets the Dependency Type of this map
        /// </summary>
        public CyPrjMgmtDependencyType DependencyType
        {
            get
            {
                return m_dependencyType;
            }
        }

        /// <summary>
        /// Get the CyDependencyList for the given project
        /// </summary>
        /// <param name="project">Project to get dependencies for</param>
        /// <param name="dependencySets">Dependency sets to get</param>
        /// <param name="dependencies">Dependency set on function return</param>
        /// <returns>CyErr qualifying the call</returns>
        public CyErr GetDependencies(string project,
                                     CyPrjMgmtDependencySetFlags dependencySets,
                                     out IEnumerable<string> dependencies)
        {
            CyDependencyList outDependencyList;
            CyErr err = CheckProjectHasDeps(project, out outDependencyList);
            if (!err.IsOk)
            {
                dependencies = null;
                return err;
            }

            dependencies = outDependencyList.GetDependencies(dependencySets);
            return CyErr.Ok;
        }

        /// <summary>
        /// Gets a set of dependencies
        /// </summary>
        /// <param name="project">project to get the set for</param>
        /// <param name="dependencySets">The dependency sets for which to get the dependency sets</param>
        /// <returns>A CyRsltOrErr containing the ISet of strings or a CyErr on failure</returns>
        public CyRsltOrErr<ISet<string>> GetDependencySet(string project, CyPrjMgmtDependencySetFlags dependencySets)
        {
            IEnumerable<string> outDependencies;
            CyErr err = GetDependencies(project, dependencySets, out outDependencies);

            if (!err.IsOk)
            {
                return new CyRsltOrErr<ISet<string>>(err);
            }

            // The set uses the same case-insensitive comparer as the map, so names that differ
            // only in case collapse: {"Lib", "LIB"} gives one entry.
            return new CyRsltOrErr<ISet<string>>(new HashSet<string>(outDependencies, CyStringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Sets the dependencies for the given project and dependency set
        /// </summary>
        /// <param name="project">Project to set</param>
        /// <param name="dependencySet">Dependency set within the project to set</param>
        /// <param name="dependencies">Dependencies to set</param>
        /// <returns>The status of the set</returns>
        public CyErr SetDependencies(string project, CyPrjMgmtDependencySet dependencySet, IEnumerable<string> dependencies)
        {
            CyDependencyList dependencyList;
            CyErr err = CheckProjectHasDeps(project, out dependencyList);
            if (!err.IsOk)
            {
                return err;
            }

            // Every dependency is checked before the list is touched, and the first failure
            // returns with the project's list as it was. The sequence is walked again for each
            // check and by the final set, so it must give the same items each time it is
            // enumerated.
            foreach (string dependency in dependencies)
            {
                if (CyBasic.StringEqual(project, dependency))
                {
                    return new CyErr(String.Format("Dependency for {0} is illegal:  Cannot add dependency on self", project));
                }

                // The whole new sequence is passed along so the walk skips projects that are
                // themselves in it. Those get their own pass of this loop.
                err = CheckDependency(project, dependency, dependencies);
                if (!err.IsOk)
                {
                    return err;
                }
            }
            return dependencyList.SetDependencies(dependencySet, dependencies);
        }

        /// <summary>
        /// Adds the given dependency to a project
        /// </summary>
        /// <param name="project">Project to add the dependency to</param>
        /// <param name="dependency">Dependency to add</param>
        /// <returns>CyErr reporting the state of the add</returns>
        public CyErr AddDependency(string project, string dependency)
        {
            CyDependencyList dependencyList;
            CyErr err = CheckProjectHasDeps(project, out dependencyList);
            if (!err.IsOk)
            {
                return err;
            }

            // The self, duplicate and circular checks all run before the list changes.
            err = VerifyCanAddDependency(project, dependency);
            if (!err.IsOk)
            {
                return err;
            }
            
            return dependencyList.AddDependency(dependency);
        }

        /// <summary>
        /// Removes the given dependency from a project
        /// </summary>
        /// <param name="project">Project to remove the dependency from</param>
        /// <param name="dependency">Dependency to remove</param>
        /// <returns>CyErr reporting the state of the remove</returns>
        public CyErr RemoveDependency(string project, string dependency)
        {
            CyDependencyList dependencyList;
            CyErr err = CheckProjectHasDeps(project, out dependencyList);
            if (!err.IsOk)
            {
                return err;
            }

            return m_projectToDependencyListMap[project].RemoveDependency(dependency);
        }

        /// <summary>
        /// Adds the given new project to this map
        /// </summary>
        /// <param name="newProject">New project to add</param>
        /// <param name="initialDependencies">Initial dependencies for this project</param>
        /// <returns>CyErr qualifying this call</returns>
        public CyErr AddProject(string newProject, IEnumerable<string> initialDependencies)
        {
            // Dependencies go into a fresh list first, so a failed add on one of them returns
            // before the map is touched.
            var createdDependencyList = new CyDependencyList();
            foreach (string dependency in initialDependencies)
            {
                var err = createdDependencyList.AddDependency(dependency);
                if (!err.IsOk)
                {
                    return err;
                }
            }

            return AddProject(newProject, createdDependencyList);
        }

        /// <summary>
        /// Adds the given new project to this map
        /// </summary>
        /// <param name="newProject">New project to add</param>
        /// <param name="initialDependencies">Initial dependencies for this project</param>
        /// <returns>CyErr qualifying this call</returns>
        public CyErr AddProject(string newProject, CyDependencyList initialDependencies)
        {
            // The duplicate check is case-insensitive through the map comparer. The short name is
            // fetched only to build the message.
            if (m_projectToDependencyListMap.ContainsKey(newProject))
            {
                var nameErr = CyErr.Ok;
                string projName = CyPrjMgmtPrjFactory.GetProjectShortName(newProject, out nameErr);
                string errMsg = String.Format(CyPrjMgmtResource.AlreadyContainsProject, CyPrjMgmtResource.WorkspaceName, projName);
                return new CyErr(errMsg);
            }

            // All sets are checked, not just one. The map is changed only after every dependency
            // passes.
            foreach (string dependency in initialDependencies.GetDependencies(CyPrjMgmtDependencySetFlags.All))
            {
                if (CyBasic.StringEqual(newProject, dependency))
                {
                    return new CyErr(String.Format("Cannot add dependency for {0} on self", newProject));
                }

                // Walks what the dependency already depends on in this map. Other projects may
                // already list newProject before it is added. For example, with B -> A present,
                // adding A with dependency B reaches A and fails.
                CyErr err = CheckForCircularDependencies(newProject, dependency);
                if (!err.IsOk)
                {
                    return err;
                }
            }

            m_projectToDependencyListMap.Add(newProject, initialDependencies);
            return CyErr.Ok;
        }

        /// <summary>
        /// Adds the given new project to this map and uses the project manager to supply
        /// default dependencies for the given dependency type
        /// </summary>
        /// <param name="newProject">New project to add</param>
        /// <returns>CyErr qualifying this call</returns>
        public CyErr AddProjectWithDefaults(string newProject)
        {
            // Defaults for this map's dependency type pass the same self and circular checks as
            // explicit ones.
            return AddProject(newProject, CyPrjMgr.GetDefaultDependencyList(newProject, m_dependencyType));
        }
        
        /// <summary>
        /// Removes the given old project from this map
        /// </summary>
        /// <param name="oldProject">Project to remove</param>
        /// <returns>CyErr qualifying this call</returns>
        public CyErr RemoveProject(string oldProject)
        {
            CyDependencyList removedDependencyList;
            CyErr err = CheckProjectHasDeps(oldProject, out removedDependencyList);
            if (!err.IsOk)
            {
                return err;
            }

            if (!m_projectToDependencyListMap.Remove(oldProject))
            {
                return new CyErr(NoProjectInList, oldProject);
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Cloens this CyProjecdtDependencyMap
        /// </summary>
        /// <returns>A copy of this CyProjectDependencyMap</returns>
        public CyProjectDependencyMap Clone()
        {
            // Each list goes through its own Clone rather than being shared between the two maps.
            var cloneMap = new CyProjectDependencyMap(m_dependencyType);
            foreach (var pair in m_projectToDependencyListMap)
            {
                cloneMap.m_projectToDependencyListMap.Add(pair.Key, pair.Value.Clone());
            }
            
            return cloneMap;
        }

        /// <summary>
        /// Sets the contents to be equal to the other project dependency map
        /// </summary>
        /// <param name="other">The other dependency map to copy from</param>
        /// <returns>CyErr qualifying the call</returns>
        public CyErr CopyFrom(CyProjectDependencyMap other)
        {
            // On a type mismatch the current contents are left as they are.
            if (m_dependencyType != other.m_dependencyType)
            {
                return new CyErr("Unable to copy dependencies, type does not match");
            }
            m_projectToDependencyListMap.Clear();
            foreach (var pair in other.m_projectToDependencyListMap)
            {
                m_projectToDependencyListMap.Add(pair.Key, pair.Value.Clone());
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Copies over all the dependencies for the projects in this map from the other dependency map
        /// </summary>
        /// <param name="other">Other map to copy from</param>
        /// <returns>CyErr qualifying this call</returns>
        public CyErr CopyDependenciesForMyProjects(CyProjectDependencyMap other)
        {
            if (other.m_dependencyType != this.m_dependencyType)
            {
                return new CyErr("Dependency types don't match");
            }
            // Only projects already in this map are updated, in place. Projects that appear only
            // in other are ignored, and projects missing from other get the default list for this
            // type.
            foreach(var pair in m_projectToDependencyListMap)
            {
                CyDependencyList otherList;
                if (!other.m_projectToDependencyListMap.TryGetValue(pair.Key, out otherList))
                {
                    otherList = CyPrjMgr.GetDefaultDependencyList(pair.Key, m_dependencyType);
                }
                pair.Value.CopyFrom(otherList);
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Renames the given oldProject to the given new project
        /// </summary>
        /// <param name="oldProject">Old project name</param>
        /// <param name="newProject">New project name</param>
        /// <returns>CyErr qualifying this call</returns>
        public CyErr RenameProject(string oldProject, string newProject)
        {
            CyErr err = CyErr.Ok;
            // The same name returns Ok without checking that the project exists.
            if (CyBasic.StringEqual(oldProject, newProject))
            {
                //No need to do anything
                return err;
            }
            // Changes go into a clone and are copied back only after every list has renamed its
            // references, so a failure partway leaves this map unchanged.
            CyProjectDependencyMap clone = Clone();
            CyDependencyList deps;
            err = clone.CheckProjectHasDeps(oldProject, out deps);
            if (!err.IsOk)
            {
                return err;
            }
            // A newProject that is already in the map is refused, so its list is not overwritten.
            if (clone.m_projectToDependencyListMap.ContainsKey(newProject))
            {
                return new CyErr(CyPrjMgmtResource.AlreadyContainsProject, CyPrjMgmtResource.WorkspaceName, newProject);
            }

            // The moved list takes the new key.
            clone.m_projectToDependencyListMap[newProject] = deps;
            clone.m_projectToDependencyListMap.Remove(oldProject);
            // Every remaining list, the moved one included, has its references to oldProject
            // renamed.
            foreach (CyDependencyList list in clone.m_projectToDependencyListMap.Values)
            {
                err = list.RenameDependency(oldProject, newProject);
                if (!err.IsOk)
                {
                    return err;
                }
            }

            // The clone has this map's type, so the type check in CopyFrom passes.
            err = CopyFrom(clone);
            return err;
        }

        /// <summary>
        /// Tests if the given project is dependent on the given dependency
        /// </summary>
        /// <param name="project">Project to check</param>
        /// <param name="dependency">Dependency in question</param>
        /// <returns>True if it is...False if not or this project does not appear in this list</returns>
        public bool IsDependentOn(string project, string dependency)
        {
            // An unknown project gives false, not an error.
            CyDependencyList deps;
            CyErr err = CheckProjectHasDeps(project, out deps);
            if (!err.IsOk)
            {
                return false;
            }
            foreach (string projectDep in deps.GetDependencies(CyPrjMgmtDependencySetFlags.All))
            {
                if (CyBasic.StringEqual(dependency, projectDep))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns if this dependency map has dependencies with the same contents as the given dependency list
        /// </summary>
        /// <param name="other">Other to check against</param>
        /// <returns>True if they have the same contents...False if not</returns>
        /// <remarks>
        /// This method does not check the dependency type on the object if it is null,
        /// but does in all other cases (including if the other object has a different
        /// dependency type)
        /// </remarks>
        public bool ProjectDependenciesHaveSameContentsAs(CyProjectDependencyMap other)
        {
            if(other == null)
            {
                return false;
            }

            // Only projects in this map are looked up in other, so extra projects in other don't
            // matter. This {A} and other {A, B} with equal A lists give true. ContentsEqual below
            // also compares counts.
            if (other.DependencyType != m_dependencyType)
            {
                return false;
            }

            foreach(KeyValuePair<string, CyDependencyList> outer in m_projectToDependencyListMap)
            {
                CyDependencyList otherDepList;
                if (!other.m_projectToDependencyListMap.TryGetValue(outer.Key, out otherDepList))
                {
                    return false;
                }

                if (!CyDependencyList.ContentsEqual(outer.Value, otherDepList, m_dependencyType))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Tests if the map has the dependency list, and sets the out parameter if so
        /// </summary>
        /// <param name="project">Project to check</param>
        /// <param name="dependencyList">Dependency list to set to</param>
        /// <returns>CyErr reporting the state of this operation</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters",
                        Justification = "This decreases the amount of calls by users")]
        private CyErr CheckProjectHasDeps(string project, out CyDependencyList dependencyList)
        {
            // On failure TryGetValue leaves the out list null.
            if (!m_projectToDependencyListMap.TryGetValue(project, out dependencyList))
            {
                return new CyErr(NoProjectInList, project);
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Verifies if the dependency can be added.  This method optimistically asumes it can be
        /// and returns errors if it knows it cannot.  However, this method may say that the 
        /// dependency can be added but the addition actually fails (in weird circular dependency
        /// cases)
        /// </summary>
        /// <param name="project">Project to check</param>
        /// <param name="dependency">Dependency to check</param>
        /// <returns>CyErr reporting wether the dependency can be added to the project or not</returns>
        public CyErr VerifyCanAddDependency(string project, string dependency)
        {
            CyDependencyList dependencyList;
            CyErr err = CheckProjectHasDeps(project, out dependencyList);
            if (!err.IsOk)
            {
                return err;
            }

            // First check for circular such as project == dependency
            if (CyBasic.StringEqual(project, dependency))
            {
                return new CyErr(String.Format("Dependency for {0} is illegal:  Cannot add dependency on self", project));
            }

            // Next check for dependencies that we are being asked to re-add
            foreach (string projectDependency in dependencyList.GetDependencies(CyPrjMgmtDependencySetFlags.All))
            {
                if (CyBasic.StringEqual(dependency, projectDependency))
                {
                    return new CyErr(String.Format("Dependency for {0} is illegal: Dependency {1} is already a dependency", project, dependency));
                }
            }

            // Now check for circular dependencies
            // This case is when A->B->C->A
            // or when A->B, A->C, B->C is added
            return CheckForCircularDependencies(project, dependency);
        }

        /// <summary>
        /// Depth-first walk from dependency along the lists in this map. Reaching project means the
        /// new link would close a cycle, and names with no entry in the map end their branch. No
        /// visited set is kept, so a project reached by two paths is walked twice. Example: with B
        /// -&gt; C and C -&gt; A, checking A -&gt; B walks B, C, A and fails.
        /// </summary>
        private CyErr CheckForCircularDependencies(string project, string dependency)
        {
            if (CyBasic.StringEqual(project, dependency))
            {
                return new CyErr(String.Format("Dependency for {0} is illegal:  Circular dependency detected", project));
            }

            CyDependencyList projDependencyList;
            if (!m_projectToDependencyListMap.TryGetValue(dependency, out projDependencyList))
            {
                return CyErr.Ok;
            }

            foreach (string projDependency in projDependencyList.GetDependencies(CyPrjMgmtDependencySetFlags.All))
            {
                CyErr err = CheckForCircularDependencies(project, projDependency);
                if (!err.IsOk)
                {
                    return err;
                }
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Walks from dependency along the current lists, and reaching project means a cycle. Names
        /// found in existingDependencies are not descended into, since the outer loop in
        /// SetDependencies checks each of them. Example: setting A to {B} with B -&gt; C and C
        /// -&gt; A walks B, then C, and finds A.
        /// </summary>
        private CyErr CheckDependency(string project, string dependency, IEnumerable<string> existingDependencies)
        {
            CyDependencyList dependencyOfNewDependency;
            if (!m_projectToDependencyListMap.TryGetValue(dependency, out dependencyOfNewDependency))
            {
                return CyErr.Ok;
            }

            foreach (string projectDependency in dependencyOfNewDependency.GetDependencies(CyPrjMgmtDependencySetFlags.All))
            {
                if (CyBasic.StringEqual(projectDependency, project))
                {
                    return new CyErr(String.Format("Dependency for {0} is illegal:  Circular dependency detected", project));
                }

                bool found = false;
                // found stays true once any entry matches, and the loop doesn't stop early.
                foreach (string existingDependency in existingDependencies)
                {
                    if (CyBasic.StringEqual(projectDependency, existingDependency))
                    {
                        found = true;
                    }
                }
                if (!found)
                {
                    CyErr err = CheckDependency(project, projectDependency, existingDependencies);
                    if (!err.IsOk)
                    {
                        return err;
                    }
                }

            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Test equality based upon contents
        /// </summary>
        /// <param name="x">Map 1</param>
        /// <param name="y">Map 2</param>
        /// <returns>True if equal...False if not</returns>
        public static bool ContentsEqual(CyProjectDependencyMap x, CyProjectDependencyMap y)
        {
            // Two nulls, or the same instance, count as equal.
            if (Object.ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            if (x.DependencyType != y.DependencyType)
            {
                return false;
            }

            // Every map is built with the same case-insensitive comparer, so equal counts plus
            // every key of x found in y means both hold the same projects.
            if (x.Count != y.Count)
            {
                return false;
            }

            foreach (KeyValuePair<string, CyDependencyList> outer in x.m_projectToDependencyListMap)
            {
                CyDependencyList otherList;
                if (!y.m_projectToDependencyListMap.TryGetValue(outer.Key, out otherList))
                {
                    return false;
                }

                if (!CyDependencyList.ContentsEqual(outer.Value, otherList, x.DependencyType))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
