/*
 * Builds new-symbol wizard info from only a component name, passing the base an empty color, a
 * null argument and an empty term list, and always asks for the wizard.
 */
using System;
using System.Drawing;
using System.Linq;

using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt.GUI
{
    internal class CyDisplayWizardSymbolWizardInfo : CyAutoPmNewSymbolWizardInfo
    {
        public CyDisplayWizardSymbolWizardInfo(string compName)
            : base(compName, Color.Empty, null, Enumerable.Empty<Tuple<string, CyAutoPmNewSymbolWizardInfo.CyAutoPmNewSymbolWizardTermType>>())
        {
        }

        public override bool DisplayWizard
        {
            get
            {
                return true;
            }
        }
    }
}
