using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using System.IO;
using System.Diagnostics;
using System.Collections;

namespace NorleNo.Common.ProjMgmt.Library
{
    /// <summary>
    /// A named node in a library tree that records which files represent it, by representation
    /// type, and holds its child blocks by name.
    /// </summary>
    [DebuggerDisplay("Name={Name}")]
    internal class CyBlock
    {
        #region Members
        /// <summary>
        /// This block's name
        /// </summary>
        private string m_name;

        /// <summary>
        /// The block name - this is not related to any paths, this is used to be able to pair
        /// types of representations to be from the same block
        /// </summary>
        private string m_blockName;

        /// <summary>
        /// Mapping of (key: rep type to value:relative path)
        /// </summary>
        private Dictionary<CyBlockRepTypeEnum, String> m_representations;

        /// <summary>
        /// Mapping of (key: rep type to value: a list of relative paths that are not used
        /// as the actual representation since the actual one may not have been found yet)
        /// </summary>
        private Dictionary<CyBlockRepTypeEnum, List<string>> m_altRepresentations;

        /// <summary>
        /// The directories called out for the API (not specific or actual files)
        /// </summary>
        private List<CyPair<string, string>> m_apiFiles;

        /// <summary>
        /// Mapping of (key: schematic macro relative path to value: proper case name of macro)
        /// </summary>
        private CyDictionary<string, string> m_schMacroFiles;

        /// <summary>
        /// Mapping of (key: source file relative path to value: file name)
        /// </summary>
        private CyDictionary<string, string> m_custSrcFiles;

        /// <summary>
        /// Mapping of (key: resx file relative path to value: file name)
        /// </summary>
        private CyDictionary<string, string> m_custResxFiles;

        /// <summary>
        /// A flag representing all current representation types represented by this block
        /// </summary>
        private CyBlockRepTypeEnum m_repType;

        /// <summary>
        /// A mapping of sub-blocks (if any). These are the children of this block (if any)
        /// (key: block name to value: CyBlock)
        /// IMPORTANT: THESE ARE THE CHILDREN OF THIS BLOCK - NOT PEERS OF THIS BLOCK
        /// </summary>
        private CyDictionary<String, CyBlock> m_children = new CyDictionary<String, CyBlock>();
        #endregion

        #region construction
        /// <summary>
        /// Constructs a new block
        /// </summary>
        /// <param name="blockName">The case sensitive name of the block</param>
        internal CyBlock(String blockName)
        {
            // The name the block was built with is kept apart from Name; file names are matched
            // against it when choosing the main single-file representation.
            m_blockName = blockName;
            m_representations = new Dictionary<CyBlockRepTypeEnum, string>();
            m_altRepresentations = new Dictionary<CyBlockRepTypeEnum, List<string>>();
            m_apiFiles = new List<CyPair<string, string>>();
            m_schMacroFiles = new CyDictionary<string, string>();
            // Customizer source and resx keys are matched without regard to case, so two paths
            // differing only in case count as one entry; schematic macro keys keep the default
            // comparer.
            m_custSrcFiles = new CyDictionary<string, string>(CyStringComparer.CurrentCultureIgnoreCase);
            m_custResxFiles = new CyDictionary<string, string>(CyStringComparer.CurrentCultureIgnoreCase); 
            m_children = new CyDictionary<String, CyBlock>();
        }

        /// <summary>
        /// Sets up representations of parent onto this block if those representation types are absent from this block
        /// </summary>
        /// <param name="parent"></param>
        internal void SetParentRepresentations(CyBlock parent)
        {
            // Every parent representation except EXCLUDE is offered to this block through
            // SetRepresentation, so an existing entry of the same type is kept or pushed to the
            // alternates by the usual rules rather than simply overwritten.
            foreach (KeyValuePair<CyBlockRepTypeEnum, string> repPair in parent.GetRepresentations())
            {
                if (repPair.Key != CyBlockRepTypeEnum.EXCLUDE)
                {
                    // The collection setters below also call SetRepresentation with an empty path;
                    // they run only when this block's own collection of that type is empty.
                    SetRepresentation(repPair.Key, repPair.Value);
                    // Certain items such as API and custom are non-file types that must be cloned rather than just the property
                    if (repPair.Key == CyBlockRepTypeEnum.API && m_apiFiles.Count == 0)
                        ApiFiles = parent.ApiFiles;
                    if (repPair.Key == CyBlockRepTypeEnum.SCHEMATIC_MACRO && m_schMacroFiles.Count == 0)
                        SchematicMacroFiles = parent.SchematicMacroFiles;
                    if (repPair.Key == CyBlockRepTypeEnum.CUSTOMIZER_SRC && m_custSrcFiles.Count == 0)
                        CustomizerSourceFiles = parent.CustomizerSourceFiles;
                    if (repPair.Key == CyBlockRepTypeEnum.CUSTOMIZER_RESX && m_custResxFiles.Count == 0)
                        CustomizerResxFiles = parent.CustomizerResxFiles;
                }
            }
            // Take all remaining alt rep data even if the rep has now been superceeded by one of the parents representation
            // by doing this our alts will already be covered by the initial call to set the representation
            // such as a 1 file copy is the 'rep' and the last remaining builds become the 'alt'
            foreach (CyBlockRepTypeEnum repType in parent.m_altRepresentations.Keys)
            {
                // Alternates are copied only for types this block has no alternate list for yet;
                // an existing list is left as it is and not merged with the parent's.
                List<String> parAlts = parent.m_altRepresentations[repType];
                if (!m_altRepresentations.ContainsKey(repType))
                    m_altRepresentations[repType] = new List<string>(parAlts);
            }
        }

