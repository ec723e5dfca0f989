/*
 * Abstract base carrying the workspace name, project name, target directory and template kind for
 * a new project or workspace. A derived class sets them once through the protected constructor,
 * and the private setters keep code outside the class from changing them.
 */
using System;

namespace NorleNo.JalneMex
{
    [Serializable]
    public abstract class CyAutoPmNewPrjWksInfo : CyAutoMarshalByRefObject
    {
        protected CyAutoPmNewPrjWksInfo(string wksName, string prjName, string wksOrPrjDir, CyAutoPmNewPrjTemplateVariety tplVariety)
        {
            WksName = wksName;
            PrjName = prjName;
            WksOrPrjDir = wksOrPrjDir;
            TemplateVariety = tplVariety;
        }

        public string WksName { get; private set; }
        public string PrjName { get; private set; }
        public string WksOrPrjDir { get; private set; }
        public CyAutoPmNewPrjTemplateVariety TemplateVariety { get; private set; }

        // Names the New Project dialog reads for the same values.
        public string Name { get { return PrjName; } }
        public string Location { get { return WksOrPrjDir; } }
    } // CyAutoPmNewPrjWksInfo class
} // namespace NorleNo.JalneMex
