/*
 * Reuses the command-line string property for the customizer under the name "Command Line
 * Options". It has its own display name and description and appears on the general page rather
 * than the command-line page. Splitting the value into option arguments is inherited unchanged.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;

using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    public class CyCustomizerCmdLinePropDesc : CyCmdLinePropDesc
    {
        #region Constructor

        public CyCustomizerCmdLinePropDesc(CyCustomizerCmdLinePropDesc orig)
            : base(orig)
        { }

        public CyCustomizerCmdLinePropDesc() : base("Command Line Options", ProtectedDefault)
        { }

        #endregion

        #region Protected Overrides

        protected override string ProtectedName
        {
            get { return CyPrjMgmtResource.CustomizerCmdLine; }
        }

        protected static object Default
        {
            get { return CyPrjMgmtResource.CustomizerCmdLineDefault; }
        }

       protected override string ProtectedDesc
        {
            get { return CyPrjMgmtResource.CustomizerCmdLineDescr; }
        }

        protected override string ProtectedCategory
        {
            get { return CyPrjMgmtResource.GeneralPageName; } 
        }
      
        #endregion
    }

}
