/*
 * Describes one named debugger memory region by its size, its debugger and hardware base
 * addresses, and a changeable list of CyAddressSpaceLimit entries, each pairing an address range
 * with flag bits. GetLimits returns the limits whose ranges overlap a queried range. ContainsLimit
 * narrows that result to a yes/no test for chosen flags. Equality and hashing use only the name
 * and the two addresses, so instances that differ in size, description or limits still compare
 * equal.
 */
using System.Collections.Generic;

using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger
{
    public class CyAddressSpace
    {
        /// <summary>Automation wrapper over this address space.</summary>
        public NorleNo.JalneMex.ICyAutoDbgAddrSpace CreateAutoDbgAddrSpaceProxy()
        {
            // Builds a new automation wrapper on each call, passing the framework instance and
            // this object.
            return new CyAutoDbgAddressSpace(NorleNo.Framework.WellaTo.MainFramework, this);
        }


        #region Member Variables
        public readonly string Name;
        public readonly string Description;
        public readonly ulong DebuggerAddress;
        public readonly ulong HardwareAddress;
        public readonly ulong Size;
        public readonly bool UserVisible;
        public readonly ulong InitialOffset;

        private readonly List<CyAddressSpaceLimit> m_limits;
        #endregion

        #region Constructors

        public CyAddressSpace(string name, string desc, ulong size, ulong debugAddr, ulong hwAddr)
            : this (name, desc, size, debugAddr, hwAddr, new CyAddressSpaceLimit[]{}, true, 0)
        {            
        }

        public CyAddressSpace(string name, string desc, ulong size, ulong debugAddr, ulong hwAddr, bool userVisible)
            : this(name, desc, size, debugAddr, hwAddr, new CyAddressSpaceLimit[] { }, userVisible, 0)
        {               
        }

        public CyAddressSpace(string name, string desc, ulong size, ulong debugAddr, ulong hwAddr, CyAddressSpaceLimit[] limits)
            : this(name, desc, size, debugAddr, hwAddr, limits, true, 0)
        {
        }

        public CyAddressSpace(string name, string desc, ulong size, ulong debugAddr, ulong hwAddr, 
                    CyAddressSpaceLimit[] limits, bool userVisible, ulong initialOffset)
        {
            Name = name;
            Description = desc;
            Size = size;
            DebuggerAddress = debugAddr;
            HardwareAddress = hwAddr;
            UserVisible = userVisible;
            InitialOffset = initialOffset;
            
            // Copies the caller's array, so later changes to that array do not reach this list; a
            // null array throws ArgumentNullException here.
            m_limits = new List<CyAddressSpaceLimit>(limits);
        }
        #endregion

        #region Public Methods
        public IEnumerable<CyAddressSpaceLimit> Limits
        {
            // Returns the live list rather than a snapshot, so later AddLimit and RemoveLimit
            // calls show through it.
            get { return m_limits; }
        }

        public void AddLimit(CyAddressSpaceLimit limit)
        {
            m_limits.Add(limit);
        }

        public bool RemoveLimit(CyAddressSpaceLimit limit)
        {
            // List.Remove matches by Equals, which CyAddressSpaceLimit does not override, so only
            // that same instance is removed, first occurrence only; returns false if it is absent.
            return m_limits.Remove(limit);
        }

        public override string ToString()
        {
            return Name;
        }

        public bool ContainsLimit(ulong start, ulong size, CyAddressSpaceLimit.CyLimitTypes limit)
        {
            CyAddressSpaceLimit[] limits = GetLimits(start, size);
            foreach (CyAddressSpaceLimit adrLimit in limits)
            {
                // True once any overlapping limit shares a bit with the mask: a limit of
                // NO_READ|CLEAR_ON_READ (0x05) matches a query for CLEAR_ON_READ (0x04) but not
                // one for NO_WRITE (0x02).
                if ((adrLimit.Limitation & limit) > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public CyAddressSpaceLimit[] GetLimits(ulong start, ulong size)
        {
            return GetLimits(new CyAddrRange(start, size));
        }

        public CyAddressSpaceLimit[] GetLimits(CyAddrRange range)
        {
            CyVector<CyAddressSpaceLimit> applicablelimits = new CyVector<CyAddressSpaceLimit>();

            foreach (CyAddressSpaceLimit candidateLimit in Limits)
            {
                // A limit counts when the & of its range and the queried range is not empty;
                // matches keep their list order in the result.
                CyAddrRange intersection = range & candidateLimit.Range;

                if (!intersection.IsEmpty)
                {
                    applicablelimits.Add(candidateLimit);
                }
            }

            return applicablelimits.ToArray();
        }

        public override bool Equals(object obj)
        {
            CyAddressSpace addressSpace = obj as CyAddressSpace;

            if (addressSpace == null || GetType() != addressSpace.GetType())
            {
                return false;
            }
            else
            {
                return Name == addressSpace.Name &&
                       DebuggerAddress == addressSpace.DebuggerAddress &&
                       HardwareAddress == addressSpace.HardwareAddress;
            }
        }

        public override int GetHashCode()
        {
            // Equal instances share HardwareAddress, so their hashes agree; in an unchecked
            // context the cast keeps only the low 32 bits.
            return (int) HardwareAddress;
        }
        #endregion
    }
}
