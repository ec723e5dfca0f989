/*
 * Wraps one sheet for automation clients. The sheet is stored at construction and only read inside
 * SafeCallCustom lambdas, while the kind of sheet is answered from which automation interface the
 * concrete subclass implements.
 */
using NorleNo.Common.Db.GarreTec;
using NorleNo.Framework;
using NorleNo.JalneMex;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// Automation view of one sheet (page) of a design document. Calls run on the UI thread
    /// through SafeCall/SafeCallCustom.
    /// </summary>
    public abstract class CyAutoGdeSheet : CyAutoFwkBase, ICyAutoGdeSheet
    {
        private readonly CySheet m_sheet;

        protected CyAutoGdeSheet(WellaTo fwk, CySheet sheet)
            : base(fwk)
        {
            m_sheet = sheet;
        }

        protected CySheet GetSheet()
        {
            return m_sheet;
        }

        public bool IsEnabled
        {
            get { return SafeCallCustom(() => !m_sheet.Disabled); }
        }

        public bool IsSchematicSheet
        {
            // Answered from the runtime type of this wrapper alone, so it never touches the sheet
            // and needs no SafeCallCustom; AsSchematicSheet gives null exactly when this is false.
            get { return this is ICyAutoGdeSchematicSheet; }
        }

        public ICyAutoGdeSchematicSheet AsSchematicSheet
        {
            get { return this as ICyAutoGdeSchematicSheet; }
        }

        public bool IsGdeSheet
        {
            get { return this is ICyAutoGdeGdeSheet; }
        }

        public ICyAutoGdeGdeSheet AsGdeSheet
        {
            get { return this as ICyAutoGdeGdeSheet; }
        }

        public string SheetName
        {
            get { return SafeCallCustom(() => m_sheet.Name); }
        }
    }
}
