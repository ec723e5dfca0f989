using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

namespace NorleNo.Common.ProjMgmt.Library
{
    /// <summary>
    /// Internal object representing a component in a library
    /// </summary>
    [DebuggerDisplay("Name={Name}")]
    class CyComponent
    {
        // Maps repTypeEnums to a file name (or names in the case of APIs)
        private string m_name;
        /// <summary>
        /// Name is the library storage name and is compared against in InsertAltRepresentation,
        /// while m_componentName is compared against in SetRepresentation; the two may differ.
        /// </summary>
        private string m_componentName;

        private Dictionary<CyComponentRepTypeEnums, string> m_representations;
        private Dictionary<CyComponentRepTypeEnums, List<string>> m_altRepresentations;
        private List<CyPair<string, string>> m_apiFiles;
        private List<CyPair<string, CyBuildType>> m_libraryFiles;
        private CyDictionary<string, string> m_schMacroFiles;
        private CyDictionary<string, string> m_custSrcFiles;
        private CyDictionary<string, string> m_custResxFiles;

        // bit-mask that indicates which file-types have been specified for this component
        private CyComponentRepTypeEnums m_repType;
        // child components
        private CyDictionary<string, CyComponent> m_children = new CyDictionary<string, CyComponent>();

        /// <summary>
        /// Constructor
        /// </summary>
        public CyComponent(string componentName)
        {
            // The collections are created once here and never replaced; the property setters copy
            // into them, so a reference taken from a getter stays valid after a later set.
            m_componentName = componentName;
            m_representations = new Dictionary<CyComponentRepTypeEnums, string>();
            m_altRepresentations = new Dictionary<CyComponentRepTypeEnums, List<string>>();
            m_apiFiles = new List<CyPair<string, string>>();
            m_libraryFiles = new List<CyPair<string, CyBuildType>>();
            m_schMacroFiles = new CyDictionary<string, string>();
            m_custSrcFiles = new CyDictionary<string, string>(CyStringComparer.OrdinalIgnoreCase);
            m_custResxFiles = new CyDictionary<string, string>(CyStringComparer.OrdinalIgnoreCase);
            m_children = new CyDictionary<string, CyComponent>();
        }
        /// <summary>
        /// Copy representations from its parent
        /// </summary>
        internal void SetParentRepresentations(CyComponent parent)
        {
            // Parent entries pass through SetRepresentation, so a child that already holds a type
            // keeps its own main file and the parent's file goes into the alternates unless its
            // name matches.
            foreach (KeyValuePair<CyComponentRepTypeEnums, string> kvp in parent.GetRepresentations())
            {
                // Can't exclude parent at child level
                if (kvp.Key == CyComponentRepTypeEnums.EXCLUDE)
                    continue;
                SetRepresentation(kvp.Key, kvp.Value);
                // Each file-list setter clears the child's list before copying, so a type the
                // parent has replaces any child entries of that type instead of merging with them.
                if (kvp.Key == CyComponentRepTypeEnums.API)
                    ApiFiles = parent.ApiFiles;
                if (kvp.Key == CyComponentRepTypeEnums.LIBRARY)
                    LibraryFiles = parent.LibraryFiles;
                if (kvp.Key == CyComponentRepTypeEnums.SCHEMATIC_MACRO)
                    SchematicMacroFiles = parent.SchematicMacroFiles;
                if (kvp.Key == CyComponentRepTypeEnums.CUSTOMIZER_SRC)
                    CustomizerSourceFiles = parent.CustomizerSourceFiles;
                if (kvp.Key == CyComponentRepTypeEnums.CUSTOMIZER_RESX)
                    CustomizerResxFiles = parent.CustomizerResxFiles;
            }
            // Alternates are copied only for types the child has no alternate list for yet; a
            // child with its own list keeps it and none of the parent's alternates are added.
            foreach (CyComponentRepTypeEnums repType in parent.m_altRepresentations.Keys)
            {
                List<string> reps = parent.m_altRepresentations[repType];
                // We don't want to share lists of alternatives.
                if (!m_altRepresentations.ContainsKey(repType))
                    m_altRepresentations[repType] = new List<string>(reps);
            }
        }
        public string Name
        {
            get { return m_name; }
            internal set { m_name = value; }
        }
        /// <summary>
        /// Get the name of the component represented by this instance.
        /// This name may differ from the one stored in the library (Name)
        /// </summary>
        public string ComponentName
        {
            get { return m_componentName; }
        }
        /// <returns>
        /// The relative paths for the different representations associated
        /// with this component.
        /// </returns>
        internal IEnumerable<KeyValuePair<CyComponentRepTypeEnums, string>> GetRepresentations()
        {
            // Iterating lazily means the dictionary must not be modified while a caller is still
            // enumerating the result.
            foreach (KeyValuePair<CyComponentRepTypeEnums, string> repPair in m_representations)
            {
                yield return repPair;
            }
        }
        /// <summary>
        /// Return a list of all alternatives for a given representation type.
        /// </summary>
        /// <returns>List of files.</returns>
        public IEnumerable<string> GetAlternativeRepresentations(CyComponentRepTypeEnums repType)
        {
            // The stored list itself is returned, so a caller that casts it back to List can
            // change this component's alternates.
            List<string> result;
            if (m_altRepresentations.TryGetValue(repType, out result))
                return result;
            // A shared static empty array stands in for no alternates, so callers never get null.
            return m_emptyStringArray;
        }

