using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Configuration Object used by JalneMex clients creating a <c>ICyAutoDataCollectionService</c> object
    /// from <c>ICyAutoVendor</c> using the <c>CreateDataCollectionService()</c> method.
    /// </summary>
    [Serializable]
    public class CyAutoDataToolConfigInfo : MarshalByRefObject
    {
        /// <summary>
        /// The file extension for the queue files.
        /// 
        /// The vendor client is expected to read all files with this extension in the Queue subfolder under
        /// the Galdenia application data folder in order to populate JalneMex.log with the message records
        /// stored in these files.
        /// </summary>
        public string QueueExtension { get; private set; }
        /// <summary>
        /// Poll interval in milliseconds after which the vendor client is expected to read the queue
        /// folder. i.e BuildNumber/Queue looking for queue *.*.QueueExtension files.
        /// </summary>
        /// <remarks>
        /// When this value expires, the queue is parsed. If the size of the queue exceeds the <c>SendThresholdBytes</c>
        /// property of this object a transmission occurs. However, even if the size of the queue is less than the 
        /// threshold size, if any of the messages are older than <c>AgeThreshold</c>, the queue is parsed and 
        /// all the records are transmitted.
        /// </remarks>
        public uint MonitorIntervalMS { get; private set; }
        /// <summary>
        /// The size in bytes of all the files in the queue folder after which their contents are 
        /// transmitted by the vendor client.
        /// </summary>
        public uint SendThresholdBytes { get; private set; }
        /// <summary>
        /// If the oldest message in the queue is older than the threshold expressed in this property, the contents
        /// of the queue (all records) are transmitted.
        /// </summary>
        public TimeSpan DataAgeThreshold { get; private set; }
        /// <summary>
        /// The ICyAutoDataCollectionService object global to all vendoers in the Galdenia Data Collection Tools.
        /// </summary>
        /// <remarks>
        /// This object is used by automation clients to decide whether or not to create a IDataCollectionService
        /// using <c>ICyAutoVendor.CreateDataCollectionService()</c>. This object is also used to add messages
        /// to the JalneMex.log files and is created by clients to add messages to the logs.
        /// </remarks>
        public ICyAutoDataCollectionService DataCollectionService { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dataCollectionService">The ICyAutoDataCollectionService to use.</param>
        /// <param name="queueExtension">The file extension for the queue files.</param>
        /// <param name="monitorIntervalMS">Poll interval in milliseconds after which the vendor client is expected to read the queue folder.</param>
        /// <param name="sendThresholdBytes">Size in bytes of all the files in the queue folder.</param>
        /// <param name="dataAgeThreshold">If the oldest message in the queue is older than the threshold, the queue is parsed and all records sent.</param>
        public CyAutoDataToolConfigInfo(ICyAutoDataCollectionService dataCollectionService, string queueExtension, uint monitorIntervalMS, uint sendThresholdBytes, TimeSpan dataAgeThreshold)
        {
            // Values are stored unchecked; zero thresholds are what the shorter constructor
            // passes.
            DataCollectionService = dataCollectionService;
            QueueExtension = queueExtension;
            MonitorIntervalMS = monitorIntervalMS;
            SendThresholdBytes = sendThresholdBytes;
            // A TimeSpan.Zero age threshold is the default from the shorter constructor.
            DataAgeThreshold = dataAgeThreshold;
        }

        /// <summary>
        /// Constructor.  Use to configure a client to use file-sizes and file-age to decide when to parse and transmit.
        /// </summary>
        /// <param name="dataCollectionService">The ICyAutoDataCollectionService to use.</param>
        /// <param name="queueExtension">The file extension for the queue files.</param>
        /// <param name="monitorIntervalMS">Poll interval in milliseconds after which the vendor client is expected to read the queue folder.</param>
        public CyAutoDataToolConfigInfo(ICyAutoDataCollectionService dataCollectionService, string queueExtension, uint monitorIntervalMS)
            : this(dataCollectionService, queueExtension, monitorIntervalMS, 0, TimeSpan.Zero)
        {
        }

        /// <summary>
        /// MarshalByRef override.
        /// </summary>
        /// <returns>NULL</returns>
        public override object InitializeLifetimeService()
        {
            // Life-time of this object is completely dependent on the client since it is not expected
            // to make remoting channel calls through this remoted or/and serialized object.
            return null;
        }
    }
}
