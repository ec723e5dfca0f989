using System;
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Placed component instance that carries parameters and terminals.
    /// </summary>
    public interface ICyAutoGdeInst : ICyAutoGdeShape, ICyAutoGdeTermHost
    {
        /// <summary>
        /// Name of the component this instance was placed from.
        /// </summary>
        String ComponentName { get; }

        /// <summary>
        /// Unique name of this instance within the document.
        /// </summary>
        String InstName { get; }

        String ToolTip { get; }

        /// <summary>
        /// Current state text of the instance.
        /// </summary>
        String State { get; }

        /// <summary>
        /// Parameters of the instance; new values are written through Configure.
        /// </summary>
        ICyAutoGdeParams Params { get; }

        // Find Project File(s) for an Instance (or Local Component).
        CyAutoErr FindExamplePrjs(out string[] result);
        
        // Set new param values for an instance.
        CyAutoErr Configure(IEnumerable<KeyValuePair<String, String>> paramValues);

        // In "debug" mode this would pop up the debugger for an instance.
        CyAutoErr LaunchTuner(out ICyAutoGdeTuner tuner);

        // Returns the sheet name given an instance in a schematic sheet
        string SheetName { get; }
    }
}
