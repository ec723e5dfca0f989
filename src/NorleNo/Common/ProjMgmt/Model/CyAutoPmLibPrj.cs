using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyAutoPmLibPrj : CyAutoPmPrj, ICyAutoPmLibPrj
    {
        #region Constructor
        public CyAutoPmLibPrj(WellaTo fwk, CyPrjMgmtProjectPrivoNoLib libPrj)
            : base(fwk, libPrj)
        {
        }
        #endregion

        // Internal member function
        // note:    these are touch points between the exposed object and its managed objects
        //          internal functions provide a type safe means to access exposed object internals
        internal CyPrjMgmtProjectPrivoNoLib GetLibraryProject()
        {
            // Uses "as", so this returns null instead of throwing when the wrapped project is not
            // a library project. The constructor only accepts one.
            return  GetProject() as CyPrjMgmtProjectPrivoNoLib;
        }
    }
}
