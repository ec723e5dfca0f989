/*
 * Describes the customizer build mode setting as a tool-chain property: a string limited to the
 * Debug and Release resource values, Release by default, shown on the General page. It adds no
 * compile options, so it only records the mode for other code to read.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    public class CyCustomizerBuildModePropDesc : CyToolChainPropDesc
    {
        #region Constructor

        /// <summary>
        /// Passes orig straight to the base; this class adds no instance fields of its own.
        /// </summary>
        public CyCustomizerBuildModePropDesc(CyCustomizerBuildModePropDesc orig)
            : base(orig)
        { }

        /// <summary>
        /// Never adds compiler options; the value only picks the customizer build mode.
        /// </summary>
        public CyCustomizerBuildModePropDesc()
            :base(typeof(string),
                   ProtectedDefault,
                   new CyGetCompileOptions((desc, bag) => new List<string>()), null, null, null, true, InsensitiveBuildModeName)
        { }

        #endregion

        #region Protected Overrides

        /// <summary>
        /// Shares the General page with the customizer assembly references and customizer
        /// command-line options.
        /// </summary>
        protected override string ProtectedCategory
        {
            get { return CyPrjMgmtResource.GeneralPageName; }
        }

        protected override string ProtectedName
        {
            get { return CyPrjMgmtResource.CustomizerBuildMode; }
        }

        protected override string ProtectedDesc
        {
            get { return CyPrjMgmtResource.CustomizerBuildModeDescr; }
        }

        protected override System.Collections.ICollection ProtectedValues
        {
            // The only allowed values are Debug and Release.
            get { return new string[] { CyPrjMgmtResource.CustomizerBuildModeValue_Debug, CyPrjMgmtResource.CustomizerBuildModeValue_Release }; }
        }

        protected static object ProtectedDefault
        {
            // Release by default.
            get { return CyPrjMgmtResource.CustomizerBuildModeValue_Release; }
        }
    
        #endregion

        /// <summary>
        /// Fixed name passed to the base constructor, separate from the resource-based
        /// ProtectedName.
        /// </summary>
        public const string InsensitiveBuildModeName = "Customizer Build Mode";
    }

}
