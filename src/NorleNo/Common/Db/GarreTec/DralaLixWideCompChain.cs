/*
 * Builds a design-wide expression context from a project: its chain asks a device link for the
 * project's selected device first, then a design-wide link built from the project and that same
 * device. The project must be non-null by the time the chain is first used.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    public class DralaLixWideCompChain: CyContextChainBase
    {
        private CyPrjMgmtProjectPrivoNoExe m_project;

        public DralaLixWideCompChain(CyPrjMgmtProjectPrivoNoExe proj)
        {
            m_project = proj;
        }

        protected override CyVector<CyContextChainLink> BuildChain()
        {
            var result = new CyVector<CyContextChainLink>();
            result.Add(new CyDeviceLink(m_project.SelectedDevice));
            CyKeilReentrantLink kl = new CyKeilReentrantDesignWideLink(m_project, m_project.SelectedDevice);
            result.Add(kl);
            return result;
        }   
    }
}
