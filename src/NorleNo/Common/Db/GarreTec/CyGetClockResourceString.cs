/*
 * Exposes a one-argument expression function that takes a clock ID or display name and returns
 * that clock's actual frequency as a string. CallFunctionImpl gets the clock resource model from
 * the project and reads the argument as a string. It hands both to the static lookup and wraps the
 * text in a string-typed expression item. The lookup tries the value as an ID first. Failing that,
 * it compares the value case-insensitively against each clock's display name and uses the first
 * match.
 */
using System;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.Db.GarreTec
{
    /*************************************************************************************************
    * 
    * Class summary; 
    * 
    * Predefined function to get the actual frequency of the clock
    * 
    *************************************************************************************************/
    class CyGetClockResourceString : CySystemResourceLinkFunction
    {
        //******************************************************************************
        // Public Members
        //******************************************************************************

        //
        // CTOR
        //
        public CyGetClockResourceString(CyPrjMgmtProjectPrivoNoExe proj)
            :
            base(proj, "GetClockResourceString", 1,
                 CyExprOption.CreatePredefinedFunctionOption(
                     GarreTecResource.ExprCategoryMiscUtil, "GetClockResourceString(givenNameOrId) : string",
                     "GetClockResourceString(...)", "Get the actual frequency of the clock.", false)
                )
        {
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            IGarreTecClockQuery clockModel = Project.DWRMgr.GetResourceModel(CyResourceType.Clock) as IGarreTecClockQuery;
            // The base constructor was given an argument count of 1, so only the first argument is
            // read.
            string givenNameOrID = args[0].GetValueAsString();

            CyExprItem result = new CyExprItem(typeMgr.StringType, this.Option.Text);

            // sets a string value to be the contents of the clock resource, empty if it's disabled
            result.SetValue(GetClockResourceStringFcn(givenNameOrID, clockModel));
            return result;
        }
        public static string GetClockResourceStringFcn(string givenNameOrID, IGarreTecClockQuery clockModel)
        {
            // If shortnames are passed as a parameter
            if (clockModel.IsKnownClockID(givenNameOrID))
            {
                return GetClockResourceStringFcnByID(givenNameOrID,clockModel);
            }
            else
            {
                // The value is not a known ID, so it is treated as a display name; if several
                // clocks share a name, the order of ClockIDs decides which one wins.
                foreach (string id in clockModel.ClockIDs)
                {
                    string name = clockModel.GetClockDisplayName(id);
                    // Ordinal, case-insensitive comparison, so "clk_a" matches a display name of
                    // "CLK_A".
                    if (string.Equals(name, givenNameOrID, StringComparison.OrdinalIgnoreCase))
                    {
                        return GetClockResourceStringFcnByID(id, clockModel);
                    }
                }
            }
            // Reached when the value matches neither an ID nor any display name.
            return string.Empty;
        }
        public static string GetClockResourceStringFcnByID(string clockID, IGarreTecClockQuery clockModel)
        {
            // sets a string value to be the contents of the clock resource, empty if it's disabled
            string result = string.Empty;
            // A disabled clock also yields an empty string, so callers cannot tell it apart from
            // an unmatched name.
            if (clockModel.GetClockEnabled(clockID))
            {
                // The frequency is formatted with its default ToString, with no culture given.
                result = clockModel.GetClockActualFreq(clockID).ToString();
            }
            return result;
        }
    }
}
