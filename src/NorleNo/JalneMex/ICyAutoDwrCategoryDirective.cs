using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Deep resource save and restore for directives
    /// </summary>
    public interface ICyAutoDwrCategoryDirective : ICyAutoDwrCategory
    {
        /// <summary>
        /// Gets the list of directive entries, which indicates everything
        /// that the ICyAutoDwrCategoryDirective object knows about.
        /// </summary>
        IEnumerable<ICyAutoDwrDirective> DirectiveEntries { get; }

        /// <summary>
        /// The number of directive entries.
        /// </summary>
        int DirectiveCount { get; }

		/// <summary>
		/// Add a directive with the specified parameters.
		/// </summary>
		CyAutoErr AddDirective(CyAutoDwrDirectiveInfo info);

		/// <summary>
		/// Remove the given directive.
		/// </summary>
		/// <param name="directive">The directive to remove.</param>
		/// <remarks>This interface does not support editing a directive; edit by removing a directive with RemoveDirective then re-adding it with AddDirective.</remarks>
        CyAutoErr RemoveDirective(ICyAutoDwrDirective directive);
    }
}
