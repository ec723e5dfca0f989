/*
 * Exposes debugger state to an automation interface through proxy classes for a component's
 * registers, local variables, target memory, address spaces and breakpoints. Each proxy derives
 * from CyAutoFwkBase and takes the framework object in its constructor. A proxy that wraps a
 * single debugger object holds it in a WeakReference and resolves it through Strong inside its
 * members. Member bodies run inside SafeCall, which yields a CyAutoErr, or SafeCallCustom, which
 * yields a value; out parameters are filled from locals captured by those delegates only after the
 * call returns. Collection properties build new lists of new proxies on every read, and data comes
 * from the application plugin's BackendWrapper or DebugInterfaceMgr, fetched anew on each use.
 */
using System;
using System.Collections.Generic;
using System.Drawing;


using NorleNo.Framework;
using NorleNo.JalneMex;
using NorleNo.Common.Debugger.Extensions.Components;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Exposes the registers of one component instance. The instance is held only weakly, so this
    /// proxy does not keep it alive, and every member resolves it again.
    /// </summary>
    public class CyAutoDbgCompToolWindow : CyAutoFwkBase, ICyAutoDbgCompToolWindow, ICyAutoDbgRegWindow
    {
        /// <summary>
        /// Set once in the constructor and never replaced; the instance is reached only through
        /// GetComponentInst.
        /// </summary>
        WeakReference m_compInst = null;

        public CyAutoDbgCompToolWindow(WellaTo fwk, CyComponentInst compInst) : base(fwk)
        {
            m_compInst = new WeakReference(compInst);
        }

        /// <summary>
        /// Called only from inside SafeCall and SafeCallCustom delegates, so the weak reference is
        /// resolved within those wrappers. Strong is passed a message about access after
        /// application teardown.
        /// </summary>
        private CyComponentInst GetComponentInst()
        {
            return Strong<CyComponentInst>(m_compInst, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        #region ICyAutoDbgCompToolWindow members

        /// <summary>
        /// Builds a fresh list on every read, with one new CyAutoDbgReg per register in
        /// ci.Registers order. Proxies are not cached, so two reads give distinct objects for the
        /// same register. An instance with no registers yields an empty list.
        /// </summary>
        public IEnumerable<ICyAutoDbgReg> Registers
        {
            get 
            {
                return SafeCallCustom(delegate()
                {
                    List<ICyAutoDbgReg> regs = new List<ICyAutoDbgReg>();

                    CyComponentInst ci = GetComponentInst();

                    foreach (CyRegister reg in ci.Registers)
                    {
                        CyAutoDbgReg autoReg = new CyAutoDbgReg(GetFramework(), reg);

                        regs.Add(autoReg);
                    }

                    return regs;
                });
            }
        }

        /// <summary>
        /// Searches the instance's registers in order, and the first one whose proxy Name equals
        /// name under ordinal, case-sensitive == wins. With duplicate names, later registers are
        /// unreachable by this method.
        /// </summary>
        public CyAutoErr GetRegisterByName(string name, out ICyAutoDbgReg reg)
        {
            ICyAutoDbgReg autoReg = null;

            CyAutoErr err = SafeCall(delegate()
            {
                CyComponentInst ci = GetComponentInst();

                foreach (CyRegister r in ci.Registers)
                {
                    // A proxy is built for every register visited; when no name matches,
                    // autoReg is reset to null before the error is returned.
                    autoReg = new CyAutoDbgReg(GetFramework(), r);

                    // Name goes through the proxy's own SafeCallCustom and weak reference, so each
                    // comparison resolves the register again.
                    if (autoReg.Name == name)
                    {
                        return CyAutoErr.Ok;
                    }                    
                }

                autoReg = null;

                return new CyAutoErr("Failed to find the provided register");                
            });

            // The out value is copied from the captured local after SafeCall returns, so it is
            // null when the search ends without a match.
            reg = autoReg;

            return err;
        }

        #endregion
    }


    /// <summary>
    /// Keeps no state of its own. Every member goes to the backend wrapper of the current
    /// application plugin, so results reflect the debugger at the moment of the call.
    /// </summary>
    public class CyAutoDbgLocalsWindow : CyAutoFwkBase, ICyAutoDbgLocalsWindow, ICyAutoDbgVarWindow
    {
        public CyAutoDbgLocalsWindow(WellaTo fwk) : base(fwk)
        { }

        /// <summary>
        /// Looked up through GarneZaPlugin.GetAppPlugin() on each access rather than stored, so
        /// this proxy holds no reference to the plugin.
        /// </summary>
        private GarneZaPlugin DebugerPlugin
        {
            get
            {
                return GarneZaPlugin.GetAppPlugin();
            }
        }
 
        #region ICyAutoDbgLocalsWindow members

        /// <summary>
        /// Matches names from BackendWrapper.Locals against the Name of each variable in
        /// GetVariables. Output order follows Locals, a local with no matching variable is skipped,
        /// and only the first match per local is taken. A name listed twice in Locals yields two
        /// proxies: Locals {a, b, a} with variables a and c gives proxies for a and a. The cost is
        /// the number of locals times the number of variables.
        /// </summary>
        public IEnumerable<ICyAutoDbgVar> Variables
        {
            get
            {
                List<ICyAutoDbgVar> _varList = new List<ICyAutoDbgVar>();

                return SafeCallCustom(delegate()
                {
                    CyDictionary<string, CyReturnedVariable> vars = DebugerPlugin.BackendWrapper.GetVariables;
                    string[] locals = DebugerPlugin.BackendWrapper.Locals;
                    
                    foreach (string local in locals)
                    {
                        foreach (CyReturnedVariable rVar in vars.Values)
                        {
                            if (rVar.Name == local)
                            {
                                _varList.Add(rVar.CreateAutomationProxy());
                                break;
                            }
                        }
                    }

                    return _varList;
                });
            }
        }

        /// <summary>
        /// Unlike Variables, which matches on Name, this looks up the dictionary key by the
        /// argument's NameExpression. A key that is not present returns an error and changes
        /// nothing. Otherwise the caller's string goes unchanged to the variable's Value setter.
        /// </summary>
        public CyAutoErr SetValue(ICyAutoDbgVar varToChange, string valueExpr)
        {
            CyAutoErr e = SafeCall(delegate()
            {
                CyAutoErr automationError = CyAutoErr.Ok;
                
                CyDictionary<string, CyReturnedVariable> vars = DebugerPlugin.BackendWrapper.GetVariables;

                if (vars.ContainsKey(varToChange.NameExpression))
                {
                    vars[varToChange.NameExpression].Value = valueExpr;
                }
                else
                {
                    automationError = new CyAutoErr("Provide a valid variable name");
                }

                return automationError;
            
            });

            return e;
        }

        #endregion
    }

    /// <summary>
    /// Reads target memory through one memory view held weakly. Both write overloads throw
    /// NotSupportedException.
    /// </summary>
    public class CyAutoDbgMemoryMgr : CyAutoFwkBase, ICyAutoDbgMemoryMgr
    {
        WeakReference m_memoryView = null;
        public CyAutoDbgMemoryMgr(WellaTo fwk, CyMemoryView memoryView) : base(fwk)
        {
            m_memoryView = new WeakReference(memoryView);
        }

        private GarneZaPlugin DebugerPlugin
        {
            get
            {
                return GarneZaPlugin.GetAppPlugin();
            }
        }
 
        /// <summary>
        /// Resolved anew by every member, and twice in the formatted GetData. Each call therefore
        /// sees the view's current address spaces, formatter and element size.
        /// </summary>
        internal CyMemoryView GetMemoryView()
        {
            return Strong<CyMemoryView>(m_memoryView, 
                "Unable to access memory view while debugger in not running");
        }

        #region ICyAutoDbgMemoryMgr

        /// <summary>
        /// Names come from the view's AddressSpaces in their order and are collected into a new
        /// list on each read.
        /// </summary>
        public IEnumerable<string> AddrSpaceNames
        {
            get 
            {
                return SafeCallCustom(delegate()
                {
                    List<string> addrSpaceNames = new List<string>();

                    foreach (CyAddressSpace space in GetMemoryView().AddressSpaces)
                    {
                        addrSpaceNames.Add(space.Name);
                    }

                    return addrSpaceNames;
                });
            }
        }

        /// <summary>
        /// Returns a proxy for the first address space whose Name equals name. The delegate returns
        /// Ok whether or not a space matched, so a caller can tell a missing name only by addrSpace
        /// being null.
        /// </summary>
        public CyAutoErr GetAddrSpace(string name, out ICyAutoDbgAddrSpace addrSpace)
        {
            ICyAutoDbgAddrSpace addr = null;

            CyAutoErr e = SafeCall(delegate()
            {
                foreach (CyAddressSpace space in GetMemoryView().AddressSpaces)
                {
                    if (space.Name == name)
                    {
                        addr = space.CreateAutoDbgAddrSpaceProxy();
                        break;
                    }
                }

                return CyAutoErr.Ok;
            });

            addrSpace = addr;

            return e;
        }

        /// <summary>
        /// Reads size raw bytes starting at addr from the named space through ReadCachedMemory. The
        /// out data is whatever mem.Data holds after that read.
        /// </summary>
        public CyAutoErr GetData(ICyAutoDbgAddrSpace addrSpace, ulong addr, uint size, out byte[] data)
        {
            byte[] _data = null;

            CyAutoErr e = SafeCall(delegate()
            {
                CyCachedMemory mem;
                CyErr err = ReadCachedMemory(addrSpace, addr, size, out mem);
                _data = mem.Data;

                // The backend CyErr is rebuilt field by field: id, stack trace, wrapped exception
                // and message. The breakpoint and register methods use CyAutoHost.CreateAutoErr
                // instead.
                return CyAutoErr.CreateFromCyErr(err.ErrorId, err.StackTrace, err.WrappedException, err.Message);
            });

            data = _data;

            return e;   
        }

        /// <summary>
        /// Reads exactly one element, the view's BytesPerElement bytes rather than a caller-given
        /// size, and renders it with the view's formatter. For example, with BytesPerElement 4 the
        /// four bytes at addr are read and passed to FormatData as one value.
        /// </summary>
        public CyAutoErr GetData(ICyAutoDbgAddrSpace addrSpace, ulong addr, CyAutoDbgMemoryFormatInfo info, out string  result)
        {
            string formattedResult = null;

            CyAutoErr e = SafeCall(delegate()
            {                
                CyCachedMemory mem;
                
                CyDataFormatter formatter =  GetMemoryView().DataFormatter;
                
                // Display and style from info are set before FormatData is called, so the text
                // follows the caller's requested format.
                formatter.DataDisplay = info.DataView;
                formatter.DataStyle = info.DataStyle;
                
                int bytesPerElement = GetMemoryView().BytesPerElement;
                
                CyErr err = ReadCachedMemory(addrSpace, addr, (uint)bytesPerElement, out mem);
                formattedResult = formatter.FormatData(mem.Data);

                return CyAutoErr.CreateFromCyErr(err.ErrorId, err.StackTrace, err.WrappedException, err.Message);
            });

            result = formattedResult;

            return e;
        }
     
        /// <summary>
        /// Both SetData overloads throw directly, outside SafeCall, instead of returning a
        /// CyAutoErr.
        /// </summary>
        public CyAutoErr SetData(ICyAutoDbgAddrSpace addrSpace, ulong addr, byte[] data)
        {
            throw new NotSupportedException();
        }

        public CyAutoErr SetData(ICyAutoDbgAddrSpace addrSpace, ulong addr, CyAutoDbgMemoryFormatInfo info, string data)
        {
            throw new NotSupportedException();
        }

        #endregion


        /// <summary>
        /// The backend read takes the view's own CyAddressSpace, so the automation address space is
        /// matched back to it by Name, and the first match is used. When no name matches, no read
        /// happens, err stays Ok and mem stays null.
        /// </summary>
        private CyErr ReadCachedMemory(ICyAutoDbgAddrSpace autoAddrSpace, ulong addr, uint size, out CyCachedMemory mem)
        {
            CyMemoryView memoryView = GetMemoryView();
            
            mem = null;
            
            CyErr err = CyErr.Ok;

            foreach (CyAddressSpace addrSpace in memoryView.AddressSpaces)
            {
                if (addrSpace.Name == autoAddrSpace.Name)
                {
                    err = DebugerPlugin.BackendWrapper.ReadCachedMemory(addrSpace, addr, size, out mem);
                    
                    break;
                }
            }

            return err;
        }
    }

    /// <summary>
    /// Proxy for one register held weakly. Name, address and description come from the register
    /// object, while value reads and writes go through the backend's Sync object, keyed by register
    /// name.
    /// </summary>
    public class CyAutoDbgReg : CyAutoFwkBase, ICyAutoDbgReg
    {
        private WeakReference m_reg = null;
        
        public CyAutoDbgReg(WellaTo fwk, CyRegister reg) : base(fwk)
        {
            m_reg = new WeakReference(reg);
        }
        
        private CyRegister GetRegister()
        {
            return Strong<CyRegister>(m_reg, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        #region ICyAutoDbgReg members

        public string Name
        {
            get 
            {
                return SafeCallCustom(delegate()
                {
                    CyRegister reg = GetRegister();
                    return reg.Name;
                });
            }
        }

        /// <summary>
        /// Passes the method group GetRegisterAddress to SafeCallCustom instead of an inline
        /// delegate; it works the same way as the other getters.
        /// </summary>
        public UInt64 Address
        {
            get 
            {
                return SafeCallCustom<ulong>(GetRegisterAddress);
            }
        }

        public string Description
        {
            get 
            {
                return SafeCallCustom(delegate()
                {
                    CyRegister reg = GetRegister();
                    return reg.Desc;
                });
            }
        }

        /// <summary>
        /// Delegates to the static CreatorAppDomainDoGetCurrentValue, which needs only a CyRegister
        /// and no proxy. The four-byte result reaches val only after SafeCall returns.
        /// </summary>
        public CyAutoErr GetCurrentValue(out byte[] val)
        {
            byte[] _val = null;

            CyAutoErr e = SafeCall(delegate()
            {
                CyRegister reg = GetRegister();
                
                return CreatorAppDomainDoGetCurrentValue(reg, out _val);
            });

            val = _val;

            return e;   
        }

        /// <summary>
        /// Fetches a 32-bit value by register name from the backend's Sync interface and returns it
        /// as four bytes, least significant first. The bytes are built whatever err says, and err
        /// is converted with CyAutoHost.CreateAutoErr.
        /// </summary>
        internal static CyAutoErr CreatorAppDomainDoGetCurrentValue(CyRegister reg, out byte[] val)
        {
            CyBackendWrapper backendWrapper = GarneZaPlugin.GetAppPlugin().BackendWrapper;
            
            uint regValue;

            CyErr err = backendWrapper.Sync.GetRegisterData(reg.Name, out regValue);

            val = GetAsBytes(regValue);

            return CyAutoHost.CreateAutoErr(err);
        }

        private ulong GetRegisterAddress()
        {
            CyRegister reg = GetRegister();
            return reg.Address;
        }

        /// <summary>
        /// Splits value into four bytes, lowest first. For example, 0x12345678 gives {0x78, 0x56,
        /// 0x34, 0x12}, and zero gives four zero bytes.
        /// </summary>
        internal static byte[] GetAsBytes(uint value)
        {
            byte[] bytes = new byte[] { (byte) (value & 0xFF), 
                (byte) ((value >> 8) & 0xFF), 
                (byte) ((value >> 16) & 0xFF), 
                (byte) ((value >> 24) & 0xFF) };

            return bytes;
        }

        /// <summary>
        /// Folds the bytes into a uint with the first byte as the most significant. For example,
        /// {0x12, 0x34} gives 0x1234, and an empty array gives 0. With more than four bytes the
        /// leading ones are shifted out, so {0x01, 0x02, 0x03, 0x04, 0x05} gives 0x02030405.
        /// </summary>
        internal static uint GetAsUInt(byte[] value)
        {
            uint result = 0;

            for (int ii = 0; ii < value.Length; ++ii)
            {
                result <<= 8;
                result |= value[ii];
            }

            return result;
        }

        /// <summary>
        /// Creates one new CyAutoDbgRegField per field of the register, each also given the parent
        /// register, in a fresh list on every read.
        /// </summary>
        public IEnumerable<ICyAutoDbgRegField> Fields
        {
            get
            {
                List<ICyAutoDbgRegField> _autoRegField = new List<ICyAutoDbgRegField>();

                return SafeCallCustom(delegate()
                {
                    CyRegister reg = GetRegister();
                    
                    foreach (CyRegField regField in reg.Fields)
                    {
                        _autoRegField.Add(new CyAutoDbgRegField(GetFramework(), regField, reg));
                    }
                    
                    return _autoRegField;
                });
            }
        }

        /// <summary>
        /// Writes through CreatorAppDomainDoSetValue. The bytes go to the backend as given, with no
        /// length check here.
        /// </summary>
        public CyAutoErr SetValue(byte[] val)
        {
            byte[] bytes = null;

            CyAutoErr e = SafeCall(delegate()
            {
                CyRegister reg = GetRegister();

                return CreatorAppDomainDoSetValue(reg, val);
            });

            val = bytes;

            return e;
        }

        /// <summary>
        /// Assigns by register name through the backend's Sync interface and converts the resulting
        /// CyErr with CyAutoHost.CreateAutoErr.
        /// </summary>
        internal static CyAutoErr CreatorAppDomainDoSetValue(CyRegister reg, byte[] val)
        {
            CyBackendWrapper backendWrapper = GarneZaPlugin.GetAppPlugin().BackendWrapper;
            
            CyErr err = backendWrapper.Sync.AssignRegister(reg.Name, val);

            return CyAutoHost.CreateAutoErr(err);
        }

        #endregion
    }

    /// <summary>
    /// Read-only proxy over one address space held weakly. Each getter resolves the space and reads
    /// a single property.
    /// </summary>
    public class CyAutoDbgAddressSpace : CyAutoFwkBase, ICyAutoDbgAddrSpace
    {
        private WeakReference m_addressSpace = null;
        
        public CyAutoDbgAddressSpace(WellaTo fwk, CyAddressSpace addressSpace) : base(fwk)
        {
            m_addressSpace = new WeakReference(addressSpace);
        }

        private CyAddressSpace GetAddressSpace()
        {
            return Strong<CyAddressSpace>(m_addressSpace, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        #region ICyAutoDbgAddrSpace members

        public string Name
        {
            get 
            {
                return SafeCallCustom(delegate()
                {
                    CyAddressSpace addrSpace = GetAddressSpace();
                    return addrSpace.Name;
                });
            }
        }

        public string Description
        {
            get
            {
                return SafeCallCustom(delegate()
                {
                    CyAddressSpace addrSpace = GetAddressSpace();
                    return addrSpace.Description;
                });
            }
        }

        /// <summary>
        /// Reports the space's DebuggerAddress.
        /// </summary>
        public ulong Address
        {
            get 
            {
                return SafeCallCustom<ulong>(delegate()
                {
                    CyAddressSpace addrSpace = GetAddressSpace();
                    return addrSpace.DebuggerAddress;
                });
            }
        }

        public uint Size
        {
            get
            {
                return SafeCallCustom<uint>(delegate()
                {
                    CyAddressSpace addrSpace = GetAddressSpace();
                    return (uint)addrSpace.Size;
                });
            }
        }

        #endregion
    }

    /// <summary>
    /// Proxy for one breakpoint held weakly. Most getters read the breakpoint object or its
    /// BackendData, while HitCount asks the backend wrapper.
    /// </summary>
    public class CyAutoDbgBrkpt : CyAutoFwkBase, ICyAutoDbgBrkpt
    {
        WeakReference m_brkPt = null;

        public CyAutoDbgBrkpt(WellaTo fwk, CyBreakpoint brkPt) : base(fwk)
        {
            m_brkPt = new WeakReference(brkPt);
        }

        /// <summary>
        /// Internal; CyAutoDbgBrkPtMgr calls it to recover the breakpoint behind a proxy it is
        /// given.
        /// </summary>
        internal CyBreakpoint GetBrkPt()
        {
            return Strong<CyBreakpoint>(m_brkPt, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        private GarneZaPlugin DebugerPlugin
        {
            get
            {
                return GarneZaPlugin.GetAppPlugin();
            }
        }
        #region ICyAutoDbgBrkpt members

        public string FileName
        {
            get 
            {
                return SafeCallCustom(delegate()
                {
                    CyBreakpoint brkPt = GetBrkPt();
                    return brkPt.BackendData.FileName;
                });
            }
        }

        public uint LineNumber
        {
            get 
            {
                return SafeCallCustom<uint>(delegate()
                {
                    CyBreakpoint brkPt = GetBrkPt();
                    return (uint) brkPt.BackendData.LineNumber;
                });
            }
        }

        public ulong Address
        {
            get 
            {
                return SafeCallCustom<ulong>(delegate()
                {
                    CyBreakpoint brkPt = GetBrkPt();
                    return brkPt.BackendData.Address;
                });
            }
        }

        public bool IsEnabled
        {
            get 
            {
                return SafeCallCustom<bool>(delegate()
                {
                    CyBreakpoint brkPt = GetBrkPt();
                    return brkPt.Enabled;
                });
            }
        }

        /// <summary>
        /// The number of hits so far, queried from the backend wrapper on each read.
        /// </summary>
        public uint HitCount
        {
            get 
            {
                return SafeCallCustom<uint>(delegate()
                {
                    return DebugerPlugin.BackendWrapper.GetBreakpointHitCount(GetBrkPt());
                });
            }
        }

        /// <summary>
        /// This is not a hit total. It returns the breakpoint's own HitCount property, which
        /// differs from the HitCount getter above that asks the backend.
        /// </summary>
        public uint HitCountCondition
        {
            get 
            {
                return SafeCallCustom<uint>(delegate()
                {
                    CyBreakpoint brkPt = GetBrkPt();
                    return brkPt.HitCount;
                });
            }
        }

        public bool IsTemporary
        {
            get 
            {
                return SafeCallCustom<bool>(delegate()
                {
                    CyBreakpoint brkPt = GetBrkPt();
                    return brkPt.Temporary;
                });
            }
        }

        public bool IsHardware
        {
            get 
            {
                return SafeCallCustom<bool>(delegate()
                {
                    CyBreakpoint brkPt = GetBrkPt();
                    return brkPt.Hardware;
                });
            }
        }

        public string Condition
        {
            get 
            {
                return SafeCallCustom(delegate()
                {
                    CyBreakpoint brkPt = GetBrkPt();
                    return brkPt.Condition;
                });
            }
        }

        /// <summary>
        /// Throws directly, outside SafeCallCustom.
        /// </summary>
        public bool IsTriggered
        {
            get { throw new NotSupportedException(); }
        }
        #endregion
    }

    /// <summary>
    /// Keeps no state. Breakpoint creation and bulk operations go through the plugin's debug
    /// interface manager, and edits to one breakpoint go through its breakpoint menu.
    /// </summary>
    public class CyAutoDbgBrkPtMgr : CyAutoFwkBase, ICyAutoDbgBrkPtMgr
    {        
        public CyAutoDbgBrkPtMgr(WellaTo fwk)
            : base(fwk)
        { 
        }

        /// <summary>
        /// Fetched from the current plugin on each access.
        /// </summary>
        private CyInterfaceMgr DebugManager
        {
            get
            {
                return GarneZaPlugin.GetAppPlugin().DebugInterfaceMgr;
            }
        }

        #region ICyAutoDbgBrkPtMgr members

        /// <summary>
        /// Wraps each entry of AutoDbgBreakPoints in a new proxy; the order follows that
        /// collection.
        /// </summary>
        public IEnumerable<ICyAutoDbgBrkpt> BreakPoints
        {
            get 
            {
                List<ICyAutoDbgBrkpt> _brkpts = new List<ICyAutoDbgBrkpt>();

                return SafeCallCustom(delegate()
                {
                    foreach (CyBreakpoint bp in DebugManager.AutoDbgBreakPoints)
                    {
                        _brkpts.Add(bp.CreateAutoDbgBrkPtProxy());
                    }

                    return _brkpts;
                });
            }
        }

        /// <summary>
        /// Every Add method follows the same steps. The manager creates the breakpoint, a proxy is
        /// built from the out value, and the CyErr is converted with CyAutoHost.CreateAutoErr. The
        /// proxy is made before the error is examined, and brkpt is assigned only after SafeCall
        /// returns.
        /// </summary>
        public CyAutoErr AddAddressBrkPt(CyAutoDbgAddrBrkPtInfo info, out ICyAutoDbgBrkpt brkpt)
        {
            ICyAutoDbgBrkpt _brkPt = null;

            CyAutoErr e = SafeCall(delegate()
            {
                CyAddressBreakpoint brkPt;

                CyErr err = DebugManager.AddAddrBrkpt(info, out brkPt);

                _brkPt =  brkPt.CreateAutoDbgBrkPtProxy();

                return CyAutoHost.CreateAutoErr(err);
            });

            brkpt = _brkPt;

            return e;
        }

        public CyAutoErr AddFileBrkPt(CyAutoDbgFileBrkPtInfo info, out ICyAutoDbgBrkpt brkpt)
        {
            ICyAutoDbgBrkpt _brkPt = null;

            CyAutoErr e = SafeCall(delegate()
            {
                CyFileLineBreakpoint brkPt;

                CyErr err = DebugManager.AddFileBrkpt(info, out brkPt);

                _brkPt = brkPt.CreateAutoDbgBrkPtProxy();

                return CyAutoHost.CreateAutoErr(err);
            });

            brkpt = _brkPt;

            return e;
        }

        public CyAutoErr AddFuncBrkPt(CyAutoDbgFuncBrkPtInfo info, out ICyAutoDbgBrkpt brkpt)
        {
            ICyAutoDbgBrkpt _brkPt = null;

            CyAutoErr e = SafeCall(delegate()
            {
                CyFunctionBreakpoint brkPt;

                CyErr err = DebugManager.AddFuncBrkPt(info, out brkPt);

                _brkPt = brkPt.CreateAutoDbgBrkPtProxy();

                return CyAutoHost.CreateAutoErr(err);
            });

            brkpt = _brkPt;

            return e;
        }

        /// <summary>
        /// Variable and memory watchpoints are also returned as ICyAutoDbgBrkpt, so they share the
        /// breakpoint proxy's members.
        /// </summary>
        public CyAutoErr AddVarWatchPt(CyAutoDbgWatchPtInfo info, out ICyAutoDbgBrkpt watchPt)
        {
            ICyAutoDbgBrkpt _watchPt = null;

            CyAutoErr e = SafeCall(delegate()
            {
                CyWatchpoint wPt;

                CyErr err = DebugManager.AddWatchpt(info, out wPt);

                _watchPt = wPt.CreateAutoDbgBrkPtProxy();

                return CyAutoHost.CreateAutoErr(err);
            });

            watchPt = _watchPt;

            return e;
        }

        public CyAutoErr AddMemWatchPt(CyAutoDbgMemWatchPtInfo info, out ICyAutoDbgBrkpt watchPt)
        {
            ICyAutoDbgBrkpt _watchPt = null;

            CyAutoErr e = SafeCall(delegate()
            {
                CyMemoryWatchpoint mPt;

                CyErr err = DebugManager.AddMemWatchpt(info, out mPt);

                _watchPt = mPt.CreateAutoDbgBrkPtProxy();

                return CyAutoHost.CreateAutoErr(err);
            });

            watchPt = _watchPt;

            return e;       
        }

        /// <summary>
        /// No location is passed; the toggle acts on whatever the debug manager treats as current.
        /// </summary>
        public CyAutoErr ToggleBrkPt()
        {
            return SafeCall(delegate()
            {
                DebugManager.ToggleBreakpoint();

                return CyAutoErr.OK;
            });
        }

        public CyAutoErr ToggleTempBrkPt()
        {
            return SafeCall(delegate()
            {
                DebugManager.ToggleTempBreakpoint();

                return CyAutoErr.OK;
            });
        }

        public CyAutoErr DeleteAllBrkPts()
        {
            return SafeCall(delegate()
            {
                DebugManager.DeleteAllBreakpoints();

                return CyAutoErr.OK;
            });
        }

        /// <summary>
        /// Disabling and enabling both call ToggleAllBreakpoints, with false and true respectively.
        /// </summary>
        public CyAutoErr DisableAllBrkPts()
        {
            return SafeCall(delegate()
            {
                DebugManager.ToggleAllBreakpoints(false);

                return CyAutoErr.OK;
            });        
        }

        public CyAutoErr EnableAllBrkPts()
        {
            return SafeCall(delegate()
            {
                DebugManager.ToggleAllBreakpoints(true);

                return CyAutoErr.OK;
            });
        }

        /// <summary>
        /// Each single-breakpoint method selects only brkPt in the menu and then calls a menu
        /// operation that takes no breakpoint argument, so the selection must be set first. brkPt
        /// must be a CyAutoDbgBrkpt, because the as-cast yields null for any other implementation.
        /// </summary>
        public CyAutoErr RemoveBrkPt(ICyAutoDbgBrkpt brkPt)
        {
            return SafeCall(delegate()
            {
                CyBreakpointMenu brkPointMenu = DebugManager.AutoDbgBrkPtMgr.BrkPtMenu;

                brkPointMenu.Selected = new CyBreakpoint[] { (brkPt as CyAutoDbgBrkpt).GetBrkPt() };

                brkPointMenu.DeleteSelectedBrkpt();
                
                return CyAutoErr.OK;
            });        
        }

        public CyAutoErr SetBrkPtState(ICyAutoDbgBrkpt brkPt, bool enable)
        {
            return SafeCall(delegate()
            {

                CyBreakpointMenu brkPointMenu = DebugManager.AutoDbgBrkPtMgr.BrkPtMenu;

                brkPointMenu.Selected = new CyBreakpoint[] { (brkPt as CyAutoDbgBrkpt).GetBrkPt() };

                brkPointMenu.SetSelectedBrkptState(enable);
                
                return CyAutoErr.OK;
            });        
        }

        public CyAutoErr SetHitCountCondition(ICyAutoDbgBrkpt brkPt, uint condition)
        {
            return SafeCall(delegate()
            {
                CyBreakpointMenu brkPointMenu = DebugManager.AutoDbgBrkPtMgr.BrkPtMenu;

                brkPointMenu.Selected = new CyBreakpoint[] { (brkPt as CyAutoDbgBrkpt).GetBrkPt() };

                brkPointMenu.SetSelectedBrkptHitCount(condition);
                
                return CyAutoErr.OK;
            });        
        }

        public CyAutoErr SetBreakCondition(ICyAutoDbgBrkpt brkPt, string condition)
        {
            return SafeCall(delegate()
            {
                CyBreakpointMenu brkPointMenu = DebugManager.AutoDbgBrkPtMgr.BrkPtMenu;

                brkPointMenu.Selected = new CyBreakpoint[] { (brkPt as CyAutoDbgBrkpt).GetBrkPt() };

                brkPointMenu.SetSelectedBrkptCondition(condition);

                return CyAutoErr.OK;
            });        
        }

        public CyAutoErr SetBrkPtType(ICyAutoDbgBrkpt brkPt, bool temporary)
        {
            return SafeCall(delegate()
            {
                CyBreakpointMenu brkPointMenu = DebugManager.AutoDbgBrkPtMgr.BrkPtMenu;

                brkPointMenu.Selected = new CyBreakpoint[] { (brkPt as CyAutoDbgBrkpt).GetBrkPt() };

                brkPointMenu.SetSelectedBrkptType(temporary);

                return CyAutoErr.OK;
            });            
        }

        #endregion
    }
}
