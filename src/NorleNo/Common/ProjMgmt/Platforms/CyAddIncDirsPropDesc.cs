/*
 * Describes the "Additional Include Directories" toolchain property. Its value is a
 * colon-separated directory list on the General page, with a localized name and description and no
 * predefined value list.
 */
using System.Collections;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Common;

namespace NorleNo.Common.ProjMgmt.Platforms {
    public class CyAddIncDirsPropDesc : CyColonSepDirectoryPropDesc {
        public CyAddIncDirsPropDesc(CyAddIncDirsPropDesc orig)
            : base(orig) {

        }

        /// <summary>
        /// The default value passed to the base is a new, empty CyColonSepList.
        /// </summary>
        public CyAddIncDirsPropDesc(CyGetCompileOptions getAddIncDirsDel, CyPropValidator validator)
            : base(getAddIncDirsDel, ProtectedDefault, validator, "Additional Include Directories") {
        }

        #region Abstract Member Functions
        protected override string ProtectedCategory {
            get { return CyPrjMgmtResource.GeneralPageName; }
        }

        protected override string ProtectedName {
            get { return CyPrjMgmtResource.AddIncDirsName; }
        }

        protected override string ProtectedDesc {
            get { return CyPrjMgmtResource.AddIncDirsDesc; }
        }

        protected override ICollection ProtectedValues {
            get { return null; }
        }

        /// <summary>
        /// A fresh list is built on every read, so separate instances never share one default
        /// object.
        /// </summary>
        protected static object ProtectedDefault {
            get { return new CyColonSepList(); }
        }
        #endregion
    }
}
