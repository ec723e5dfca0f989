using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Context of the expressions of a schematic (annotations, formals): the parent instance's
    /// parameters when the schematic is elaborated under one, the component's expression
    /// functions, the device, the project's resources, then the schematic's own parameters and
    /// properties.
    /// </summary>
    public class CySchematicAnnotationChain : CyContextChainBase
    {
        private readonly ICyInstHost m_host;
        private readonly CyInstBindContext m_bindContext;

        public CySchematicAnnotationChain(ICyInstHost host, CyInstBindContext bindContext)
        {
            m_host = host;
            m_bindContext = bindContext;
        }

        protected ICyInstHost Host
        {
            get { return m_host; }
        }

        protected CyInstBindContext BindContext
        {
            get { return m_bindContext; }
        }

        protected override CyVector<CyContextChainLink> BuildChain()
        {
            CyVector<CyContextChainLink> links = new CyVector<CyContextChainLink>();
            CySsModel model = m_host.ParamEvaluationDocument.SsModel;
            CySymbol symbol = CySchematic.GetSymbol(m_host, m_bindContext);

            if (m_host.ParentInst != null)
            {
                links.Add(new CyInstLink(m_host.ParentInst));
            }
            links.Add(new CyExprEvalLink(model.CompName, m_bindContext));
            links.Add(CyDeviceLink.Create(m_bindContext));
            if (m_host.Project is ICyPrjMgmtItem)
            {
                links.Add(new CySystemResourceLink(m_host));
            }
            links.Add(new CyDocLink(model, m_host.ParamEvaluationDocument.Params, model.DocProps,
                symbol == null ? null : symbol.DefaultInstanceName, model.CompName,
                symbol == null ? null : symbol.GetVersion()));
            return links;
        }
    }
}
