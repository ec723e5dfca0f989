using System.Collections.Generic;
using System.Linq;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources.GlobalSignals
{
    /// <summary>
    /// The voltage references of an M0S8 device: the bandgap and half of VDDA. A reference
    /// instance must name one of them and drive something.
    /// </summary>
    public class CyM0S8VRefModel : CyPkVRefModel
    {
        public const string BandgapID = "Bandgap";
        public const string VddaDiv2ID = "Vdda_Div_2";

        private static readonly Dictionary<string, string> s_vrefs = new Dictionary<string, string>
        {
            { BandgapID, "Bandgap" },
            { VddaDiv2ID, "Vdda/2" },
        };

        public CyM0S8VRefModel(ICyResourceModelMgr mgr, WellaTo fwk)
            : base(mgr, fwk)
        {
        }

        protected override void CheckIndividualVrefConnections()
        {
            foreach (CyPkVRefInfo vref in m_vrefs)
            {
                if (!s_vrefs.ContainsKey(vref.Id ?? string.Empty))
                {
                    vref.AddError(new CyErr("'{0}' names no voltage reference of this device.", vref.Name), vref.VRef);
                }
                else if (vref.TargetCount == 0)
                {
                    vref.AddInfo(new CyErr("The voltage reference '{0}' drives nothing.", vref.Name), vref.VRef);
                }
            }
        }

        /// <summary>
        /// Each reference of an M0S8 is one fixed signal: any number of instances may share it, so
        /// references never conflict.
        /// </summary>
        protected override void CheckVrefVersionAndConflicts()
        {
        }

        public override IEnumerable<string> VRefIDs
        {
            get { return s_vrefs.Keys.ToList(); }
        }

        public override string GetVRefName(string vRefID)
        {
            string name;
            return s_vrefs.TryGetValue(vRefID, out name) ? name : vRefID;
        }

        public override string VRefDefaultID
        {
            get { return BandgapID; }
        }
    }
}
