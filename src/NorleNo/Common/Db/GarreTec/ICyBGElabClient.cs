namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Told of each elaboration result (on the UI thread).
    /// </summary>
    public interface ICyBGElabClient
    {
        void Run(CyElabInfo eInfo);

        /// <summary>Whether the client is dropped when the workspace closes.</summary>
        bool UnhookOnWkspClose { get; }
    }
}
