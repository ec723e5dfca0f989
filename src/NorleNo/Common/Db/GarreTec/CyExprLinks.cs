/*
 * Implements built-in functions for the expression engine. Each class derives from CyFunction,
 * stores its context in the constructor (an instance, a project, a die, a name or a
 * component-state map) and builds a new CyExprItem on every CallFunctionImpl call. For the name,
 * header-include and reentrancy functions, an abstract base fixes the registered name, argument
 * count and option (category, signature, display text, description). Dock, doc, instance and
 * design-wide-clock variants of each base decide only where the value comes from. Results are
 * string or bool items, or error items holding a CyErr when a name or reentrancy lookup fails. The
 * system-resource functions share a base holding a project that is checked once and read on each
 * call.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Library.ComponentState;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Expression function bound to one component name, library, selector and map. Each call
    /// repeats the state lookup through GetStateForDisplay rather than keeping an earlier result.
    /// </summary>
    internal class DralaZatateLinkGetStateForDisplay : CyGetStateForDisplayBase
    {
        /// <summary>
        /// These four values are stored unchanged and passed straight to GetStateForDisplay on
        /// every call. A null selector or map is accepted here and only leads to an empty result
        /// later.
        /// </summary>
        private readonly string m_componentName;
        private readonly CyLibrary m_library;
        private readonly DralaZatateSelector m_stateSelect;
        private readonly DralaZatateMap m_stateMap;

        /// <summary>
        /// No argument is checked here; the null handling for the selector and map happens inside
        /// GetStateForDisplay.
        /// </summary>
        public DralaZatateLinkGetStateForDisplay(string componentName, CyLibrary library, DralaZatateSelector stateSelect, DralaZatateMap stateMap)
        {
            m_componentName = componentName;
            m_library = library;
            m_stateSelect = stateSelect;
            m_stateMap = stateMap;
        }

        /// <summary>
        /// The expression arguments are ignored: the output depends only on the captured fields and
        /// is always a string item.
        /// </summary>
        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            // The item's text comes from the function option, as in most of the functions below;
            // only a few variants pass their own text.
            CyExprItem item = new CyExprItem(typeMgr.StringType, Option.Text);

            // The expression form always passes false for isWcdImage.
            string stateString = GetStateForDisplay(m_componentName, m_library, m_stateSelect, m_stateMap, false);

            item.SetValue(stateString);

            return item;
        }

        /// <summary>
        /// Maps a component's state rule to a display label: "Prototype", "Obsolete" or
        /// "Incompatible", or an empty string when there is none.
        /// </summary>
        public static string GetStateForDisplay(string componentName, CyLibrary library, DralaZatateSelector stateSelector, DralaZatateMap componentStateMap, bool isWcdImage = false)
        {
            // Starting from an empty string means every path that sets nothing returns "" instead
            // of null.
            string result = string.Empty;
            if (stateSelector != null && componentStateMap != null)
            {
                DralaZatateRule rule;
                // The rule from the out parameter is read only when err is OK; after a failed
                // lookup it is not inspected at all.
                CyErr err = componentStateMap.GetComponentState(componentName, stateSelector, library, out rule, isWcdImage);
                // A lookup error is written to the message manager and not raised, so the
                // displayed state is then empty.
                if (err.IsNotOk)
                {
                    CyApp.CurrentMsgMgr.WriteLine(err.Message);
                }
                else if (rule != null)
                {
                    // Only the last matching type sets the result. A rule of any other type, a
                    // null rule, or a null selector or map leaves the result as an empty string.
                    if (rule.Type == DralaZatateNameType.Prototype)
                    {
                        result = "Prototype";
                    }
                    if (rule.Type == DralaZatateNameType.Obsolete)
                    {
                        result = "Obsolete";
                    }
                    if (rule.Type == DralaZatateNameType.Incompatible)
                    {
                        result = "Incompatible";
                    }
                }
            }
            // For example, a component whose rule has type Obsolete returns "Obsolete", and one
            // with no rule returns "".
            return result;
        }
    }

    /// <summary>
    /// Registers GetHierInstanceName with zero arguments under the deprecated category. Subclasses
    /// only decide where the hierarchical name comes from.
    /// </summary>
    internal abstract class CyGetHierInstanceNameBase_Deprecated : CyFunction
    {
        protected CyGetHierInstanceNameBase_Deprecated() :
            base("GetHierInstanceName", 0, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeprecated, "GetHierInstanceName", "GetHierInstanceName", GarreTecResource.ExprFunctDesc_GetHierInstanceName, true))
        {
        }
    }

    /// <summary>
    /// Instance variant: the hierarchical name is read from the instance on each call, not copied
    /// at construction.
    /// </summary>
    internal class CyInstLinkGetHierInstanceName_Deprecated : CyGetHierInstanceNameBase_Deprecated
    {
        private readonly CyInst m_inst;

        /// <summary>
        /// The instance must be non-null, because CallFunctionImpl reads its HierName without a
        /// check.
        /// </summary>
        public CyInstLinkGetHierInstanceName_Deprecated(CyInst inst)
        {
            m_inst = inst;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            // Any arguments passed to the function are ignored; the name depends only on the
            // stored instance.
            string hierName = m_inst.HierName;
            CyExprItem result;

            // A null hierarchical name becomes an error item, so callers must handle both string
            // and error results.
            if (hierName != null)
            {
                result = new CyExprItem(typeMgr.StringType, Option.Text);
                result.SetValue(hierName);
            }
            else
            {
                // The error item uses ErrorType, so the result's type differs from the string
                // case, not only its value.
                result = new CyExprItem(typeMgr.ErrorType, Option.Text);
                result.SetValue(new CyErr("Unable to generate an instance name"));
            }

            return result;
        }
    }

    /// <summary>
    /// Design-wide clock variant: there is no instance to ask, so the clock name given at
    /// construction is the whole answer.
    /// </summary>
    internal class DralaLixWideClockInstLinkGetHierInstanceName_Deprecated : CyGetHierInstanceNameBase_Deprecated
    {
        private readonly string m_designWideClockName;

        public DralaLixWideClockInstLinkGetHierInstanceName_Deprecated(string designWideClockName)
        {
            m_designWideClockName = designWideClockName;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);

            // The stored name is passed on as given, with no null or empty check, unlike the
            // instance variant.
            result.SetValue(m_designWideClockName);

            return result;
        }
    }

    // GetApiCallbackHeaderInclude
    internal abstract class CyGetApiCallbackHeaderIncludeBase : CyFunction
    {
        /// <summary>
        /// Registers GetApiCallbackHeaderInclude with zero arguments under the misc-util category;
        /// its signature says it returns a string.
        /// </summary>
        protected CyGetApiCallbackHeaderIncludeBase() :
            base("GetApiCallbackHeaderInclude", 0, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryMiscUtil, "GetApiCallbackHeaderInclude() : string", "GetApiCallbackHeaderInclude()", GarreTecResource.ExprFunctDesc_GetApiCallbackHeaderInclude, true))
        {
        }
    }

    /// <summary>
    /// Dock variant of GetApiCallbackHeaderInclude, with no context to store.
    /// </summary>
    internal class CyDockLinkGetApiCallbackHeaderInclude : CyGetApiCallbackHeaderIncludeBase
    {
        public CyDockLinkGetApiCallbackHeaderInclude()
        {
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);

            // Outside an instance there is never a callback include, so the result is always
            // empty.
            result.SetValue(string.Empty);

            return result;
        }
    }

    /// <summary>
    /// Instance variant: finds the owning project through the instance hierarchy and emits the
    /// include line only when that project uses API callbacks.
    /// </summary>
    internal class CyInstLinkGetApiCallbackHeaderInclude : CyGetApiCallbackHeaderIncludeBase
    {
        private readonly CyInst m_inst;

        public CyInstLinkGetApiCallbackHeaderInclude(CyInst inst)
        {
            m_inst = inst;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            // Example: an instance A placed inside B, which is placed in top-level C. The loop
            // moves from A to B to C and stops when C.Host.ParentInst is null.
            CyInst topLevelInst = m_inst;
            // Climbs the Host.ParentInst chain to the outermost instance, because only the
            // top-level host knows the project. A null instance or host stops the climb where it
            // is.
            while (topLevelInst != null && topLevelInst.Host != null && topLevelInst.Host.ParentInst != null)
            {
                topLevelInst = topLevelInst.Host.ParentInst;
            }

            // Null here means no value has been produced yet; the single check further down turns
            // every failing case into the same empty string.
            CyExprItem item = null;

            // If no host is found, or the project is not a CyPrjMgmtProjectPrivoNoExe, or it does not
            // use API callbacks, item stays null and an empty string is returned below.
            if (topLevelInst != null && topLevelInst.Host != null)
            {
                // The project is reached through Host.Project.Project. The as-cast gives null for
                // any other project type rather than throwing.
                CyPrjMgmtProjectPrivoNoExe peProject = topLevelInst.Host.Project.Project as CyPrjMgmtProjectPrivoNoExe;
                if (peProject != null && peProject.UsesApiCallbacks())
                {
                    item = new CyExprItem(typeMgr.StringType, Option.Text);
                    // Produces the line #include "cyapicallbacks.h", with the quotes doubled
                    // inside the verbatim string.
                    item.SetValue(string.Format(@"#include ""{0}""", "cyapicallbacks.h"));
                }
            }

            // This one fallback covers a null instance, a missing host, another project type and a
            // project without API callbacks.
            if (item == null)
            {
                item = new CyExprItem(typeMgr.StringType, Option.Text);
                item.SetValue(string.Empty);
            }

            return item;
        }
    }

    // Deprecated function GetShortInstanceName
    internal abstract class CyGetShortInstanceNameBase_Deprecated : CyFunction
    {
        /// <summary>
        /// Registers GetShortInstanceName with zero arguments under the deprecated category; the
        /// variants below differ only in how the name is found.
        /// </summary>
        protected CyGetShortInstanceNameBase_Deprecated() :
            base("GetShortInstanceName", 0, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryDeprecated, "GetShortInstanceName", "GetShortInstanceName", GarreTecResource.ExprFunctDesc_GetShortInstanceName, true))
        {
        }
    }

    /// <summary>
    /// GetShortInstanceName of a design-wide clock instance: the clock's name (as
    /// GetHierInstanceName gives it).
    /// </summary>
    internal class DralaLixWideClockInstLinkGetShortInstanceName_Deprecated : CyGetShortInstanceNameBase_Deprecated
    {
        private readonly string m_designWideClockName;

        public DralaLixWideClockInstLinkGetShortInstanceName_Deprecated(string designWideClockName)
        {
            m_designWideClockName = designWideClockName;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            // Gives the same string as the design-wide clock variant of GetHierInstanceName, so
            // both deprecated functions agree for a clock.
            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);
            result.SetValue(m_designWideClockName);
            return result;
        }
    }

    /// <summary>
    /// Doc variant: builds a pattern name from a default instance name, since there is no real
    /// instance to name.
    /// </summary>
    internal class CyDocLinkGetShortInstanceName_Deprecated : CyGetShortInstanceNameBase_Deprecated
    {
        private readonly string m_defaultInstName;

        /// <summary>
        /// The default name may be null or empty; string.IsNullOrEmpty sends both cases to the
        /// "Inst_N" branch.
        /// </summary>
        public CyDocLinkGetShortInstanceName_Deprecated(string defaultInstName)
        {
            m_defaultInstName = defaultInstName;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result;

            // Falls back to "Inst_N" when no default name is given. For example, a default name of
            // "UART" gives "UART_N".
            if (!string.IsNullOrEmpty(m_defaultInstName))
            {
                // Both branches build a plain string item; only the text differs, and neither path
                // produces an error item.
                result = new CyExprItem(typeMgr.StringType, Option.Text);
                result.SetValue(string.Format("{0}_N", m_defaultInstName));
            }
            else
            {
                result = new CyExprItem(typeMgr.StringType, Option.Text);
                result.SetValue("Inst_N");
            }

            return result;
        }
    }

    /// <summary>
    /// Instance variant: the short name is the user-given name, found using the parameter set
    /// stored with the instance.
    /// </summary>
    internal class CyInstLinkGetShortInstanceName_Deprecated : CyGetShortInstanceNameBase_Deprecated
    {
        private readonly CyInst m_inst;
        private readonly CyParamSet m_instParams;

        public CyInstLinkGetShortInstanceName_Deprecated(CyInst inst, CyParamSet instParams)
        {
            m_inst = inst;
            m_instParams = instParams;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result;
            // The parameter set comes from the constructor, not from the expression arguments,
            // which this function ignores.
            string instName = m_inst.GetUserGivenName(m_instParams);

            // A null user-given name becomes an error item rather than an empty string.
            if (instName != null)
            {
                result = new CyExprItem(typeMgr.StringType, Option.Text);
                result.SetValue(instName);
            }
            else
            {
                result = new CyExprItem(typeMgr.ErrorType, Option.Text);
                result.SetValue(new CyErr("Unable to generate an instance name"));
            }

            return result;
        }
    }

    /// <summary>
    /// Registers IsAssignableName with exactly one argument, nameToCheck, returning a bool;
    /// variants decide which naming rules apply.
    /// </summary>
    internal abstract class CyIsAssignableNameBase : CyFunction
    {
        protected CyIsAssignableNameBase() :
            base("IsAssignableName", 1, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryMiscUtil, "IsAssignableName(nameToCheck) : bool", "IsAssignableName(...)", GarreTecResource.ExprFunctDesc_IsAssignableName, true))
        {
        }
    }

    /// <summary>
    /// Dock variant: with no instance available, it applies only the general user-name check in the
    /// static CyInst.IsValidUserName.
    /// </summary>
    internal class CyDockLinkIsAssignableName : CyIsAssignableNameBase
    {
        public CyDockLinkIsAssignableName()
        {
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            // The single argument is read as a string, whatever kind of item the caller passed.
            string username = args[0].GetValueAsString();
            GarreTecName assignedNameObj;
            // Only the OK flag is kept; the error message and the assigned-name object are
            // dropped.
            bool validUsername = CyInst.IsValidUserName(username, out assignedNameObj).IsOk;

            // Unlike the other variants, the item text is the checked name itself, not
            // Option.Text.
            CyExprItem result = new CyExprItem(typeMgr.BoolType, username);
            result.SetValue(validUsername);

            return result;
        }
    }

    /// <summary>
    /// Instance variant: asks the instance itself through IsAssignableName rather than the static
    /// check, so the same name can get a different answer than in the dock variant.
    /// </summary>
    internal class CyInstLinkIsAssignableName : CyIsAssignableNameBase
    {
        private readonly CyInst m_inst;

        public CyInstLinkIsAssignableName(CyInst inst)
        {
            m_inst = inst;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = new CyExprItem(typeMgr.BoolType, Option.Text);
            string name = args[0].GetValueAsString();
            GarreTecName assignedNameObject;
            // The assigned-name object is discarded; only whether err is OK reaches the result.
            CyErr err = m_inst.IsAssignableName(name, out assignedNameObject);

            result.SetValue(err.IsOk);

            return result;
        }
    }

    /// <summary>
    /// Together with the clock variant of UnAssignableNameErrorMsg, this means a design-wide clock
    /// reports every name as not assignable while giving no reason text.
    /// </summary>
    internal class DralaLixWideClockInstLinkIsAssignableName : CyIsAssignableNameBase
    {
        public DralaLixWideClockInstLinkIsAssignableName()
        {
        }

        /// <summary>
        /// Design-wide clock instances never accept a new name, so this always returns false.
        /// </summary>
        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = new CyExprItem(typeMgr.BoolType, Option.Text);

            result.SetValue(false);

            return result;
        }
    }

    /// <summary>
    /// Registers UnAssignableNameErrorMsg with one argument, instanceName, returning a string that
    /// explains why the name is rejected.
    /// </summary>
    internal abstract class CyUnAssignableNameErrorMsgBase : CyFunction
    {
        protected CyUnAssignableNameErrorMsgBase() :
            base("UnAssignableNameErrorMsg", 1, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryMiscUtil, "UnAssignableNameErrorMsg(instanceName) : string", "UnAssignableNameErrorMsg(...)", GarreTecResource.ExprFunctDesc_UnAssignableNameErrorMsg, true))
        {
        }
    }

    /// <summary>
    /// Dock variant: uses the same static check as the dock IsAssignableName, so a name that gives
    /// true there gives an empty string here.
    /// </summary>
    internal class CyDockLinkUnAssignableNameErrorMsg : CyUnAssignableNameErrorMsgBase
    {
        public CyDockLinkUnAssignableNameErrorMsg()
        {
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            string username = args[0].GetValueAsString();
            GarreTecName assignedNameObj;
            CyErr err = CyInst.IsValidUserName(username, out assignedNameObj);

            // As in the dock IsAssignableName, the item text is the checked name and not
            // Option.Text.
            CyExprItem result = new CyExprItem(typeMgr.StringType, username);
            // An empty string means the name is acceptable; otherwise the message explains why it
            // is not.
            result.SetValue(err.IsOk ? string.Empty : err.Message);

            return result;
        }
    }

    /// <summary>
    /// Instance variant: makes the same IsAssignableName call as the instance variant of
    /// IsAssignableName, so the two functions agree for any name.
    /// </summary>
    internal class CyInstLinkUnAssignableNameErrorMsg : CyUnAssignableNameErrorMsgBase
    {
        private readonly CyInst m_inst;

        public CyInstLinkUnAssignableNameErrorMsg(CyInst inst)
        {
            m_inst = inst;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);
            string name = args[0].GetValueAsString();
            GarreTecName assignedNameObject;
            CyErr err = m_inst.IsAssignableName(name, out assignedNameObject);

            // Example: a name the instance accepts gives ""; a rejected name gives the CyErr
            // message unchanged.
            result.SetValue(err.IsOk ? string.Empty : err.Message);

            return result;
        }
    }

    internal class DralaLixWideClockInstLinkUnAssignableNameErrorMsg : CyUnAssignableNameErrorMsgBase
    {
        public DralaLixWideClockInstLinkUnAssignableNameErrorMsg()
        {
        }

        /// <summary>
        /// The argument is not read; the answer is the same for every name.
        /// </summary>
        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            // Always an empty string: there is never a message for a design-wide clock.
            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);

            result.SetValue(string.Empty);

            return result;
        }
    }

    /// <summary>
    /// Registers ReentrantKeil with one argument, cFunctionName. Its static helper holds the shared
    /// logic, and the two subclasses only differ in how they find the project.
    /// </summary>
    internal abstract class CyReentrantKeilBase : CyFunction
    {
        protected CyReentrantKeilBase()
            : base("ReentrantKeil", 1, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryMiscUtil, "ReentrantKeil(cFunctionName) : string", "ReentrantKeil(...)", GarreTecResource.ExprFunctDesc_ReentrantKeil, true))
        {
        }

        /// <summary>
        /// Static so it depends only on its parameters. The die is read without a check, so callers
        /// must pass a non-null die. The project may be null.
        /// </summary>
        protected static CyExprItem ProcessReentrantExprFunct(CyExprTypeMgr typeMgr, CyPrjMgmtProjectPrivoNoExe project, ICyDcHardwareDie die, string cFunctionName)
        {
            CyExprItem item;
            // Stays false unless the project lookup runs and confirms the function; every other
            // path leads to an empty string.
            bool isReentrant = false;
            // Only a die named "Leopard" is checked; on any other die the function name is never
            // looked up and the result is always an empty string.
            if (die.Name == "Leopard")
            {
                // Starting from CyErr.Ok means a skipped lookup counts as success, not as an
                // error.
                CyErr err = CyErr.Ok;
                // A null project skips the lookup, which leaves err as Ok and the result empty
                // rather than an error.
                if (project != null && project.IsReentrantFunction(cFunctionName, out err))
                {
                    isReentrant = true;
                }
                // The error is checked even if IsReentrantFunction returned true, so a lookup
                // error always wins over a positive answer.
                if (err.IsNotOk)
                {
                    item = new CyExprItem(typeMgr.ErrorType, "ReentrantKeil()");
                    CyErr errMsgVal = new CyErr("/* " + err.Message + " */");
                    item.SetValue(errMsgVal);
                    return item;
                }
            }
            // Here the item text is the fixed string "ReentrantKeil()" rather than the option text
            // used by most other functions.
            item = new CyExprItem(typeMgr.StringType, "ReentrantKeil()");
            // "CYREENTRANT" when the function is listed as reentrant, otherwise an empty string,
            // so the expression can always be spliced in front of a C declaration.
            item.SetValue(isReentrant ? "CYREENTRANT" : string.Empty);
            return item;
        }
    }

    /// <summary>
    /// Instance variant: finds the project through the outermost host of the instance and passes
    /// it, with the stored die, to the shared helper.
    /// </summary>
    internal class CyKeilReentrantInstLinkReentrantKeil : CyReentrantKeilBase
    {
        private readonly CyInst m_inst;
        private readonly ICyDcHardwareDie m_die;

        public CyKeilReentrantInstLinkReentrantKeil(CyInst inst, ICyDcHardwareDie die)
        {
            m_inst = inst;
            m_die = die;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            string cFunctionName = args[0].GetValueAsString();
            // Example: for an instance inside B, which sits in top-level C, the loop moves from
            // the instance's host to C's host and stops once ParentInst is null.
            ICyInstHost topLevelHost = m_inst.Host;
            // Unlike the header-include lookup, this climb assumes m_inst and every Host along the
            // chain are non-null.
            while (topLevelHost.ParentInst != null)
            {
                topLevelHost = topLevelHost.ParentInst.Host;
            }
            // Here the project is read from Host.Project directly. The as-cast turns any other
            // project type into null, which the helper treats as not reentrant.
            CyExprItem result = ProcessReentrantExprFunct(
                                        typeMgr,
                                        topLevelHost.Project as CyPrjMgmtProjectPrivoNoExe,
                                        m_die,
                                        cFunctionName);

            return result;
        }
    }

    /// <summary>
    /// Design-wide variant: the project comes from the constructor instead of an instance chain; a
    /// null project is passed on and handled by the helper.
    /// </summary>
    internal class CyKeilReentrantDesignWideLinkReentrantKeil : CyReentrantKeilBase
    {
        private readonly CyPrjMgmtProjectPrivoNoExe m_exeProj;
        private readonly ICyDcHardwareDie m_die;

        public CyKeilReentrantDesignWideLinkReentrantKeil(CyPrjMgmtProjectPrivoNoExe exeProj, ICyDcHardwareDie die)
        {
            m_exeProj = exeProj;
            m_die = die;
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            string cFunctionName = args[0].GetValueAsString();
            // The function name is the single expression argument, read as a string.
            CyExprItem result = ProcessReentrantExprFunct(typeMgr, m_exeProj, m_die, cFunctionName);

            return result;
        }
    }

    /// <summary>
    /// Base for functions that report resource data of one project. Unlike the bases above, each
    /// subclass passes its own name, argument count and option.
    /// </summary>
    internal abstract class CySystemResourceLinkFunction : CyFunction
    {
        private readonly CyPrjMgmtProjectPrivoNoExe m_proj;

        /// <summary>
        /// Read-only and set only in the constructor, so it is never null for a constructed object.
        /// </summary>
        protected CyPrjMgmtProjectPrivoNoExe Project
        {
            get
            {
                return m_proj;
            }
        }

        protected CySystemResourceLinkFunction(CyPrjMgmtProjectPrivoNoExe proj, string name, int expectedArgCount, CyExprOption option)
            : base(name, expectedArgCount, option)
        {
            // Every resource function relies on Project being non-null, so the check is made once
            // here.
            if (proj == null)
            {
                throw new System.ArgumentNullException("proj");
            }

            m_proj = proj;
        }
    }

    /// <summary>
    /// Returns the canonical name of the project's DWR manager, read on each call so it follows the
    /// manager's current value.
    /// </summary>
    internal class DralaLixWideResourceFile : CySystemResourceLinkFunction
    {
        public DralaLixWideResourceFile(CyPrjMgmtProjectPrivoNoExe proj)
            : base(proj, "GetDesignWideResourceFile", 0, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryMiscUtil, @"GetDesignWideResourceFile() : string", @"GetDesignWideResourceFile()", "Gets the canonical file path for the DWR file for the current design project.", false))
        {
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);

            result.SetValue(Project.DWRMgr.CanonicalName);

            return result;
        }
    }

    internal class CyGetCpuResourceString : CySystemResourceLinkFunction
    {
        /// <summary>
        /// Zero arguments, string result; the value comes from the project's selected device.
        /// </summary>
        public CyGetCpuResourceString(CyPrjMgmtProjectPrivoNoExe proj)
            : base(proj, "GetCpuResourceString", 0, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryMiscUtil, @"GetCpuResourceString() : string", @"GetCpuResourceString()", "Gets all of the processors that are usable by the user in the device.", false))
        {
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);
            // Joins the usable processors with commas and no spaces; an empty list gives an empty
            // string.
            result.SetValue(string.Join(",", Project.SelectedDevice.UsableProcessors));
            return result;
        }
    }

    internal class CyGetSramResourceString : CySystemResourceLinkFunction
    {
        public CyGetSramResourceString(CyPrjMgmtProjectPrivoNoExe proj)
            : base(proj, "GetSramResourceString", 0, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryMiscUtil, @"GetSramResourceString() : string", @"GetSramResourceString()", "Gets the SRAM memory size.", false))
        {
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);
            // The lookup returns null when the device has no SRAM entry, which the next line turns
            // into an empty string.
            CyDcResource resource = Project.SelectedDevice.GetResource(CyDevCatRsc.SRAM_KB);
            // A missing resource yields an empty string instead of an error. Otherwise the value
            // is shown with a unit, for example 64 becomes "64 kB".
            string resourceString = (resource != null) ? resource.IntValue + " kB" : string.Empty;
            result.SetValue(resourceString);
            return result;
        }
    }

    internal class CyGetFlashResourceString : CySystemResourceLinkFunction
    {
        public CyGetFlashResourceString(CyPrjMgmtProjectPrivoNoExe proj)
            : base(proj, "GetFlashResourceString", 0, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryMiscUtil, @"GetFlashResourceString() : string", @"GetFlashResourceString()", "Gets the Flash memory size.", false))
        {
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);
            // Same pattern as the SRAM query, with the FLASH_KB key. For example, 256 becomes "256
            // kB" and a missing entry gives "".
            CyDcResource resource = Project.SelectedDevice.GetResource(CyDevCatRsc.FLASH_KB);
            string resourceString = (resource != null) ? resource.IntValue + " kB" : string.Empty;
            result.SetValue(resourceString);
            return result;
        }
    }

    internal class CyGetInterruptResourceString : CySystemResourceLinkFunction
    {
        public CyGetInterruptResourceString(CyPrjMgmtProjectPrivoNoExe proj)
            : base(proj, "GetInterruptResourceString", 0, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryMiscUtil, @"GetInterruptResourceString() : string", @"GetInterruptResourceString()", "Gets the number of interrupt vectors.", false))
        {
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            // The chip model is used without a null check, so a missing chip model or another
            // model type throws here.
            IGarreTecChipQuery chip = Project.DWRMgr.GetResourceModel(CyResourceType.Chip) as IGarreTecChipQuery;
            // The result is the interrupt vector count alone, with no unit, unlike the other
            // resource strings.
            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);
            // Invariant culture keeps the number free of locale-specific digit formatting.
            result.SetValue(chip.NumInterruptVectors.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return result;
        }
    }

    internal class CyGetPinResourceString : CySystemResourceLinkFunction
    {
        public CyGetPinResourceString(CyPrjMgmtProjectPrivoNoExe proj)
            : base(proj, "GetPinResourceString", 0, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryMiscUtil, @"GetPinResourceString() : string", @"GetPinResourceString()", "Gets the total number of I/Os.", false))
        {
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);
            // The I/O count comes from the selected device, not from the chip model used by the
            // interrupt and DMA queries.
            CyDcResource resource = Project.SelectedDevice.GetResource(CyDevCatRsc.IO_COUNT);
            // For example, a pin count of 48 is shown as "48 I/Os".
            string resourceString = (resource != null) ? resource.IntValue + " I/Os" : string.Empty;
            result.SetValue(resourceString);

            return result;
        }
    }

    internal class CyGetDmaResourceString : CySystemResourceLinkFunction
    {
        public CyGetDmaResourceString(CyPrjMgmtProjectPrivoNoExe proj)
            : base(proj, "GetDmaResourceString", 0, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryMiscUtil, @"GetDmaResourceString() : string", @"GetDmaResourceString()", "Gets the number of DMA channels.", false))
        {
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            // Same unchecked chip-model cast as the interrupt query. For example, 24 channels
            // gives "24 channels".
            IGarreTecChipQuery chip = Project.DWRMgr.GetResourceModel(CyResourceType.Chip) as IGarreTecChipQuery;
            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);
            // Plain concatenation is used here, with no culture argument, unlike the interrupt
            // count.
            result.SetValue(chip.NumDmaChannels + " channels");
            return result;
        }
    }

    internal class CyGetEepromResourceString : CySystemResourceLinkFunction
    {
        public CyGetEepromResourceString(CyPrjMgmtProjectPrivoNoExe proj)
            : base(proj, "GetEepromResourceString", 0, CyExprOption.CreatePredefinedFunctionOption(GarreTecResource.ExprCategoryMiscUtil, @"GetEepromResourceString() : string", @"GetEepromResourceString()", "Gets the size of the EEPROM on the device.", false))
        {
        }

        protected override CyExprItem CallFunctionImpl(CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            CyExprItem result = new CyExprItem(typeMgr.StringType, Option.Text);
            // Same kB pattern as SRAM and Flash; for example, an EEPROM entry of 2 gives "2 kB",
            // and a device without one gives "".
            CyDcResource resource = Project.SelectedDevice.GetResource(CyDevCatRsc.EEPROM_KB);
            string resourceString = (resource != null) ? resource.IntValue + " kB" : string.Empty;
            result.SetValue(resourceString);

            return result;
        }
    }

}
