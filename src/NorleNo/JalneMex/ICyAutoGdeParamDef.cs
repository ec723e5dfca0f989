using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Parameter definition as declared in a symbol.
    /// </summary>
    public interface ICyAutoGdeParamDef
    {
        /// <summary>
        /// ParamDefName identifies the definition; DisplayName is what users see.
        /// </summary>
        string ParamDefName { get; }
        string DisplayName { get; }
        CyAutoGdeParamType Type { get; }
        /// <summary>
        /// ReadOnlyExpr is evaluated on each instance to decide whether it is read-only.
        /// </summary>
        string ReadOnlyExpr { get; }
        /// <summary>
        /// Hardware tells whether the parameter is a hardware parameter.
        /// </summary>
        bool Hardware { get; }

        /// <summary>
        /// VisibleExpr is evaluated per instance, in the same way as ReadOnlyExpr.
        /// </summary>
        string VisibleExpr { get; }
        string DefaultExpression { get; }

        // The following is required only for parameters with Type of Enum.  Otherwise, it's set to null.
        ICyAutoGdeEnumType EnumType { get; }

        /// <summary>
        /// Category groups parameters in the configuration view.
        /// </summary>
        string Category { get; }

        /// <summary>
        /// Checks if has range validators
        /// </summary>
        bool CheckRange { get; }

        /// <summary>
        /// Description of the parameter. It will be show in the help and can be used in other code.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Expression that determines if the parameter is shown on the instance when the instance is hovered over.
        /// </summary>
        string DisplayOnHoverExpr { get; }

        /// <summary>
        /// The tab to display the parameter on.
        /// </summary>
        string Tab { get; }

        /// <summary>
        /// IsFormal is true for formal parameters; the others are local.
        /// </summary>
        bool IsFormal { get; }

        /// <summary>
        /// Validators checked when CheckRange is set.
        /// </summary>
        IEnumerable<CyAutoGdeParamValidator> Validators { get; }
    }
}
