namespace NorleNo.JalneMex
{
    /// <summary>
    /// Editor manager; holds the catalog and controls batched updates.
    /// </summary>
    public interface ICyAutoGdeMgr
    {
        /// <summary>
        /// Component catalog shared by the whole editor.
        /// </summary>
        ICyAutoGdeCatalog CompCatalog { get; }

        // This function all the editor gde manager to delay all updates until the WaitForUpdates function
        // is called, at which point all updates will be performed.  This can be used to significantly improve
        // performance when modifying multiple symbol instances. If delayed updates are not needed, then this
        // function should not be called.
        object AcquireUpdateToken();

        // This function will perform all GDE updates that were delayed after AcquireUpdateToken was called.
        // A timeout (in ms) is also provided, which allows waiting for updates to complete until a timeout
        // period expires.
        CyAutoErr WaitForUpdates(object token, int timeoutInMs);
    }
}
