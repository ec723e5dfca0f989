/*
 * Subclasses the create action without overriding PerformAction or Undo, so running it performs
 * the same converter run and .sfr replacement; only Title and Description are overridden.
 */
using NorleNo.Extensions.Common;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.IDE
{
    /// <summary>
    /// Same conversion and compare-and-replace as the create action. Only the title differs.
    /// </summary>
    class CyIDEActionUpdateSfrFile : CyIDEActionCreateSfrFile
    {
        #region Constructors

        /// <summary>
        /// Adds no state; both arguments go to the base.
        /// </summary>
        public CyIDEActionUpdateSfrFile(CyPrjMgmtProjectPrivoNoExe p, CyIDEData data) : base(p,data)
        {

        }

        #endregion Constructors

        #region Properties

        public override string Title
        {
            get
            {
                return "Update peripheral register debug info file";
            }
        }

        /// <summary>
        /// Matches the base class's empty description.
        /// </summary>
        public override string Description
        {
            get
            {
                return string.Empty;
            }
        }

        #endregion Properties
    }
}