        /// <summary>
        /// Removes all representation data for this block only - not for any children
        /// </summary>
        private void ClearCurrLvlRepresentations()
        {
            // Setting the flags to NONE makes HasRepresentation false until a new representation
            // is set.
            m_repType = CyBlockRepTypeEnum.NONE;
            m_representations.Clear();
            m_altRepresentations.Clear();
            m_apiFiles.Clear();
            m_schMacroFiles.Clear();
            m_custSrcFiles.Clear();
            m_custResxFiles.Clear();
        }
        #endregion

        #region Accessors

        /// <summary>
        /// This block's name
        /// </summary>
        public String Name
        {
            get { return m_name; }
            internal set { m_name = value; }
        }

        /// <summary>
        /// The block name - this is not related to any paths, this is used to be able to pair
        /// types of representations to be from the same block
        /// </summary>
        public string BlockName
        {
            get { return m_blockName; }
        }

        /// <summary>
        /// Both branches yield the pair, so every stored representation is returned, excluded or
        /// not; GetRepresentation is the accessor that hides excludable types.
        /// </summary>
        internal IEnumerable<KeyValuePair<CyBlockRepTypeEnum, string>> GetRepresentations()
        {
            foreach (KeyValuePair<CyBlockRepTypeEnum, string> repPair in m_representations)
            {
                if (CyBlockRepTypeInfo.IsExcludable(repPair.Key) && !IsExcluded)
                    yield return repPair;
                else
                    yield return repPair;
            }
        }


        internal IEnumerable<String> GetAlternativeRepresentations(CyBlockRepTypeEnum repType)
        {
            List<string> alts;
            if (m_altRepresentations.TryGetValue(repType, out alts))
                return alts;
            // A shared empty array stands in for a missing list, so callers never get null and can
            // never add to it.
            return m_emptyStringArray;
        }

        internal List<CyPair<string, string>> ApiFiles
        {
            get { return m_apiFiles; }
            set 
            {
                // The list is copied item by item into the existing list, so references already
                // handed out stay valid. Assigning a block's own list would clear it before the
                // copy and leave it empty.
                List<CyPair<string, string>> toAss = value;
                m_apiFiles.Clear();
                foreach (CyPair<string, string> pair in toAss)
                    m_apiFiles.Add(pair);
                // ensure we 'renew' the representation itf_apiFiles is already correct
                SetRepresentation(CyBlockRepTypeEnum.API, String.Empty);            
            }
        }

        internal CyDictionary<string, string> SchematicMacroFiles
        {
            get { return m_schMacroFiles; }
            set 
            {
                m_schMacroFiles.Clear();
                foreach (KeyValuePair<string, string> pair in value)
                    m_schMacroFiles.Add(pair.Key, pair.Value);
                // ensure we 'renew' the representation itf_apiFiles is already correct
                SetRepresentation(CyBlockRepTypeEnum.SCHEMATIC_MACRO, string.Empty);            
            }
        }

        internal CyDictionary<string, string> CustomizerSourceFiles
        {
            get { return m_custSrcFiles; }
            set
            {
                m_custSrcFiles.Clear();
                foreach (KeyValuePair<string, string> pair in value)
                    m_custSrcFiles.Add(pair.Key, pair.Value);
                // ensure we 'renew' the representation itf_apiFiles is already correct
                SetRepresentation(CyBlockRepTypeEnum.CUSTOMIZER_SRC, string.Empty); 
            }
        }

        internal CyDictionary<string, string> CustomizerResxFiles
        {
            get { return m_custResxFiles; }
            set
            {
                m_custResxFiles.Clear();
                foreach (KeyValuePair<string, string> pair in value)
                    m_custResxFiles.Add(pair.Key, pair.Value);
                // ensure we 'renew' the representation itf_apiFiles is already correct
                SetRepresentation(CyBlockRepTypeEnum.CUSTOMIZER_RESX, string.Empty);
            }
        }

