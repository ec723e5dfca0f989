/*
 * Lists ICyLoadedFile again, though ICyDocument already extends it; adds location navigation and
 * display.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    public interface ICyLocDocument : ICyDocument, ICyLoadedFile
    {
        void GoToLocs(IList<CyDocLoc> locations);
        void GoToLocRange(CyDocLoc begin, CyDocLoc end);

        void ShowLocs(IList<CyDocLoc> locations);
        void HideLocs(IList<CyDocLoc> locations);
    }
}
