/*
 * Models a generated project file. Restore rebuilds one from serialized data through the protected
 * constructor, then runs DeserializationCleanup against the parent and returns either the instance
 * or the cleanup error. The public constructor builds one directly from a path and build type.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
	// a project file that is generated rather than authored by the user
	public class CyPrjMgmtFileGenerated : CyPrjMgmtFile
	{
        public static CyRsltOrErr<CyPrjMgmtFileGenerated> Restore(ICyBaseContainer parent,
														   CyPrjMgmtFileGeneratedSerialize serializedData)
		{
            CyPrjMgmtFileGenerated newInst = new CyPrjMgmtFileGenerated(parent, serializedData);

			// If cleanup fails, the half-restored instance is discarded and only the error is
			// returned to the caller.
			CyErr err = newInst.DeserializationCleanup(parent);
			if (!err.IsOk)
                return new CyRsltOrErr<CyPrjMgmtFileGenerated>(err);

            return new CyRsltOrErr<CyPrjMgmtFileGenerated>(newInst);
		}

		// constructors
        protected CyPrjMgmtFileGenerated(ICyBaseContainer parent, CyPrjMgmtFileGeneratedSerialize serializedData)
            : base(parent, serializedData)
		{
		}

        public CyPrjMgmtFileGenerated(CyAbsPath canonicalName, CyBuildType buildType)
            : base(canonicalName, buildType, false)
        {
        }


		/// <summary>
		/// Cutting is refused for every instance of this type, whatever its state.
		/// </summary>
		public override bool CanCut { get { return false; } }		

	}
}
