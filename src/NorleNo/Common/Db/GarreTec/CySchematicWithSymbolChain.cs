using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The schematic's context with the enum types of its symbol, for evaluating the formals
    /// taken from the symbol.
    /// </summary>
    public class CySchematicWithSymbolChain : CySchematicAnnotationChain
    {
        public CySchematicWithSymbolChain(ICyInstHost host, CyInstBindContext bindContext)
            : base(host, bindContext)
        {
        }

        protected override CyVector<CyContextChainLink> BuildChain()
        {
            CyVector<CyContextChainLink> links = base.BuildChain();
            CySymbol symbol = CySchematic.GetSymbol(Host, BindContext);
            if (symbol != null)
            {
                links.Insert(links.Count - 1, new CySymTypesLink(symbol));
            }
            return links;
        }
    }
}
