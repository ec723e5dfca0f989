/*
 * Serves processor core registers through the backend wrapper, addressing each register by its
 * name. Writes pass the caller's callback and tag through a callback-association object. Reads
 * also carry the register itself in a pair, so the completion handler knows the register size and
 * can unpack the returned 32-bit value into a byte array of that size.
 */
using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger
{
    public class CyCoreRegisterProvider : ICyRegisterProvider
    {
        private CyBackendWrapper m_backendWrapper;

        public CyCoreRegisterProvider(CyBackendWrapper backendWrapper)
        {
            m_backendWrapper = backendWrapper;
        }

        #region ICyRegisterProvider Members

        public CyRegister[] Registers
        {
            get { return m_backendWrapper.Registers; }
        }

        public void SetRegister<T>(CyRegister reg, byte[] data, CyCommandComplete<T> errorCb, T tag)
        {
            var callback = new CyCallbackAssoc<T>(errorCb, tag);
            m_backendWrapper.AssignRegister(reg.Name, data, SetRegisterCallback, callback);
        }

        public void GetRegisterData<T>(CyRegister reg, CyCommandComplete<byte[], T> cb, T tag)
        {
            var callback = new CyCallbackAssoc<byte[], T>(cb, tag);
            CyPair<CyRegister, CyCallbackAssoc<byte[], T>> data = new CyPair<CyRegister, CyCallbackAssoc<byte[], T>>(reg, callback);
            m_backendWrapper.GetRegisterData(reg.Name, GetRegisterDataCallback, data);
        }

        private void GetRegisterDataCallback<T>(CyCompletedCommandStatus<CyPair<string, UInt32>, CyPair<CyRegister, CyCallbackAssoc<byte[], T>>> st)
        {
            byte[] data = null;
            if (st.Error.IsOk)
            {
                // Bytes are little-endian: byte i takes bits 8i to 8i+7 of the value, and
                // positions past the fourth are zero. For a value 0x12345678 and a 6-byte register
                // the result is 78 56 34 12 00 00. On error, data stays null.
                data = new byte[st.Tag.First.Size];
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = i < 4 ? (byte)(st.Data.Second >> (8*i)) : (byte)0;
                }
            }

            if (st.Tag.Second.Callback != null)
            {
                st.Tag.Second.Callback(new CyCompletedCommandStatus<byte[], T>(st.Tag.Second.ClientData, st.Error, data));
            }

        }

        /// <summary>
        /// Calls back after every write, whether it succeeded or not.
        /// </summary>
        private void SetRegisterCallback<T>(CyCompletedCommandStatus<CyReturnedVariableList, CyCallbackAssoc<T>> st)
        {
            if (st.Tag.Callback != null)
            {
                st.Tag.Callback(new CyCompletedCommandStatus<T>(st.Tag.ClientData, st.Error));
            }
        }
        #endregion
    }
}
