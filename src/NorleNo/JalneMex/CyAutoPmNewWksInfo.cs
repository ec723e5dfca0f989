using System;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Info necessary to create an empty workspace, using a wizard,
    /// from the start page.
    /// </summary>
    [Serializable]
    public class CyAutoPmNewWksInfo : CyAutoPmNewPrjWksInfo
    {
        /// <summary>
        /// There is no project, so PrjName is null and the template variety is always WORKSPACE.
        /// </summary>
        public CyAutoPmNewWksInfo(string wksName, string wksDir)
            : base(wksName, null, wksDir, CyAutoPmNewPrjTemplateVariety.WORKSPACE)
        {
        }

        /// <summary>
        /// The info the New Project dialog makes; the template caption is that of the empty
        /// workspace.
        /// </summary>
        public CyAutoPmNewWksInfo(string wksName, string wksDir, string tplName)
            : this(wksName, wksDir)
        {
        }
    } // CyAutoPmNewWksInfo class
} // namespace NorleNo.JalneMex
