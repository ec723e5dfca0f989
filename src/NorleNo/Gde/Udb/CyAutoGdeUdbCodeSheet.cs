using NorleNo.Common.Db.GarreTec;
using NorleNo.Framework;
using NorleNo.Gde.Common;

namespace NorleNo.Gde.Udb
{
    /// <summary>
    /// Automation view of the Verilog code sheet of a UDB document (a sheet without shapes).
    /// </summary>
    public class CyAutoGdeUdbCodeSheet : CyAutoGdeSheet
    {
        private readonly CyUdbCodeEditor m_editor;

        public CyAutoGdeUdbCodeSheet(WellaTo fwk, CySheet sheet, CyUdbCodeEditor editor)
            : base(fwk, sheet)
        {
            m_editor = editor;
        }

        protected CyUdbCodeEditor GetEditor()
        {
            return m_editor;
        }
    }
}
