/*
 * Supplies an expression context whose chain asks a device link first and a catalog placement link
 * second; the base class builds that chain once, on first use.
 */
using System;

using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    public class CyCatalogExpressionChain : CyContextChainBase
    {
        private readonly CyInstBindContext m_bindInfo;
        private readonly String m_placement;

        public CyCatalogExpressionChain(CyInstBindContext bindInfo, String placement)
        {
            m_bindInfo = bindInfo;
            m_placement = placement;
        }

        protected override CyVector<CyContextChainLink> BuildChain()
        {
            var result = new CyVector<CyContextChainLink>();
            // A null bind context is accepted here: the device link then gets a null selector
            // instead of the constructor failing.
            result.Add(new CyDeviceLink(m_bindInfo != null ? m_bindInfo.ComponentSelector : null));
            result.Add(new CyCatalogPlacementLink(m_placement));
            return result;
        }

    }
}