        /// <summary>
        /// A mapping of sub-blocks (if any). These are the children of this block (if any)
        /// (key: block name to value: CyBlock)
        /// IMPORTANT: THESE ARE THE CHILDREN OF THIS BLOCK - NOT PEERS OF THIS BLOCK
        /// </summary>
        internal CyDictionary<String, CyBlock> Children
        {
            get { return m_children; }
        }

        /// <summary>
        /// Flag for if we represent some file type
        /// </summary>
        public CyBlockRepTypeEnum RepresentationTypes
        {
            get { return m_repType; }
            set { m_repType = value; }
        }

        public bool IsExcluded
        {
            get { return m_representations.ContainsKey( CyBlockRepTypeEnum.EXCLUDE ); }
        }

        /// <summary>
        /// m_repType and m_representations are kept together: a bit is set here for every type that
        /// has an entry.
        /// </summary>
        internal void SetRepresentation(CyBlockRepTypeEnum repType, string relPath)
        {
            // store our type of rep
            m_repType |= repType;
            //if we don't have that repType, set it now
            if (!m_representations.ContainsKey(repType))
                m_representations[repType] = relPath;
            else
            {
                // so if we already have that rep type, we need to determine what to do with this new one
                // 1) if we ONLY allow 1 per block then we set the rep to the one
                // with a same name as the block, throwing the other into an alt rep
                // 2) if we allow multiple files for the same type, set this rep if
                // it isn't a duplicate, otherwise throw this newcomer in as an alt
                if (CyBlockRepTypeInfo.IsSingleFile(repType))
                {
                    string file = Path.GetFileNameWithoutExtension(relPath);
                    // For a single-file type, a file named like the block (ignoring case and
                    // extension) takes the main slot; e.g. with block "Foo", "src/foo.v" replaces
                    // "src/bar.v".
                    if (String.Compare(file, this.m_blockName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // if we are putting in a new rep thats the same as the block name
                        // and we already have another one, then go ahead and throw that old rep
                        // into the alt list after overriding with the new rep
                        string oldRep;
                        bool hadRep = m_representations.TryGetValue(repType, out oldRep);
                        // set the new main rep
                        m_representations[repType] = relPath;
                        if (hadRep && String.Compare(Path.GetFileName(oldRep), Path.GetFileName(relPath), StringComparison.OrdinalIgnoreCase) != 0)
                            InsertAltRepresentation(repType, oldRep);
                    }
                    else
                        InsertAltRepresentation(repType, relPath);
                }
                else
                    InsertAltRepresentation(repType, relPath);
            }
        }

        /// <summary>
        /// Inserts an alternate representation of the given file type
        /// </summary>
        /// <param name="repType"></param>
        /// <param name="relPath"></param>
        private void InsertAltRepresentation(CyBlockRepTypeEnum repType, string relPath)
        {
            // Matching is by file name only, ignoring folder and case, so "a/x.h" and "b/X.h"
            // count as the same file.
            string lhsFile = Path.GetFileName(relPath);
            string foundMatch = null;
            // skip if current representation
            // if its an alt, get it out of there since we found the actual one now
            string currRep = m_representations[repType];
            string repFile = Path.GetFileName(currRep);
            // Same file as the current main representation: the path is updated in place and
            // nothing is added to the alternates.
            if (String.Compare(repFile, lhsFile, StringComparison.OrdinalIgnoreCase) == 0)
            {
                m_representations[repType] = relPath;
                return;
            }
            // create the alt list if one doesn't exist yet
            if (!m_altRepresentations.ContainsKey(repType))
                m_altRepresentations[repType] = new List<string>();
            // see if file is an alternate, and put it in
            // we don't trust the Contains method so we just
            // loop over checking for matches explicitly
            foreach (string alt in m_altRepresentations[repType])
            {
                string altFile = Path.GetFileName(alt);
                if (String.Compare(altFile, lhsFile, StringComparison.OrdinalIgnoreCase) == 0)
                    foundMatch = alt;
            }
            // Removing the earlier path before adding the new one keeps one alternate per file
            // name, with the newest path.
            if (foundMatch != null) //remove the old one if thats what we are adding back in
                m_altRepresentations[repType].Remove(foundMatch);
            // add our alternative
            m_altRepresentations[repType].Add(relPath);
        }

        internal string GetRepresentation(CyBlockRepTypeEnum repType)
        {
            string path;
            // if we dont have it or we are looking for a representation that is a source and we are excluded (exclude disables source), return null
            if (!m_representations.TryGetValue(repType, out path) || (CyBlockRepTypeInfo.IsExcludable(repType) && IsExcluded))
                return null;
            return path;
        }

        internal void ClearCurrLvlExcludedReps()
        {
            // Keys are copied first because entries are removed from the dictionary inside the
            // loop.
            List<CyBlockRepTypeEnum> reps = new List<CyBlockRepTypeEnum>(m_representations.Keys);
            foreach (CyBlockRepTypeEnum repType in reps)
            {
                if (CyBlockRepTypeInfo.IsExcludable(repType))
                {
                    m_representations.Remove(repType);
                    // XOR clears the bit only because each removed type had its bit set by
                    // SetRepresentation; a type whose bit was not set would have it turned on
                    // here.
                    m_repType ^= repType;
                }
            }
            m_schMacroFiles.Clear();
            m_apiFiles.Clear();
        }
        #endregion

        #region public non-tracked methods
        public bool HasImplementationRep()
        {
            return HasImplementationRep(true);
        }

        public bool HasImplementationRep(bool checkForExclude)
        {
            if (checkForExclude && IsExcluded)
                return false;
            // Each enum value is tested as a mask against the combined flags; NONE adds nothing
            // here.
            foreach (CyBlockRepTypeEnum repType in Enum.GetValues(typeof(CyBlockRepTypeEnum)))
                if ((m_repType & repType) > 0 && CyBlockRepTypeInfo.IsImplementation(repType))
                    return true;
            return false;
        }

        public bool HasRepresentation()
        {
            return !(m_repType == CyBlockRepTypeEnum.NONE);
        }
        #endregion

        #region Debugging code
        private void Write(int level, string s)
        {
            if (s == null)
                return;

            for (int i = 0; i < level; i++)
                Console.Write("\t");
            Console.WriteLine(s);
        }

        internal void DumpBlock(int level)
        {
            for (int i = 0; i < level; i++)
                Console.Write("\t");
            Console.WriteLine("--S--");
            Write(level, GetRepresentation(CyBlockRepTypeEnum.API));
            foreach (CyPair<string, string> s in ApiFiles)
                Write(level + 1, s.First + ", " + s.Second);
            foreach (KeyValuePair<string, string> s in SchematicMacroFiles)
                Write(level + 1, s.Key + ", " + s.Value);
            Write(level, GetRepresentation(CyBlockRepTypeEnum.DOCUMENTATION));
            Write(level, GetRepresentation(CyBlockRepTypeEnum.DRIVER));
            Write(level, GetRepresentation(CyBlockRepTypeEnum.PRIMITIVE));
            Write(level, GetRepresentation(CyBlockRepTypeEnum.RESOURCE_COST));
            Write(level, GetRepresentation(CyBlockRepTypeEnum.SCHEMATIC));
            Write(level, GetRepresentation(CyBlockRepTypeEnum.SYMBOL));
            Write(level, GetRepresentation(CyBlockRepTypeEnum.UDB));
            Write(level, GetRepresentation(CyBlockRepTypeEnum.VERILOG));
            Write(level, GetRepresentation(CyBlockRepTypeEnum.VHDL));
            Write(level, GetRepresentation(CyBlockRepTypeEnum.CONTROL_FILE));
            Write(level, GetRepresentation(CyBlockRepTypeEnum.COMPONENT_DEBUG));
            Write(level, GetRepresentation(CyBlockRepTypeEnum.COMPONENT_STATE_MAP));
            for (int i = 0; i < level; i++)
                Console.Write("\t");
            Console.WriteLine("-----");
	    }

        public void Dump()
        {
            // Starts at level 1, so the top block prints as "Block"; a tree deeper than three
            // levels below it reaches the illegal-level branch.
            DumpHelper(1);
        }

        private void DumpHelper(int level)
        {
            string type = "";
            switch (level)
            {
                case (0):
                    type = "Library";
                    break;
                case (1):
                    type = "Block";
                    break;
                case (2):
                    type = "Architecture";
                    break;
                case (3):
                    type = "Device";
                    break;
                default:
                   Trace.Fail("Illegal level encountered in tree.");
                    break;
            }
            for (int i = 0; i < level; i++)
                Console.Write("\t");
            switch (level)
            {
                case (0):
                    Console.WriteLine(type + " (path = .../" + m_name + ")");
                    break;
                case (1):
                case (2):
                case (3):
                    Console.WriteLine(type + " (name = " + m_name + ")");
                    DumpBlock(level);
                    break;
                default:
                    Trace.Fail("Illegal level encountered in tree.");
                    break;
            }

            foreach (KeyValuePair<string, CyBlock> pair in m_children)
            {
                CyBlock currBlock = pair.Value;
                currBlock.DumpHelper(level + 1);
            }
        }
#endregion

        // some arrays for returning empty results
        static readonly String[] m_emptyStringArray = new String[0];
    }
}
