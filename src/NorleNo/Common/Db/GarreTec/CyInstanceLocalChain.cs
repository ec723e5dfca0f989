/*
 * Builds the ordered list of lookup links used to evaluate an instance's expressions. The instance
 * parameters, the expression-evaluation link and the device link are always added, in that order
 * around the optional symbol-types link. The other links are added only when their inputs exist: a
 * shared master, a selector with a device, a component manager, a project-management project, and
 * a host evaluation document. The parameter set read by the first link is the instance's active
 * set unless the caller supplies another one.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Context of an instance's expressions: its parameters, its component's expression functions
    /// and enum types, the device (with the Keil reentrancy query), the component state, the
    /// project's resources, then the hosting document's properties.
    /// </summary>
    public class CyInstanceLocalChain : CyContextChainBase
    {
        private readonly CyInst m_inst;
        private readonly CyInstBindContext m_bindInfo;
        /// <summary>
        /// The two-argument constructor fills this with inst.ActiveParams; the three-argument one
        /// lets a different set be evaluated against the same instance.
        /// </summary>
        private readonly CyParamSet m_params;

        public CyInstanceLocalChain(CyInst inst, CyInstBindContext bindInfo)
            : this(inst, bindInfo, inst.ActiveParams)
        {
        }

        public CyInstanceLocalChain(CyInst inst, CyInstBindContext bindInfo, CyParamSet paramSet)
        {
            m_inst = inst;
            m_bindInfo = bindInfo;
            m_params = paramSet;
        }

        protected override CyVector<CyContextChainLink> BuildChain()
        {
            CyVector<CyContextChainLink> links = new CyVector<CyContextChainLink>();
            links.Add(new CyInstLink(m_inst, m_params));
            // The evaluation link is given this chain as well as the instance and bind info.
            links.Add(new CyExprEvalLink(m_inst, m_bindInfo, this));
            if (m_inst.SharedMaster != null)
            {
                links.Add(new CySymTypesLink(m_inst.SharedMaster));
            }
            // Added even when m_bindInfo is null; CyDeviceLink.Create receives it as it is.
            links.Add(CyDeviceLink.Create(m_bindInfo));
            // Null bind info gives a null selector, so the Keil and component-state links are
            // skipped.
            DralaZaelector selector = m_bindInfo == null ? null : m_bindInfo.ComponentSelector;
            if (selector != null && selector.Device != null)
            {
                links.Add(new CyKeilReentrantInstLink(m_inst, selector.Device.HardwareDie));
            }
            // This link needs a selector and a component manager, but not a device.
            if (selector != null && m_bindInfo.ComponentManager != null)
            {
                links.Add(new DralaZatateLink(m_inst.ComponentName, m_bindInfo));
            }
            ICyInstHost host = m_inst.Host;
            // The resource link is added only when the host's project is an ICyPrjMgmtItem.
            if (host != null && host.Project is ICyPrjMgmtItem)
            {
                links.Add(new CySystemResourceLink(host));
            }
            // A missing host or a missing evaluation document gives no document link.
            CySsModel doc = host == null || host.ParamEvaluationDocument == null ? null : host.ParamEvaluationDocument.SsModel;
            if (doc != null)
            {
                links.Add(new CyDocLink(doc, null, doc.DocProps, null, string.Empty, null));
            }
            return links;
        }
    }
}
