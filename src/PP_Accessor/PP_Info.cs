namespace PP_Accessor
{
    /// <summary>
    /// Information about an installed PrivoNo Programmer.
    /// </summary>
    internal struct PP_Info
    {
        /// <summary>
        /// The four gui fields come from the COM wrapper assembly version; the Build field maps to
        /// patch and Revision maps to build.
        /// </summary>
        public int guiMajor;
        public int guiMinor;
        public int guiPatch;
        public int guiBuild;
        /// <summary>
        /// Hex-parsed registry version parts; stored but not used for ranking.
        /// </summary>
        public byte comMajor;
        public byte comMinor;
        /// <summary>
        /// Installation folder, without a trailing separator.
        /// </summary>
        public string path;
    }
}
