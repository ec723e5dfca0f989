/*
 * Adapts a component instance and its debug API to the register-provider interface. The register
 * list comes from the instance, and each register is cast to a component register before a read or
 * write goes to the API. The caller's callback and tag are packed into a callback-association
 * object that travels as the API's tag, and the private handlers unpack it when the API completes.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Extensions.Components;

namespace NorleNo.Common.Debugger
{
    public class CyComponentRegisterProvider : ICyRegisterProvider
    {
        private ICyComponentDebugAPI m_api;
        private CyComponentInst m_inst;

        public CyComponentRegisterProvider(CyComponentInst inst, ICyComponentDebugAPI api)
        {
            m_api = api;
            m_inst = inst;
        }

        #region ICyRegisterProvider Members

        public CyRegister[] Registers
        {
            get { return m_inst.Registers; }
        }

        /// <summary>
        /// The error callback runs only when the write fails; a successful write produces no
        /// callback at all.
        /// </summary>
        public void SetRegister<T>(CyRegister reg, byte[] data, CyCommandComplete<T> errorCb, T tag)
        {
            var callback = new CyCallbackAssoc<T>(errorCb, tag);
            m_api.WriteRegister((CyComponentRegister)reg, data, SetRegisterCallback, callback);
        }

        public void GetRegisterData<T>(CyRegister reg, CyCommandComplete<byte[], T> cb, T tag)
        {
            var callback = new CyCallbackAssoc<byte[], T>(cb, tag);
            m_api.ReadRegister((CyComponentRegister)reg, GetRegisterDataCallback, callback);
        }

        /// <summary>
        /// Unwraps the tag to restore the client's own tag, and hands back the bytes held in the
        /// returned cached memory.
        /// </summary>
        private void GetRegisterDataCallback<T>(CyCompletedCommandStatus<CyCachedMemory, CyCallbackAssoc<byte[], T>> st)
        {
            if (st.Tag.Callback != null)
            {
                st.Tag.Callback(new CyCompletedCommandStatus<byte[], T>(st.Tag.ClientData, st.Error, st.Data.Data));
            }
        }

        private void SetRegisterCallback<T>(CyCompletedCommandStatus<CyCachedMemory, CyCallbackAssoc<T>> st)
        {
            if (st.Tag.Callback != null && !st.Error.IsOk)
            {
                st.Tag.Callback(new CyCompletedCommandStatus<T>(st.Tag.ClientData, st.Error));
            }
        }
        #endregion

    }
}
