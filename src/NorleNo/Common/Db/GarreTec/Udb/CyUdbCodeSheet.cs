/*
 * Defines a sheet that cannot be deleted or renamed. The static factory builds it with the base
 * arguments "Verilog", 0 and "100" and registers it with the sheet manager in the same step.
 */
namespace NorleNo.Common.Db.GarreTec.Udb {
    using NorleNo.Common.Base;
    using System;
    using System.Runtime.InteropServices;

    [Guid("8475D07E-32AE-4982-B1B7-0ACE6CB55507"), CyTypeMapper, CySerializable(Version = 1)]
    public class CyUdbCodeSheet : CySheet {

        #region ICyArchivable Members

        protected CyUdbCodeSheet(CyArchiver ar) : base(ar) { }

        #endregion

        #region Constructor(s)
        protected CyUdbCodeSheet(CySheetMgr mgr)
            : base(mgr, "Verilog", 0, "100") { }
        #endregion

        #region Public Methods

        /// <summary>
        /// The constructors are protected, so outside subclasses this is the public way to get a
        /// sheet. It inserts the new sheet into mgr before returning it.
        /// </summary>
        public static CyUdbCodeSheet CreateSheet(CySheetMgr mgr) {
            CyUdbCodeSheet model = new CyUdbCodeSheet(mgr);

            mgr.Insert(model);

            return model;
        }

        #endregion

        #region Properties
        public override bool SupportsBeingDeleted {
            get {
                return false;
            }
        }

        public override bool SupportsBeingRenamed {
            get {
                return false;
            }
        }
        #endregion

    }

}
