using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// Chip models all chip bits of interest. For the most part, a chip can be
    /// viewed as a hod.
    /// </summary>
    public abstract class CyChip : CyHod, IEnumerable<CyCarrier>
    {
        #region Public Members

        /// <summary>
        /// Returns the associated design.
        /// </summary>
        public override DralaLix Design
        {
            get { return m_design; }
        }

        /// <summary>
        /// Returns device node that represents the internal node from the device repositry.
        /// </summary>
        public ICyDcDevice DeviceNode
        {
            get { return m_devNode; }
        }

        /// <summary>
        /// Prints chip in a horrible "dump" format, and written to a file,
        /// "p3archdump.txt", in the current working directory, when no reason is given.
        /// </summary>
        /// <param name="reason">The reason why the function was called. The chip is printed only when this is null.</param>
        public void DebugPrintChip(String reason)
        {
            bool willDebugPrintChip = true;
            // The true initialiser is immediately overwritten, so printing depends solely on
            // reason being null.
            willDebugPrintChip = false;
            if (reason == null)
                willDebugPrintChip = true;

            if (willDebugPrintChip)
            {
                // Overwrites any existing dump in the current working directory on every printing
                // call.
                using (TextWriter tw = new StreamWriter("p3archdump.txt"))
                {
                    // Indent width of four spaces per nesting level in the dump.
                    CyPrintStyle style = new CyPrintStyle(4);
                    tw.WriteLine("{   DebugPrintChip ...");
                    this.Print(tw, style);
                    tw.WriteLine("    ... DebugPrintChip\n}");
                    tw.Flush();
                }
            }
        }   
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="design"></param>
        /// <param name="loc"></param>
        /// <param name="devNode">Device node of the device repositry which represents this device.</param>
        protected CyChip(DralaLix design, CyLocation loc, ICyDcDevice devNode)
            : base(null, loc)
        {
            // The chip passes a null owner to CyHod, making it the root of the carrier tree; the
            // design is kept here instead.
            m_design = design;
            m_devNode = devNode;
        }

        #endregion

        #region IEnumerable<CyCarrier> Members

        public abstract IEnumerator<CyCarrier> GetEnumerator();

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Public Members (virtual)

        /// <summary>
        /// Returns data structure which contains the info required for serialization.
        /// </summary>
        public virtual CyChipSerData SerializationData()
        {
            // Builds a fresh snapshot each call, walking the whole carrier tree at construction
            // time.
            return new CyChipSerData(this);
        }       

        #endregion

        #region Private Members

        private readonly DralaLix    m_design;
        private readonly ICyDcDevice m_devNode;

        #endregion
    }
}
