using System.ComponentModel;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;

using NorleNo.Framework;
using NorleNo.Gde.Common;
using NorleNo.Gde.Common.Properties;
using NorleNo.Gde.Schematic;

namespace NorleNo.Gde.SchMacros
{
    /// <summary>
    /// Schematic editor class
    /// </summary>
    public class CySchMacroEditor : CySchematicEditor<CySchMacroDocument, CySchMacro>
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="project"></param>
        /// <param name="framework"></param>
        public CySchMacroEditor(CyPrjMgmtProject project,
            WellaTo framework,
            CySheet sheet,
            CySchMacroDocument parent)
            : base(project, framework, sheet, parent, true)
        {
        }

        #endregion

        /// <summary>
        /// Create the Editor menus.
        /// </summary>
        protected override void GetSystemReferencePopupMenu(ref CyPopupMenu popupMenu)
        {
        }

        /// <summary>
        /// Create the Editor menus.
        /// </summary>
        protected override void GetEditorSpecifiedPopupMenu(ref CyPopupMenu popupMenu)
        {
        }

        /// <summary>
        /// Create the Shape Editor menus.
        /// </summary>
        protected override void GetShapeEditorSpecifiedPopupMenu(ref CyPopupMenu popupMenu)
        {
        }

        /// <summary>
        ///  Can be dropped on itself
        /// </summary>
        protected override bool CanDropSelf
        {
            // Lets items be dragged and dropped within the same macro sheet.
            get { return true; }
        }

        public override string HelpTopic
        {
            get
            {
                // Help topic path used to open the macro editor help page.
                return "GDE/Schematic_Macro_Editor.htm";
            }
        }
    }
}
