/*
 * A verifier that exposes a workspace path and a project canonical name, and returns a CyErr from
 * Verify for an info object and template.
 */
using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public interface ICyNewPrjWksVerify
    {
        string WksPath
        {
            get;
        }

        string PrjCanonicalName
        {
            get;
        }

        CyErr Verify(CyAutoPmNewPrjWksInfo info, ICyPrjListViewItem selectedTpl);
    }
}
