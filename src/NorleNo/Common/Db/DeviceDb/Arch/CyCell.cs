using System;
using System.Diagnostics;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// CyCell bundles all details about a cell-like component, most importantly,
    /// its assigned/allocated location.
    /// </summary>
    [System.Runtime.InteropServices.Guid("77BD4A70-1B12-4c0a-B8AC-4486E21E342C")]
    [CyTypeMapper]
    [CySerializable]
    public class CyCell : CyComp
    {
        #region Constructor(s) And Finalizer

        /// <summary>
        /// Normal constructor.
        /// </summary>
        /// <param name="d">Design.</param>
        /// <param name="compDef">CompDef.</param>
        /// <param name="name">Name.</param>
        public CyCell(DralaLix d, CyCompDef compDef, CyName name)
            : base(d, compDef, name)
        {
            // Initialization
            m_location = null;
        }

        /// <summary>
        /// Serialization constructor.
        /// </summary>
        /// <param name="ar">Archive.</param>
        protected CyCell(CyArchiver ar) : base(ar) { }

        #endregion

        #region Public Methods

        /// <summary>
        /// Performs specialized validity assertion. We can assert more about
        /// Cells than other CyComp's.
        /// </summary>
        public override void AssertValid()
        {
            // Cells have exactly three kinds of signal connections (although I'm not
            // asserting which signal types they are):
            // 1) External pin (a.k.a. SPECIAL) connections
            // 2) Input connections where the cell input port is connected to
            //    the internal cell port/line where the signal arrives.
            // 3) Output connections where the cell output port is connected to
            //    the internal cell port/line that arrives from the cell correpsonding
            //    register or logic resource (i.e. UDB or IO).
            // Any other configuration is a result of a mistake somewhere in our tools.
            // More specifically, a situation where any of the 1st, second, or third
            // situation is asserted, but not at the same time per port will cause
            // the cell to not be able to connect to the interconnect resource.

            CyCarrier carrier = Carrier;

            // A cell that has not been placed into a carrier has nothing to check against, so the
            // assertion passes trivially.
            if (carrier == null)
                return;
            // Assumes the carrier of a cell is always a box; AsBox on another carrier kind is not
            // handled here.
            CyBox box = carrier.AsBox;
            foreach (CyPort port in this)
            {
                // External Connections
                CySignal portSignal = port.Signal;

                // Unconnected ports fall through to the jack check below, where a present jack
                // must then carry a null signal too.
                if (portSignal != null)
                {
                    // External pin connections are exempt from the jack comparison because they
                    // leave the chip rather than arrive through the box.
                    if (portSignal.IsExternalPin)
                        continue;
                }

                // Internal ports have no jack of their own, so only regular ports are compared
                // against jack zero of the box.
                if (!box.IsInternalPort(port))
                {
                    // Regular port connection.
                    CyJack jack = box.GetJack(port, 0);

                    // A missing jack is tolerated; only a jack that exists must carry the same
                    // signal as the port.
                    if (jack != null)
                        Trace.Assert(portSignal == jack.Signal);
                }
            }
        }

        /// <summary>
        /// Returns the associated chip.
        /// </summary>
        public CyChip Chip
        {
            get { return Design.Chip; }
        }

        /// <summary>
        /// Returns the cell location, or null if not located yet.
        /// </summary>
        public CyLocation Location
        {
            get { return m_location; }
        }

        /// <summary>
        /// Specialized version of SetLocation that enforces the type of the location.
        /// </summary>
        /// <param name="value">Location value.</param>
        protected void SetLocation(CyLocation value)
        {
            // Stores the value as given; passing null returns the cell to the unlocated state seen
            // by Location.
            m_location = value;
        }

        /// <summary>
        /// Asserts that this comp is indeed a cell (instead of being implemented as a hod).
        /// </summary>
        public override bool IsCell { get { return true; } }

        /// <summary>
        /// Returns the config bytes that need to be stored in some bankX file
        /// (where X is the cell block).
        /// </summary>
        public virtual CyConfigBits GetConfigBits()
        {
            // Base cells contribute no config bytes; subclasses that own bank bits override this.
            return null;
        }
        
        #endregion

        #region Private Members

        private CyLocation  m_location;

        #endregion
    }
}
