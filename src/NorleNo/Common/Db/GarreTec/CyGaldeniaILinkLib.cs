/*
 * Builds the context links that give an expression evaluator its names and functions for one
 * context: a project's resources, a schematic instance, a design-wide clock, a component document,
 * a device selection, component state, a reentrancy die, or a catalog placement. Each concrete
 * link captures its context in the constructor and, in CreateFunctions, appends function objects
 * built from that context after the base class's entries. The instance, clock and document links
 * also resolve "$"-prefixed names in Lookup and publish the same names through GetExprOptions, so
 * the names offered match the names that resolve. The classes at the end are the function objects:
 * each has a name and an option and turns argument items into a typed CyExprItem. Two of them
 * implement ICyFunction directly and check their own argument count; the rest derive from
 * CyFunction and pass an expected count to its constructor.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Library.ComponentState;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.Db;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Link used for resource calls, essentially all the resource calls 
    /// that used to be hardcoded into cydb are now defined in 
    /// CyGaldeniaILink, and passed into the CyDb.
    /// </summary>
    public class CySystemResourceLink : CyContextChainLink
    {
        /// <summary>
        /// Host whose project is read each time CreateFunctions runs, so the project kind is
        /// checked then and not at construction.
        /// </summary>
        private readonly ICyInstHost m_host;

        public CySystemResourceLink(ICyInstHost sch)
        {
            m_host = sch;
        }

        /// <summary>
        /// Appends after the base class's entries. Every resource function receives the same
        /// project object.
        /// </summary>
        protected override void CreateFunctions(List<ICyFunction> functions)
        {
            base.CreateFunctions(functions);

            // Resource functions need a PrivoNo executable project. Any other project kind yields
            // null here, so no resource functions are added.
            CyPrjMgmtProjectPrivoNoExe projectPrivoNoExe =
                (m_host.Project.Project as CyPrjMgmtProjectPrivoNoExe);

            if (projectPrivoNoExe != null)
            {
                // Ten functions share this one project, so all of them report on the project the
                // host held when the list was built.
                functions.Add(new DralaLixWideResourceFile(projectPrivoNoExe));
                functions.Add(new CyGetCpuResourceString(projectPrivoNoExe));
                functions.Add(new CyGetSramResourceString(projectPrivoNoExe));
                functions.Add(new CyGetFlashResourceString(projectPrivoNoExe));
                functions.Add(new CyGetInterruptResourceString(projectPrivoNoExe));
                functions.Add(new CyGetPinResourceString(projectPrivoNoExe));
                functions.Add(new CyGetDmaResourceString(projectPrivoNoExe));
                functions.Add(new CyGetEepromResourceString(projectPrivoNoExe));
                functions.Add(new CyGetVoltageResourceString(projectPrivoNoExe));
                functions.Add(new CyGetClockResourceString(projectPrivoNoExe));
            }
        }
    }

     /// <summary>
    /// Link used for schematic instances, essentially all the schematic 
    /// only calls that used to be hardcoded into cydb are now defined in 
    /// CyGaldeniaILink, and passed into the CyDb.
    /// </summary>
    public class CyInstLink : CyContextChainLink
	{
		/// <summary>
		/// Instance passed to the name and header functions below.
		/// </summary>
		private CyInst m_inst;
		/// <summary>
		/// Parameter set that "$" names resolve against. It may differ from the instance's active
		/// parameters when the two-argument constructor is used.
		/// </summary>
		private CyParamSet m_instParams;
		
		/// <summary>
		/// Evaluates against the instance's active parameters. The second constructor lets a caller
		/// pair the same instance with another parameter set.
		/// </summary>
		public CyInstLink(CyInst inst) :
            this(inst, inst.ActiveParams)
        {
		}

		public CyInstLink(CyInst inst, CyParamSet paramSet)
		{
			m_inst = inst;
			m_instParams = paramSet;
		}

		#region Lookup

		/// <summary>
		/// Only "$" names are handled here. The prefix is stripped before the lookup, so "$Width"
		/// searches for "Width". Any other name gives null from this link.
		/// </summary>
		public override CyExprItem Lookup(string name, CyExprTypeMgr typeMgr)
		{
			CyExprItem rval = null;
			
			if (name.StartsWith("$"))
			{
				rval = m_instParams.Lookup(name.Substring(1));
			}
			
			return rval;
		}

		#endregion

		#region ICyFunctionLib Members
		
		protected override void CreateFunctions(List<ICyFunction> functions)
		{
			base.CreateFunctions(functions);

			// Added with a zero argument count and always evaluates to false.
			functions.Add(new CyIsInSystemBuilder_Deprecated());
			functions.Add(new CyInstLinkUnAssignableNameErrorMsg(m_inst));
			functions.Add(new CyInstLinkIsAssignableName(m_inst));
			// The short-name function is the only one that also receives the parameter set; the
			// others get just the instance.
			functions.Add(new CyInstLinkGetShortInstanceName_Deprecated(m_inst, m_instParams));
			functions.Add(new CyInstLinkGetApiCallbackHeaderInclude(m_inst));
			functions.Add(new CyInstLinkGetHierInstanceName_Deprecated(m_inst));
		}

		#endregion

		/// <summary>
		/// Adds one option per parameter, keyed by "$" plus the canonical name, the same form
		/// Lookup accepts. Assigning through the indexer replaces an entry with the same key that
		/// the base call already added, so duplicates never throw.
		/// </summary>
		internal override void GetExprOptions(Dictionary<string, CyExprOption> options)
		{
			base.GetExprOptions(options);

			foreach (CyParam param in m_instParams.Params)
            {
				String paramName = "$" + param.CanonicalName;
				options[paramName] =
                    CyExprOption.CreateParameterOption(paramName,
                                                        param.Description,
                                                        true);
            }
						
		}
    }

     /// <summary>
    /// EDITPARAM parameter can use function names defined in this context
    /// for this design wide clock.  Creates a link with list of functions
    /// specific to a clock instance, so the parameter can use functions such as
    /// <UI label="GetHierClockInstanceName" expr="GetHierClockInstanceName()" icon="function" 
    ///    description="Gets the hierarchical name of this instance"/>.
    /// </summary>
    public class DralaLixWideClockInstLink : CyContextChainLink
    {
        /// <summary>
        /// The only naming data the short and hierarchical name functions of this link receive,
        /// since there is no CyInst for a design-wide clock.
        /// </summary>
        private string m_designWideClockName;
        private CyParamSet m_instParams;

        /// <summary>
        /// Builds the parameter set from the symbol's definitions, keeping only definitions whose
        /// canonical name is a key in paramValues. Example: definitions A and B with values {A:"1",
        /// C:"2"} give a set holding only A. C is ignored because the symbol does not define it,
        /// and B gets no parameter because it has no value.
        /// </summary>
        public DralaLixWideClockInstLink(string designWideClockName,
                                         Dictionary<string, string> paramValues,
                                         CySymbol symbol)
        {
            m_designWideClockName = designWideClockName;
 
            m_instParams = new CyParamSet();
			foreach (CyParamDef param in symbol.ParamDefSet.ParamDefs)
            {
                if (paramValues.ContainsKey(param.CanonicalName))
                {
                    string val = paramValues[param.CanonicalName];
                    CyParam.Create(m_instParams, param, val);
                }
            }
        }

        #region Lookup

        /// <summary>
        /// Same "$" rule as CyInstLink.Lookup, applied to the set built in the constructor. A
        /// definition left out there resolves to null.
        /// </summary>
        public override CyExprItem Lookup(string name, CyExprTypeMgr typeMgr)
        {
            CyExprItem rval = null;

            if (name.StartsWith("$"))
            {
                rval = m_instParams.Lookup(name.Substring(1));
            }

            return rval;
        }

        #endregion

        #region ICyFunctionLib Members

        protected override void CreateFunctions(List<ICyFunction> functions)
        {
            base.CreateFunctions(functions);

            // The two assignability functions take no arguments, unlike their CyInstLink
            // counterparts, which receive the instance.
            functions.Add(new DralaLixWideClockInstLinkUnAssignableNameErrorMsg());
            functions.Add(new DralaLixWideClockInstLinkIsAssignableName());
            functions.Add(new DralaLixWideClockInstLinkGetShortInstanceName_Deprecated(m_designWideClockName));
            functions.Add(new DralaLixWideClockInstLinkGetHierInstanceName_Deprecated(m_designWideClockName));

        }

        #endregion

        /// <summary>
        /// Publishes only the parameters that were built, so options match exactly what Lookup can
        /// resolve.
        /// </summary>
        internal override void GetExprOptions(Dictionary<string, CyExprOption> options)
        {
            base.GetExprOptions(options);

            foreach (CyParam param in m_instParams.Params)
            {
                String paramName = "$" + param.CanonicalName;
                options[paramName] =
                    CyExprOption.CreateParameterOption(paramName,
                                                        param.Description,
                                                        true);
            }

        }
    }


    /// <summary>
    /// Link used for design wide document environments (inside Component IDEs) 
    /// This link currently provides a link to  design time parameters.  Later it 
    /// will also provide links to schematic and resource information.
    /// </summary>
    public class CyDocLink : CyContextChainLink
    {
        /// <summary>
        /// Document whose project supplies the design type cache used for enum lookups and enum
        /// options. It is dereferenced with no null check.
        /// </summary>
        private CySsModel m_document;
        /// <summary>
        /// When non-null, enables the $INSTANCE_NAME name in Lookup and its option.
        /// </summary>
        private string m_defaultInstName = string.Empty;
        /// <summary>
        /// May be null. Lookup and GetExprOptions both skip it in that case.
        /// </summary>
        private CyParamSet m_docParams;
        /// <summary>
        /// Document properties, searched only after the parameters. Used without a null check, so
        /// it must be supplied.
        /// </summary>
        private CyDocPropSet m_docProps;
        /// <summary>
        /// Version read by the major and minor version functions.
        /// </summary>
        private CyVersion m_version;
        private string m_componentName = string.Empty;

        /// <summary>
        /// The constructor only stores its arguments. Null docParams and null defInstName are
        /// tolerated by the members that use them, but document and docProps are used directly and
        /// must be non-null.
        /// </summary>
        public CyDocLink(CySsModel document, 
                         CyParamSet docParams,
                         CyDocPropSet docProps,
                         string defInstName,
                         string compName,
                         CyVersion version)
        {
            m_document = document;
            m_docParams = docParams;
            m_docProps = docProps;
            m_version = version;
            m_defaultInstName = defInstName;
            m_componentName = compName;
        }

        #region Lookup

        /// <summary>
        /// Resolution order for "$" names is INSTANCE_NAME, then document parameters, then document
        /// properties. A name without "$" is tried as an enum item name in the project's design
        /// type cache.
        /// </summary>
        public override CyExprItem Lookup(string name, CyExprTypeMgr typeMgr)
        {
            CyExprItem rval = null;
            
            if (name.StartsWith("$"))
            {
                name = name.Substring(1);
                // INSTANCE_NAME resolves to the default instance name with "_N" appended, so
                // "UART" gives "UART_N". While a default name exists, a parameter or property
                // called INSTANCE_NAME is never reached.
                if (name.Equals("INSTANCE_NAME") && m_defaultInstName != null)
                {
                    rval = new CyExprItem(typeMgr.StringType, "");
                    rval.SetValue(m_defaultInstName + "_N");
                }
                else
                {
                    if (m_docParams != null)
                    {
                        rval = m_docParams.Lookup(name);
                    }
                    // Properties are searched only when no parameter matched, so a parameter hides
                    // a property with the same name.
                    if (rval == null)
                    {
                        // Receives the type manager, unlike the parameter lookup, which takes only
                        // the name.
                        rval = m_docProps.Lookup(name, typeMgr);
                    }
                }
            }
            else
            {
                // check if this is an Enum name
                ICyComponentManager cmpMgr = m_document.Project;
                IDralaLixTypeCache designTypes = cmpMgr.DesignTypeCache;
                int enumVal = 0;
                // An enum item resolves to an int item whose text and value are both the decimal
                // string; an item with value 3 gives "3". An unknown name leaves rval null.
                if (designTypes.GetEnumValue(name, out enumVal))
                {
                    rval = new CyExprItem(typeMgr.IntType, enumVal.ToString());
                    rval.SetValue(enumVal.ToString());
                }
            }
            return rval;
        }

        #endregion

        #region ICyFunctionLib Members

        /// <summary>
        /// Document-level functions. Several need no argument because their data comes from the
        /// constructor or, for the marketing name, from the running application.
        /// </summary>
        protected override void CreateFunctions(List<ICyFunction> functions)
        {
            base.CreateFunctions(functions);

            functions.Add(new CyIsInSystemBuilder_Deprecated());
            functions.Add(new CyIsValidCCppIdentifierName());
            functions.Add(new CyIsValidCCppIdentifierWithError());
            functions.Add(new CyGetErrorText());
            functions.Add(new CyIsError());
            functions.Add(new CyDockLinkUnAssignableNameErrorMsg());
            functions.Add(new CyDockLinkIsAssignableName());
            functions.Add(new CyGetMarketingNameWithVersion());
            // Both version functions read the same CyVersion passed to the constructor.
            functions.Add(new CyGetMajorVersion(m_version));
            functions.Add(new CyGetMinorVersion(m_version));
            // Receives the default instance name without the "_N" suffix that Lookup adds.
            functions.Add(new CyDocLinkGetShortInstanceName_Deprecated(m_defaultInstName));
            functions.Add(new CyDockLinkGetApiCallbackHeaderInclude());
            functions.Add(new CyGetComponentName(m_componentName));
            functions.Add(new CyDockLinkGetStateForDisplay());
            functions.Add(new CyIsValidFileName());
            functions.Add(new CyInvalidFileNameErrorMsg());
            functions.Add(new CyIntToHexString());
        }

        #endregion

        /// <summary>
        /// Used by UpdateTypeManager.  Composites chaining links into one, gets 
        /// values from the chained linked, but does not override parent's 
        /// values.
        /// </summary>
        public override bool SupportsFindEnumType
        {
            get
            {
                // Tells the caller that FindEnumType below is implemented for this link.
                return true;
            }
        }

        /// <summary>
        /// Used by UpdateTypeManager.  Composites chaining links into one, gets 
        /// values from the chained linked, but does not override parent's 
        /// values.
        /// </summary>
        /// <param name="enumType"></param>
        /// <returns></returns>
        public override CySimpleEnumSet FindEnumType(string enumType)
        {
            // Looks the enum type up by name in the project's design type cache and returns
            // whatever GetEnum gives, including its result for an unknown name.
            ICyComponentManager cmpMgr = m_document.Project;
            IDralaLixTypeCache designTypes = cmpMgr.DesignTypeCache;

            CySimpleEnumSet rval = designTypes.GetEnum(enumType);
            return rval;
        }

        internal override void GetExprOptions(Dictionary<string, CyExprOption> options)
        {
            base.GetExprOptions(options);

            // Offered only under the same condition Lookup uses, so the option never appears
            // without a value. Unlike parameter options, it is created with the last flag false.
            if (m_defaultInstName != null)
            {
                options["$INSTANCE_NAME"] =
                    CyExprOption.CreateParameterOption("$INSTANCE_NAME",
                                                       "Name of the schematic instance",
                                                       false);
            }

            // Parameter options are written before property options.
            if (m_docParams != null)
            {
                foreach (CyParam param in m_docParams.Params)
                {
                    String paramName = "$" + param.CanonicalName;
                    options[paramName] = 
                        CyExprOption.CreateParameterOption(paramName, 
                                                           param.Description, 
                                                           true);
                }
            }

            // Property entries come after parameter entries and replace any parameter option with
            // the same key.
            foreach (ICyDocProp docProp in m_docProps)
            {
                String docPropName = "$" + docProp.Name;
                options[docPropName] =
                    CyExprOption.CreateDocPropOption(docPropName, 
                                                     docProp.Description, 
                                                     false);
            }
            {
                // The enum options use the same cache that the non-"$" branch of Lookup searches.
                ICyComponentManager cmpMgr = m_document.Project;
                foreach (CySimpleEnumSet set in cmpMgr.DesignTypeCache.GetTypes())
                {
                    foreach (CySimpleEnumItem enumItem in set.Items)
                    {
                        // Enum items are keyed by their bare IdName without "$", matching how
                        // Lookup resolves them. If two types share an item name, the type that
                        // GetTypes yields later owns the entry.
                        options[enumItem.IdName] =
                            CyExprOption.CreateExternalEnumOption(new CyCompName(set.SymbolName), set.Name, enumItem.IdName, "Display name : " + enumItem.DisplayName, true);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Link use for providing device related calls.
    /// </summary>
    public class CyDeviceLink : CyContextChainLink
    {
        /// <summary>
        /// Revision reported when no concrete device is known.
        /// </summary>
        public const int UNDEFINED_SILICON_REV = -1;

        /// <summary>
        /// The levels of the device hierarchy are stored separately. Which ones are set depends on
        /// the constructor used, and m_device is set only by Init(ICyDcDevice).
        /// </summary>
        private ICyDcHardwareArchitecture        m_architecture;
        private ICyDcHardwareDie                 m_die;
        private ICyDcMarketingFamily             m_family;
        private ICyDcMarketingSeries             m_series;
        private ICyDcDevice                      m_device;
        /// <summary>
        /// Silicon ID from the device, or 0 when there is no device.
        /// </summary>
        private uint                            m_jtagId;
        private int m_siRev = UNDEFINED_SILICON_REV;
        private string                           m_archMemberName = string.Empty;

        /// <summary>
        /// Query shared by all the feature functions. It is built from the device when there is
        /// one, otherwise from whatever levels are known.
        /// </summary>
        private CyDeviceQuery m_devQuery;

        /// <summary>
        /// The link for the device chosen by the bind context's selector; the default link when
        /// there is no selector.
        /// </summary>
        public static CyDeviceLink Create(CyInstBindContext bindContext)
        {
            // A null bind context and a null selector both lead to the default link.
            DralaZaelector sel = bindContext == null ? null : bindContext.ComponentSelector;
            return sel == null ? CreateDeviceDefaultLink() : new CyDeviceLink(sel);
        }

        public static CyDeviceLink CreateDeviceDefaultLink()
        {
            // The cast selects the family constructor with a null family, so every level is null
            // and the query is built from four nulls.
            return new CyDeviceLink(null as ICyDcMarketingFamily);
        }

        /// <summary>
        /// This constructor can be used when you don't have a device for 
        /// the query yet.  All of the feature queries will return null if
        /// no device, die, or architecture has been defined.
        /// </summary>
        /// <param name="family"></param>
        public CyDeviceLink(ICyDcMarketingFamily family)
        {
            // Only the family is known. Series, architecture and die stay null.
            Init(
                family, 
                null, 
                null,
                null);
        }

        public CyDeviceLink(ICyDcMarketingSeries series)
        {
            // The family comes from the series, so both marketing levels are filled and the
            // hardware levels stay null.
            Init(
                series.MarketingFamily,
                series,
                null,
                null);
        }
        
        public CyDeviceLink(ICyDcHardwareArchitecture architecture)
        {
            // Only the architecture is known; the marketing levels stay null.
            Init(
                null,
                null,
                architecture,
                null);
        }

        public CyDeviceLink(ICyDcHardwareDie die)
        {
            // The architecture comes from the die, so both hardware levels are filled.
            Init(
                null,
                null,
                die.HardwareArchitecture,
                die);
        }

        public CyDeviceLink(DralaZaelector sel)
        {
            // A selector with a device takes the full device path. Otherwise each selector level
            // is copied as it is, and any of them may be null.
            if (sel.Device == null)
            {
                Init(
                    sel.DeviceFamily, 
                    sel.DeviceSeries, 
                    sel.DeviceArchitecture,
                    sel.DeviceDie);
            }
            else
            {
                Init(sel.Device);
            }
        }

        public CyDeviceLink(ICyDcDevice device)
        {
            Init(device);
        }

        /// <summary>
        /// Fills every level from the device: die, then architecture from the die, then series,
        /// then family from the series, plus the silicon ID and revision mapping. It is public, so
        /// it can also reset an existing link to another device.
        /// </summary>
        public void Init(ICyDcDevice device)
        {
            m_die = device.HardwareDie;
            m_architecture = m_die.HardwareArchitecture;
            m_series = device.MarketingSeries;
            m_family = m_series.MarketingFamily;
            m_device = device;
            m_jtagId = device.GetSiliconID();
            m_siRev = device.GetSiliconRevMapping();

            m_archMemberName = device.HardwareDie.ArchMemberName;

            m_devQuery = new CyDeviceQuery(m_device);
        }

        /// <summary>
        /// Partial path with no device: m_device is null, the JTAG ID is 0 and the silicon revision
        /// is UNDEFINED_SILICON_REV. The arch member name comes from the die when one is given,
        /// otherwise it is empty.
        /// </summary>
        private void Init(ICyDcMarketingFamily family,
                          ICyDcMarketingSeries series,
                          ICyDcHardwareArchitecture arch,
                          ICyDcHardwareDie die)
        {
            m_family = family;
            m_series = series;
            m_architecture = arch;
            m_die = die;
            m_archMemberName = (die != null) ? die.ArchMemberName : string.Empty;

            // Leave these empty.  Don't know if we will need them for deprecated
            // links.
            m_device = null;
            m_jtagId = 0;
            m_siRev = UNDEFINED_SILICON_REV;

            m_devQuery = new CyDeviceQuery(family, series, arch, die);
        }

        #region ICyFunctionLib Members

        /// <summary>
        /// The same functions are added whichever constructor was used. Each one receives the
        /// fields as they stand, so device-based functions get a null device on a partial path.
        /// </summary>
        protected override void CreateFunctions(List<ICyFunction> functions)
        {
            base.CreateFunctions(functions);

            // UsesDriverStyleApis reports false when it is given a null device.
            functions.Add(new CyUsesDriverStyleApis(m_device));
            functions.Add(CyGetDevicePackageName.CreateGetPackageName_Deprecated(m_device));
            functions.Add(CyGetDevicePackageName.CreateGetDevicePackageName(m_device));
            functions.Add(new CyGetSiliconRevision(m_siRev));
            functions.Add(new CyGetDeviceFamily_Deprecated(m_series, m_family, m_device));
            functions.Add(CyGetDeviceSeriesName.CreateGetDeviceFamily2_Deprecated(m_series));
            functions.Add(CyGetDeviceSeriesName.CreateGetDeviceSeriesName(m_series));
            functions.Add(CyGetDevicePartNumber.CreateGetPartNumber_Deprecated(m_device));
            functions.Add(CyGetDevicePartNumber.CreateGetDevicePartNumber(m_device));
            functions.Add(new CyGetJtagId(m_jtagId));
            functions.Add(CyGetDeviceFamilyName.CreateGetArchitecture_Deprecated(m_family));
            functions.Add(CyGetDeviceFamilyName.CreateGetDeviceFamilyName(m_family));
            functions.Add(new CyGetArchMemberName_Deprecated(m_device, m_family, m_archMemberName));
            functions.Add(CyGetDeviceInternalName.CreateGetArchMemberName2_Deprecated(m_archMemberName));
            functions.Add(CyGetDeviceInternalName.CreateGetDeviceInternalName(m_archMemberName));

            // The six feature and resource functions all read through the one query object built
            // in Init.
            functions.Add(new CyGetFeatureVersion(m_devQuery));
            functions.Add(new CyGetFeatureCount(m_devQuery));
            functions.Add(new CyGetFeatureCountDie(m_devQuery));
            functions.Add(new CyGetFeatureParameter(m_devQuery));
            functions.Add(new CyGetFeatureParameterDie(m_devQuery));
            functions.Add(new CyGetResourceCount(m_devQuery));
        }

        #endregion
    }

    public class DralaZatateLink : CyContextChainLink
    {
        public const int UNDEFINED_SILICON_REV = -1;

        private string m_componentName;
        private DralaZatateMap m_stateMap;
        private DralaZatateSelector m_stateSelect;
        private CyLibrary m_library;

        /// <summary>
        /// bindInfo must be non-null. Its selector is wrapped in a state selector, and the state
        /// map comes from its component manager.
        /// </summary>
        public DralaZatateLink(string componentName, CyInstBindContext bindInfo)
        {
            m_componentName = componentName;
            m_stateSelect = new DralaZatateSelector(bindInfo.ComponentSelector);
            m_stateMap = bindInfo.ComponentManager.ComponentStateMap;
            m_library = bindInfo.Library;
        }

        #region ICyFunctionLib Members

        protected override void CreateFunctions(List<ICyFunction> functions)
        {
            base.CreateFunctions(functions);

            // The single function receives the component name, library, selector and state map
            // captured above.
            functions.Add(new DralaZatateLinkGetStateForDisplay(m_componentName, m_library, m_stateSelect, m_stateMap));
        }

        #endregion
    }

    /// <summary>
    /// Base for links that need a hardware die. Subclasses read it through Die and pass it into
    /// their function.
    /// </summary>
    public abstract class CyKeilReentrantLink : CyContextChainLink
	{
        private ICyDcHardwareDie m_die;

        protected ICyDcHardwareDie Die
        {
            get
            {
                return m_die;
            }
        }

        protected CyKeilReentrantLink(ICyDcHardwareDie die)
		{
			m_die = die;
		}

        /// <summary>
        /// Takes the die from the device. A null device makes this throw a NullReferenceException.
        /// </summary>
        protected CyKeilReentrantLink(ICyDcDevice device)
        {
            m_die = device.HardwareDie;
        }
    }

    public class CyKeilReentrantInstLink : CyKeilReentrantLink
    {
        private CyInst m_inst;
        /// <summary>
        /// The die is given directly here, while the design-wide link derives it from a device.
        /// </summary>
        public CyKeilReentrantInstLink(CyInst inst, ICyDcHardwareDie die) : base(die)
        {
            m_inst = inst;
        }

        protected override void CreateFunctions(List<ICyFunction> functions)
        {
            base.CreateFunctions(functions);

            // Pairs the instance with the die held by the base class.
            functions.Add(new CyKeilReentrantInstLinkReentrantKeil(m_inst, Die));
        }
    }

    public class CyKeilReentrantDesignWideLink : CyKeilReentrantLink
    {
        private CyPrjMgmtProjectPrivoNoExe m_proj;
        /// <summary>
        /// The base class takes the die from the device; the project is kept for the function.
        /// </summary>
        public CyKeilReentrantDesignWideLink(CyPrjMgmtProjectPrivoNoExe proj, ICyDcDevice device) : base(device)
        {
            m_proj = proj;
        }

        protected override void CreateFunctions(List<ICyFunction> functions)
        {
            base.CreateFunctions(functions);

            // Pairs the project with the die held by the base class.
            functions.Add(new CyKeilReentrantDesignWideLinkReentrantKeil(m_proj, Die));
        }
    }

    public class CyCatalogPlacementLink : CyContextChainLink
    {
        private readonly string m_placement;

        /// <summary>
        /// Placement string passed unchanged to the function created below.
        /// </summary>
        public CyCatalogPlacementLink(string placement)
        {
            m_placement = placement;
        }

        #region ICyFunctionLib Members

        protected override void CreateFunctions(List<ICyFunction> functions)
        {
            base.CreateFunctions(functions);

            functions.Add(new CyGetCatalogPlacement(m_placement));
        }

        #endregion
    }

    #region link functions

    /// <summary>
    /// Implements ICyFunction directly, so it checks its own argument count and does not rely on
    /// CyFunction.
    /// </summary>
    class CyGetErrorText : ICyFunction
    {
        const int EXPECTED_ARG_CNT = 1;

        private readonly string m_name;
        private readonly CyExprOption m_option;

        public string Name
        {
            get { return m_name; }
        }

        public CyExprOption Option
        {
            get { return m_option; }
        }

        public CyGetErrorText()
        {
            m_name = "GetErrorText";
            m_option = CyExprOption.CreatePredefinedFunctionOption(
                GarreTecResource.ExprCategoryMiscUtil,
                "GetErrorText(err) : string",
                "GetErrorText(...)",
                GarreTecResource.ExprFunctDesc_GetErrorText,
                true);
        }

        #region ICyFunction Members

        /// <summary>
        /// A wrong argument count gives an error-typed item whose value is a CyErr naming the
        /// option text. With one argument, the message of that argument's error value becomes a
        /// string value.
        /// </summary>
        public CyExprItem CallFunction(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem item;
            if (args.Length != EXPECTED_ARG_CNT)
            {
                item = new CyExprItem(typeMgr.ErrorType, Option.Text);
                item.SetValue(new CyErr("Invalid parameters for " + Option.Text));
            }
            else
            {
                CyErr err = args[0].GetValueAsError();
                string msg = err.Message;
                item = new CyExprItem(typeMgr.StringType, msg);
                item.SetValue(msg);
            }
            return item;
        }

        #endregion
    }

    /// <summary>
    /// Like CyGetErrorText, it checks its own argument count.
    /// </summary>
    class CyIsError : ICyFunction
    {
        const int EXPECTED_ARG_CNT = 1;

        private readonly string m_name;
        private readonly CyExprOption m_option;

        public string Name
        {
            get { return m_name; }
        }

        public CyExprOption Option
        {
            get { return m_option; }
        }

        public CyIsError()
        {
            m_name = "IsError";
            m_option = CyExprOption.CreatePredefinedFunctionOption(
                GarreTecResource.ExprCategoryMiscUtil,
                "IsError(parameterToCheck) : bool",
                "IsError(...)",
                GarreTecResource.ExprFunctDesc_IsError,
                true);
        }

        #region ICyFunction Members

        /// <summary>
        /// Returns true exactly when the argument's type is the error type. An item produced for
        /// invalid parameters, as in the count check here, therefore gives true.
        /// </summary>
        public CyExprItem CallFunction(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem item;
            if (args.Length != EXPECTED_ARG_CNT)
            {
                item = new CyExprItem(typeMgr.ErrorType, Option.Text);
                item.SetValue(new CyErr("Invalid parameters for " + Option.Text));
            }
            else
            {
                CyExprItem valToCheck = args[0];
                item = new CyExprItem(typeMgr.BoolType, Option.Text);
                item.SetValue(valToCheck.ExprType.IsErrorType);
            }
            return item;
        }

        #endregion
    }


    #region function to add support for calls that have been deprecated

    /// <summary>
    /// Takes zero arguments, always evaluates to false, and is listed in the deprecated category.
    /// </summary>
    class CyIsInSystemBuilder_Deprecated : CyFunction
	{
		public CyIsInSystemBuilder_Deprecated() :
            base("IsInSystemBuilder", 0, 
                CyExprOption.CreatePredefinedFunctionOption(
                    GarreTecResource.ExprCategoryDeprecated,
                    "IsInSystemBuilder", 
                    "IsInSystemBuilder", 
                    GarreTecResource.ExprFunctDesc_IsInSystemBuilder, 
                    false))
		{
		}

		protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
		{
			CyExprItem item = new CyExprItem(typeMgr.BoolType, Option.Text);
			item.SetValue(false);
			return item;
		}
	}

    class CyGetComponentName : CyFunction
    {
        private readonly string m_componentName;

        public CyGetComponentName(string componentName) :
            base("GetComponentName", 0, 
                CyExprOption.CreatePredefinedFunctionOption(
                    GarreTecResource.ExprCategoryComponentInformation,
                    "GetComponentName() : string",
                    "GetComponentName()",
                    GarreTecResource.ExprFunctDesc_GetComponentName, 
                    true))
        {
            // Name fixed at construction. Every call returns this same string.
            m_componentName = componentName;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem item = new CyExprItem(typeMgr.StringType, "GetComponentName()");
            item.SetValue(m_componentName);
            return item;
        }
    }

    class CyGetMarketingNameWithVersion : CyFunction
    {
        public CyGetMarketingNameWithVersion():
            base("GetMarketingNameWithVersion", 0, 
                CyExprOption.CreatePredefinedFunctionOption(
                GarreTecResource.ExprCategoryMiscUtil,
                "GetMarketingNameWithVersion() : string",
                "GetMarketingNameWithVersion()",
                GarreTecResource.ExprFunctDesc_GetMarketingNameWithVersion,
                true))
        {
        }

        /// <summary>
        /// Reads the product name from the current application on every call; it is not cached.
        /// </summary>
        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem item = new CyExprItem(typeMgr.StringType, "GetMarketingNameWithVersion()");
            String marketingProductNameWithVersion = CyApp.GetCurrentApp().AppMarketingProductNameWithVersion;
            item.SetValue(marketingProductNameWithVersion);
            return item;
        }
    }

    class CyIsValidFileName : CyFunction
    {
        public CyIsValidFileName()
            : base("IsValidFileName", 1,
                CyExprOption.CreatePredefinedFunctionOption(
                GarreTecResource.ExprCategoryMiscUtil,
                "IsValidFileName(nameToCheck, ...) : bool",
                "IsValidFileName(...)",
                GarreTecResource.ExprFunctDesc_IsValidFileName,
                true))
        {
        }

        /// <summary>
        /// Only args[0] is read. A name is accepted when CyFile.IsValidName reports ok, or when it
        /// is exactly "&lt;:default:&gt;", which passes even if the name check rejects it.
        /// </summary>
        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            string fileName = args[0].GetValueAsString();
            bool rval = CyFile.IsValidName(fileName).IsOk;
            rval |= fileName == "<:default:>";
            CyExprItem item = new CyExprItem(typeMgr.BoolType, fileName);
            item.SetValue(rval);
            return item;
        }
    }

    class CyInvalidFileNameErrorMsg : CyFunction
    {
        public CyInvalidFileNameErrorMsg()
            : base("InvalidFileNameErrorMsg", 1,
                CyExprOption.CreatePredefinedFunctionOption(
                GarreTecResource.ExprCategoryMiscUtil,
                "InvalidFileNameErrorMsg(nameToCheck, ...) : string",
                "InvalidFileNameErrorMsg(...)",
                GarreTecResource.ExprFunctDesc_InvalidFileNameErrorMsg,
                true))
        {
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            string fileNames = args[0].GetValueAsString();
            // Splits on ';' and drops empty pieces, so "x;;y" checks only x and y.
            var fileNamesArray = fileNames.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string errorFile = string.Empty;
            CyErr err = null;
            // Stops at the first invalid name. If every name is valid, err holds the last ok
            // result.
            foreach (var file in fileNamesArray)
            {
                err = CyFile.IsValidName(file);
                if (err.IsNotOk)
                {
                    errorFile = file;
                    break;
                }
            }
            // The item text is the first invalid file, or the whole input when none failed. The
            // value is that file's error message, or an empty string. An input with no names
            // leaves err null and gives an empty value.
            CyExprItem item = new CyExprItem(typeMgr.StringType, errorFile != string.Empty ? errorFile : fileNames);
            item.SetValue((err == null || err.IsOk) ? string.Empty : err.Message);
            return item;
        }
    }

    class CyIntToHexString : CyFunction
    {
        public CyIntToHexString()
            : base("IntToHexString", 1,
                CyExprOption.CreatePredefinedFunctionOption(
                GarreTecResource.ExprCategoryMiscUtil,
                "IntToHexString(int) : string",
                "IntToHexString(...)",
                GarreTecResource.ExprFunctDesc_IntToHexString,
                true))
        {
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem arg1 = args[0];
            int intVal = arg1.GetValueAsInt();
            // Uppercase hex with no padding, prefixed "0x": 255 gives "0xFF". A negative value
            // prints its two's-complement form, so -1 gives "0xFFFFFFFF".
            string hexStr = "0x" + intVal.ToString("X");
            CyExprItem item = new CyExprItem(typeMgr.StringType, hexStr);
            item.SetValue(hexStr);
            return item;
        }
    }


    class CyUsesDriverStyleApis : CyFunction
    {
        private readonly ICyDcDevice m_device;

        public CyUsesDriverStyleApis(ICyDcDevice device) :
            base("UsesDriverStyleApis", 0,
                CyExprOption.CreatePredefinedFunctionOption(
                    GarreTecResource.ExprCategoryDeviceInformation,
                    "UsesDriverStyleApis() : bool",
                    "UsesDriverStyleApis()",
                    GarreTecResource.ExprFunctDesc_UsesDriverStyleApis,
                    true))
        {
            m_device = device;
        }

        /// <summary>
        /// Starts as false and changes only when there is a device and the application plugin is
        /// present. In that case CyDcUtils decides the value; otherwise false is returned.
        /// </summary>
        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem item = new CyExprItem(typeMgr.BoolType, Option.Text);
            item.SetValue(false);

            if (m_device != null)
            {
                // This function is only available within an instance of the app
                CyDcPlugin plugin = CyDcPlugin.GetAppPlugin();
                if (plugin != null)
                {
                    item.SetValue(CyDcUtils.UsesDriverStyleApis(m_device));
                }
            }
            return item;
        }
    }
    #endregion
    #endregion
}