        /// <returns>
        /// The relative paths for the api files.
        /// </returns>
        internal List<CyPair<string, string>> ApiFiles
        {
            get { return m_apiFiles; }
            set
            {
                // Taking the value into a local first and copying element by element means passing
                // this component's own list would clear it before the copy and leave it empty.
                List<CyPair<string, string>> newVal = value;
                m_apiFiles.Clear();
                foreach (CyPair<string, string> curr in newVal)
                    m_apiFiles.Add(curr);
                // An empty path marks the type as present in the bit-mask; the actual file names
                // live in the list.
                SetRepresentation(CyComponentRepTypeEnums.API, string.Empty);
            }
        }
        internal List<CyPair<string, CyBuildType>> LibraryFiles
        {
            get { return m_libraryFiles; }
            set
            {
                List<CyPair<string, CyBuildType>> newVal = value;
                m_libraryFiles.Clear();
                foreach (CyPair<string, CyBuildType> curr in newVal)
                    m_libraryFiles.Add(curr);
                SetRepresentation(CyComponentRepTypeEnums.LIBRARY, string.Empty);
            }
        }
        /// <returns>
        /// The relative paths for the schematic macro files.
        /// </returns>
        internal CyDictionary<string, string> SchematicMacroFiles
        {
            get { return m_schMacroFiles; }
            set
            {
                // Clear runs before copying, so setting this to its own dictionary empties it; Add
                // also throws on a duplicate key.
                m_schMacroFiles.Clear();
                foreach(KeyValuePair<string, string> curr in value)
                    m_schMacroFiles.Add(curr.Key, curr.Value);
                SetRepresentation(CyComponentRepTypeEnums.SCHEMATIC_MACRO, string.Empty);
            }
        }
        /// <returns>
        /// The relative paths for the customizer source files.
        /// </returns>
        internal CyDictionary<string, string> CustomizerSourceFiles
        {
            get { return m_custSrcFiles; }
            set
            {
                // This dictionary compares keys ignoring case, so two keys differing only in case
                // make Add throw.
                m_custSrcFiles.Clear();
                foreach (KeyValuePair<string, string> curr in value)
                    m_custSrcFiles.Add(curr.Key, curr.Value);
                SetRepresentation(CyComponentRepTypeEnums.CUSTOMIZER_SRC, string.Empty);
            }
        }

