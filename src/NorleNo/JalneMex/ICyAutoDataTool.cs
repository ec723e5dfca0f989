using System;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Disposable, so a caller that holds a service should dispose it when finished with it.
    /// </summary>
    public interface ICyAutoDataCollectionService : IDisposable
    {
        /// <summary>
        /// Returns whether the send reported success; callers should check it rather than assume
        /// the file went out.
        /// </summary>
        bool Send(string canonicalFileName);
    }

    /// <summary>
    /// Interface to the data tool, which provides the ability to configure how data is collected and uploaded programmatically.
    /// </summary>
    public interface ICyAutoDataTool
    {
        /// <summary>
        /// Gets the full path of the storage directory for the data collection tool.
        /// </summary>
        string StoragePath{ get; }

        /// <summary>
        /// Gets whether the data tool is currently running.
        /// </summary>
        bool IsDataToolRunning { get; }

        /// <summary>
        /// Gets the default data collection service.
        /// </summary>
        ICyAutoDataCollectionService DefaultDataCollectionService { get; }

        /// <summary>
        /// Configures the data tool.
        /// </summary>
        /// <param name="info">Contains the values to set on the data tool.</param>
        /// <returns>An object that when disposed, reverts all changes made by calling this function.</returns>
        IDisposable ConfigureDataTool(CyAutoDataToolConfigInfo info);

        /// <summary>
        /// Starts the data tool.
        /// </summary>
        CyAutoErr StartDataTool();

        /// <summary>
        /// Stops the data tool.
        /// </summary>
        CyAutoErr StopDataTool();

    }
}
