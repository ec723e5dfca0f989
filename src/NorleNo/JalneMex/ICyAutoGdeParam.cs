using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// One parameter of an instance with its current expression and its status messages.
    /// </summary>
    public interface ICyAutoGdeParam
    {
        // Name of the parameter including type in objects "Param_type_name" format.
        // Example: "Param_int_AuxClock"
        string ParamName { get; }

        // Parameter's current expression.
        string Expression { get; }

        // Get param value using the specified type
        CyAutoErr GetValue<T>(out T value);

        // Is param read-only (based on currently config of the parent instance).
        // Note that a parameter may actually be read-only and as such may not trigger
        // re-configuration of a symbol, so setting (and committing) new params may or 
        // may not cause this value to return a different value.
        // For now I recomment using this function after issuing a configure command to 
        // determine if a parameter that was supposed to change actually did.
        bool IsReadonly { get; }

        // Is param visible (based on currently config of the parent instance)
        bool IsVisible { get; }

        // Is paramter shown on the instance when it's hovered over.
        bool IsDisplayOnHover { get; }

        // Returns information about the parameter (if any is available).
        int ErrorCount { get; }

        /// <summary>
        /// Errors holds ErrorCount messages; the warning and info pairs match the same way.
        /// </summary>
        IEnumerable<string> Errors { get; }

        /// <summary>
        /// WarningCount gives the length of Warnings.
        /// </summary>
        int WarningCount { get; }

        IEnumerable<string> Warnings { get; }

        /// <summary>
        /// InfoCount gives the length of Infos.
        /// </summary>
        int InfoCount { get; }

        IEnumerable<string> Infos { get; }

    }
}
