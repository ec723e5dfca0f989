#region Using directives

using System.IO;

using NorleNo.Common.Base;

#endregion

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// This class serves as BaseClas of Arch Base objects.
    /// </summary>
    [CyTypeMapperAttribute]
    [CySerializable(Version = 1u)]
    [System.Runtime.InteropServices.Guid("F28DCDFF-E89D-4bae-9F62-A029A01D5731")]
    public class CyLogObject
    {
        // 
        // Constructor and its support methods
        // 


        /// <summary>
        /// Creates new Log Object
        /// </summary>
        public CyLogObject()
        {
        }

        protected CyLogObject(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }


        //
        //	Debug/Diagnostics (these never change semantics)
        //

        /// <summary>
        ///		This method should be called at various points to assert our
        ///		partial consistency.  The design is consistent when the
        ///		database is fully consistent, i.e., when all named, unnamed,
        ///		and NameTrees are simultaneously consistent.
        /// </summary>
        public virtual void AssertConsistent()
        {
        }

        /// <summary>
        /// Check the reference counting
        /// </summary>
                [System.Diagnostics.Conditional("DEBUG")]
        public virtual void AssertValid()
        {
            CyBlock _owner = m_owner;
            CyCarrier _carrier = m_carrier;
        }


        /// <summary>
        /// Prints itself in internal format.
        /// </summary>
        public virtual void Print(TextWriter dst, CyPrintStyle style)
        {
        }


        /// <summary>
        /// Prints itself in user format.
        /// </summary>
        public virtual void PrintUser(TextWriter dst, CyPrintStyle style)
        {
        }


        /// <summary>
        /// Check if the instance of object is instance of class Cell.
        /// </summary>
        ///
        public virtual bool IsCell
        {
            get { return false; }
        }




        /// <summary>
        /// True if this log item is a block.
        /// </summary>
        public virtual bool IsBlock
        {
            get { return false; }
        }


        /// <summary>
        /// Removes this object from its owner's and carrier's lists before clearing the links, so
        /// neither keeps a stale entry.
        /// </summary>
        public virtual void Detach()
        {
            if (m_owner != null)
            {
                m_owner.pvt_DetachOwned(this);
            }
            m_owner = null;


            if (m_carrier != null)
            {
                m_carrier.pvt_DetachCarried(this);
            }
            m_carrier = null;
        }


        /// <summary>
        /// Clears the owner of this object and removes this object
        /// from the passed block if that block still owns it.
        /// </summary>
        ///
        /// <param name="b">
        /// The block that owned this object
        /// </param>
        internal void pvt_DetachOwner(CyBlock b)
        {
            m_owner = null;
            if (b.DoesOwn(this))
            {
                b.pvt_DetachOwned(this);
            }

        }

        internal void pvt_DetachCarrier(CyCarrier c)
        {
            m_carrier = null;
            if (c.Carrying != null)
            {
                c.pvt_DetachCarried(this);
            }
        }
        
        //
        //Collaborations
        //

        /// <summary>
        /// Gets or sets the block that owns this object.
        /// </summary>
        public virtual CyBlock Owner
        {
            get { return m_owner; }
            // Moving to a new owner removes this object from the old one first; setting the same
            // owner again leaves the object as it is.
            set
            {
                if (m_owner == value)
                {
                    return;
                }
                if (m_owner != null && m_owner != value)
                {
                    m_owner.pvt_DetachOwned(this);
                }
                m_owner = value;
                if (m_owner != null)
                {
                    m_owner.pvt_AttachOwned(this);
                }
            }
        }

        /// <summary>
        /// Same rules as Owner: the old carrier drops this object before the new one adds it.
        /// </summary>
        public CyCarrier Carrier
        {
            get { return m_carrier; }
            set
            {
                if (m_carrier == value)
                {
                    return;
                }
                if (m_carrier != null && m_carrier != value)
                {
                    m_carrier.pvt_DetachCarried(this);
                }
                m_carrier = value;
                if (m_carrier != null)
                {
                    m_carrier.pvt_AttachCarried(this);
                }
            }
        }
        
        /// <summary>
        /// The carrier link is not serialized, so an object read back from an archive has no
        /// carrier until one is set again.
        /// </summary>
        private CyBlock m_owner;
        [CyNonSerializable()]
        private CyCarrier m_carrier;
    }
}
