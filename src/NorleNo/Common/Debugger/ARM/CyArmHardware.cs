/*
 * Holds the fixed description of an ARM target (registers, address spaces, code range, endianness,
 * program counter index) and manages per-device access limits built from a device register map.
 * LoadRdlLimits looks a device up by silicon ID and revision and walks its register blocks
 * recursively. It collects a limit for each register that must not be read or may only be written,
 * then passes the list to the subclass's ApplyRdlLimits. UnLoadRdlLimits passes the same list to
 * UnApplyRdlLimits before emptying it. Backend and hardware addresses are converted through
 * ZalroVioAddress against the address spaces.
 */
using NorleNo.Common.Debugger.Extensions.Debugger;

namespace NorleNo.Common.Debugger.ARM
{
    public abstract class CyArmHardware : ICyArmHardware
    {
        private const int INVALID_RDL_VERSION = -1;

        /// <summary>
        /// Revision the current limits were loaded for; UNASSIGNED when none are loaded.
        /// </summary>
        private Db.DeviceDb.Catalog.CyDcSiliconRev m_rdlVersion;
        /// <summary>
        /// The same list instance is passed to both subclass hooks and reused across loads.
        /// </summary>
        private System.Collections.Generic.List<CyAddressSpaceLimit> m_rdlLimits;

        public abstract NorleNo.Common.Transport.CyPortAcquireData PortAcquireData { get; }
        public abstract IZalroVioControlRegister DebugControlRegister { get; }
        public abstract IZalroVioXferSizeRegister DebugTransferSizeRegister { get; }

        protected abstract void ApplyRdlLimits(System.Collections.Generic.IEnumerable<CyAddressSpaceLimit> limits);
        protected abstract void UnApplyRdlLimits(System.Collections.Generic.IEnumerable<CyAddressSpaceLimit> limits);

        /// <summary>
        /// Starts with no limits and an UNASSIGNED revision. The silicon revision register is
        /// created as an 8-bit register at the given address with no fields.
        /// </summary>
        protected CyArmHardware(Base.CyRegister[] registers, CyAddressSpace[] addrSpaces, CyAddressSpace defaultAddrSpace, string arch, uint pcIndex, NorleNo.Common.Transport.CyDataEncoding endian, uint siRevRegAddr, Base.CyPair<CyAddressSpace, Base.CyAddrRange> codeSpace)
        {
            GeneralRegisters = registers;
            AddressSpaces = addrSpaces;
            DefaultAddressSpace = defaultAddrSpace;
            CodeSpace = codeSpace;
            Architecture = arch;
            ProgramCounterIndex = pcIndex;
            DefaultEndian = endian;
            m_rdlVersion = Db.DeviceDb.Catalog.CyDcSiliconRev.UNASSIGNED;
            m_rdlLimits = new System.Collections.Generic.List<CyAddressSpaceLimit>();
            SiliconRevisionRegister = new Base.CyRegister(string.Empty, "Rev", siRevRegAddr, 8, null, null, false);
        }

        public NorleNo.Common.Transport.CyDataEncoding DefaultEndian { get; private set; }
        public Base.CyRegister[] GeneralRegisters { get; private set; }
        public CyAddressSpace[] AddressSpaces { get; private set; }
        public CyAddressSpace DefaultAddressSpace { get; private set; }
        public Base.CyPair<CyAddressSpace, Base.CyAddrRange> CodeSpace { get; private set; }
        public string Architecture { get; private set; }
        public uint ProgramCounterIndex { get; private set; }

        /// <summary>
        /// If the revision is unchanged and nothing is loaded, the unload is skipped because the
        /// list is already empty. A null register map yields an empty list, which is still applied,
        /// and the revision is still recorded.
        /// </summary>
        public void LoadRdlLimits(uint siliconID, Db.DeviceDb.Catalog.CyDcSiliconRev version, bool cord)
        {
            // Limits loaded earlier are removed first, so each load starts from an empty list.
            if (m_rdlVersion != version || m_rdlLimits.Count > 0)
            {
                UnLoadRdlLimits();
            }

            var dev = Db.DeviceDb.Catalog.CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice(siliconID, version);
            var reg = dev.RegisterMap;
            if(reg != null)
            { 
                foreach (var block in reg.Blocks)
                {
                    GetInvalidReadRegions(block, m_rdlLimits, cord);
                }
            }

            ApplyRdlLimits(m_rdlLimits);
            m_rdlVersion = version;
        }

        /// <summary>
        /// Unapplies before clearing so the subclass still sees the limits it applied.
        /// </summary>
        public void UnLoadRdlLimits()
        {
            m_rdlVersion = Db.DeviceDb.Catalog.CyDcSiliconRev.UNASSIGNED;
            UnApplyRdlLimits(m_rdlLimits);
            m_rdlLimits.Clear();
        }

