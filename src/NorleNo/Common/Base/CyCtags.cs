/*
 * Reads Exuberant Ctags style tag files into an in-memory index and answers lookups by exact tag
 * name. Add opens a file or takes any TextReader. ParseLine turns each tab-separated line into a
 * CyCtagInfo, and AddInfo files it under its Tag in a sorted dictionary, where entries sharing a
 * name keep the order they were read. The query methods, Clear and CreateMemberListItems all work
 * on that one dictionary, so tags from several Add calls build up until Clear is called.
 * CyCtagInfo holds the parsed fields and turns them into IntelliPrompt member list items and
 * tooltip text.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ActiproSoftware.SyntaxEditor;

namespace NorleNo.Common.Base
{
    // CyCtags implementation which recognizes the majority of features of Exuberant Ctags tag
    // file. This encompasses everything the Design Editor and project templates requires.
    // CyCtags is *not* a complete Exuberant Ctags format parser
    public class CyCtags
    {
        /// <summary>
        /// Shared empty result returned by MatchingTags when a word has no entry, so callers get an
        /// empty sequence rather than null.
        /// </summary>
        static readonly ICyCtagInfo[] NO_TAGS = new ICyCtagInfo[0];
        
        /// <summary>
        /// Maps each tag name to every entry with that name, in load order. A list is created only
        /// when an entry is added to it, so no stored list is empty.
        /// </summary>
        readonly SortedDictionary<string, List<ICyCtagInfo>> m_tags;

        public CyCtags()
        {
            m_tags = new SortedDictionary<string,List<ICyCtagInfo>>(); 
        }

        #region Data Loading Methods
        // appends tags stored in a file to this ctags, returns result of operation.  
        public CyErr Add(string ctagsFile)
        {
            var err = CyErr.Ok;
            // A relative tags path leaves the current directory as the base for file fields. A
            // rooted path uses its own folder instead, so file names in the tags file resolve next
            // to it.
            var dir = System.Environment.CurrentDirectory;

            try
            {
                if (Path.IsPathRooted(ctagsFile))
                {
                    dir = Path.GetDirectoryName(ctagsFile);
                }
                // Failures opening or reading the file, such as a missing path, are caught below
                // and returned as a CyErr rather than thrown.
                using (var reader = new StreamReader(ctagsFile))
                {
                    err = Add(dir, reader);
                }
            }
            catch (Exception ex)
            {
                err = new CyErr(ex);
            }
            return err;
        }
        
        /// <summary>
        /// Reads lines until the reader returns null. An exception stops reading, but tags added
        /// before it stay in the index, so an error result can follow a partial load.
        /// </summary>
        public CyErr Add(string baseDir, TextReader src)
        {
            var err = CyErr.Ok;
            
            try
            {
                String line;
                while ((line = src.ReadLine()) != null)
                {
                    // ParseLine returns null for header lines starting with '!', which are
                    // therefore not indexed.
                    var curInfo = ParseLine(baseDir, line);
                    if (curInfo != null)
                    {
                        AddInfo(curInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                err = new CyErr(ex);
            }
            
            return err;
        }
        #endregion 
        #region Query Methods
        public int MatchingTagCount(String word)
        {
            List<ICyCtagInfo> list;
            // Counts entries of every kind stored under the exact word; an absent word gives 0.
            return m_tags.TryGetValue(word, out list) ? list.Count : 0;
        }
        
        public IEnumerable<ICyCtagInfo> MatchingTags(String word)
        {
            List<ICyCtagInfo> list;
            // The stored list is returned directly, so it also shows entries added for the same
            // word by later Add calls.
            return m_tags.TryGetValue(word, out list) ? list : NO_TAGS;
        }

        /// <summary>
        /// Because this is an iterator, the lookup and the exact kind filter run only when the
        /// result is enumerated.
        /// </summary>
        public IEnumerable<ICyCtagInfo> MatchingTags(string word, CyCtagInfoKind kind)
        {
            List<ICyCtagInfo> list;
            if (m_tags.TryGetValue(word, out list))
            {
                foreach (var info in list)
                {
                    if (info.Kind == kind)
                    {
                        yield return info;
                    }
                }
            }
        }
        
        // tries to find a matching tag for a tagged word.  if a unique exact match exists its 
        // information is returned.  if multiple tags of the same kind exist only the first is 
        // returned.  tags of kind unknown will not be returned unless kind is also unknown.
        // if an exact match cannot be found a non-matching tag may be returned
        public ICyCtagInfo GetBestMatchingTag(String word, CyCtagInfoKind kind)
        {
            // Walks the entries in load order. The first entry of the requested kind wins at once;
            // until then, the first entry of any kind is kept as a fallback. Example: with entries
            // [Macro, Function], asking for Function returns the second entry and asking for
            // Struct returns the Macro. The result is null only when the word is absent.
            ICyCtagInfo bestInfo = null; 
            
            List<ICyCtagInfo> list;
            if (m_tags.TryGetValue(word, out list))
            {
                foreach (var info in list)
                {
                    if (info.Kind == kind)
                    {
                        bestInfo = info;
                        break;
                    }
                    else if (bestInfo == null)
                    {
                        bestInfo = info;
                    }
                }
            }
            
            return bestInfo;
        }
        #endregion
        
        /// <summary>
        /// Drops every loaded tag; later Add calls start from an empty index.
        /// </summary>
        public void Clear()
        {
            m_tags.Clear();
        }
        
        public IntelliPromptMemberListItem[] CreateMemberListItems()
        {
            // Builds one item per distinct tag name from the first entry loaded for it, so other
            // entries under that name are not listed. Items follow the dictionary's sorted key
            // order.
            var listItems = new IntelliPromptMemberListItem[m_tags.Count];
            var i = 0;
            foreach (var tag in m_tags.Keys)
            {
                listItems[i++] = m_tags[tag][0].CreateMemberListItem();
            }
            return listItems;
        }

    #region Internal Methods
        static CyCtagInfo ParseLine(string baseDir, string line)
        {    
            CyCtagInfo curInfo = null;
            // split entire line by tabs, first item is tag, second is file, third if ex_cmd
            var tok = line.Split('\t');
            // Lines beginning with '!' are the tag file's pseudo-tag metadata and yield null.
            if (tok.Length > 0 && !tok[0].StartsWith("!"))
            {
                curInfo = new CyCtagInfo();
                foreach (var field in tok)
                {
                    // within each tabbed section, splits by ':'
                    var fieldSubtok = field.Split(new[] { ':' }, 2);
                    
                    // The first two fields, and later fields without ':', are positional, in the
                    // order tag, then file, then ex_cmd. Any further bare fields overwrite ExCmd.
                    if (fieldSubtok.Length == 1 || curInfo.Tag == null || curInfo.File == null)
                    {
                        if (curInfo.Tag == null)
                        {
                            curInfo.Tag = field;
                        }
                        else if (curInfo.File == null)
                        {
                            // Path.Combine returns the field unchanged when it is already rooted,
                            // so absolute file names survive.
                            curInfo.File = Path.Combine(baseDir, field);
                        }
                        else
                        {
                            curInfo.ExCmd = field;
                        }
                        // now, clear this so it's not run by our switch statement
                        fieldSubtok[0] = null;
                    }
                    
                    // Keys without a case are ignored. Only fields split into two parts get here
                    // with a non-null key, so fieldSubtok[1] exists in every case.
                    switch (fieldSubtok[0])
                    {
                        case "kind":
                            // Only these full kind names are recognised; any other value,
                            // including a single-letter kind, becomes Unknown.
                            switch (fieldSubtok[1])
                            {
                                case "macro": 
                                    curInfo.Kind = CyCtagInfoKind.Macro; 
                                    break;
                                case "function": 
                                    curInfo.Kind = CyCtagInfoKind.Function; 
                                    break;
                                case "typedef": 
                                    curInfo.Kind = CyCtagInfoKind.TypeDef; 
                                    break;
                                case "struct": 
                                    curInfo.Kind = CyCtagInfoKind.Struct; 
                                    break;
                                case "variable": 
                                    curInfo.Kind = CyCtagInfoKind.Variable; 
                                    break;
                                case "member":
                                    curInfo.Kind = CyCtagInfoKind.Member; 
                                    break;
                                default: 
                                    curInfo.Kind = CyCtagInfoKind.Unknown;
                                    break;
                            }
                            break;
                        case "line":
                            int lineNo;
                            // A non-numeric line value leaves Line at 0.
                            if (int.TryParse(fieldSubtok[1], out lineNo))
                            {
                                curInfo.Line = lineNo;
                            }
                            break;
                        case "language": 
                            curInfo.Language = fieldSubtok[1]; 
                            break;
                        case "file":
                            // An empty 'file:' value keeps the positional file; a non-empty one
                            // replaces it, again relative to baseDir.
                            if (!string.IsNullOrEmpty(fieldSubtok[1]))
                            {
                                curInfo.File = Path.Combine(baseDir, fieldSubtok[1]);
                            }
                            break;
                        case "signature": 
                            curInfo.Signature = fieldSubtok[1]; 
                            break;
                        case "typeref": 
                            curInfo.Typeref = fieldSubtok[1]; 
                            break;
                        case "struct": 
                            curInfo.Struct = fieldSubtok[1]; 
                            break;
                        case "access": 
                            curInfo.Access = fieldSubtok[1]; 
                            break;
                    }        
                }
                
                // special case CY_ISR and CY_ISR_PROTO
                if (curInfo.Kind == CyCtagInfoKind.Function)
                {
                    // For these two function tags, the entry is renamed to the identifier inside
                    // the parentheses of its ex command. Example: ExCmd '/^CY_ISR( MyIsr )$/'
                    // loses everything up to '(' giving ' MyIsr )$/', then everything from ')'
                    // giving ' MyIsr ', and is trimmed to 'MyIsr'.
                    if (curInfo.Tag == "CY_ISR" || curInfo.Tag == "CY_ISR_PROTO")
                    {
                        // A null ExCmd or one without ')' throws inside this block. The exception
                        // is swallowed, and Tag and Signature stay as parsed.
                        try
                        {
                            // note that ExCmd is the "ex" command in vi / vim (regex)
                            var isrName = curInfo.ExCmd;
                            isrName = isrName.Remove(0, isrName.IndexOf('(') + 1);
                            isrName = isrName.Remove(isrName.IndexOf(')'));
                            isrName = isrName.Trim();
                            curInfo.Tag = isrName;
                            curInfo.Signature = "()";
                        }
                        catch (Exception ex)
                        {
                            // regex may have failed, suppress warning for 
                            // unused var with debugger attached
                            ZalroVio.SuppressUnusedForDebug(ex);
                        }
                    }
                }
            }    
            return curInfo;
        }
        
        void AddInfo(ICyCtagInfo info)
        {
            List<ICyCtagInfo> list;
            // Creating the list only on a first sighting keeps every stored list non-empty, which
            // CreateMemberListItems relies on when it reads element 0.
            if (!m_tags.TryGetValue(info.Tag, out list))
            {
                list = new List<ICyCtagInfo>();
                m_tags[info.Tag] = list;
            }
            list.Add(info);
        }
    #endregion
    }
    
    // internal CtagInfo implementation, to be accessed through the interface only 
    class CyCtagInfo : ICyCtagInfo
    {
        #region Properties
        /// <summary>
        /// Tag, File and ExCmd are filled positionally by ParseLine. The rest come from key:value
        /// fields and stay null, or 0 for Line, when absent.
        /// </summary>
        public string Tag { get; set; }
        public string File { get; set; }
        public string ExCmd { get; set; }
        public CyCtagInfoKind Kind { get; set; }
        public int Line { get; set; }
        public string Language { get; set; }
        public string Typeref { get; set; }
        public string Signature { get; set; }
        public string Struct { get; set; }
        public string Access { get; set; }
        #endregion
        #region Constructor
        public CyCtagInfo()
        {
            // Unknown is the default, so a line without a kind field still has a defined kind.
            Kind = CyCtagInfoKind.Unknown;
        }
        #endregion
        #region Internal Implementations
        public IntelliPromptMemberListItem CreateMemberListItem()
        {
            // Image index 0 is used for functions, 1 for macros and 2 for every other kind.
            var imageIndex = 2;
            switch (Kind)
            {
                case CyCtagInfoKind.Function: imageIndex = 0; break;
                case CyCtagInfoKind.Macro: imageIndex = 1; break;
            }
            return new IntelliPromptMemberListItem(Tag, imageIndex, Signature);
        }
        
        /// <summary>
        /// Functions show only their signature, or '()' when none was parsed. Every other kind
        /// gives a sentence naming the tag.
        /// </summary>
        public String GetToolTip()
        {
            switch (Kind)
            {
                case CyCtagInfoKind.Unknown: return Tag + " is of an unknown type.";
                case CyCtagInfoKind.Macro: return Tag + " is a macro." ;
                case CyCtagInfoKind.Function:
                    var sig = Signature;
                    if (string.IsNullOrEmpty(sig))
                    {
                        sig = "()";
                    }
                    return sig;
                case CyCtagInfoKind.TypeDef: return Tag + " is a typedef." ;
                case CyCtagInfoKind.Struct: return Tag + " is a struct." ;
                case CyCtagInfoKind.Variable: return Tag + " is a variable." ;
                case CyCtagInfoKind.Member: return Tag + " is a struct/union member." ;
                default: return Tag + " is of an unknown type.";
            }
        }
        #endregion
    }
}
