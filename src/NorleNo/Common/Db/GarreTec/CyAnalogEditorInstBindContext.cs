using System;
using NorleNo.Common.ProjMgmt.Library;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Binding for the analog editor: the host's project, with the versions picked for a given
    /// device.
    /// </summary>
    public class CyAnalogEditorInstBindContext : CyEditorInstBindContext
    {
        private readonly DralaZaelector m_selector;

        public CyAnalogEditorInstBindContext(ICyInstHost host, DralaZaelector selector)
            : base(host)
        {
            m_selector = selector;
        }

        public override DralaZaelector ComponentSelector
        {
            get { return m_selector; }
        }
    }
}
