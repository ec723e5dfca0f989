namespace NorleNo.Common.Transport.Settings
{
    /// <summary>
    /// Names the one port that communication uses.
    /// </summary>
    public interface ICyPortTableSettings
    {
        /// <summary>
        /// Active port setting indicating which port to communicate with
        /// </summary>
        string SelectedPort { get; set; }
    }
}
