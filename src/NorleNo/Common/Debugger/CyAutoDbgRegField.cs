/*
 * Exposes one bit field of a debugger register to automation clients, reading its metadata and its
 * live value from the field and register objects it was built with. Name, Offset, Length and
 * Description copy values from the field, and AccessType translates the register access enum into
 * the automation enum. GetCurrentValue reads the whole register through CyAutoDbgReg and extracts
 * the field's bits. SetValue does a read-modify-write of the whole register, so it first requires
 * every field in that register to be readable. All work runs inside SafeCall or SafeCallCustom
 * delegates.
 */
using System;
using NorleNo.Extensions.Gde;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger
{
    public class CyAutoDbgRegField : CyAutoFwkBase, ICyAutoDbgRegField
    {
        /// <summary>
        /// Weak references keep this wrapper from holding the field and its parent register alive.
        /// GetRegField and GetRegister turn them back into strong objects through Strong, passing
        /// the tear-down error text.
        /// </summary>
        private WeakReference m_regField;
        private WeakReference m_register;

        public CyAutoDbgRegField(WellaTo fwk, CyRegField regField, CyRegister register)
            : base(fwk)
        {
            m_regField = new WeakReference(regField);
            m_register = new WeakReference(register);
        }
        internal CyRegField GetRegField()
        {
            return Strong<CyRegField>(m_regField, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }
        internal CyRegister GetRegister()
        {
            return Strong<CyRegister>(m_register, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }
        public String Name 
        { 
            get 
            {
                return SafeCallCustom(delegate()
                {
                    CyRegField regField = GetRegField();
                    return regField.Name;
                });
            }
        }
        public UInt32 Offset 
        { 
            get 
            {                
                return SafeCallCustom(delegate()
                {
                    CyRegField regField = GetRegField();
                    return regField.Offset;
                });
            }
        }
        public UInt32 Length 
        { 
            get 
            {
                return SafeCallCustom(delegate()
                {
                    CyRegField regField = GetRegField();
                    return regField.Width;
                }); 
            }
        }
        public CyAutoDbgRegAcessType AccessType 
        {
            get 
            {
                return SafeCallCustom(delegate()
                {
                    //Transfer type info down one level
                    CyAutoDbgRegAcessType autoType = CyAutoDbgRegAcessType.Read;
                    CyRegField regField = GetRegField();
                    CyRegisterAccess type = regField.Access;
                    // Access values not listed below leave autoType at its Read default.
                    switch (type)
                    {
                        case CyRegisterAccess.READ:
                            autoType = CyAutoDbgRegAcessType.Read;
                            break;
                        case CyRegisterAccess.READ_WRITE_W1 :
                            autoType = CyAutoDbgRegAcessType.ReadWriteW1;
                            break;
                        case CyRegisterAccess.READ_WRITE_W1_CLR :
                            autoType = CyAutoDbgRegAcessType.ReadWriteW1Clr;
                            break;
                        case CyRegisterAccess.READ_WRITE:
                            autoType = CyAutoDbgRegAcessType.ReadWrite;
                            break;
                        case CyRegisterAccess.READ_WRITE_1_SET :
                            autoType = CyAutoDbgRegAcessType.ReadWrite1Set;
                            break;
                        case CyRegisterAccess.READ_WRITE_1_SHADOW:
                            autoType = CyAutoDbgRegAcessType.ReadWrite1Shadow;
                            break;
                        case CyRegisterAccess.READ_WRITE_SET_CLR:
                            autoType = CyAutoDbgRegAcessType.ReadWriteSetClr;
                            break;
                        case CyRegisterAccess.READ_CLR:
                            autoType = CyAutoDbgRegAcessType.ReadClr;
                            break;
                        case CyRegisterAccess.WRITE:
                            autoType = CyAutoDbgRegAcessType.Write;
                            break;
                    }   
                    return autoType;
                });                
            } 
        }
        public String Description 
        { 
            get 
            {
                return SafeCallCustom(delegate()
                {
                    CyRegField regField = GetRegField();
                    return regField.Desc;
                });
            }
        }
        public CyAutoErr GetCurrentValue(out UInt64 val)
        {
            // Holds the result until SafeCall returns, because C# does not allow an out parameter
            // to be assigned inside an anonymous method. If the read fails or is refused, the
            // caller gets UInt64.MaxValue.
            UInt64 _val = UInt64.MaxValue;
            CyAutoErr err = SafeCall(delegate()
            {
                // Get the parent register
                CyRegister reg = GetRegister();

                // Get the field's definition
                CyRegField regField = GetRegField();
                if (regField.Access == CyRegisterAccess.WRITE)
                    return new CyAutoErr("Unable to read from write-only register");

                // Read the current register contents
                Byte [] archBytes;
                CyAutoErr autoErr = CyAutoDbgReg.CreatorAppDomainDoGetCurrentValue(reg, out archBytes);
                if (autoErr.IsNotOk)
                    return autoErr;

                // Convert bytes to appropriate sized uint, as appropriate for
                // the current architecture
                UInt32 regVal = CyAutoDbgReg.GetAsUInt(archBytes);
                
                // Return the field value (after masking)
                UInt32 result = regVal;
                // Masking keeps only this field's bits, and shifting moves them down to bit 0.
                // Example: Mask 0x70, Offset 4 and register value 0xA5 give 0xA5 & 0x70 = 0x20,
                // then 0x20 >> 4 = 2.
                _val = ((result & regField.Mask) >> (int)regField.Offset);
                return CyAutoErr.Ok;
            });
            val = _val;
            return err;
        }
        public CyAutoErr SetValue(UInt64 val)
        {
            UInt64 _return_val = UInt64.MaxValue;
            CyAutoErr err = SafeCall(delegate()
            {
                CyRegister reg = GetRegister();
                CyRegField regField = GetRegField();

                // Validate that the all fields in the register are appropriate (are or can be read)
                foreach (CyRegField field in reg.Fields)                
                {
                    // The target field must be plain READ_WRITE. Every field in the register,
                    // including the target, must be READ or READ_WRITE, because the write below
                    // sends back the whole register and the other fields' current values have to
                    // be read first to be kept. A single field of another kind, such as WRITE or
                    // READ_CLR, fails the whole write.
                    if (field == regField && (regField.Access != CyRegisterAccess.READ_WRITE))
                        return new CyAutoErr("Unable to write to field '{0}'.", regField.Name);
                    if (field.Access != CyRegisterAccess.READ && field.Access != CyRegisterAccess.READ_WRITE)
                        return new CyAutoErr("Unable to write to field '{0}' because field '{1}' in the same register can not be [safely] read from.",
                            regField.Name, field.Name);
                }

                // Get the complete register from the device
                Byte[] archBytes;
                // Fetches the current contents so that the bits outside this field can be written
                // back unchanged.
                CyAutoErr autoErr = CyAutoDbgReg.CreatorAppDomainDoGetCurrentValue(reg, out archBytes);
                if (autoErr.IsNotOk)
                    return autoErr;
                UInt32 regVal = CyAutoDbgReg.GetAsUInt(archBytes);

                // Write the new field to the old register and write        
                regVal &= ~regField.Mask;
                // Clears the field's bits, then merges in the new value shifted into place and
                // masked to the field. Example: register 0xA5, Mask 0x70, Offset 4, val 5 gives
                // 0xA5 & ~0x70 = 0x85, then 5 << 4 = 0x50, then 0x85 | 0x50 = 0xD5. The cast keeps
                // only the low 32 bits of val, and the mask drops bits wider than the field, so
                // val 9 writes 1.
                regVal |= (((uint) val << (int)regField.Offset) & regField.Mask);
                autoErr = CyAutoDbgReg.CreatorAppDomainDoSetValue(reg, CyAutoDbgReg.GetAsBytes(regVal));
                return autoErr;
            });
            val = _return_val;
            return err;
        }
    }
}
