/*
 * Lists references as integer and string pairs, and the tap points of one reference, chosen by its
 * integer, in the same form.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    public interface IGarreTecPRefQuery
    {
        IEnumerable<Tuple<int, string>> GetReferences();
        IEnumerable<Tuple<int, string>> GetTapPoints(int reference);
    }
}
