/*
 * Exposes a flash-security model through an automation interface: the valid row range, the flash
 * row size, which protection levels are supported, and reading or setting protection per row. The
 * model is held weakly, and every member gets it again through GetModel, which passes Strong an
 * error message for the case where the model has been torn down. Each interface member runs its
 * body inside the base class's SafeCall or SafeCallCustom. Two private Convert overloads translate
 * between the automation levels and the model levels in both directions. SetFlashProtectionLevel
 * checks the row order, the row bounds and level support before it changes the model.
 */
using System;
using System.Collections.Generic;

using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.DesignWideResources.FlashSecurity
{
    internal class CyAutoDwrCategoryFlashSecurity : CyAutoFwkBase, ICyAutoDwrCategoryFlashSecurity
    {
        /// <summary>
        /// A weak reference, so this wrapper does not keep the model alive; members resolve it each
        /// time instead of caching a strong reference.
        /// </summary>
        private readonly WeakReference m_model;
        internal CyAutoDwrCategoryFlashSecurity(WellaTo fwk, CyFlashSecurityModel model)
            : base(fwk)
        {
            m_model = new WeakReference(model);
        }

        protected CyFlashSecurityModel GetModel()
        {
            return Strong<CyFlashSecurityModel>(m_model, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        #region ICyAutoDwrCategoryFlashSecurity Members

        /// <summary>
        /// Rows are zero-based, with MinRow fixed at 0 and MaxRow at NumRows - 1; for example, 256
        /// rows give the range 0..255.
        /// </summary>
        uint ICyAutoDwrCategoryFlashSecurity.MinRow { get { return 0; } }

        uint ICyAutoDwrCategoryFlashSecurity.MaxRow
        {
            get { return SafeCallCustom(delegate { return GetModel().NumRows - 1; }); }
        }

        uint ICyAutoDwrCategoryFlashSecurity.FlashRowSize
        {
            get { return SafeCallCustom(delegate { return GetModel().DWRMgr.SelectedDevice.DeviceParams.FlashRowSizeBytes; }); }
        }

        bool ICyAutoDwrCategoryFlashSecurity.IsFlashProtectionLevelSupported(CyAutoDwrFlashProtectionLevel level)
        {
            return SafeCallCustom(delegate
            {
                // The requested level is converted once and then compared linearly against the
                // model's levels; an automation level with no mapping throws NotSupportedException
                // inside SafeCallCustom.
                var levelConv = Convert(level);
                foreach (CyFlashProtectionLevel l in GetModel().ProtectionLevels)
                {
                    if (levelConv == l)
                        return true;
                }
                return false;
            });
        }

        CyAutoErr ICyAutoDwrCategoryFlashSecurity.GetFlashProtection(out Dictionary<uint, CyAutoDwrFlashProtectionLevel> protection)
        {
            // A local is needed because an anonymous method cannot assign an out parameter;
            // protection stays null if the delegate stops before it builds the dictionary.
            Dictionary<uint, CyAutoDwrFlashProtectionLevel> _protection = null;
            CyAutoErr ret = SafeCall(delegate
            {
                var model = GetModel();

                var pl = model.GetProtectionLevels();
                _protection = new Dictionary<uint, CyAutoDwrFlashProtectionLevel>();
                foreach (KeyValuePair<uint, CyFlashProtectionLevel> kvp in pl)
                {
                    // Each model level is mapped back to the automation enum; a level that Convert
                    // does not handle throws.
                    _protection.Add(kvp.Key, Convert(kvp.Value));
                }
                return CyAutoErr.OK;
            });
            protection = _protection;
            return ret;
        }

        CyAutoErr ICyAutoDwrCategoryFlashSecurity.SetFlashProtectionLevel(uint startRowNum, uint endRowNum, CyAutoDwrFlashProtectionLevel protection)
        {
            CyAutoErr ret = SafeCall(delegate
            {
                var model = GetModel();
                // The checks run in order (row order, bounds, then level support), and the first
                // failure is returned without touching the model. For example, with 128 rows,
                // start 5 and end 3 fails on order, and start 0 and end 128 reports "Max: 127".
                if (startRowNum > endRowNum)
                    return new CyAutoErr("startRowNum cannot be greater than endRowNum.");
                if (startRowNum >= model.NumRows || endRowNum >= model.NumRows)
                    return new CyAutoErr("Max row num exceeded. Max: " + (model.NumRows - 1));
                // The interface cast is required because the member is implemented explicitly, so
                // this nests a SafeCallCustom call inside the outer SafeCall.
                if (!((ICyAutoDwrCategoryFlashSecurity)this).IsFlashProtectionLevelSupported(protection))
                    return new CyAutoErr("Unsupported protect level: " + protection);

                // Both endpoints have passed the bounds check as valid row indices.
                model.SetProtectionLevel(startRowNum, endRowNum, Convert(protection));
                return CyAutoErr.OK;
            });
            return ret;
        }
        #endregion

        #region Convert Functions
        /// <summary>
        /// Fixed pairs: Unprotected to Unprotected, PROT to DisableExternalWrite, DDP to
        /// DisableInternalWrite, and Secure to ReadProtected.
        /// </summary>
        private CyFlashProtectionLevel Convert(CyAutoDwrFlashProtectionLevel level)
        {
            switch (level)
            {
                case CyAutoDwrFlashProtectionLevel.Unprotected:
                    return CyFlashProtectionLevel.Unprotected;
                case CyAutoDwrFlashProtectionLevel.PROT:
                    return CyFlashProtectionLevel.DisableExternalWrite;
                case CyAutoDwrFlashProtectionLevel.DDP:
                    return CyFlashProtectionLevel.DisableInternalWrite;
                case CyAutoDwrFlashProtectionLevel.Secure:
                    return CyFlashProtectionLevel.ReadProtected;
                default:
                    throw new NotSupportedException("Unhandled level: " + level.ToString());
            }
        }

        /// <summary>
        /// The exact inverse of the other overload, so a round trip returns the same value for each
        /// of the four mapped levels.
        /// </summary>
        private CyAutoDwrFlashProtectionLevel Convert(CyFlashProtectionLevel level)
        {
            switch (level)
            {
                case CyFlashProtectionLevel.Unprotected:
                    return CyAutoDwrFlashProtectionLevel.Unprotected;
                case CyFlashProtectionLevel.DisableExternalWrite:
                    return CyAutoDwrFlashProtectionLevel.PROT;
                case CyFlashProtectionLevel.DisableInternalWrite:
                    return CyAutoDwrFlashProtectionLevel.DDP;
                case CyFlashProtectionLevel.ReadProtected:
                    return CyAutoDwrFlashProtectionLevel.Secure;
                default:
                    throw new NotSupportedException("Unhandled level: " + level.ToString());
            }
        }
        #endregion
    }
}
