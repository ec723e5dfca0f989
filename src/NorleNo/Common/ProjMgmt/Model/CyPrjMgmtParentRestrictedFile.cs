/*
 * Models a project-management file that may sit only under the parent kinds allowed by its
 * CyParentTypes value, and that can be neither cut nor copied. The parent check runs
 * CyPrjMgr.IsValidParent first and defers to the base check only when that passes. Instances built
 * from serialized data allow all parent types.
 */
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyPrjMgmtParentRestrictedFile
        : CyPrjMgmtFile
    {
        private CyParentTypes m_validParent;

        protected CyPrjMgmtParentRestrictedFile(ICyBaseContainer parent, CyPrjMgmtNameRestrictedFileSerialize serializedData)
            : base(parent, serializedData)
        {
            m_validParent = CyParentTypes.All;
        }

        public CyPrjMgmtParentRestrictedFile(CyAbsPath canonicalName, CyBuildType buildType, CyParentTypes validParent)
            : base(canonicalName, buildType, false)
        {
            m_validParent = validParent;
        }

        public override CyErr IsLegalParent(ICyBaseContainer potentialParent)
        {
            CyErr error = null;

            string message;
            // The message from a failed check becomes the returned error, and a null result means
            // the parent is legal.
            if (!CyPrjMgr.IsValidParent(potentialParent, m_validParent, out message))
            {
                error = new CyErr(message);
            }
            else
            {
                error = base.IsLegalParent(potentialParent);
            }

            return error;
        }

        public override bool CanCut
        {
		    get
		    {	
                return false;
		    }
        }

        public override bool CanCopy
        {
		    get
		    {	
                return false;
		    }
        }
    }
}
