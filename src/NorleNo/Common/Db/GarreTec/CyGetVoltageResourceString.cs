using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.DeviceDb.Catalog;


namespace NorleNo.Common.Db.GarreTec
{
    /*************************************************************************************************
    * 
    * Class summary; 
    * 
    * Predefined function to get the voltage of any pin.
    * 
    *************************************************************************************************/
    class CyGetVoltageResourceString : CySystemResourceLinkFunction
    {
        //******************************************************************************
        // Public Members
        //******************************************************************************

        //
        // CTOR
        //
        public CyGetVoltageResourceString(CyPrjMgmtProjectPrivoNoExe proj)
            :
            base(proj, "GetVoltageResourceString", 1,
                 CyExprOption.CreatePredefinedFunctionOption(
                     GarreTecResource.ExprCategoryMiscUtil, "GetVoltageResourceString(givenNameOrId) : string",
                     "GetVoltageResourceString(...)", "Get the pin voltage.", false)
                )
        {
        }

        /// <summary>
        /// Evaluates the expression call with one argument, a pin ID or pin display name, and
        /// always returns a text item. An unknown ID or name gives an empty string rather than an
        /// error.
        /// </summary>
        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            // The selected device is read and its value discarded.
            _ = Project.SelectedDevice;

            IGarreTecSystemQuery systemModel = Project.DWRMgr.GetResourceModel(CyResourceType.System) as IGarreTecSystemQuery;
            string givenNameOrID = args[0].GetValueAsString();

            CyExprItem result = new CyExprItem(typeMgr.StringType, this.Option.Text);

            // GetPinSupplyVoltages() returns IDictionary<string, CyPair<string, decimal>> containing the
            // name (CyPair first) and supply voltage (CyPair second) associated with each pin (the Key).
            //
            // Method sets a string value to be the supply voltage of the pin associated with the argument
            // unless the given name or ID is an unknown value.
            string pinVoltage = String.Empty;
            // Keys are pin IDs, so the direct lookup below is a plain dictionary hit; display
            // names need the linear scan.
            IDictionary<string, CyPair<string, decimal>> supplyVoltages = systemModel.GetPinSupplyVoltages();

            CyPair<string, decimal> givenIDVoltage;
            // An exact ID match wins over any pin whose display name happens to equal the same
            // text.
            if (supplyVoltages.TryGetValue(givenNameOrID, out givenIDVoltage))
            {
                // Invariant culture keeps the decimal separator a period, so 3.3 volts is "3.3" on
                // every machine locale.
                pinVoltage = givenIDVoltage.Second.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                foreach (KeyValuePair<string, CyPair<string, decimal>> kvp in supplyVoltages)
                {
                    string name = kvp.Value.First;
                    decimal voltage = kvp.Value.Second;
                    // Names are compared ordinally and without case, so "pin_1" matches "Pin_1";
                    // the first match in dictionary order is used.
                    if (String.Equals(name, givenNameOrID, StringComparison.OrdinalIgnoreCase)) 
                    {
                        pinVoltage = voltage.ToString(CultureInfo.InvariantCulture);
                        break;
                    }
                }
            }

            result.SetValue(pinVoltage);
            return result;
        }

    }
}
