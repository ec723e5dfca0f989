namespace NorleNo.Common.Db.GarreTec.Udb
{
    using NorleNo.Common.Base;

    /// <summary>
    /// This names provider is used to filtering names based on the provider names provided.
    /// The provided names are passed to the UDB provider
    /// </summary>
    public class CyFilteredNameProvider : ICyHdlNameProvider
    {
        private readonly ICyHdlNameProvider m_originalSrc;
        private readonly ICyHdlNameProvider m_extraSrc;
        /// <summary>
        /// Set by which public constructor the compiler picks, so it follows the static type of
        /// extraSrc at the call site. A source typed as ICyHdlNameExtraProvider gives false; the
        /// same object passed as ICyHdlNameProvider gives true.
        /// </summary>
        private readonly bool m_lookingForNewName;

        /// <summary>
        /// Verify if a name exists in one of two name providers.
        /// 
        /// This version is looking for an New (as opposed to Replacement) name.  So,
        /// names in the first provided are passed to the second one
        /// in order for them to be considered as in use.
        /// </summary>
        public CyFilteredNameProvider(ICyHdlNameProvider originalSrc, ICyHdlNameProvider extraSrc): this(originalSrc, extraSrc, true)
        { }

        /// <summary>
        /// Verify if a name exists in one of two name providers.
        /// 
        /// This version is looking for an Replacement (as opposed to New) name.  So,
        /// names in the first provided that are passed directly to the second one 
        /// in order for them to be considered as in use.
        /// </summary>
        public CyFilteredNameProvider(ICyHdlNameProvider originalSrc, ICyHdlNameExtraProvider extraSrc) : this(originalSrc, extraSrc, false)
        { }

        private CyFilteredNameProvider(ICyHdlNameProvider originalSrc, ICyHdlNameProvider extraSrc, bool lookingForNewName)
        {
            m_originalSrc = originalSrc;
            m_extraSrc = extraSrc;
            m_lookingForNewName = lookingForNewName;
        }

        /// <summary>
        /// Returns whether a filtered provided name is in use
        /// </summary>
        /// <param name="canonicalBaseName">
        /// The filtered name to verify
        /// </param>
        /// <returns>
        /// OK if the provided name is not in use
        /// NOT OK if the provided name is in use
        /// </returns>
        public CyErr IsInUseHdlName(string canonicalBaseName)
        {
            // Per the comments in ICyHdlNameExtraProvider,
            // if this provider supports the ICyHdlNameExtraProvider
            // interface, we need to use it in a special way.
            CyErr err;
            // user the other provider only if the names are not filtered out already
            ICyHdlNameExtraProvider extraSrcAsProvider = m_extraSrc as ICyHdlNameExtraProvider;

            // m_originalSrc is consulted only on this branch; a plain provider answers alone
            // below.
            if(extraSrcAsProvider != null)
            {
                // A name the extra source filters skips the first source entirely, so only the
                // extra source decides it.
                if (!extraSrcAsProvider.IsNameFiltered(canonicalBaseName))
                {
                    err = m_originalSrc.IsInUseHdlName(canonicalBaseName);
                    // A name the first source reports in use is returned at once, and the extra
                    // source is never asked.
                    if (err.IsNotOk)
                    {
                        return err;
                    }
                }
                // The extra source gets the mode flag so it can tell a new name from a
                // replacement.
                err = extraSrcAsProvider.IsInUseHdlName(canonicalBaseName, m_lookingForNewName);
            }
            else
            { 
                err = m_extraSrc.IsInUseHdlName(canonicalBaseName);
            }

            return err;
        }
    }
}
