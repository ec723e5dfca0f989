/*
 * Exposes the design-wide resource manager to automation callers. The interface method maps a
 * requested resource kind to a resource type and asks the manager, held behind a weak reference,
 * for that resource model. It then converts the model to the caller's model type, reporting each
 * failure as a CyAutoErr with the out model left at its default.
 */
#region Using Directives

using System;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;
using NorleNo.JalneMex;

#endregion

namespace NorleNo.Common.ProjMgmt.DWR
{
    public class CyAutoDWRMgr : CyAutoBase, ICyAutoDWRMgr
    {
        public CyAutoDWRMgr(WellaTo fmk, CyDWRMgr mgr)
            : base(fmk)
        {
            // Held weakly so this wrapper does not keep the manager alive; GetDWRMgr resolves it
            // again on every call.
            m_mgr = new WeakReference(mgr);
        }

        #region ICyAutoDWRMgr Members

        CyAutoErr ICyAutoDWRMgr.GetResourceModel<T>(CyAutoDWRType type, out T model)
        {
            T _model = default(T);
            // Out parameters cannot be used inside a lambda, so the result is written to the local
            // _model and copied to model after SafeCall returns.
            CyAutoErr err = SafeCall(() =>
                {
                    switch (type)
                    {
                        // AMux is the only kind handled and maps to the GlobalAnalogLoc resource;
                        // every other kind falls through to the unsupported-type error.
                        case CyAutoDWRType.AMux:
                            return _getResourceModel(GetDWRMgr(), type, CyResourceType.GlobalAnalogLoc, out _model);
                    }

                    _model = default(T);
                    return new CyAutoErr("This method does not currently support models of type {0}.", typeof(T).ToString());
                });

            model = _model;
            return err;
        }

        #endregion

        private CyDWRMgr GetDWRMgr()
        {
            return Strong<CyDWRMgr>(m_mgr, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        /// <summary>
        /// Three checks run in order, each returning an error with model null: no resource model
        /// for resType, CreateAutoModel yielding nothing that implements ICyAutoDWRModel, or that
        /// model not being a T. Only when all pass is CyAutoErr.Ok returned.
        /// </summary>
        private static CyAutoErr _getResourceModel<T>(CyDWRMgr mgr, CyAutoDWRType autoResType, CyResourceType resType, out T model) where T : class, ICyAutoDWRModel
        {
            ICyResourceModel resModel = mgr.GetResourceModel(resType);
            if (null == resModel)
            {
                model = default(T);
                return new CyAutoErr("No resource model exists of type {0}.", typeof(T).ToString());
            }

            ICyAutoDWRModel autoModel = resModel.CreateAutoModel() as ICyAutoDWRModel;
            if (null == autoModel)
            {
                model = default(T);
                return new CyAutoErr("This method does not currently support models of type {0}.", typeof(T).ToString());
            }

            model = autoModel as T;
            if (null == model)
            {
                return new CyAutoErr("Invalid cast. The {0} model cannot be cast to type {1}.", autoResType.ToString(), typeof(T).ToString());
            }
            
            return CyAutoErr.Ok;
        }

        private WeakReference m_mgr;
    }
}
