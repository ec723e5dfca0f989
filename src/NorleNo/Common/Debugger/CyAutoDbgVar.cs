/*
 * Exposes one variable returned by the debugger backend through the automation interface. Each
 * member resolves the stored weak reference with GetReturnedVar and reads one property of the
 * backend variable inside SafeCall or SafeCallCustom, so a failure comes back as an error result
 * and not as a thrown exception. Nothing is cached: each property read queries the backend again
 * and builds new result objects. Both value methods capture the result in a local inside the
 * delegate and copy it to the out parameter only after the call returns.
 */
using System;
using System.Collections.Generic;
using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Proxy for one variable returned by the debugger backend, held weakly so it does not outlive
    /// the debugger.
    /// </summary>
    public class CyAutoDbgVar : CyAutoFwkBase, ICyAutoDbgVar
    {
        /// <summary>
        /// Set only in the constructor; every member reads it through GetReturnedVar rather than
        /// directly.
        /// </summary>
        System.WeakReference m_returnedVar;
        public CyAutoDbgVar(WellaTo fwk, CyReturnedVariable var)
            : base(fwk)
        {
            m_returnedVar = new System.WeakReference(var);
        }
        private GarneZaPlugin DebuggerPlugin
        {
            get { return GarneZaPlugin.GetAppPlugin(); }
        }
        /// <summary>
        /// Turns the weak reference back into the backend variable through the base class helper,
        /// passing the message reported when the variable is no longer reachable.
        /// </summary>
        internal CyReturnedVariable GetReturnedVar()
        {
            return Strong<CyReturnedVariable>(m_returnedVar, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }
        /// <summary>
        /// Returns the backend variable's name unchanged; no expression is evaluated here.
        /// </summary>
        public String NameExpression
        {
            get
            {
                return SafeCallCustom(delegate()
                {
                    CyReturnedVariable var = GetReturnedVar();
                    return var.Name;
                });
            }
        }
        public CyAutoDbgVarType VariableType
        {
            get
            {
                
                // The backend base type is mapped one-to-one onto the automation enum, e.g.
                // UNSIGNED_INTEGER becomes UnsignedInteger.
                return SafeCallCustom(delegate()
                {
                    //Convert the associated type info
                    CyAutoDbgVarType.CyAutoDbgBaseType typeBase = CyAutoDbgVarType.CyAutoDbgBaseType.Array;
                    CyReturnedVariable var = GetReturnedVar();
                    CyVariableType type = var.Type;
                    // Base types not listed fall through and are reported as Array, the initial
                    // value.
                    switch (type.TypeBase)
                    {
                        case CyVariableType.BaseType.ARRAY:
                            typeBase = CyAutoDbgVarType.CyAutoDbgBaseType.Array;
                            break;
                        case CyVariableType.BaseType.FLOAT:
                            typeBase = CyAutoDbgVarType.CyAutoDbgBaseType.Float;
                            break;
                        case CyVariableType.BaseType.INTEGER:
                            typeBase = CyAutoDbgVarType.CyAutoDbgBaseType.Integer;
                            break;
                        case CyVariableType.BaseType.OTHER:
                            typeBase = CyAutoDbgVarType.CyAutoDbgBaseType.Other;
                            break;
                        case CyVariableType.BaseType.POINTER:
                            typeBase = CyAutoDbgVarType.CyAutoDbgBaseType.Pointer;
                            break;
                        case CyVariableType.BaseType.STRING:
                            typeBase = CyAutoDbgVarType.CyAutoDbgBaseType.String;
                            break;
                        case CyVariableType.BaseType.STRUCT:
                            typeBase = CyAutoDbgVarType.CyAutoDbgBaseType.Struct;
                            break;
                        case CyVariableType.BaseType.UNSIGNED_INTEGER:
                            typeBase = CyAutoDbgVarType.CyAutoDbgBaseType.UnsignedInteger;
                            break;
                    }
                    // The variable's own name is stored in the type object, alongside the mapped
                    // base type.
                    CyAutoDbgVarType autoVarType = new CyAutoDbgVarType(var.Name, typeBase);
                    return autoVarType;
                });                
            }
        }

        public ICyAutoDbgAddrSpace Address
        {            
            get
            {
                // A new address-space proxy is created on each read.
                ICyAutoDbgAddrSpace _addrSpace = null;
                return SafeCallCustom(delegate()
                {
                    CyReturnedVariable var = GetReturnedVar();
                    // Only the AddressSpace part of the debug address goes to the proxy.
                    ZalroVioAddress debugAddress = var.Address;
                    _addrSpace = new CyAutoDbgAddressSpace(GetFramework(), debugAddress.AddressSpace);
                    return _addrSpace;
                });
            }
        }

        public IEnumerable<string> Children
        {
            get
            {
                // A new list is built on each read, so later changes to it do not reach the
                // backend.
                List<String> _nameList = new List<string>();
                return SafeCallCustom(delegate()
                {
                    CyReturnedVariable var = GetReturnedVar();
                    // Only the child names are returned, not proxies for the child variables.
                    CyReturnedVariableType[] _children = var.Children;
                    foreach (CyReturnedVariableType childVar in _children)
                    {
                        _nameList.Add(childVar.Name);
                    } 
                    return _nameList;
                });
            }
        }

        /// <summary>
        /// The size is in bytes, as the radix conversion below multiplies it by 8 to get bits.
        /// </summary>
        public int Size
        {
            get
            {
                return SafeCallCustom(delegate()
                {
                    CyReturnedVariable var = GetReturnedVar();
                    return var.Size;
                });
            }
        }

        /// <summary>
        /// The value string is returned exactly as the backend formats it.
        /// </summary>
        public CyAutoErr GetCurrentValue(out string val)
        {
            // Starts as an empty string, so a failed call hands the caller an empty string, not
            // null.
            String _val = string.Empty;
            CyAutoErr err = SafeCall(delegate()
            {
                CyReturnedVariable var = GetReturnedVar();
                _val = var.Value;
                return CyAutoErr.Ok;
            });
            // C# does not let an anonymous method assign an out parameter, so the local is copied
            // out once SafeCall returns.
            val = _val;
            return err;
        }

        /// <summary>
        /// Reads the same raw value as the other overload, then reformats it in the requested
        /// radix.
        /// </summary>
        public CyAutoErr GetCurrentValue(CyAutoDbgRadix radix, out string val)
        {
            String _val = string.Empty;
            CyAutoErr err = SafeCall(delegate()
            {
                CyReturnedVariable var = GetReturnedVar();
                _val = var.Value;
                // The bit width comes from the byte size, e.g. a 4-byte variable is converted as
                // 32 bits. The value is converted according to its real base type.
                _val = CyRadixConverter.SetRadix(_val, radix, (var.Size * 8), var.Type.TypeBase);
                return CyAutoErr.Ok;
            });
            val = _val;
            return err;
        }

    }
}