        public Base.CyRegister SiliconRevisionRegister { get; private set; }

        /// <summary>
        /// Passes all address spaces to ZalroVioAddress and returns the error it reports through
        /// the out parameter.
        /// </summary>
        public virtual Base.CyErr CreateAddressFromBackend(uint beAddress, out ZalroVioAddress address)
        {
            Base.CyErr error;
            address = ZalroVioAddress.FromBackendAddress(AddressSpaces, beAddress, out error);
            return error;
        }

        /// <summary>
        /// Only the text before the first space is parsed, and the rest is dropped. For example,
        /// "0x1000 foo" gives region " foo" and pageStr "0x1000", which then goes to the uint
        /// overload. Text that fails to parse returns an error and leaves address null.
        /// </summary>
        public virtual Base.CyErr CreateAddressFromBackend(string beAddress, out ZalroVioAddress address)
        {
            address = null;
            ulong u = 0;
            var pageStr = beAddress;
            string region = string.Empty;
            if (pageStr.Contains(" "))
            {
                region = pageStr.Substring(beAddress.IndexOf(' '));
                pageStr = pageStr.Substring(0, beAddress.Length - region.Length);
            }

            if (!CyRadixConverter.TryParseUnsignedInt(pageStr, out u))
            {
                return new Base.CyErr("Unable to parse address : {0}", beAddress);
            }

            return CreateAddressFromBackend((uint)u, out address);
        }

        public virtual Base.CyErr CreateAddressFromHardware(uint hwAddress, out ZalroVioAddress address)
        {
            Base.CyErr error;
            address = ZalroVioAddress.FromHardwareAddress(AddressSpaces, hwAddress, out error);
            return error;
        }

        /// <summary>
        /// Each register adds at most one limit, block instances are walked recursively, and any
        /// other element type is ignored.
        /// </summary>
        private void GetInvalidReadRegions(Base.CyBlockElement element, System.Collections.Generic.List<CyAddressSpaceLimit> limits, bool cord)
        {
            var reg = element as Base.CyRegister;
            if (reg != null)
            {
                var limit = GetReadLimit(reg, cord);
                if(limit != null)
                {
                    limits.Add(limit);    
                }
            }
            else
            {
                var block = element as Base.CyBlockInst;
                if (block != null)
                {
                    foreach (var child in block.Elements)
                    {
                        GetInvalidReadRegions(child, limits, cord);
                    }
                }
            }
        }

        /// <summary>
        /// Any WriteOnly field makes the register unreadable (NoRead). When cord is false, any
        /// W1ToSet or W1ToClear field marks it WriteOnly. WriteOnly wins when both apply, and null
        /// means no limit. For example, a ReadWrite field plus a W1ToClear field gives a WriteOnly
        /// limit when cord is false and no limit when cord is true.
        /// </summary>
        protected virtual CyAddressSpaceLimit GetReadLimit(Base.CyRegister reg, bool cord)
        {
            var writeOnly = false;
            var readAccess = true;
            CyAddressSpaceLimit limit = null;
            
            //this block was requested to be handled with special 
            //case and didn't get fixed at the source
            if (reg.Name.StartsWith("UDB") && (reg.Name.EndsWith("F0") || reg.Name.EndsWith("F1")))
            {
                readAccess = false;
            }
            else
            {
                foreach (var field in reg.Fields)
                {
                    if (field.Access == Base.CyRegisterAccess.WriteOnly)
                    {
                        readAccess = false;
                    }
                    else if (!cord)
                    {
                        if (field.Access == Base.CyRegisterAccess.W1ToSet ||
                            field.Access == Base.CyRegisterAccess.W1ToClear)
                        {
                            writeOnly = true;
                        }
                    }
                }
            }

            if (writeOnly)
            {
                limit = new CyAddressSpaceLimit(reg.Address, reg.Size, CyAddressSpaceLimit.CyLimitTypes.WriteOnly);
            }
            else if (!readAccess)
            {
                limit = new CyAddressSpaceLimit(reg.Address, reg.Size, CyAddressSpaceLimit.CyLimitTypes.NoRead);
            }

            return limit;
        }

        /// <summary>
        /// The single ReadWrite field spans bits size-1 down to 0, for example bits 31..0 for size
        /// 32, and shares the register's name and description.
        /// </summary>
        protected static Base.CyRegister CreateSingleFieldRegister(string name, uint addr, uint size, string desc)
        {
            var fields = new Base.CyDictionary<string, Base.CyRegField>();
            var field = new Base.CyRegField(name, size - 1, 0, Base.CyRegisterAccess.ReadWrite, null, desc); // cross-platform doc 0,6: "If there is only one field in the register (that is, the register value), then the field must be the same width as the register and cover its entire range."
            fields.Add(field.Name, field);
            return new Base.CyRegister(string.Empty, name, addr, size, fields, desc, false);
        }
    }
}
