using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

namespace NorleNo.Common.Editors
{
    /// <summary>
    /// Represents code completion matches
    /// </summary>
    public class CyCompletionResults
    {
        /// <summary>
        /// The matched completions
        /// </summary>
        public readonly ReadOnlyCollection<CyCodeCompletion> Completions;   // Do not combine with Kind, as some servers return list without knowing context
        /// <summary>
        /// Whether the results were for a macro, function, or anything else
        /// </summary>
        public readonly CyCompletionContexts Kind;  // The kind of results
        /// <summary>
        /// The information about the arguments of functions
        /// </summary>
        public readonly ReadOnlyCollection<string> ParameterInfo;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="completions">Available completions</param>
        /// <param name="kind">What it is</param>
        /// <param name="parameterInfo">Information about parameters if a function</param>
        public CyCompletionResults(IList<CyCodeCompletion> completions, CyCompletionContexts kind, IList<String> parameterInfo)
        {
            // ReadOnlyCollection wraps the caller's lists rather than copying them, so later
            // changes to those lists still show through here.
            Completions = new ReadOnlyCollection<CyCodeCompletion>(completions);
            // Kind is stored apart from Completions, so a completion list can exist without a
            // known context.
            Kind = kind;
            // Both lists must be non-null; an empty list means no matches or no parameter data.
            ParameterInfo = new ReadOnlyCollection<string>(parameterInfo);
        }
    }
}
