/*
 * Installs a generated pack into the IDE by unzipping it, but only after checking that the
 * project's selected device and the MDK version found at the saved IDE path are supported.
 * PerformAction runs these checks first and returns the first failing error unchanged, so the
 * unzip runs only when every check passes.
 */
#region Using

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Extensions.Gde;

#endregion

namespace NorleNo.Common.ProjMgmt.IDE.CmsisPack
{
    internal class CyPackInstallAction : CyAction, ICyIDEAction
    {
    #region Constructors
    
        public CyPackInstallAction (CyPrjMgmtProjectPrivoNoExe p, CyIDEData data) : base (p, data)
        {    
        }
            
    #endregion
    
    #region ICyIDEAction Members

        public CyErr PerformAction ()
        {
            // The checks must come first; if the unzip ran without them, a pack could be installed
            // for an unsupported device or MDK.
            CyErr err = VerifyWeCanProceed ();
            if (err.IsOk)
            {
                err = CyPackUtils.RunPackUnzip (Project, Data);
            }
            
            return err;
        }
        
        public string Title
        {
            get
            {
                return string.Format (@"Install the generated pack {0} in {1}.", Data.PackName.FullPackName, CyIDEExportManager.UVisionProductName);
            }
        }
        
        public string Description { get { return string.Empty; } }
                        

        /// <summary>
        /// Nothing is reverted, so the unzipped pack stays in place.
        /// </summary>
        public void Undo ()
        {
        }

    #endregion
    
    #region Utils
    
        private CyErr VerifyWeCanProceed ()
        {
            CyErr err = CyPackGenerateAction.IsSupportedDevice (Project.SelectedDevice);
            if (err.IsOk)
            {
                CyPrjMgr app = CyPrjMgr.GetAppPlugin ();
                CyPrjMgmtSettings settings = app.Settings;
                // The version comes from the IDE path last saved in the plugin settings; if it
                // can't be read, that error becomes the result.
                CyRsltOrErr<CyVersion> m = CyPackUtils.GetMdkVersion (settings.LastUVision5Path);
                if (m.IsOk)
                {
                    err = CyPackUtils.IsSupportedMdkVersion (m.Value);
                }
                else
                {
                    err = m.Error;
                }
            }
            
            return err;        
        }
    

        #endregion
    }
}
