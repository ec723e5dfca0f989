/*
 * Read-only, indexable and enumerable collection of project dependencies with a count.
 */
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoPmSysDepCollection : IEnumerable<CyAutoPmPrjDep>
    {
        int             Count       { get; }

        CyAutoPmPrjDep this[int idx] { get; }
    }
}
