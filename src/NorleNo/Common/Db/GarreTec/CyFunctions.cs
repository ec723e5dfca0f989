/*
 * Defines the zero-, one- and two-argument functions that an expression evaluator can call to read
 * device, catalog and component information, plus a few utility checks and lookups. Each class
 * passes to the CyFunction base a function name, an argument count and an option that carries a
 * category, signature text, insertion text and a description, and then overrides CallFunctionImpl.
 * The evaluator supplies a type manager and the arguments, and each override builds a CyExprItem
 * whose type comes from that manager. The data an expression sees (devices, series, families,
 * numbers, strings, a device query, a macro lookup) is captured in constructors and read again on
 * every call. Several classes have one factory for a name in the deprecated category and one for a
 * current name, and both share the same evaluation.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Returns string
    /// </summary>
    class CyGetDevicePackageName : CyFunction
    {
        /// <summary>
        /// Device whose package resource is read at evaluation; when it is null the function yields
        /// the empty string.
        /// </summary>
        private readonly ICyDcDevice m_device;

        /// <summary>
        /// The deprecated variant uses the bare function name for both the signature and the
        /// insertion text, with no "() : string" suffix, and files it under the deprecated
        /// category. Evaluation is the same as for the current name.
        /// </summary>
        public static CyGetDevicePackageName CreateGetPackageName_Deprecated(ICyDcDevice device)
        {
            CyGetDevicePackageName function = new CyGetDevicePackageName(device, CyDbFunctionNamesV3.GetPackageName, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeprecated, CyDbFunctionNamesV3.GetPackageName, CyDbFunctionNamesV3.GetPackageName, GarreTecResource.ExprFunctDesc_GetPackageName));
            return function;
        }

        /// <summary>
        /// The current variant builds its signature text as "&lt;name&gt;() : string" and its
        /// insertion text as "&lt;name&gt;()", and files it under device information.
        /// </summary>
        public static CyGetDevicePackageName CreateGetDevicePackageName(ICyDcDevice device)
        {
            CyGetDevicePackageName function = new CyGetDevicePackageName(device, CyDbFunctionNamesV3.GetDevicePackageName, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeviceInformation, CyDbFunctionNamesV3.GetDevicePackageName + "() : string", CyDbFunctionNamesV3.GetDevicePackageName + "()", GarreTecResource.ExprFunctDesc_GetDevicePackageName));
            return function;
        }

        /// <summary>
        /// Protected, so instances come only from the two factories. Base argument count 0 means
        /// the function takes no parameters.
        /// </summary>
        protected CyGetDevicePackageName(ICyDcDevice device, string name, CyExprOption option)
            : base (name, 0, option)
        {
            m_device = device;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            // Starts as an empty string so that every path that skips the lookup still returns a
            // string item rather than an unset one.
            CyExprItem retValue = new CyExprItem(typeMgr.StringType, Option.Text);
            retValue.SetValue(String.Empty);
            if (null != m_device)
            {
                // The package is read only when an application plugin instance is returned here;
                // if none is returned, the empty default from above is kept.
                CyDcPlugin dcDevice = CyDcPlugin.GetAppPlugin();
                if (null != dcDevice)
                {
                    // Looks up the PACKAGE catalog resource on the device and stores its string
                    // value in the result.
                    CyDcResource result = m_device.GetResource(CyDevCatRsc.PACKAGE);
                    retValue.SetValue(result.StringValue);
                }
            }
            return retValue;
        }
    }

    /// <summary>
    /// Returns int
    /// </summary>
    class CyGetSiliconRevision : CyFunction
    {
        /// <summary>
        /// Revision captured once at construction; every call returns this same value.
        /// </summary>
        private int m_siRev;

        public CyGetSiliconRevision(int siRev)
            : base(CyDbFunctionNames.GetSiliconRevision, 0, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeviceInformation, CyDbFunctionNames.GetSiliconRevision + "() : int", CyDbFunctionNames.GetSiliconRevision + "()", GarreTecResource.ExprFunctDesc_GetSiliconRevision))
        {
            m_siRev = siRev;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            // The item is typed as int from the type manager and labelled with the option text,
            // the same as the other int-returning functions here.
            CyExprItem result = new CyExprItem(typeMgr.IntType, Option.Text);
            result.SetValue(m_siRev);
            return result;
        }
    }

    /// <summary>
    /// Returns string
    /// </summary>
    class CyGetDeviceFamily_Deprecated : CyFunction
    {
        /// <summary>
        /// Presence of a device selects which of the two names is returned; see the selection
        /// below.
        /// </summary>
        private ICyDcDevice m_device;
        private ICyDcMarketingSeries m_series;
        private ICyDcMarketingFamily m_family;

        /// <summary>
        /// Parameter order is series, family, device, which is not the order in which the fields
        /// are consulted.
        /// </summary>
        public CyGetDeviceFamily_Deprecated(ICyDcMarketingSeries series, ICyDcMarketingFamily family, ICyDcDevice device)
            : base(CyDbFunctionNamesV3.GetDeviceFamily, 0, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeprecated, CyDbFunctionNamesV3.GetDeviceFamily, CyDbFunctionNamesV3.GetDeviceFamily, GarreTecResource.ExprFunctDesc_GetDeviceFamily))
        {
            m_series = series;
            m_family = family;
            m_device = device;
        }

        /// <summary>
        /// Example: with device null and a series named S, the result is S. With a device and a
        /// family whose legacy name is F, the result is F; the series is ignored. A missing object
        /// on the chosen branch gives the empty string.
        /// </summary>
        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            // Underlying method to get information might return null - make sure we go through.
            String retValue =
                (null == m_device) ?
                    ((null == m_series) ? String.Empty : m_series.Name) :
                    ((null == m_family) ? String.Empty : m_family.LegacyName);

            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);
            // Covers the case where the chosen object exists but its name property itself returns
            // null.
            result.SetValue(retValue ?? String.Empty);
            return result;
        }
    }

    /// <summary>
    /// Returns string
    /// </summary>
    class CyGetDeviceSeriesName : CyFunction
    {
        /// <summary>
        /// Series whose Name is returned; null yields the empty string.
        /// </summary>
        private readonly ICyDcMarketingSeries m_series;

        /// <summary>
        /// Deprecated name for the series lookup. It uses the bare name as signature and insertion
        /// text and is filed under the deprecated category.
        /// </summary>
        public static CyGetDeviceSeriesName CreateGetDeviceFamily2_Deprecated(ICyDcMarketingSeries series)
        {
            CyGetDeviceSeriesName function = new CyGetDeviceSeriesName(series, CyDbFunctionNamesV3.GetDeviceFamily2, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeprecated, CyDbFunctionNamesV3.GetDeviceFamily2, CyDbFunctionNamesV3.GetDeviceFamily2, GarreTecResource.ExprFunctDesc_GetDeviceFamily2));
            return function;
        }

        /// <summary>
        /// Current name, with the "() : string" signature and "()" insertion text under device
        /// information.
        /// </summary>
        public static CyGetDeviceSeriesName CreateGetDeviceSeriesName(ICyDcMarketingSeries series)
        {
            CyGetDeviceSeriesName function = new CyGetDeviceSeriesName(series, CyDbFunctionNamesV3.GetDeviceSeriesName, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeviceInformation, CyDbFunctionNamesV3.GetDeviceSeriesName + "() : string", CyDbFunctionNamesV3.GetDeviceSeriesName + "()", GarreTecResource.ExprFunctDesc_GetDeviceSeriesName));
            return function;
        }

        /// <summary>
        /// Shared by both factories; only the registered name and option differ between them.
        /// </summary>
        protected CyGetDeviceSeriesName(ICyDcMarketingSeries series, string name, CyExprOption option)
            : base(name, 0, option)
        {
            m_series = series;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);
            // The null check guards only a missing series, not a null Name value.
            result.SetValue((null == m_series) ? String.Empty : m_series.Name);
            return result;
        }
    }

    /// <summary>
    /// Returns string
    /// </summary>
    class CyGetDevicePartNumber : CyFunction
    {
        /// <summary>
        /// Device whose PartNumber is returned; null yields the empty string.
        /// </summary>
        private readonly ICyDcDevice m_device;

        /// <summary>
        /// Deprecated registration of the part-number lookup, using the bare name and the
        /// deprecated category.
        /// </summary>
        public static CyGetDevicePartNumber CreateGetPartNumber_Deprecated(ICyDcDevice device)
        {
            CyGetDevicePartNumber function = new CyGetDevicePartNumber(device, CyDbFunctionNamesV3.GetPartNumber, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeprecated, CyDbFunctionNamesV3.GetPartNumber, CyDbFunctionNamesV3.GetPartNumber, GarreTecResource.ExprFunctDesc_GetPartNumber));
            return function;
        }

        /// <summary>
        /// Current registration, with "() : string" signature text under device information.
        /// </summary>
        public static CyGetDevicePartNumber CreateGetDevicePartNumber(ICyDcDevice device)
        {
            CyGetDevicePartNumber function = new CyGetDevicePartNumber(device, CyDbFunctionNamesV3.GetDevicePartNumber, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeviceInformation, CyDbFunctionNamesV3.GetDevicePartNumber + "() : string", CyDbFunctionNamesV3.GetDevicePartNumber + "()", GarreTecResource.ExprFunctDesc_GetDevicePartNumber));
            return function;
        }

        protected CyGetDevicePartNumber(ICyDcDevice device, string name, CyExprOption option)
            : base(name, 0, option)
        {
            m_device = device;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);
            // Reads PartNumber from the device on every call, so it reflects the device's current
            // value.
            result.SetValue((null == m_device) ? String.Empty : m_device.PartNumber);
            return result;
        }
    }

    /// <summary>
    /// Returns string
    /// </summary>
    class CyGetDeviceFamilyName : CyFunction
    {
        /// <summary>
        /// Family whose legacy name is returned by both the deprecated and the current names.
        /// </summary>
        private readonly ICyDcMarketingFamily m_family;

        /// <summary>
        /// The deprecated architecture name resolves to the family's legacy name, the same value as
        /// the current family-name function.
        /// </summary>
        public static CyGetDeviceFamilyName CreateGetArchitecture_Deprecated(ICyDcMarketingFamily family)
        {
            CyGetDeviceFamilyName function = new CyGetDeviceFamilyName(family, CyDbFunctionNamesV3.GetArchitecture, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeprecated, CyDbFunctionNamesV3.GetArchitecture, CyDbFunctionNamesV3.GetArchitecture, GarreTecResource.ExprFunctDesc_GetArchitecture));
            return function;
        }

        /// <summary>
        /// Current name for the family lookup, registered under device information.
        /// </summary>
        public static CyGetDeviceFamilyName CreateGetDeviceFamilyName(ICyDcMarketingFamily family)
        {
            CyGetDeviceFamilyName function = new CyGetDeviceFamilyName(family, CyDbFunctionNamesV3.GetDeviceFamilyName, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeviceInformation, CyDbFunctionNamesV3.GetDeviceFamilyName + "() : string", CyDbFunctionNamesV3.GetDeviceFamilyName + "()", GarreTecResource.ExprFunctDesc_GetDeviceFamilyName));
            return function;
        }

        protected CyGetDeviceFamilyName(ICyDcMarketingFamily family, string name, CyExprOption option)
            : base(name, 0, option)
        {
            m_family = family;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);
            // A null family gives the empty string, matching the fallback used in the other string
            // lookups here.
            result.SetValue((null == m_family) ? String.Empty : m_family.LegacyName);
            return result;
        }
    }

    /// <summary>
    /// Returns string
    /// </summary>
    class CyGetDeviceInternalName : CyFunction
    {
        /// <summary>
        /// Plain string captured at construction; a null value is turned into the empty string at
        /// evaluation.
        /// </summary>
        private readonly string m_archMemberName;

        /// <summary>
        /// Deprecated registration returning the same stored string as the current internal-name
        /// function.
        /// </summary>
        public static CyGetDeviceInternalName CreateGetArchMemberName2_Deprecated(string archMemberName)
        {
            CyGetDeviceInternalName function = new CyGetDeviceInternalName(archMemberName, CyDbFunctionNamesV3.GetArchMemberName2, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeprecated, CyDbFunctionNamesV3.GetArchMemberName2, CyDbFunctionNamesV3.GetArchMemberName2, GarreTecResource.ExprFunctDesc_GetArchMemberName2));
            return function;
        }

        /// <summary>
        /// Current registration, with "() : string" signature text under device information.
        /// </summary>
        public static CyGetDeviceInternalName CreateGetDeviceInternalName(string archMemberName)
        {
            CyGetDeviceInternalName function = new CyGetDeviceInternalName(archMemberName, CyDbFunctionNamesV3.GetDeviceInternalName, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeviceInformation, CyDbFunctionNamesV3.GetDeviceInternalName + "() : string", CyDbFunctionNamesV3.GetDeviceInternalName + "()", GarreTecResource.ExprFunctDesc_GetDeviceInternalName));
            return function;
        }

        protected CyGetDeviceInternalName(string archMemberName, string name, CyExprOption option)
            : base(name, 0, option)
        {
            m_archMemberName = archMemberName;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);
            // The null-coalescing step ensures the item always holds a string.
            result.SetValue(m_archMemberName ?? String.Empty);
            return result;
        }
    }

    /// <summary>
    /// Returns int
    /// </summary>
    class CyGetJtagId : CyFunction
    {
        /// <summary>
        /// Identifier kept as unsigned, and returned with an unsigned type below.
        /// </summary>
        private readonly uint m_jtagId;

        public CyGetJtagId(uint jtagId)
            : base(CyDbFunctionNames.GetJtagId, 0, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeviceInformation, CyDbFunctionNames.GetJtagId + "() : int", CyDbFunctionNames.GetJtagId + "()", GarreTecResource.ExprFunctDesc_GetJtagId))
        {
            m_jtagId = jtagId;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            // Typed with UInt32Type to match the uint field, although the displayed signature says
            // int.
            CyExprItem result = new CyExprItem(typeMgr.UInt32Type, Option.Text);
            result.SetValue(m_jtagId);
            return result;
        }
    }

    /// <summary>
    /// Returns int
    /// </summary>
    class CyGetFeatureVersion : CyFunction
    {
        /// <summary>
        /// Shared query object; every feature and resource function here forwards its string
        /// arguments to it.
        /// </summary>
        private readonly CyDeviceQuery m_devQuery;

        /// <summary>
        /// Declares one argument, shown to the user as "(nameOfHardware) : int" with insertion text
        /// "&lt;name&gt;(...)".
        /// </summary>
        public CyGetFeatureVersion(CyDeviceQuery devQuery)
            : base(CyDbFunctionNames.GetFeatureVersion, 1, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeviceInformation, CyDbFunctionNames.GetFeatureVersion + "(nameOfHardware) : int", CyDbFunctionNames.GetFeatureVersion + "(...)", GarreTecResource.ExprFunctDesc_GetFeatureVersion))
        {
            m_devQuery = devQuery;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result;
            // The length test comes first, so an empty argument array is rejected before args[0]
            // is read. Example: passing an int instead of a string gives an error item, not a
            // query call.
            if (args.Length != 1 || args[0].ValueType != typeMgr.StringType)
            {
                result = new CyExprItem(typeMgr.ErrorType, Option.Text);
                // The message embeds the option text, so it names the signature the user was
                // shown.
                result.SetValue(new CyErr("Invalid parameters for " + Option.Text));
            }
            else
            {
                result = new CyExprItem(typeMgr.IntType, Option.Text);
                // The argument's string value is passed unchanged to the query, and its return
                // value becomes the int result.
                result.SetValue(m_devQuery.GetFeatureVersion(args[0].GetValueAsString()));
            }
            return result;
        }
    }

    /// <summary>
    /// Returns int
    /// </summary>
    class CyGetFeatureCount : CyFunction
    {
        /// <summary>
        /// Query that counts features by name.
        /// </summary>
        private readonly CyDeviceQuery m_devQuery;

        public CyGetFeatureCount(CyDeviceQuery devQuery)
            : base(CyDbFunctionNames.GetFeatureCount, 1, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeviceInformation, CyDbFunctionNames.GetFeatureCount + "(nameOfHardwareFeature) : int", CyDbFunctionNames.GetFeatureCount + "(...)", GarreTecResource.ExprFunctDesc_GetFeatureCount))
        {
            m_devQuery = devQuery;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result;
            // Same one-string-argument rule as the feature-version function; any other count or
            // type yields a CyErr item.
            if (args.Length != 1 || args[0].ValueType != typeMgr.StringType)
            {
                result = new CyExprItem(typeMgr.ErrorType, Option.Text);
                result.SetValue(new CyErr("Invalid parameters for " + Option.Text));
            }
            else
            {
                result = new CyExprItem(typeMgr.IntType, Option.Text);
                // Forwards the feature name to the query's count method.
                result.SetValue(m_devQuery.GetFeatureCount(args[0].GetValueAsString()));
            }
            return result;
        }
    }

    /// <summary>
    /// Returns int
    /// </summary>
    class CyGetFeatureCountDie : CyFunction
    {
        /// <summary>
        /// Query that answers the die-level form of the feature count.
        /// </summary>
        private readonly CyDeviceQuery m_devQuery;

        public CyGetFeatureCountDie(CyDeviceQuery devQuery)
            : base(CyDbFunctionNames.GetFeatureCountDie, 1, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeviceInformation, CyDbFunctionNames.GetFeatureCountDie + "(nameOfHardwareFeature) : int", CyDbFunctionNames.GetFeatureCountDie + "(...)", GarreTecResource.ExprFunctDesc_GetFeatureCountDie))
        {
            m_devQuery = devQuery;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result;
            // Rejects anything other than exactly one string argument before the query is
            // consulted.
            if (args.Length != 1 || args[0].ValueType != typeMgr.StringType)
            {
                result = new CyExprItem(typeMgr.ErrorType, Option.Text);
                result.SetValue(new CyErr("Invalid parameters for " + Option.Text));
            }
            else
            {
                result = new CyExprItem(typeMgr.IntType, Option.Text);
                // Differs from the plain count only in the query method it calls.
                result.SetValue(m_devQuery.GetFeatureCountDie(args[0].GetValueAsString()));
            }
            return result;
        }
    }

    /// <summary>
    /// Returns int
    /// </summary>
    class CyGetFeatureParameter : CyFunction
    {
        /// <summary>
        /// Query that returns a named parameter of a named feature.
        /// </summary>
        private readonly CyDeviceQuery m_devQuery;

        /// <summary>
        /// Declares two arguments: a feature name and a parameter name.
        /// </summary>
        public CyGetFeatureParameter(CyDeviceQuery devQuery)
            : base(CyDbFunctionNames.GetFeatureParameter, 2, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeviceInformation, CyDbFunctionNames.GetFeatureParameter + "(nameOfHardwareFeature, nameOfParameter) : int", CyDbFunctionNames.GetFeatureParameter + "(...)", GarreTecResource.ExprFunctDesc_GetFeatureParameter))
        {
            m_devQuery = devQuery;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result;
            // Both arguments must be strings. The count check short-circuits first, so args[1] is
            // never read when fewer than two arguments are passed.
            if (args.Length != 2 || args[0].ValueType != typeMgr.StringType || args[1].ValueType != typeMgr.StringType)
            {
                result = new CyExprItem(typeMgr.ErrorType, Option.Text);
                result.SetValue(new CyErr("Invalid parameters for " + Option.Text));
            }
            else
            {
                result = new CyExprItem(typeMgr.IntType, Option.Text);
                // Argument order is preserved: the first is the feature and the second is the
                // parameter.
                result.SetValue(m_devQuery.GetFeatureParameter(args[0].GetValueAsString(), args[1].GetValueAsString()));
            }

            return result;
        }
    }

    /// <summary>
    /// Returns int
    /// </summary>
    class CyGetFeatureParameterDie : CyFunction
    {
        /// <summary>
        /// Query that answers the die-level form of the parameter lookup.
        /// </summary>
        private readonly CyDeviceQuery m_devQuery;

        public CyGetFeatureParameterDie(CyDeviceQuery devQuery)
            : base(CyDbFunctionNames.GetFeatureParameterDie, 2, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeviceInformation, CyDbFunctionNames.GetFeatureParameterDie + "(nameOfHardwareFeature, nameOfParameter) : int", CyDbFunctionNames.GetFeatureParameterDie + "(...)", GarreTecResource.ExprFunctDesc_GetFeatureParameterDie))
        {
            m_devQuery = devQuery;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result;
            // Same two-string rule as the non-die parameter function.
            if (args.Length != 2 || args[0].ValueType != typeMgr.StringType || args[1].ValueType != typeMgr.StringType)
            {
                result = new CyExprItem(typeMgr.ErrorType, Option.Text);
                result.SetValue(new CyErr("Invalid parameters for " + Option.Text));
            }
            else
            {
                result = new CyExprItem(typeMgr.IntType, Option.Text);
                // Only the query method differs from the non-die parameter function.
                result.SetValue(m_devQuery.GetFeatureParameterDie(args[0].GetValueAsString(), args[1].GetValueAsString()));
            }

            return result;
        }
    }

    /// <summary>
    /// Returns int
    /// </summary>
    class CyGetResourceCount : CyFunction
    {
        /// <summary>
        /// Query that counts named resources.
        /// </summary>
        private readonly CyDeviceQuery m_devQuery;

        public CyGetResourceCount(CyDeviceQuery devQuery)
            : base(CyDbFunctionNames.GetResourceCount, 1, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeviceInformation, CyDbFunctionNames.GetResourceCount + "(namedResource) : int", CyDbFunctionNames.GetResourceCount + "(...)", GarreTecResource.ExprFunctDesc_GetResourceCount))
        {
            m_devQuery = devQuery;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result;
            // Exactly one string argument is accepted; anything else yields an error item with the
            // option text in its message.
            if (args.Length != 1 || args[0].ValueType != typeMgr.StringType)
            {
                result = new CyExprItem(typeMgr.ErrorType, Option.Text);
                result.SetValue(new CyErr("Invalid parameters for " + Option.Text));
            }
            else
            {
                result = new CyExprItem(typeMgr.IntType, Option.Text);
                // Passes the resource name to the query and returns its count as an int.
                result.SetValue(m_devQuery.GetResourceCount(args[0].GetValueAsString()));
            }
            return result;
        }
    }

    /// <summary>
    /// Returns string
    /// </summary>
    class CyGetArchMemberName_Deprecated : CyFunction
    {
        /// <summary>
        /// When present, selects the stored member name over the family's legacy name.
        /// </summary>
        private readonly ICyDcDevice m_device;
        private readonly ICyDcMarketingFamily m_family;
        private readonly string m_archMemberName;

        /// <summary>
        /// Registered only under the deprecated category, with the bare name as signature.
        /// </summary>
        public CyGetArchMemberName_Deprecated(ICyDcDevice device, ICyDcMarketingFamily family, string archMemberName)
            : base(CyDbFunctionNamesV3.GetArchMemberName, 0, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeprecated, CyDbFunctionNamesV3.GetArchMemberName, CyDbFunctionNamesV3.GetArchMemberName, GarreTecResource.ExprFunctDesc_GetArchMemberName))
        {
            m_device = device;
            m_family = family;
            m_archMemberName = archMemberName;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            String retValue;
            // Example: with no device and a family whose legacy name is F, the result is F. With a
            // device, the stored name is returned whatever the family holds.
            if (null == m_device)
            {
                retValue = (null == m_family) ? String.Empty : m_family.LegacyName;
            }
            else
            {
                retValue = m_archMemberName;
            }

            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);
            // A null stored name, or a null legacy name, becomes the empty string.
            result.SetValue(retValue ?? String.Empty);
            return result;
        }
    }

    /// <summary>
    /// Returns int
    /// </summary>
    class CyGetMajorVersion : CyFunction
    {
        /// <summary>
        /// Version object read at evaluation; null makes the function return 0.
        /// </summary>
        private CyVersion m_version;

        public CyGetMajorVersion(CyVersion version)
            : base(CyDbFunctionNames.GetMajorVersion, 0, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryComponentInformation, CyDbFunctionNames.GetMajorVersion + "() : int", CyDbFunctionNames.GetMajorVersion + "()", GarreTecResource.ExprFunctDesc_GetMajorVersion))
        {
            m_version = version;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = new CyExprItem(typeMgr.IntType, Option.Text);
            // Filed under component information; a missing version yields 0 rather than an error.
            result.SetValue((null == m_version) ? 0 : m_version.Major);
            return result;
        }
    }

    /// <summary>
    /// Returns int
    /// </summary>
    class CyGetMinorVersion : CyFunction
    {
        /// <summary>
        /// Version object read at evaluation; null makes the function return 0.
        /// </summary>
        private CyVersion m_version;

        public CyGetMinorVersion(CyVersion version)
            : base(CyDbFunctionNames.GetMinorVersion, 0, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryComponentInformation, CyDbFunctionNames.GetMinorVersion + "() : int", CyDbFunctionNames.GetMinorVersion + "()", GarreTecResource.ExprFunctDesc_GetMinorVersion))
        {
            m_version = version;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = new CyExprItem(typeMgr.IntType, Option.Text);
            // Mirrors the major-version function but reads the Minor part.
            result.SetValue((null == m_version) ? 0 : m_version.Minor);
            return result;
        }
    }

    /// <summary>
    /// Returns bool
    /// </summary>
    class CyIsValidCCppIdentifierName : CyFunction
    {
        /// <summary>
        /// Takes one argument; the shown signature reports a bool result.
        /// </summary>
        public CyIsValidCCppIdentifierName()
            : base(CyDbFunctionNames.IsValidCCppIdentifierName, 1, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryMiscUtil, CyDbFunctionNames.IsValidCCppIdentifierName + "(nameToCheck) : bool", CyDbFunctionNames.IsValidCCppIdentifierName + "(...)", GarreTecResource.ExprFunctDesc_IsValidCCppIdentifierName))
        {
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            // The argument is read as a string without the type check that the feature functions
            // apply.
            String identSupplied = args[0].GetValueAsString();
            String errorMsg;
            // Only the validity flag is used here; the error text the helper produces is not
            // passed on.
            bool isValidIdent = CyBasic.IsValidCCppIdentifierName(identSupplied, out errorMsg);

            // This item is labelled with the supplied identifier, not the option text used by most
            // functions here.
            CyExprItem result = new CyExprItem(typeMgr.BoolType, identSupplied);
            result.SetValue(isValidIdent);
            return result;
        }
    }

    /// <summary>
    /// Returns bool
    /// </summary>
    class CyIsValidCCppIdentifierWithError : CyFunction
    {
        public CyIsValidCCppIdentifierWithError()
            : base(CyDbFunctionNames.IsValidCCppIdentifierWithError, 1, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryMiscUtil, CyDbFunctionNames.IsValidCCppIdentifierWithError + "(nameToCheck) : bool/error", CyDbFunctionNames.IsValidCCppIdentifierWithError + "(...)", GarreTecResource.ExprFunctDesc_IsValidCCppIdentifierWithError))
        {
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            // Same validation helper as the plain variant, but here its message matters.
            String identSupplied = args[0].GetValueAsString();
            String errorMsg;
            bool isValidIdent = CyBasic.IsValidCCppIdentifierName(identSupplied, out errorMsg);
            CyExprItem result;
            // A valid name yields a bool item labelled with the identifier; an invalid one yields
            // an error item carrying the helper's message, so the caller sees why it failed.
            if (isValidIdent)
            {
                result = new CyExprItem(typeMgr.BoolType, identSupplied);
                result.SetValue(isValidIdent);
            }
            else
            {
                result = new CyExprItem(typeMgr.ErrorType, Option.Text);
                result.SetValue(new CyErr(errorMsg));
            }

            return result;
        }
    }

    /// <summary>
    /// Returns string
    /// </summary>
    class CyGetCatalogPlacement : CyFunction
    {
        /// <summary>
        /// Placement string captured at construction and returned as is on each call.
        /// </summary>
        private readonly string m_placement;

        /// <summary>
        /// Unlike the other functions here, the description is a literal string rather than a
        /// resource.
        /// </summary>
        public CyGetCatalogPlacement(string placement)
            : base(CyDbFunctionNames.GetCatalogPlacement, 0, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryComponentInformation, CyDbFunctionNames.GetCatalogPlacement + "() : string", CyDbFunctionNames.GetCatalogPlacement + "()", "Gets the catalog placement."))
        {
            m_placement = placement;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);
            // No null fallback is applied here, unlike the other string functions in this
            // document.
            result.SetValue(m_placement);
            return result;
        }
    }

    /// <summary>
    /// Returns string
    /// </summary>
    class CyLookupFitterDefine : CyFunction
    {
        /// <summary>
        /// Lookup from define names to their values, queried once per call.
        /// </summary>
        private ICyTryGet<string, string> m_macroDict;

        /// <summary>
        /// One argument, the define name; the description is a literal string.
        /// </summary>
        public CyLookupFitterDefine(ICyTryGet<string, string> macroDict)
            : base(CyDbFunctionNames.LookupFitterDefine, 1, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryMiscUtil, CyDbFunctionNames.LookupFitterDefine + "(ident) : string", CyDbFunctionNames.LookupFitterDefine + "(...)", "Looks up the value of a #define which is generated in evreren.h based on fitter results."))
        {
            m_macroDict = macroDict;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result;
            // The argument is read as a string without checking its count or type.
            string paramName = args[0].GetValueAsString();
            string mapsToValue;

            // On a miss the out value is the default for string, which is null, so the error item
            // is labelled with the option text.
            if (m_macroDict.TryGetValue(paramName, out mapsToValue))
            {
                // On a hit the item is labelled with the mapped value itself and holds that same
                // value.
                result = new CyExprItem(typeMgr.StringType, mapsToValue);
                result.SetValue(mapsToValue);
            }
            else
            {
                result = new CyExprItem(typeMgr.ErrorType, Option.Text);
                // The error value is a CyErr, as the other functions use.
                result.SetValue(new CyErr("Could not find fitter define: " + paramName));
            }
            return result;
        }
    }

    /// <summary>
    /// Fixes the name "GetStateForDisplay", zero arguments and the component-information option for
    /// every subclass, which supply only the evaluation.
    /// </summary>
    abstract class CyGetStateForDisplayBase : CyFunction
    {
        protected CyGetStateForDisplayBase()
            : base("GetStateForDisplay", 0, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryComponentInformation, "GetStateForDisplay() : string", "GetStateForDisplay()", GarreTecResource.ExprFunctDesc_GetStateForDisplay))
        {
        }
    }

    /// <summary>
    /// Concrete state-display function built on the shared base registration.
    /// </summary>
    class CyDockLinkGetStateForDisplay : CyGetStateForDisplayBase
    {
        public CyDockLinkGetStateForDisplay()
            : base()
        {
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            // Returns the fixed text "Testing" on every call, whatever arguments are passed.
            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);
            result.SetValue("Testing");
            return result;
        }
    }
}
