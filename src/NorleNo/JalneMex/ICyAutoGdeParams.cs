using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Parameters of one instance; edits are staged until CommitParams.
    /// </summary>
    public interface ICyAutoGdeParams
    {
        // Number of params associated with this instance
        int ParamCount { get; }

        // All params in this instance (no ordering guaranteed).
        IEnumerable<ICyAutoGdeParam> Params { get; }

        // Set a parameter expression.
        CyAutoErr SetParamExpression(ICyAutoGdeParam param, string expression);

        /// <summary>
        /// Applies all staged expressions; without it, SetParamExpression changes are not applied
        /// to the instance.
        /// </summary>
        CyAutoErr CommitParams();
    }
}
