/*
 * Contract for a searchable document: it yields blocks to search, maps a match's offset and length
 * within a block to document locations, displays them and applies replacements.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Framework.FindReplace
{
    public interface ICyFindReplaceDoc
    {
        string Name { get; }
        bool IsFile { get; }
        bool IsReplaceSupported { get; }

        bool HasAreaSelected { get; }

        /// <summary>
        /// The flags choose hidden content, search direction and selection-only searching.
        /// </summary>
        IEnumerable<CyFindReplaceBlock> GetBlocksToSearch(bool includeHidden, bool reverse, bool justSelection);

        CyErr Replace(IDictionary<object, IList<CyFindReplaceLocation>> locations, string replacement);

        CyRsltOrErr<IList<CyDocLoc>> GetDocLoc(CyFindReplaceBlock block, int startOffset, int len);

        System.Drawing.Rectangle DisplayResults(IList<CyDocLoc> docLocs);

        event System.EventHandler SelectionInfoChanged;
    }
}
