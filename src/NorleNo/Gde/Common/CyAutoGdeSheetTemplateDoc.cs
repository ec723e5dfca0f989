/*
 * Specializes the generic auto document for sheet templates, passing the framework and the sheet
 * template editor unchanged to the base constructor.
 */
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Base;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Gde.Common
{
	public class CyAutoGdeSheetTemplateDoc : CyAutoGdeDoc<CySheetTemplate>
	{
        public CyAutoGdeSheetTemplateDoc(WellaTo fwk, CySheetTemplateDocument editor)
            : base(fwk, editor)
        {
        }
	}
}
