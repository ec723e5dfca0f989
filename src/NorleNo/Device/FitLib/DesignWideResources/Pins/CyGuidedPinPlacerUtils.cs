using System;

namespace NorleNo.Device.FitLib.DesignWideResources.Pins
{
    /// <summary>
    /// Checks whether a run of pads can take a pin placement and turns the result into placer
    /// guidance.
    /// </summary>
    public static class CyGuidedPinPlacerUtils
    {
        public static Common.Base.CyErr CheckPortRestrictions(CyPadCollection collection, int segCount, Common.Db.DeviceDb.Catalog.CyPinPackage package)
        {
            // Returns on the first failing pad, so only one error reaches the user even when
            // several pads are unusable.
            foreach (Common.Db.DeviceDb.Catalog.CyPad pad in collection.Pads)
            {
                // get the pins
                var pins = package.GetPins(pad);

                // can't place on not connected pins
                if (pins.Count == 0)
                    return new Common.Base.CyErr(String.Format("{0} is a N/C.", pad.Name));

                // The checks run in a fixed order, so a pad that matches more than one rule gets
                // the message of the earliest rule.
                if (pad.IsSenseIO)
                    return new Common.Base.CyErr(String.Format("{0} is a TrueTouch pin.", pad.Name));

                if (pad.IsPowerPad)
                    return new Common.Base.CyErr(String.Format("{0} is a power pin.", pad.Name));

                else if (pad.IsDedicatedPad)
                    return new Common.Base.CyErr(String.Format("{0} is a fixed function pin.", pad.Name));

                else if (!pad.IsPortPin)
                    return new Common.Base.CyErr(String.Format("{0} is not a port pin.", pad.Name));
            }

            // ended too far to the right of the port AND not fit in a port with enough pins.
            if (package.NumBondedPadsInPort(collection[0].Port) < segCount)
                return new Common.Base.CyErr("Port {0} is not wide enough to support the placement.", collection[0].Port);

            // ended too far to the right of the port but there is a port wide enough possibly
            if (collection.Count < segCount)
                return new Common.Base.CyErr("Starting from this location, the pins won't fit in Port {0}.", collection[0].Port);

            return Common.Base.CyErr.Ok;
        }

        /// <summary>
        /// For the old code which relied on CyErrs, this converts the CyErr response to new
        /// Placer messages.
        /// </summary>
        public static CyGuidedPinData GetGuidanceFromErr(Common.Base.CyErr err, CyGuidedPinState errorState)
        {
            // An error keeps the state the caller supplies, while success always maps to Valid
            // with the generic message.
            if(err.IsNotOk)
                return new CyGuidedPinData(errorState, err.Message, false, CyGuidedPinPhase.UPDATED);
            return new CyGuidedPinData(CyGuidedPinState.Valid, ralrilor.PinGuidanceMessage_Generic, false, CyGuidedPinPhase.UPDATED);
        }

        /// <summary>
        /// Checks every pad of the collection against the System and Clock DWR reservations.
        /// </summary>
        public static Common.Base.CyErr CheckReservedStatus(Common.Db.DeviceDb.Catalog.ICyResourceModelMgr dwrMgr, CyPadCollection collection)
        {       
            // Stops at the first reserved pad, and an empty collection passes.
            foreach(Common.Db.DeviceDb.Catalog.CyPad pad in collection.Pads) 
            {
                var err = CheckReserved(pad, dwrMgr);
                
                if(err.IsNotOk)
                    return err;
            }

            return Common.Base.CyErr.Ok;
        }

        //  method that checks a single pad against the dwr manager
        public static Common.Base.CyErr CheckReserved(Common.Db.DeviceDb.Catalog.CyPad pad, Common.Db.DeviceDb.Catalog.ICyResourceModelMgr mgr)
        {
            // Either model may be null, and a null model skips its checks instead of failing.
            var systemDwrModel = mgr.GetResourceModel<ICySystemModel>(Common.Db.DeviceDb.Catalog.CyResourceType.System);
            var clockDwrModel = mgr.GetResourceModel<ICyClockModel>(Common.Db.DeviceDb.Catalog.CyResourceType.Clock);

            string reason;
            // The reason set by the system check is used only in its own message, and the clock
            // check sets it again before using it.
            if (systemDwrModel != null && systemDwrModel.IsReservedForSystem(pad, out reason))
                return new Common.Base.CyErr("{0} has been reserved for {1} in the DWR System settings.", pad.Name, reason);
            if (systemDwrModel != null && systemDwrModel.IsReservedForAref(pad))
                return new Common.Base.CyErr("{0} has been reserved for analog voltage reference input in the DWR System settings.", pad.Name);
            if (clockDwrModel != null && clockDwrModel.ReservedForClockUse(pad, out reason))
                return new Common.Base.CyErr("Pin {0} has been reserved for use by the '{1}' clock.", pad.Name, reason);

            return Common.Base.CyErr.Ok;
        }
    }
}
