using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Type for callbacks that programmers use to indicate they are done.
    /// </summary>
    public delegate void CyProgrammingDoneCallback(CyErr err);
}
