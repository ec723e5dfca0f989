/*
 * Searchable objects give their text, with or without hidden text, and build a list of document
 * locations from a CySsModel.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common;

namespace NorleNo.Common.Db.GarreTec
{
    [Guid("452ECCF5-863F-474a-8281-A5EA2A1FCAF7")]
    [CyTypeMapper]
    public interface IValleRixFindObj
    {
        IEnumerable<string> GetSearchableText(bool includeHiddenText);
        IList<CyDocLoc> CreateDocLocs(CySsModel model);
    }
}
