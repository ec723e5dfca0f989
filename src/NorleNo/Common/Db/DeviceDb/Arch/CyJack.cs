using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// Connection point owned by a port or box. Name and signal are not stored here; they are
    /// looked up on the owner by JackIdx.
    /// </summary>
    [CySerializable]
    [Guid("630A1C49-404C-4bb3-962A-6F9F1A633B61")]
    [DebuggerDisplay("{Name}")]
    [CyTypeMapper]
    public class CyJack : IComparable<int>, IComparable<CyJack>
    {
        private string m_nameTag;
        private ICyJackOwner m_owner;
        private int m_jackIdx;
        private CyDirection m_direction;
        [CyNonSerializable] private CyWire m_wire;

        /// <summary>
        /// The constructor registers the jack with its owner, so creating it has that side effect
        /// even if the reference is discarded.
        /// </summary>
        public CyJack(ICyJackOwner owner, CyDirection direction, int ownerIdx, string nameTag)
        {
            m_nameTag = nameTag;
            Owner = owner;
            Direction = direction;
            JackIdx = ownerIdx;

            // Telling the owner about this children
            Owner.AddOwnedJack(this, ownerIdx);
        }

        /// <summary>
        /// Deserialization constructor; no field is set here.
        /// </summary>
        protected CyJack(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// The owning object of the Jack (i.e. PrivonoPort or CyBox).
        /// </summary>
        public ICyJackOwner Owner
        {
            [DebuggerStepThrough]
            get
            {
                return m_owner;
            }
            protected set
            {
                m_owner = value;
            }
        }

        /// <summary>
        /// nameTag is used to find the correct CyJack for a PrivonoPort.
        /// e.g. for Bus, nameTag will be the same as the index to differentiate which element of the bus is being set
        ///      for Port, nameTag will be 0
        ///      for Box,  nameTag will be 0
        /// </summary>
        public string NameTag
        {
            [DebuggerStepThrough]
            get
            {
                return m_nameTag;
            }
        }

        /// <summary>
        /// jackIdx is used to find the correct CyJack for a CyBox.  This should always coincide with the jack's linear index in a PrivonoPortExpr
        /// This is differentiated from nameTag in that you should use this to locate the Jack you are referencing on a Box
        ///      for Port, jackIdx will be 0
        ///      for Box,  jackIdx will be >= 0
        ///      for Bus,  jackIdx will also be >= 0
        /// </summary>
        public int JackIdx
        {
            [DebuggerStepThrough]
            get
            {
                return m_jackIdx;
            }
            protected set
            {
                m_jackIdx = value;
            }
        }

        /// <summary>
        /// The CyWire to which this Jack is attached / connected
        /// </summary>
        public CyWire Wire
        {
            [DebuggerStepThrough]
            get
            {
                return m_wire;
            }
            internal set
            {
                m_wire = value;
            }
        }

        /// <summary>
        /// Retrieve the name of the owned jack.
        /// Used for showing errors and comparisons
        /// </summary>
        public string Name
        {
            [DebuggerStepThrough]
            get
            {
                return Owner.GetOwnedJackName(JackIdx);
            }
        }

        public CyDirection Direction
        {
            [DebuggerStepThrough]
            get
            {
                return m_direction;
            }
            set
            {
                m_direction = value;
            }
        }

        public CySignal Signal
        {
            [DebuggerStepThrough]
            get
            {
                return Owner.GetOwnedJackSignal(JackIdx);
            }
        }

        public bool IsInputOutput
        {
            [DebuggerStepThrough]
            get
            {
                return (Direction == CyDirection.INOUT);
            }
        }

        public bool IsInput
        {
            [DebuggerStepThrough]
            get
            {
                return (Direction == CyDirection.IN) || IsInputOutput;
            }
        }

        public bool IsOutput
        {
            [DebuggerStepThrough]
            get
            {
                return (Direction == CyDirection.OUT) || IsInputOutput;
            }
        }

        /// <summary>
        /// Equal means the same owner object and the same JackIdx. NameTag, direction and wire are
        /// not compared.
        /// </summary>
        public static bool operator==(CyJack a, CyJack b)
        {
            if (object.ReferenceEquals(a, b))
            {
                return true;
            }
            
            if (object.ReferenceEquals(a, null) || object.ReferenceEquals(b, null))
	        {
                return false;
	        }

            return (a.Owner == b.Owner && a.JackIdx == b.JackIdx);
        }

        public static bool operator!=(CyJack a, CyJack b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return (this == obj as CyJack);
        }

        public override int GetHashCode()
        {
            return unchecked(RuntimeHelpers.GetHashCode(Owner) * 31 + JackIdx);
        }

        /// <summary>
        /// Connects a CyJack to the given CyWire
        /// </summary>
        public void ConnectToWire(CyWire wire)
        {
            // wire must not be null: the old wire is detached before AddJack runs. Detaching first
            // keeps the jack on at most one wire's list.
            if (Wire != null)
            {
                Wire.RemoveJack(this);
            }
            Wire = wire;
            Wire.AddJack(this);
        }

        #region IComparable<int> Members

        /// <summary>
        /// Compares JackIdx alone and ignores the owner.
        /// </summary>
        public int CompareTo(int other)
        {
            return m_jackIdx.CompareTo(other);
        }

        #endregion

        #region IComparable<CyJack> Members

        /// <summary>
        /// A null other sorts first. Jacks on two different CyBox owners order by box Location
        /// first. In every other case only JackIdx decides, so jacks with the same index on
        /// different ports compare as 0.
        /// </summary>
        public int CompareTo(CyJack other)
        {
            if (object.ReferenceEquals(other, null))
            {
                return 1;
            }
            if (!object.ReferenceEquals(m_owner, other.m_owner))
            {
                if (m_owner is CyBox && other.m_owner is CyBox)
                {
                    int locComp = m_owner.JackOwnerAsBox.Location.CompareTo(other.m_owner.JackOwnerAsBox.Location);
                    if (locComp != 0)
                    {
                        return locComp;
                    }
                }
            }
            return m_jackIdx.CompareTo(other.m_jackIdx);
        }

        #endregion

        public void SetSignal(CySignal cySignal)
        {
            // The signal lives on the owner under JackIdx, where the Signal getter reads it.
            Owner.SetOwnedJackSignal(JackIdx, cySignal);
        }
    }
}
