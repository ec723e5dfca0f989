/*
 * Finds concrete classes that implement a given interface or derive from a given base class,
 * across a set of registered assemblies. Assemblies are added through a constructor or
 * AddAssembly. Each search walks every type of every registered assembly in the order added and
 * collects the matches into a new list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace NorleNo.Common.Base
{
    public class CyAssemblySearcher
    {
        /// <summary>
        /// Holds each assembly once when added through AddAssembly, and searches visit them in
        /// insertion order.
        /// </summary>
        private IList<Assembly> m_modules;
        public CyAssemblySearcher(Assembly a)
        {
            m_modules = new List<Assembly>();
            m_modules.Add(a);
        }
        public CyAssemblySearcher()
        {
            m_modules = new List<Assembly>();
        }
        public void AddAssembly(Assembly a)
        {
            // Skips an assembly that is already registered, so a search does not report its types
            // twice.
            if (!m_modules.Contains(a))
            {
                m_modules.Add(a);
            }
        }
        public int SearchForClassByInterface(Type iface, out IList<Type> typelist)
        {
            // Matches by interface type identity; a generic type definition matches any of its
            // constructed interfaces.
            // Stays null when nothing matches; callers must check the out list for null rather
            // than expect an empty list, and use the returned count.
            typelist = null;
            foreach (Assembly a in m_modules)
            {

                // Nothing here catches a type-load failure from GetTypes, so it propagates out of
                // the search.
                foreach (Type type in a.GetTypes())
                {
                    // These checks exclude interfaces, value types and abstract classes from the
                    // results.
                    if (type.IsClass && !type.IsAbstract &&
                        Array.Exists(type.GetInterfaces(), i => i == iface ||
                            (i.IsGenericType && i.GetGenericTypeDefinition() == iface)))
                    {
                        if (typelist == null)
                        {
                            typelist = new List<Type>();
                        }
                        typelist.Add(type);
                    }
                }
            }
            if (typelist != null)
            {
                return typelist.Count;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// The out list stays null when nothing matches, and the method then returns 0.
        /// </summary>
        public int SearchForClassByBase(Type baseclass, out IList<Type> typelist)
        {
            typelist = null;
            foreach (Assembly a in m_modules)
            {
                foreach (Type type in a.GetTypes())
                {
                    // IsSubclassOf never matches baseclass itself. A constructed generic base
                    // matches only classes that derive from that exact construction.
                    if (type.IsClass && !type.IsAbstract &&
                        type.IsSubclassOf(baseclass))
                    {
                        if (typelist == null)
                        {
                            typelist = new List<Type>();
                        }
                        typelist.Add(type);
                    }
                }
            }
            if (typelist != null)
            {
                return typelist.Count;
            }
            else
            {
                return 0;
            }
        }
    }
}