        /// <returns>
        /// The relative paths for the customizer resx files.
        /// </returns>
        internal CyDictionary<string, string> CustomizerResxFiles
        {
            get { return m_custResxFiles; }
            set
            {
                m_custResxFiles.Clear();
                foreach (KeyValuePair<string, string> curr in value)
                    m_custResxFiles.Add(curr.Key, curr.Value);
                SetRepresentation(CyComponentRepTypeEnums.CUSTOMIZER_RESX, string.Empty);
            }
        }
        internal CyDictionary<string, CyComponent> Children
        {
            get { return m_children; }
        }
        /// <summary>
        /// If this component also appears in a lower level then the user must specify whether 
        /// this component should be excluded, or whether the representation should become effectively
        /// an inner/upper component.
        /// 
        ///     * When exclusion is specified no files are stored even
        ///         though there may be multiple representations.
        ///     * When a representation is added, it is immediately available.
        /// </summary>
        public CyComponentRepTypeEnums RepresentationTypes
        {
            get { return m_repType; }
            set { m_repType = value; }
        }
        public bool IsExcluded
        {
            get { return m_representations.ContainsKey(CyComponentRepTypeEnums.EXCLUDE); }
        }
        internal void SetRepresentation(CyComponentRepTypeEnums repType, string relPath)
        {
            // The flag is set before any branch, so the type counts as specified even when the
            // path ends up only in the alternates.
            m_repType |= repType;
            if (!m_representations.ContainsKey(repType))
            {
                // None exist yet, add it as the main one.
                m_representations[repType] = relPath;
                return;
            }

            // There can only be one main rep for single-file representations
            if (CyComponentRepTypeInfo.IsSingleFile(repType))
            {
                // Only the bare file name is compared, e.g. "Timers/PWM.cysym" matches component
                // "pwm" because the comparison ignores case.
                string baseparen = Path.GetFileNameWithoutExtension(relPath);
                // Check to see if this is the main one.
                if (string.Compare(baseparen, m_componentName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Currently we don't check for the main one defined multiple times.
                    // The priority stays with the first one. We don't want to allow invalid
                    // library files that can't be imported into pseduo-master ones.
                    if (m_representations.ContainsKey(repType))
                    {
                        string prevMain = m_representations[repType];
                        if (!CyBasic.StringEqual(Path.GetFileName(prevMain), Path.GetFileName(relPath)))
                        {
                            if (!m_altRepresentations.ContainsKey(repType))
                                m_altRepresentations[repType] = new List<string>();
                            m_altRepresentations[repType].Add(prevMain);
                        }
                    }
                    // When the name matches, the new file becomes the main one and the previous
                    // main moves to the alternates.
                    m_representations[repType] = relPath;
                    return;
                }
                else
                {
                    // Single file representations always go into the alternates list
                    InsertAltRepresentation(repType, relPath);
                    return;
                }
            }
            else
            {
                // We only get here if there is already one representation of
                // this type of growable filetype and we know that this representation
                // is not the component name. (Sheet alternates, Documentation).
                InsertAltRepresentation(repType, relPath);
            }
        }
        private void InsertAltRepresentation(CyComponentRepTypeEnums repType, string relPath)
        {
            // Paths are compared by file name only, so two files of the same name in different
            // folders count as the same file and the later path replaces the earlier.
            string baseparen = Path.GetFileName(relPath);
            string currFile = m_representations[repType];
            
            string currBaseparen = Path.GetFileName(currFile);
            // Force a replacement if the representation file is identical to the new one.
            if(CyBasic.StringEqual(currBaseparen,baseparen))
            {
                m_representations[repType] = relPath;
                return;
            }

            // The list is created on demand here, so GetAlternativeRepresentations must fall back
            // to an empty array for types that never had alternates.
            if (!m_altRepresentations.ContainsKey(repType))
                m_altRepresentations[repType] = new List<string>();

            // Look for sheets that have the same name as the component, but don't include the 
            // extension. Put these into the main namespace.
            if (CyBasic.StringEqual(Name, Path.GetFileNameWithoutExtension(baseparen)) && m_representations.ContainsKey(repType)) 
            {
                // Save off the alternative
                string currFilename = m_representations[repType]; 
                
                // overwrite with the new representation
                m_representations[repType] = relPath;

                // put the alternative into a list
                m_altRepresentations[repType].Add(currFilename);
            }
            else // Just let it sit in the alternative holder
            {
                // Non-matching files are appended in arrival order; the same file name can be
                // added to this list more than once.
                m_altRepresentations[repType].Add(relPath);
            }
        }
        internal string GetRepresentation(CyComponentRepTypeEnums repType)
        {
            string relPath;
            // Excludable types return null once EXCLUDE is present even though their paths are
            // still stored.
            if (!m_representations.TryGetValue(repType, out relPath) ||
                (CyComponentRepTypeInfo.IsExcludable(repType) && IsExcluded))
                return null;
            return relPath;
        }
        internal void ClearCurrLvlExcludedReps()
        {
            // The keys are copied first because removing entries while enumerating the dictionary
            // would throw.
            List<CyComponentRepTypeEnums> keys = new List<CyComponentRepTypeEnums>(m_representations.Keys);
            foreach (CyComponentRepTypeEnums repType in keys)
            {
                if (CyComponentRepTypeInfo.IsExcludable(repType))
                {
                    m_representations.Remove(repType);
                    // XOR clears the bit only because the key was present and its bit is set by
                    // SetRepresentation; a bit set directly through RepresentationTypes without a
                    // dictionary entry is left alone.
                    m_repType ^= repType;
                }
            }
            // Library, customizer source and resx lists are not cleared here, only the schematic
            // macro and API lists.
            m_schMacroFiles.Clear();
            m_apiFiles.Clear();
        }
        /// <summary>
        /// Check if this component has some representation that represents
        /// source code along side one or more other representations.
        /// </summary>
        public bool HasImplementationRep()
        {
            return HasImplementationRep(true);
        }

        public bool HasImplementationRep(bool checkForExclude)
        {
            // With checkForExclude false, an excluded component still reports its implementation
            // types.
            if (!checkForExclude || !IsExcluded)
            {
                // Testing each enum value against the mask includes NONE, whose zero value never
                // passes the "> 0" test.
                foreach (CyComponentRepTypeEnums curr in Enum.GetValues(typeof(CyComponentRepTypeEnums)))
                    if ((m_repType & curr) > 0 && CyComponentRepTypeInfo.IsImplementation(curr))
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Check if this component has at least 1 representation.
        /// </summary>
        /// <returns>true if and only if this component has atleast 1 representation.</returns>
        public bool HasRepresentation()
		{
			// This reads the mask, so a type recorded only as alternates or with an empty path
			// still counts.
			return m_repType != CyComponentRepTypeEnums.NONE;
		}


        private void Write(int level, string s)
        {
            if (s == null)
                return;
            for (int i = 0; i < level; i++)
                Console.Write("\t");
            Console.WriteLine(s);
        }
        internal void DumpComponent(int level)
        {
            for (int i = 0; i < level; i++)
                Console.Write("\t");
            Console.WriteLine("--S--");
           
            // GetRepresentation returns null for missing or excluded types and Write skips null,
            // so only present entries are printed.
            Write(level, GetRepresentation(CyComponentRepTypeEnums.API));
            foreach (CyPair<string, string> curr in ApiFiles)
                Write(level + 1, curr.First + ", " + curr.Second);

            Write(level, GetRepresentation(CyComponentRepTypeEnums.LIBRARY));
            foreach (CyPair<string, CyBuildType> curr in LibraryFiles)
                Write(level + 1, curr.First + ", " + curr.Second.ToString());

            foreach (KeyValuePair<string, string> curr in SchematicMacroFiles)
                Write(level + 1, curr.Key + ", " + curr.Value);
            
            Write(level, GetRepresentation(CyComponentRepTypeEnums.DOCUMENTATION));
            Write(level, GetRepresentation(CyComponentRepTypeEnums.DRIVER));
            Write(level, GetRepresentation(CyComponentRepTypeEnums.PRIMITIVE));
            Write(level, GetRepresentation(CyComponentRepTypeEnums.RESOURCE_COST));
            Write(level, GetRepresentation(CyComponentRepTypeEnums.SCHEMATIC));
            Write(level, GetRepresentation(CyComponentRepTypeEnums.SYMBOL));
            Write(level, GetRepresentation(CyComponentRepTypeEnums.UDB));
            Write(level, GetRepresentation(CyComponentRepTypeEnums.VERILOG));
            Write(level, GetRepresentation(CyComponentRepTypeEnums.VHDL));
            Write(level, GetRepresentation(CyComponentRepTypeEnums.CONTROL_FILE));
            Write(level, GetRepresentation(CyComponentRepTypeEnums.COMPONENT_DEBUG));
            Write(level, GetRepresentation(CyComponentRepTypeEnums.COMPONENT_STATE_MAP));

            for (int i = 0; i < level; i++)
                Console.Write("\t");
            Console.WriteLine("-----");
        }
        public void Dump()
        {
            // The dump starts at level 1, so the "Library" label is used only if DumpHelper is
            // called with 0 from elsewhere.
            DumpHelper(1);
        }

        private void DumpHelper(int level)
        {
            string leveltxt = "";
            switch (level)
            {
                case 0:
                    leveltxt = "Library";
                    break;
                case 1:
                    leveltxt = "Component";
                    break;
                case 2:
                    leveltxt = "Architecture";
                    break;
                case 3:
                    leveltxt = "Device";
                    break;
                default:
                    // Trace.Fail does not stop execution by default, so an out-of-range level
                    // still prints with an empty label.
                    Trace.Fail("Illegal level encountered in tree.");
                    break;
            }
            for (int i = 0; i < level; i++)
                Console.Write("\t");
            switch (level)
            {                
                case 0:
                    Console.WriteLine(leveltxt + " (path = .../" + m_name + ")");
                    break;
                case 1:
                case 2:
                case 3:
                    Console.WriteLine(leveltxt + " (name = " + m_name + ")");
                    DumpComponent(level);
                    break;
                default:
                    Trace.Fail("Illegal level encountered in tree.");
                    break;
            }
            foreach (KeyValuePair<string, CyComponent> curr in m_children)
            {
                CyComponent c = curr.Value;
                // Each child is printed one level deeper; children below level 3 hit the
                // Trace.Fail branch.
                c.DumpHelper(level + 1);
            }
        }

        static readonly string[] m_emptyStringArray = new string[0];
    }
}
