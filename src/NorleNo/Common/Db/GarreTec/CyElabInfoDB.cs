/*
 * Builds a tree of elaborated instances and top-level terminals, keyed by user-given name, and
 * uses it to turn split RTL names into one path-info entry per segment. Update clears and rebuilds
 * both the tree and a GUID-path-to-name map from a flat design, adding instances before terminals.
 * The CreateElabPathInfo overloads all funnel into the IEnumerable/isIO variant, which walks the
 * tree segment by segment. Once a segment misses, that variant carries the last known GUID path
 * and a growing partial RTL name forward. FindSchematicItem is static and searches a full design's
 * elaborated schematics rather than the tree, and GetPartialRtlName reads the map.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    [CySerializable]
    [GuidAttribute("E2175A3D-2443-472c-BB4E-2FE91898601E")]
    [CyTypeMapper]
    public class CyElabInfoDB
    {
        /// <summary>
        /// Block name given to terminal nodes so they can share the root level of the tree with
        /// instances.
        /// </summary>
        public const string TERMINAL_BLOCK_NAME = "TERMINAL";
        /// <summary>
        /// Set only by DeserializationFixupV2 and read through IsCorrupt; Update does not reset it.
        /// </summary>
        [CyNonSerializable]
        bool m_isCorrupt;
        /// <summary>
        /// Root node with null name, block and GUID path; top-level instances and terminals both
        /// hang off its SubInstances.
        /// </summary>
        CyElabInfoNode m_root = new CyElabInfoNode(null, null, null);

        // map GUID path produced by elaborator's RTL-like naming convention to "user" instance names.
        CyDictionary<string, string> m_guidPathToName = new CyDictionary<string, string>();

        public CyElabInfoDB() { }
        /// <summary>
        /// Deserialization constructor; the archiver is not read, so the fields start from their
        /// initializers.
        /// </summary>
        protected CyElabInfoDB(CyArchiver ar) { Base.ZalroVio.SuppressUnused(ar); }

        [CyOnDeserializationFixupV2]
        public void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            // Previous versions of this class serialized out m_pathToName as a IDictionary, which, when
            // deserializing in 4.x, would make an ExtendableDictionary which then effectively blew away
            // our custom deserialization code for this class. Mark it as corrupt and wipe out the tree.
            if (!inst.HasField(oldCD, "m_guidPathToName"))
            {
                // The tree is replaced rather than cleared, so no node loaded in the old format
                // survives.
                m_isCorrupt = true;
                m_root = new CyElabInfoNode(null, null, null);
            }
        }

        public bool IsCorrupt { get { return m_isCorrupt; } }

        /// <summary>
        /// Full rebuild. Instances go in first, so a terminal whose BaseName equals a top-level
        /// instance name finds that node already at root and adds nothing.
        /// </summary>
        public void Update(CyFlatDesign flatDesign)
        {
            m_root.Clear();
            m_guidPathToName.Clear();

            foreach (CyFlatInst inst in flatDesign.Insts)
            {
                AddInst(inst.ElabInst);
            }

            foreach (CyFlatTerminal term in flatDesign.Terminals)
            {
                AddTerminal(term);
            }
        }

        /// <summary>
        /// Recurses to the parent first, so ancestors exist before the child is attached. For B
        /// inside A, AddInst(B) calls AddInst(A), which adds A under root if missing, then B goes
        /// under A; a later sibling C reuses A.
        /// </summary>
        CyElabInfoNode AddInst(CyInst elabInst)
        {
            CyElabInfoNode parent = (elabInst.Host.ParentInst != null) ? AddInst(elabInst.Host.ParentInst) : m_root;

            // A second instance with the same user-given name under the same parent reuses the
            // first node and does not update the GUID map.
            if (parent.SubInstances.ContainsKey(elabInst.GetUserGivenName()))
            {
                return parent.SubInstances[elabInst.GetUserGivenName()];
            }

            CyElabInfoNode node = new CyElabInfoNode(elabInst.GetUserGivenName(), elabInst.ComponentName, elabInst.InstGuidPath);
            parent.SubInstances.Add(elabInst.GetUserGivenName(), node);
            // The map stores PartialFitterName, not the user-given name used as the tree key.
            m_guidPathToName[elabInst.InstGuidPath] = elabInst.PartialFitterName;
            return node;
        }

        /// <summary>
        /// Terminals are always placed directly under root; a repeated BaseName returns the
        /// existing node.
        /// </summary>
        CyElabInfoNode AddTerminal(CyFlatTerminal term)
        {
            CyElabInfoNode parent = m_root;

            if (parent.SubInstances.ContainsKey(term.ElabTerm.BaseName))
            {
                return parent.SubInstances[term.ElabTerm.BaseName];
            }

            ICySchematicItem item = term.ElabTerm as ICySchematicItem;
            CyElabInfoNode node = new CyElabInfoNode(term.ElabTerm.BaseName, TERMINAL_BLOCK_NAME, item.GuidPath);
            parent.SubInstances.Add(term.ElabTerm.BaseName, node);
            m_guidPathToName[item.GuidPath] = term.ElabTerm.BaseName;
            return node;
        }

        public class CyElabPathInfo
        {
            public string DisplayString { get; private set; }
            public IEnumerable<string> InstPath { get; private set; }
            public string BlockName { get; private set; }
            public string InstGuidPath { get; private set; }

            // need a suffix (breadcrumbs have to distinguish global signals and Bus slices)
            public string RtlNameSuffix { get; private set; }

            public CyElabPathInfo(string displayString, IEnumerable<string> instPath, string blockName, string instGuidPath, string rtlNameSuffix)
            {
                this.DisplayString = displayString;
                // Copies the caller's list, because CreateElabPathInfo keeps appending to one
                // shared currentPath list. Each entry therefore keeps the path as it was when
                // created.
                this.InstPath = new List<string>(instPath);
                this.BlockName = blockName;
                this.InstGuidPath = instGuidPath;
                this.RtlNameSuffix = rtlNameSuffix;
            }
        }

        /// <summary>
        /// Both short overloads treat the name as non-IO and drop the IO index.
        /// </summary>
        public List<CyElabPathInfo> CreateElabPathInfo(string rtlName)
        {
            int foo;
            return this.CreateElabPathInfo(rtlName, false, out foo);
        }

        public List<CyElabPathInfo> CreateElabPathInfo(IEnumerable<string> rtlParts)
        {
            int foo;
            return this.CreateElabPathInfo(rtlParts, false, out foo);
        }


        public List<CyElabPathInfo> CreateElabPathInfo(string rtlName, bool isIO, out int ioIndex)
        {
            string[] rtlParts = CyRTLUtils.SplitRTLName(rtlName);
            return this.CreateElabPathInfo(rtlParts, isIO, out ioIndex);
        }

        /// <summary>
        /// Adds exactly one entry per RTL part, so elabPaths[i - 1] is always the previous
        /// segment's entry.
        /// </summary>
        public List<CyElabPathInfo> CreateElabPathInfo(IEnumerable<string> rtlParts, bool isIO, out int ioIndex)
        {
            List<CyElabPathInfo> elabPaths = new List<CyElabPathInfo>();

            List<string> rtlNames = new List<string>(rtlParts);
            ioIndex = 0;
            if (isIO)
            {
                // For an IO name the last part loses its parenthesised index, e.g. "sig(3)" splits
                // to ["sig","3"], giving ioIndex 3 and a lookup name of "sig". Without parens
                // ioParts has one element and ioIndex stays 0, as it does when the number does not
                // parse.
                string[] ioParts = rtlNames[rtlNames.Count - 1].Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
                if (ioParts.Length == 2)
                {
                    // handle global signals with form dac(0).iotop 'The parens refer to the second dimension of the global array
                    Int32.TryParse(ioParts[1], out ioIndex);
                }

                rtlNames[rtlNames.Count - 1] = ioParts[0];
            }
            // Display names come from the unmodified parts, so an IO segment still shows its "(n)"
            // while the lookup uses the stripped name.
            List<string> displayNames = new List<string>();
            displayNames.AddRange(rtlParts);

            CyElabInfoNode currentInfo = m_root;
            List<string> currentPath = new List<string>();
            for (int i = 0; i < rtlNames.Count; ++i)
            {
                string rtlName = rtlNames[i];
                // Once a part fails to match, currentInfo becomes null, and later parts are not
                // looked up in the tree.
                CyElabInfoNode info = (currentInfo != null) && currentInfo.SubInstances.ContainsKey(rtlName) ? currentInfo.SubInstances[rtlName] : null;
                if (info != null)
                {
                    // Only matched segments extend currentPath, so entries for unmatched segments
                    // report the path of the last matched instance.
                    currentPath.Add(info.InstName);
                    elabPaths.Add(new CyElabPathInfo(displayNames[i], currentPath, info.BlockName, info.GuidPath, string.Empty));
                    currentInfo = info;
                }
                else
                {
                    string guidPath;
                    string partialRTLName;
                    if(i > 0)
                    {
                        // Unmatched segments inherit the GUID path of the previous entry. For
                        // ["A","B","net","bit"] where A and B match, "net" gets B's GUID path and
                        // suffix "net". "bit" then gets the same GUID path and
                        // CreatePartialRTLName(["net","bit"]).
                        guidPath = elabPaths[i - 1].InstGuidPath;
                        string rtlSuffix = elabPaths[i - 1].RtlNameSuffix;
                        if(!string.IsNullOrEmpty(rtlSuffix))
                        {
                            partialRTLName = CyRTLUtils.CreatePartialRTLName(new string[] { rtlSuffix, rtlName });
                        }
                        else
                        {
                            partialRTLName = rtlName;
                        }
                    }
                    else
                    {
                        // A first segment not under root has no instance to attach to, so its GUID
                        // path is empty.
                        guidPath = string.Empty;
                        partialRTLName = rtlName;
                    }
                    elabPaths.Add(new CyElabPathInfo(displayNames[i], currentPath, string.Empty, guidPath, partialRTLName));
                    currentInfo = null;
                }
            }

            return elabPaths;
        }


        /// <summary>
        /// A single-part path is tried first against top-level terminals by BaseName, returning the
        /// terminal's CanonicalName as the display name. If no terminal matches, or the path is
        /// longer, the search goes to the instance walk.
        /// </summary>
        public static ICySchematicItem FindSchematicItem(CyFullDesign design,
            IEnumerable<string> itemPath, out string displayName)
        {
            if (design == null)
            {
                displayName = string.Empty;
                return null;
            }
            List<string> itemPathList = new List<string>(itemPath);
            if (itemPathList.Count == 1)
            {
                foreach (CySchematicTerminal term in design.ElabRoot.Terminals)
                {
                    if (term.BaseName == itemPathList[0])
                    {
                        displayName = term.CanonicalName;
                        return term;
                    }
                }
            }
            return FindInst(design, itemPathList, out displayName);
        }

        /// <summary>
        /// Descends one schematic per path part and stops at the first miss, returning the deepest
        /// instance found and its name. For a partly matching path that is an ancestor; for an
        /// empty list or a miss at the top, it is null with an empty name.
        /// </summary>
        static CyInst FindInst(CyFullDesign design, List<string> itemPathList, out string displayName)
        {
            displayName = string.Empty;
            CyInst result = null;
            CySchematic schematic = design.ElabRoot;
            foreach (string instName in itemPathList)
            {
                CyInst inst = FindInst(schematic, instName);
                if (inst == null)
                {
                    break;
                }
                displayName = inst.GetUserGivenName();
                result = inst;
                // A leaf instance's ChildSchematic may be null, in which case the next lookup
                // returns null and the walk stops.
                schematic = result.ChildSchematic;
            }

            return result;
        }

        /// <summary>
        /// Linear search returning the first instance whose user-given name matches; a null
        /// schematic yields null.
        /// </summary>
        static CyInst FindInst(CySchematic schematic, string instName)
        {
            if (schematic != null)
            {
                foreach (CyInst inst in schematic.Insts)
                {
                    if (inst.GetUserGivenName() == instName)
                    {
                        return inst;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the PartialFitterName for instances or the BaseName for terminals, as recorded
        /// by the last Update, and an empty string for an unknown GUID path.
        /// </summary>
        public string GetPartialRtlName(string instGuidPath)
        {
            string rtlName;
            if(!m_guidPathToName.TryGetValue(instGuidPath, out rtlName))
            {
                rtlName = string.Empty;
            }
            return rtlName;
        }
    }
}
