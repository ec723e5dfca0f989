/*
 * Base for physical carriers in the device architecture. Each carrier has an owner, a location, a
 * sort key and at most one carried logical object. The key packs a registered type hash into the
 * top 16 bits and the location below it, and CompareTo orders carriers by that key. Names are
 * looked up lazily through the owner's Design on first access. The disabled state can be set
 * directly or follow the owner chain. Attaching, detaching and disposal keep the carrier and the
 * carried object linked in both directions.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [Guid("4E7DEA50-32A8-40a9-B44B-964F5D5B52DC")]
	[CySerializable( Version=1 )]
	[CyTypeMapper]
    public abstract class CyCarrier
        : IComparable<CyCarrier>,
          IDisposable
    {
        #region Instance variables
        private CyName m_name;
        private CyName m_baseName;
        protected CyLocation m_location;
        private long m_key;
        /// <summary>
        /// The logical object currently placed on this carrier, or null.
        /// </summary>
        private CyLogObject m_carrying;
		protected CyHod m_owner;
		/// <summary>
		/// OWNER means "ask the owner"; the constructor starts every carrier in that state.
		/// </summary>
		CyDisabled m_isDisabled;
        #endregion

        #region Constructor
		/// <summary>
		/// Registers itself with a non-null owner right away, so the owner already knows this
		/// carrier before any subclass constructor runs.
		/// </summary>
		protected CyCarrier( CyHod owner, CyLocation loc )
		{
			// Set the name later
			m_name = null;
			m_location = loc;
			m_key = GetKey(this.GetType(), loc);
			m_carrying = null;
			m_owner = owner;
			m_isDisabled = CyDisabled.OWNER;
            if (owner != null)
            {
                owner.SetOwning(this);
            }
		}

        protected CyCarrier( CyArchiver ar )
        {
            ZalroVio.SuppressUnused(ar);
        }
        #endregion // Constructor

		#region Member functions
		#region Name
		/// <summary>
		/// Both name properties check m_name, so the first read of either one fills both through
		/// CacheNames.
		/// </summary>
		public virtual CyName Name
		{
			get
			{
				if (m_name == null)
					CacheNames();
				return m_name;
			}
		}

		public virtual CyName BaseName
		{
			get
			{
				if (m_name == null)
					CacheNames();
				return m_baseName;
			}
		}

		public virtual  string GenerateBaseName()
		{
            return GetType().Name;
		}

		/// <summary>
		/// Requires a Design, which comes from the owner. The full name is the base name, then "@",
		/// then the location's name form, for example "CyFoo@X1Y2" for base "CyFoo" and location
		/// text "X1Y2".
		/// </summary>
		protected virtual void CacheNames()
		{
			CyNameMgr nm = this.Design.NameMgr;
			string bn = GenerateBaseName();
			m_baseName = nm.FindName( bn );
			m_name = nm.FindName( bn+"@"+m_location.LocationForName);
		}
		#endregion // Name

		public virtual void Print( TextWriter dst, CyPrintStyle style )
		{
			style.PrintIndent( dst );
			dst.Write( "[{0}] ", GetType().Name );
			dst.Write( Name.Value );
			dst.WriteLine();
			return;
		}

		/// <summary>
		/// Puts the type hash in bits 48 to 63 and ORs in the location value. For example, hash 3
		/// gives 0x0003000000000000 | location. A hash of 0 means the type was never registered,
		/// which the assertion reports.
		/// </summary>
		public static long GetKey(System.Type carrierType, CyLocation loc)
		{
			ushort hash = CyCarrierTypeHash.GetHash(carrierType);
            Trace.Assert(hash != 0, carrierType.Name + " not registered with CarrierTypeHash: cyp3fit.cs InitializeTypes()" );
			long key = ((long) hash << 48) | loc.GetLocationAsLong();
			return key;
		}

        #region IComparable Members
        public long Key
        {
            get
            {
                return m_key;
            }
        }

        /// <summary>
        /// A null other sorts before this carrier. Otherwise carriers are ordered by key, which
        /// means by type hash first and location second.
        /// </summary>
        public int CompareTo(CyCarrier other)
        {
            if (Object.ReferenceEquals(other, null))
            {
                return 1;
            }

            return m_key.CompareTo(other.m_key);
        }
        #endregion // IComparable Members

		public virtual void AssertConsistent()
		{
			return;
		}

        /// <summary>
        /// Compiled in only for DEBUG builds. It checks that the carried object points back to this
        /// carrier and that the owner lists this carrier as owned.
        /// </summary>
        [Conditional("DEBUG")]
        public virtual void AssertValid()
        {
            CyLogObject x = this.Carrying;
            if (x != null)
            {
                Trace.Assert(this == x.Carrier);
            }
            if (this.Owner != null)
            {
                Trace.Assert(this.Owner.DoesOwn(this));
            }
		}

		public virtual void SanityCheck()
		{
			return;
		}

		#region Owner
		public virtual CyHod Owner
		{
			get
			{
				return m_owner;
			}
			// Registers with the new owner only if it does not already own this carrier, so the
			// same value can be assigned again without registering twice.
			set
			{
				m_owner = value;
				if ( m_owner != null && !m_owner.DoesOwn( this ) )
				{
					m_owner.SetOwning( this );
				}
			}
		}
		#endregion // Owner

		#region IsDisabled
		public void SetDisabledState(CyDisabled state)
		{
			m_isDisabled = state;
		}

		/// <summary>
		/// With OWNER, the answer comes from the owner, recursively up the chain, and a carrier
		/// with no owner counts as enabled. Otherwise only FORSURE counts as disabled.
		/// </summary>
		public bool IsDisabled
		{
			get
			{
				if(m_isDisabled == CyDisabled.OWNER)
				{
					if(this.Owner == null)
						return false;
					else
						return this.Owner.IsDisabled;
				}
				return m_isDisabled == CyDisabled.FORSURE;
			}
		}
		#endregion // IsDisabled

		#region Carrying
        public CyLogObject Carrying
        {
            get
            {
                return m_carrying;
            }
        }

		/// <summary>
		/// When a different object was already carried, it is detached from this carrier first.
		/// Callers must then set the new object's carrier themselves, as the note inside says.
		/// </summary>
		internal void pvt_AttachCarried( CyLogObject o )
		{
			if ( (m_carrying != null) && (m_carrying != o) )
			{
				// Important - don't IGNORE the return value from DetachCarrier()
				// Unfortunately, we don't have access to the new carrier here - so caller must call SetCarrier.
				m_carrying.pvt_DetachCarrier( this );
			}
			m_carrying = o;
		}

		public bool IsCarryingBlock
		{
			get
			{
				CyLogObject carried = this.Carrying;
				return ( carried != null ) && ( carried is CyBlock );
			}
		}
		public bool IsCarryingCell
		{
			get
			{
				CyLogObject carried = this.Carrying;
				return ( carried != null ) && ( carried is CyCell );
			}
		}
		public CyBlock CarriedAsBlock
		{
            get
            {
                return m_carrying as CyBlock;
            }
		}
		public CyCell CarriedAsCell
		{
            get
            {
                return m_carrying as CyCell;
            }
		}
		#endregion // Carrying
		#region  Design
		/// <summary>
		/// Null when there is no owner, so Chip, DB and CacheNames depend on an owner being set.
		/// </summary>
		public virtual DralaLix Design
		{
			get
			{
				if ( m_owner == null ) return null;
				return m_owner.Design;
			}
		}
		#endregion // Design

		#region Chip
		public CyChip Chip
		{
			get
			{
				return this.Design.Chip;
			}
		}
		#endregion // Chip

		#region DB
		public CyDB DB
		{
			get
			{
				return this.Design.DB;
			}
		}
		#endregion // DB

        public virtual bool IsBox
        {
            get
            {
                return false;
            }
        }

		public virtual bool IsBus
		{
			get
			{
				return false;
			}
		}

        public virtual bool IsHod
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// These casts throw InvalidCastException when the carrier is not that kind; check IsBox,
        /// IsBus or IsHod first.
        /// </summary>
        public CyBox AsBox
        {
            get
            {
				return (CyBox)this;
            }
        }
        public CyBus AsBus
		{
			get
			{
				return (CyBus)this;
			}
		}

		public CyHod AsHod
		{
			get
			{
				return (CyHod)this;
			}
		}
		/// <summary>
		/// Clears this side of the link first, then asks the object to drop its carrier only if it
		/// still has one.
		/// </summary>
		internal void pvt_DetachCarried( CyLogObject o )
		{
			m_carrying = null;
            if (o.Carrier != null)
            {
                o.pvt_DetachCarrier(this);
            }
		}

		public CyLocation Location
		{
			get
			{
				return m_location;
			}
		}

		/// <summary>
		/// Detaches the carried object, then skips finalization because cleanup is already done.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		//Carries out the disposal
		protected virtual void Dispose(bool isDisposing)
		{
			//Detach the carrying object from the carrier
			if (isDisposing)
			{
				if ( this.Carrying != null )
					this.pvt_DetachCarried( this.Carrying );
			}
		}

		/// <summary>
		/// The finalizer passes false, so it does no detaching.
		/// </summary>
		~CyCarrier()
		{
			Dispose(false);
		}
        #endregion
    }
}
