using NorleNo.Common.Base;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Type mapper for serialization
    /// </summary>
    public class CyTypeMapper
    {
        /// <summary>
        /// Serialization lookup from a type GUID to its type; filled by MapTypes and pvt_RemapType,
        /// read by MapType.
        /// </summary>
        private Dictionary<Guid, Type> m_mapper;
        /// <summary>
        /// Reverse cache from type to GUID; GetGuid fills it on a miss, so it also holds types
        /// never marked for mapping.
        /// </summary>
        private Dictionary<Type, Guid> m_typeToGuid;
        /// <summary>
        /// String form of each cached GUID, kept alongside m_typeToGuid so repeated lookups skip
        /// Guid.ToString.
        /// </summary>
        private Dictionary<Type, string> m_typeToGuidStr;
        /// <summary>
        /// Full names of assemblies already visited, including skipped ones, so each is walked at
        /// most once per process.
        /// </summary>
        private HashSet<String> m_mappedAssemblies;
        /// <summary>
        /// Guards all mapping dictionaries; RegisterRenamedType and TryGetRenamedType do not take
        /// it.
        /// </summary>
        private readonly Object m_lock;
        /// <summary>
        /// Set once a full walk finishes; later calls skip the walk unless the args request Force.
        /// </summary>
        private bool m_haveMapped;
        private Dictionary<Type, ICyEnumArchiver> m_enumHandlers;
        /// <summary>
        /// Old-to-new substring pairs applied in turn by TryGetRenamedType.
        /// </summary>
        private Dictionary<String, String> m_renamedTypes;


        // This set of non-interesting assemblies is a performance optimization.
        private readonly ISet<String> NonInterestingAssemblies = new HashSet<String>()
        { "System", "Microsoft", "ActiproSoftware", "mscorlib", "ICSharpCode", "MySql", "AxInterop", "Interop", "MigraDoc", "PdfSharp" };
        /// <summary>
        /// Assemblies keyed by full name, seeded from the AppDomain and added to on each
        /// Assembly.Load, so a name is loaded only once.
        /// </summary>
        private CyDictionary<String, Assembly> m_nameToAssembly = new CyDictionary<String, Assembly>();

        /// <summary>
        /// .ctor
        /// </summary>
        private CyTypeMapper()
        {
            m_mapper = new Dictionary<Guid, Type>();
            m_typeToGuid = new Dictionary<Type, Guid>();
            m_typeToGuidStr = new Dictionary<Type, string>();
            m_mappedAssemblies = new HashSet<String>();
            m_lock = new Object();
            m_haveMapped = false;
            m_enumHandlers = new Dictionary<System.Type, ICyEnumArchiver>();
            m_renamedTypes = new Dictionary<string, string>();
        }

        private static readonly Object _instLock = new Object();
        private static CyTypeMapper _thisWrapper = null;

        /// <summary>Get the one and only (singleton) instance</summary>
        /// <returns>CyTypeMapper</returns>
        public static CyTypeMapper GetInstance()
        {
            // Lazy singleton creation; the lock keeps two threads from each building a separate
            // mapper.
            lock (_instLock)
            {
                if (_thisWrapper == null)
                {
                    _thisWrapper = new CyTypeMapper();
                }
                return _thisWrapper;
            }
        }

        #region Type mapping functions

        /// <summary>
        /// Get the type associated with a GUID
        /// </summary>
        /// <param name="typeGuid">The GUID of the type to get</param>
        /// <returns>The type</returns>
        public Type MapType(Guid typeGuid)
        {
            Type type;

            // PvtDoInit takes the same m_lock again on this thread; Monitor locks are re-entrant,
            // so this does not deadlock.
            lock (m_lock)
            {
                // Lazy-init the type-mapper so we don't need to decorate
                // every place as we try to pass this class outside the
                // main app
                GetInstance().PvtDoInit(CyTypeMapperThreadArgs.Empty);

                // Unknown GUIDs throw rather than return null, so callers need no null check.
                if (m_mapper.TryGetValue(typeGuid, out type) == false)
                {
                    throw new CyTypeMapperException("No type found with requested GUID: '" + typeGuid + "'");
                }
            }

            return type;
        }

        /// <summary>
        /// Gets the guid for a registered type
        /// </summary>
        /// <param name="type">The type to get the guid for</param>
        /// <param name="guid">On output, the guid of the type</param>
        public void GetGuid(Type type, out Guid guid)
        {
            lock (m_lock)
            {
                // If the guid is not in the cache, then cache it
                if (m_typeToGuid.TryGetValue(type, out guid) == false)
                {
                    // Type.GUID gives the GuidAttribute value when present; for other types the
                    // runtime makes up a value, which is cached here unchanged.
                    guid = type.GUID;
                    m_typeToGuid[type] = guid;
                    m_typeToGuidStr[type] = guid.ToString();    // Cache the string. This is for CPU optimization.
                }
            }
        }

        /// <summary>
        /// Gets the guid for a registered type as a string
        /// </summary>
        /// <param name="type">The type to get the guid for</param>
        /// <param name="guid">On output, the guid of the type</param>
        public void GetGuid(Type type, out string guid)
        {
            // Mirror of the Guid overload; both caches are filled together so either overload hits
            // on later calls.
            lock (m_lock)
            {
                // If the string is not in the cache, then cache it
                if (m_typeToGuidStr.TryGetValue(type, out guid) == false)
                {
                    Guid refGuid = type.GUID;
                    m_typeToGuid[type] = refGuid;
                    guid = refGuid.ToString();
                    m_typeToGuidStr[type] = guid;
                }
            }
        }
        #endregion

        #region Enum handling functions

        /// <summary>
        /// Get the handler for a specific type of enum
        /// </summary>
        /// <param name="enumType">The type of enum the handler should be attached to</param>
        /// <returns>The handler</returns>
        public ICyEnumArchiver GetEnumHandler(Type enumType)
        {
            lock (m_lock)
            {
                // Lazy-init the type-mapper so we don't need to decorate
                // every place as we try to pass this class outside the
                // main app
                GetInstance().PvtDoInit(CyTypeMapperThreadArgs.Empty);

                ICyEnumArchiver archiver;
                // Returns null, not an exception, for an enum with no registered archiver.
                if (m_enumHandlers.TryGetValue(enumType, out archiver))
                {
                    return archiver;
                }

                return null;
            }
        }

        #endregion

        #region Type remapping function

        /// <summary>
        /// Registers a type as being renamed
        /// </summary>
        /// <param name="oldName">The old GUID</param>
        /// <param name="newName">The new GUID</param>
        public void RegisterRenamedType(string oldName, string newName)
        {
            // A later call with the same oldName replaces the earlier mapping.
            m_renamedTypes[oldName] = newName;
        }

        /// <summary>
        /// Some types are no longer in use, and need to be remaped to other types, trys to find type that is being renamed.
        /// If no renaming is found, returns false.
        /// </summary>
        /// <param name="oldName">The old GUID as a string</param>
        /// <param name="newName">On output, the new GUID as a string</param>
        /// <returns>True if found, false otherwise</returns>
        public bool TryGetRenamedType(string oldName, out string newName)
        {
            newName = oldName;
            // Replacements chain in dictionary enumeration order, so the output of one entry can
            // be rewritten by a later one. Example: with "A"->"B" then "B"->"C", "xA" becomes
            // "xC".
            foreach (KeyValuePair<string, string> entry in m_renamedTypes)
            {
                newName = newName.Replace(entry.Key, entry.Value);
            }
            // Any change counts as a hit, including one where a pair rewrites a string back to its
            // old value in part.
            return newName != oldName;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Maps the types of an assembly and of the assemblies it references
        /// </summary>
        /// <param name="start">The assembly to start mapping from</param>
        public static void pvt_MapTypesFromAssembly(Assembly start)
        {
            // Walks from the given assembly under the m_lock without setting m_haveMapped.
            CyTypeMapper instance = GetInstance();
            lock (instance.m_lock)
            {
                instance.FindInterestingAssemblies(start.GetName());
            }
        }

        /// <summary>
        /// This method exists so that optionally we can force the type mapper to load these types into memory.
        /// </summary>
        /// <param name="relevantAsms">The relevant assemblies that should be loaded</param>
        public static void ForceTypeLoadFromAssemblies(IEnumerable<Assembly> relevantAsms)
        {
            CyTypeMapper instance = GetInstance();
            var pargs = new CyTypeMapperThreadArgs()
                            {
                                Force = true,
                                RelevantAssemblies = new List<Assembly>(relevantAsms)
                            };
            // Mapping runs in the background, so this returns before the types are loaded;
            // exceptions end up on that thread, not the caller.
            Thread tr = CyBasic.CreateThreadWithInvariantCulture(instance.PvtDoInit);
            tr.Start(pargs);
        }

        /// <summary>
        /// The thread that does the mapping operations
        /// </summary>
        /// <param name="initObj">Optional paramters</param>
        private void PvtDoInit(object initObj)
        {
            Assembly entryAssembly;

            try
            {
                // Throws InvalidCastException, logged and rethrown below, if anything other than
                // CyTypeMapperThreadArgs is passed in.
                var initArgs = (CyTypeMapperThreadArgs)initObj;

                lock (m_lock)
                {
                    //already done?
                    if (m_haveMapped && !initArgs.Force)
                    {
                        return;
                    }

                    // Get a dictionary of all the assemblies currently loaded
                    // We then use this later, since this method is called within
                    // the AssemblyResolve event handler, and we don't want to call
                    // GetAssemblies() since that could deadlock the CLR.
                    // This way, we know we don't need to call GetAssemblies() here
                    // because we know if we're being called within the handler that
                    // the specified assembly is not yet loaded, and if we aren't in
                    // the handler, we'll be using the old method of assembly loading,
                    // and the above load will return immediately.
                    //
                    // Note that we don't care that we are getting all the assemblies
                    // the first time around. We only care about them the second, and
                    // subsequent times strong-name loading comes around.
                    foreach (var loadedAssembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        m_nameToAssembly[loadedAssembly.FullName] = loadedAssembly;
                    }

                    // There appears to be no way to determine a list of the
                    // assemblies that a particular target assembly *actually* uses.
                    entryAssembly = Assembly.GetEntryAssembly();
                    // GetEntryAssembly returns null when the process has no managed entry point,
                    // and GetName then throws, which the catch below logs and rethrows.
                    FindInterestingAssemblies(entryAssembly.GetName());

                    // This will bring the remaining relevant types into memory
                    foreach (Assembly relevantAssembly in initArgs.RelevantAssemblies)
                    {
                        // Assemblies already walked from the entry point return at once through
                        // m_mappedAssemblies.
                        FindInterestingAssemblies(relevantAssembly.GetName());
                    }

                    // Don't remove this from the lock.
                    m_haveMapped = true;
                }
            }
            // This catch will first log, then re-throw.
            // This is done since the log can alter exception behavior by changing EPs/IPs and stack traces.
            // Having this also ensures that we can remotely debug any exception that happens here.
            catch (Exception ex)
            {
                // Logging goes through the app message manager when one exists, falling back to
                // Trace.Fail before that infrastructure is up.
                var currentApp = CyApp.GetCurrentApp();
                if ((currentApp != null) && (currentApp.MessageManager != null))
                {
                    bse.InternalError(currentApp.MessageManager, currentApp.ExecutableName, ex.ToString());
                }
                else
                {
                    Trace.Fail(ex.ToString());
                }
                // Bare throw keeps the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// This is a recursive function that only maps over assemblies that we call interesting, that is, assemblies that are from us. This can
        /// reduce the time to initialize inside of this function significantly.
        /// </summary>
        /// <param name="assemblyName">The assembly to start recursing from</param>
        private void FindInterestingAssemblies(AssemblyName assemblyName)
        {
            // Since this is a recursive method, we need to add the assembly name we
            // are currently working with to the interesting set of assemblies. We want to do this BEFORE we call GetAssembly(assemblyName) because this method has
            // a long running performance penalty. Otherwise, the next time we recurse into this assemblyName we would enter
            // GetAssembly(assemblyName) again, suffering the long time penalty.
            if (m_mappedAssemblies.Contains(assemblyName.FullName))
            {
                return;
            }
            // Only the first dotted segment is tested, so "System.Xml" is matched by "System"
            // while "SystemX" is not.
            var splitName = assemblyName.Name.Split(new char[] { '.' }, 2 /*Second paramter says if we should only split on the first encountered period*/);
            if (NonInterestingAssemblies.Contains(splitName[0]))
            {
                // Skipped assemblies are recorded too, so later references return at the first
                // check.
                m_mappedAssemblies.Add(assemblyName.FullName);
                return;
            }
            // GetAssembly throws an exception if loading fails
            Assembly currentAssembly = GetAssembly(assemblyName);
            // Check if the assembly has been mapped
            if (currentAssembly == null || m_mappedAssemblies.Contains(currentAssembly.FullName))
            {
                return;
            }
            else
            {
                m_mappedAssemblies.Add(currentAssembly.FullName);
            }

            // Map the types contained in the current assembly
            MapTypes(currentAssembly);

            // Perform recursive mapping
            AssemblyName[] referencedAssembliesNames = currentAssembly.GetReferencedAssemblies();
            // Recursion depth follows the reference chain; cycles stop because each assembly is
            // marked before its references are visited.
            foreach (AssemblyName assembly in referencedAssembliesNames)
            {
                FindInterestingAssemblies(assembly);
            }
        }

        /// <summary>
        /// This is a performance improvement function for assembly loading of neighbors
        /// </summary>
        /// <param name="asmName">The assembly to load the neighbors of</param>
        /// <returns>The strongly named assembly with the rev we want</returns>
        private Assembly GetAssembly(AssemblyName asmName)
        {
            try
            {
                string fullName = asmName.FullName;
                Assembly res;
                // Using the cache avoids Assembly.Load, which the note above says must not be
                // reached from the AssemblyResolve handler for assemblies already loaded.
                if (!m_nameToAssembly.TryGetValue(fullName, out res))
                {
                    res = Assembly.Load(asmName);
                    m_nameToAssembly.Add(fullName, res);
                }
                return res;
            }
            catch (Exception ex)
            {
                // Any load failure is wrapped, so callers only see CyTypeMapperException with the
                // assembly name in it.
                throw new CyTypeMapperException(
                    string.Format("Failed to load assembly {0}: {1}", asmName.FullName, ex.Message),
                    ex);
            }
        }

        /// <summary>
        /// Maps a type back to an assembly
        /// </summary>
        /// <param name="t">The type to remap</param>
        internal void pvt_RemapType(Type t)
        {
            // Marking the mapper as done stops a later lazy init from doing a full walk, and this
            // runs under m_lock.
            lock (m_lock)
            {
                m_haveMapped = true;

                Guid guid = t.GUID;
                // Indexer assignment, so an existing GUID entry is overwritten with no duplicate
                // check, unlike MapTypes.
                m_mapper[guid] = t;
            }
        }

        /// <summary>
        /// Maps all the types in the assemblies
        /// </summary>
        /// <param name="curAssembly">The assembly to map</param>
        private void MapTypes(Assembly curAssembly)
        {
            // We only we to map over known good types, any other types will be ignored
            if (!curAssembly.IsDefined(typeof(CyTypeMapperAssemblyAttribute), false))
            {
                return;
            }

            // Ok, this will make things a bit slow
            Type[] normTypeArray = curAssembly.GetTypes();

            foreach (Type curType in normTypeArray)
            {
                // The type must define an attribute that indicates
                // that it should be added into the mapped list
                if (curType.IsDefined(typeof(CyTypeMapperAttribute), false))
                {
                    bool hasEnumAttr = false;
                    bool hasGuidAttr = false;

                    // If the type defines an enum archiver, we need
                    // to create one and store it
                    if (curType.IsDefined(typeof(CyEnumTypeArchiverAttribute), false))
                    {
                        hasEnumAttr = true;
                        CreateEnumHandler(curType);
                    }

                    //Does this type have a GUID? If so, it needs to be
                    //added to the mapping for direct serialization
                    if (curType.IsDefined(typeof(GuidAttribute), false))
                    {
                        hasGuidAttr = true;
                    }

                    // A mapped type needs a GUID or an enum archiver
                    if (!hasEnumAttr && !hasGuidAttr)
                    {
                        // A marked type with neither attribute only fails a trace assert; it stays
                        // unmapped and the walk goes on.
                        Trace.Fail("Class " + curType.FullName + " does not have a GUID or a CyEnumTypeArchiver attribute");
                    }
                    else if (hasGuidAttr)
                    {
                        // Cache the GUID and its string form for the deserializer
                        var guid = curType.GUID;
                        m_typeToGuid[curType] = guid;
                        m_typeToGuidStr[curType] = guid.ToString();

                        try
                        {
                            // Add, not the indexer, so two types with the same GUID raise an error
                            // naming both.
                            m_mapper.Add(guid, curType);
                        }
                        catch (ArgumentException ex)
                        {
                            throw new ArgumentException(
                                string.Format("{0} has the same GUID as {1} ({2})", curType.FullName, m_mapper[curType.GUID].FullName, curType.GUID),
                                ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the enum handler on the type tied to an assembly
        /// </summary>
        /// <param name="curType">The type containing the handler</param>
        private void CreateEnumHandler(System.Type curType)
        {
            // The true argument allows a non-public parameterless constructor.
            object handler = Activator.CreateInstance(curType, true);
            ICyEnumArchiver enumHandler = handler as ICyEnumArchiver;

            // Safety first :)
            if (enumHandler == null)
            {
                string msg = string.Format("Class {0} does not implement the ICyEnumArchiver interface", curType.FullName);
                throw new CyTypeMapperException(msg);
            }

            Type enumType = enumHandler.ForType;

            if ((enumType == null) || (enumType.IsEnum == false))
            {
                string msg = string.Format("Class {0} does not return a proper enum type", curType.FullName);
                throw new CyTypeMapperException(msg);
            }

            // If we have an existing enum of this type....
            ICyEnumArchiver dummy;
            // One handler per enum; a second one for the same enum type throws.
            if (m_enumHandlers.TryGetValue(enumType, out dummy))
            {
                string msg = string.Format("Type {0} already has a handler: {1}. Duplicate handler: {2}",
                    enumType.FullName,
                    dummy.GetType().FullName,
                    curType.FullName);
                throw new CyTypeMapperException(msg);
            }
            m_enumHandlers[enumType] = enumHandler;
        }

        class CyTypeMapperThreadArgs
        {
            public static CyTypeMapperThreadArgs Empty
            {
                get
                {
                    return m_empty;
                }
            }

            public bool Force { get; set; }

            public IEnumerable<Assembly> RelevantAssemblies { get; set; }

            /// <summary>
            /// Shared default used by lazy init: no forced re-walk and no extra assemblies.
            /// </summary>
            private static CyTypeMapperThreadArgs m_empty = new CyTypeMapperThreadArgs()
                                                            {
                                                                Force = false,
                                                                RelevantAssemblies = new Assembly[0]
                                                            };
        }
        #endregion
    }

    /// <summary>
    /// Provides a noop method for compiler side-effects
    /// </summary>
    public static class CyTypeMapperTouch
    {
        public static void Touch()
        {
        }
    }

    /// <summary>
    /// For runtime type mapping / serialization failures. This is done
    /// to prevent referencing the app infrastructure.
    /// </summary>
    [Serializable]
    public class CyTypeMapperException : Exception
    {
        /// <summary>
        /// .ctor
        /// </summary>
        public CyTypeMapperException()
            : base("An error occurred during type mapping.")
        {
        }

        /// <summary>
        /// .ctor
        /// </summary>
        /// <param name="message">The extra error message</param>
        public CyTypeMapperException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// .ctor
        /// </summary>
        /// <param name="message">The extra error message</param>
        /// <param name="innerException">An inner exception</param>
        public CyTypeMapperException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// serialization .ctor
        /// </summary>
        protected CyTypeMapperException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// This attribute indicates that a type is known
    /// to the type mapping guts. If this attribute is
    /// not present, then the class will not be archived
    /// regardless of any other attributes present.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public sealed class CyTypeMapperAttribute : Attribute
    {
        public CyTypeMapperAttribute() { }

        /// <summary>
        /// Maps the type that carries the attribute to mappedType.
        /// </summary>
        public CyTypeMapperAttribute(Type mappedType)
        {
            MappedType = mappedType;
        }

        public Type MappedType { get; private set; }
    }

    /// <summary>
    /// This attribute indicates that an assembly is known
    /// to the assembly mapping system so we can directly
    /// check known good assemblies.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    public sealed class CyTypeMapperAssemblyAttribute : Attribute
    {
        public CyTypeMapperAssemblyAttribute() { }
    }

    /// <summary>
    /// This attribute indicates that a specific class
    /// is used as an enum type archiver.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class CyEnumTypeArchiverAttribute : Attribute
    {
        public CyEnumTypeArchiverAttribute() { }
    }
}
