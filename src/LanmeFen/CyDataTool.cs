using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;
using System.Security.Principal;


namespace LanmeFen
{

    /// <summary>
    /// Queues usage data as files under StoragePath and sends them in batches from a background
    /// monitor thread. A named mutex lets only one sender at a time work on the shared queue
    /// directory, across processes.
    /// </summary>
    public static class CyDataTool
    {
        #region Private SendData support variables and methods

        /// <summary>
        /// Name of the queue directory 
        /// </summary>
        public static string StoragePath
        {
            get
            {
                // The queue lives under the per-user local application data folder, so each
                // Windows user has a separate queue.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AlviRex\\cydatatool");
            }
        }

        /// <summary>
        /// Shared by Queue, pvt_Flush and pvt_CreateQueueMonitor. ConfigureDataTool can change it,
        /// and later queued files then get the new extension.
        /// </summary>
        private static string s_extension = DEFAULT_EXTENSION ;
        /// <summary>
        /// name of the data collection service
        /// </summary>
        private static ICyDataCollectionService s_defaultDataCollectionService = null;
        /// <summary>
        /// Created lazily on first access and then shared by every monitor created with
        /// CreateQueueMonitor.
        /// </summary>
        public static ICyDataCollectionService DefaultDataCollectionService
        {
            get
            {
                if (s_defaultDataCollectionService == null)
                {
                    s_defaultDataCollectionService = new CyDataCollectionWebService();
                }
                return s_defaultDataCollectionService;
            }
        }

        #endregion

        #region "public methods: Queue(...) 'client API'"

        /// <summary>
        /// queues passed in data with appropriate tag
        /// </summary>      
        /// <remarks>
        /// failure to queue results in false being returned.
        /// </remarks>
        /// <param name="data">data to send</param>
        /// <param name="tag">tag for data - must be filename-safe style</param>
        /// <returns>true if queueing attempt succeeded</returns>
        public static bool Queue(byte[] data, string tag)
        {
            // Stamps the file with the current UTC time. Only tests pass another time, through
            // pvt_Queue.
            return pvt_Queue(data, tag, false, DateTime.UtcNow);
        }
        #endregion

        /// <summary>
        /// With these defaults the monitor wakes every hour. It sends when more than 500000 bytes
        /// are queued or the oldest file is more than 7 days old, and the oldest files are deleted
        /// until no more than 2000000 bytes remain.
        /// </summary>
        internal const int SEND_THRESHOLD_BYTES = 500000 ;
        internal const int DISK_THRESHOLD_BYTES = 2000000 ;
        internal const int AGE_THRESHOLD_DAYS = 7 ;
        internal const int SLEEP_PERIOD_MS = 60 * 60 * 1000 ; // once per hour
        
        internal const string DEFAULT_EXTENSION = ".dat";
        /// <summary>
        /// Test files use their own extension so test runs never pick up or send real queued data,
        /// and real sends never touch test files.
        /// </summary>
        internal const string TEST_EXTENSION = ".tes";

        /// <summary>
        /// Age over which a file is considered stale and deleted - one week
        /// </summary>
        internal static TimeSpan DefaultDataAgeThreshold
        {
            get
            {
                return TimeSpan.FromDays(AGE_THRESHOLD_DAYS);
            }
        }

        /// <summary>
        /// wrapped entry point for queueing data for sending
        /// this is defined because the 'real' method that everybody wants to be able to call 
        /// has to have a set of parameters for testing (to spoof the current time) that are not
        /// appropriate for the public interface
        /// </summary>

        internal static bool pvt_Queue(byte[] data, string tag, bool isTest, DateTime creationTime)
        {
            // mark data coming from internal user accounts
            string loggedInUserName;
            try
            {
                loggedInUserName = WindowsIdentity.GetCurrent().Name;
                // The match ignores case because the name is lowered first. The prefix adds 3
                // characters before the length check below, so a 28-character tag from such an
                // account is rejected.
                if (loggedInUserName.ToLower().Contains("galdenia"))
                {
                    tag = "cy_" + tag ;
                }
            }
            catch (Exception)
            {
                // fail silently - no biggie if we get the wrong name;
            }

            // The tag becomes part of a file name and must hold only letters, digits, '_' or '-',
            // with at most 30 characters. An empty tag passes this check.
            if (Regex.Match(tag, @"[^a-zA-Z_0-9-]").Success || tag.Length > 30)
            {
                return false;
            }

            bool result = CreateSpoolDirectory();
            if (false == result)
                return result;
            
            // construct name of output file
            string filePrefix = Path.Combine(StoragePath, tag + "." + creationTime.ToUniversalTime().ToString("yyyyMMdd.HHmmss"));
            bool foundUniqueFileName = false;
            string canonicalFileName = isTest ? TEST_EXTENSION : s_extension ;
            // Tries up to 10 sequence numbers for the same second. The 11th call with the same tag
            // within one second gets false.
            for (int i = 0; i < 10; ++i)
            {
                if (!File.Exists(filePrefix + "." + i + canonicalFileName))
                {
                    filePrefix += "." + i;
                    foundUniqueFileName = true;
                    break;
                }
            }

            if (!foundUniqueFileName)
            {
                return false;
            }

            canonicalFileName = filePrefix + canonicalFileName;

            try
            {
                // open next free output filestream 
                using (FileStream fs = File.Open(canonicalFileName, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                {
                    fs.Write(data, 0, data.Length);
                }

                // if creating a test file, then explicitly set its creation time
                if (isTest)
                    File.SetCreationTime(canonicalFileName, creationTime);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// actually send files to the specified server.
        /// </summary>
        /// <param name="info">holder of configuration information</param>
        /// <param name="timeout">max time in ms to wait to obtain exclusive access</param>
        /// <param name="filesSent">output parameter - number of files actually sent</param>
        internal static bool pvt_Send(CyDataToolConfigInfo info, int timeout, bool isTest, out int filesSent)
        {
            filesSent = 0 ;
            string currentExtension = isTest ? TEST_EXTENSION : s_extension ;

            if (!Directory.Exists(StoragePath))
            {
                // No queue directory means nothing was ever queued, so there is nothing to do and
                // no mutex is taken.
                return true; // no spool directory exists, so nothing ever queued, so return true
            }

            // The named mutex is shared across processes, so only one sender at a time works on
            // the directory. A timeout of 0 makes the monitor skip this pass when another sender
            // holds it.
            Mutex killswitchMutex = new Mutex(false, MUTEX_NAME);
            try
            {
                if (!killswitchMutex.WaitOne(timeout, false))
                {
                    killswitchMutex.Close();
                    return false;
                }
            }
            catch (AbandonedMutexException)
            {
            }

            try
            {
                // get list of queued data files
                DirectoryInfo di = new DirectoryInfo(StoragePath);
                // Only files with the current extension are counted, culled and sent. Files queued
                // under an earlier extension stay untouched.
                List<FileInfo> dataFiles = new List<FileInfo>(di.GetFiles("*" + currentExtension));

                // sum total size of queued files 
                long sizeTotal = 0;
                foreach (FileInfo fi in dataFiles)
                {
                    sizeTotal += fi.Length;
                }

                // oldest files first
                dataFiles.Sort(
                                delegate(FileInfo c1, FileInfo c2)
                                {
                                    // Files are ordered by creation time, oldest first, so culling
                                    // drops the oldest data and the age check below looks at the
                                    // oldest file.
                                    return DateTime.Compare(c1.CreationTimeUtc, c2.CreationTimeUtc);
                                }
                              );

                // cull old files to make sure queue stays within allowed size
                while (sizeTotal > DISK_THRESHOLD_BYTES)
                {
                    sizeTotal -= dataFiles[0].Length;
                    dataFiles[0].Delete();
                    dataFiles.RemoveAt(0);
                }

                // if the first file is to old, or the queue is big enough, send data
                bool forceSend = false;
                // Only the oldest remaining file is tested. If it is past DataAgeThreshold, the
                // whole queue is sent whatever its size.
                if (dataFiles.Count > 0 &&
                     info.DataAgeThreshold < (DateTime.UtcNow - dataFiles[0].CreationTimeUtc)
                   )
                {
                    forceSend = true;
                }

                // Sends when the queue is over SendThresholdBytes. pvt_Flush passes 0, so any
                // non-empty queue is sent there.
                if (forceSend || (sizeTotal > info.SendThresholdBytes))
                {
                    foreach (FileInfo fi in dataFiles)
                    {
                        try
                        {
                            bool sent = false;

                            if (!isTest)
                            {   // if no data collection service has been set, then just discard otherwise try to send
                                // When the config has no service, sent stays false and the files
                                // stay queued until culled by size.
                                if (info.DataCollectionService != null)
                                {
                                    sent = info.DataCollectionService.Send(fi.FullName);
                                }
                            }
                            else // testing path - just delete the files
                                sent = true;


                            // A file is deleted only after the service accepted it. Failed files
                            // stay for the next pass, and a failure to delete is ignored, so that
                            // file may be sent again later.
                            if (sent)
                            {
                                ++filesSent;
                                // delete the sent file
                                try
                                {
                                    fi.Delete();
                                    fi.Refresh();
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // eat per-file exceptions so the remaining files are still processed
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The mutex must be released on every exit path after a successful wait, or other
                // senders would wait until this thread ends.
                killswitchMutex.ReleaseMutex();
                killswitchMutex.Close();
                return false; // basically, just keep trying until things work right 
            }

            killswitchMutex.ReleaseMutex();
            killswitchMutex.Close();

            return true;
        }

        /// <summary>
        /// Forcibly sends queued data files, even if they're below the threshold or new - only called at exit
        /// </summary>

        internal static bool pvt_Flush(ICyDataCollectionService service, int timeout)
        {
            int filesSent;
            // A monitor interval of 0 is never used here, because pvt_Send does not read it.
            CyDataToolConfigInfo info = new CyDataToolConfigInfo( service, s_extension, 0, 0, DefaultDataAgeThreshold);

            return pvt_Send(info, timeout, false, out filesSent);
        }

        /// <summary>
        /// start queue monitoring using the default data collection service
        /// </summary>
        [Obsolete("Use CreateQueueMonitor() to create a monitor instance and call StartQueueMonitor() to start the monitor")]
        public static MonitorHandle StartQueueMonitor()
        {
            // Creates a monitor and starts it. The returned handle is needed to stop it.
            MonitorHandle mh = pvt_CreateQueueMonitor(DefaultDataCollectionService, false);
            StartQueueMonitor(mh);
            return mh;
        }

        /// <summary>
        /// create a monitor using the default data collection service
        /// </summary>
        public static MonitorHandle CreateQueueMonitor()
        {
            return pvt_CreateQueueMonitor(DefaultDataCollectionService, false);
        }

        /// <summary>
        /// starts the given monitor if it is not already running
        /// </summary>
        public static bool StartQueueMonitor(MonitorHandle monitor)
        {
            if (monitor == null)
            {
                return false;
            }
            if (monitor.IsAlive)
            {
                // can only start an inactive monitor
                return true;
            }
            return monitor.pvt_Start();
        }

        #region "support for 'Internal' tool interface"

        /// <summary>
        /// creates a queue monitor with the default interval, send threshold and data age threshold
        /// </summary>
        /// <remarks>
        /// The monitor checks for accumulated collection data at a regular interval and submits it to the
        /// data collection service when the queue is large enough or its oldest data is old enough.
        /// The monitor thread is a background thread and stops when the calling process exits.
        /// </remarks>
        /// <param name="service">data collection service to which queue monitor will send data</param>
        /// <param name="isTest">indicates whether or not the monitor should operator in 'test' mode</param>
        /// <returns>handle to the (not yet started) monitor</returns>
        internal static MonitorHandle pvt_CreateQueueMonitor(
                ICyDataCollectionService service,
                bool isTest
        )
        {
            // The result is ignored. If the directory cannot be made, Queue calls fail and
            // pvt_Send returns early until it exists.
            CreateSpoolDirectory();

            CyDataToolConfigInfo configInfo = new CyDataToolConfigInfo(
                                    service, s_extension,
                                    SLEEP_PERIOD_MS , SEND_THRESHOLD_BYTES,
                                    DefaultDataAgeThreshold
            );

            MonitorHandle monitorHandle = new MonitorHandle(configInfo, isTest);

            return monitorHandle;

        }

        // local helper method prevents code duplication
        static bool CreateSpoolDirectory()
        {
            if (Directory.Exists(StoragePath))
            {
                return true;
            }
            else
            {
                try
                {
                    Directory.CreateDirectory(StoragePath);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        #endregion


        /// <summary>
        /// Make changes to runtime configuration - caller MUST save old state in order to restore it
        /// </summary>
        /// <remarks>
        /// changes configuration state to new settings by stopping the monitor,
        /// changing the configuration, and restarting the monitor
        /// oldSettings provides previous cofiguration for later resore
        /// </remarks>
        public static bool ConfigureDataTool(MonitorHandle monitor, CyDataToolConfigInfo info, out CyDataToolConfigInfo oldSettings)
        {   
            //Begin by getting the current values into a builder. This will make sure
            //attributes don't change when they shouldn't.
            CyDataToolConfigInfoBuilder builder = new CyDataToolConfigInfoBuilder(monitor.DatatoolConfig);
            //Get the current configuration, to return to the caller
            oldSettings = builder.BuildConfigInfo();

            bool suspended = false;
            try
            {   //It's critical to restart the monitor after stopping it!
                // Stop waits up to 1000 ms for the thread to leave its loop. If it does not, the
                // settings are left as they were.
                suspended = monitor.Stop(1000);

                if (suspended)
                {   //Only do the config stuff if we successfully stop the monitor.
                    if (!String.IsNullOrEmpty(info.QueueExtension))
                    {
                        // The extension is also written to the shared static, so later Queue and
                        // Flush calls use it, not just this monitor.
                        s_extension = info.QueueExtension;
                        builder.QueueExtension = s_extension;
                    }

                    //Other attributes needng to change in the builder so the reconfiguration works.
                    if (info.SendThresholdBytes != 0)
                    {
                        builder.SendThresholdBytes = info.SendThresholdBytes;
                    }

                    if (info.MonitorIntervalMS != 0)
                    {
                        builder.MonitorIntervalMS = info.MonitorIntervalMS;
                    }

                    if (info.DataCollectionService != null)
                    {
                        builder.DataCollectionService = info.DataCollectionService;
                    }

                    if (info.DataAgeThreshold != TimeSpan.Zero)
                    {
                        builder.DataAgeThreshold = info.DataAgeThreshold;
                    }

                    //Set the newly configured attributes into the handle.
                    monitor.DatatoolConfig = builder.BuildConfigInfo();
                }

                //Call start unconditionally so the monitor thread can be restarted even if, for some reason, the Stop() call failed.
                suspended = monitor.pvt_Start();
            }
            catch( Exception )
            {
                suspended = false;
            }

            return (suspended);
        }

        #region "Monitor thread support"

        /// <summary>
        /// System-wide name shared by every process using this library, so a send in one process
        /// excludes sends in all others.
        /// </summary>
        const string MUTEX_NAME = "cydatatoolmutex"; 
        /// <summary>
        /// Encapsulates all the details of managing the monitor thread and conveniently makes it easy to 
        /// pass a bunch of information around to the monitor without changing the signature of every method
        /// as data gets added. Also encapsulates state management
        /// </summary>
        public class MonitorHandle
        {
            /// <summary>
            /// holds refernce to monitor thread object
            /// </summary>
            Thread m_thread; // background thread to run monitor

            /// <summary>
            /// killswitch release mutex - thread polls this mutex to exit smoothly 
            /// </summary>
            Mutex m_killswitch;

            /// <summary>
            /// distinguishes test runs in the monitor loop so that it company with 'I expect to be in test mode' 
            /// method call. prevents monitor thread from sendign test files
            /// </summary>
            bool m_isTest;

            /// <summary>
            /// m_isSleeping is true when the monitor thread is sleeping waiting for the full interval to expire 'so we can test'
            /// </summary>
            bool m_isSleeping;

            private CyDataToolConfigInfo m_config;

            /// <summary>
            /// Reference to configuration data.
            /// </summary>
            internal CyDataToolConfigInfo DatatoolConfig
            {
                get { return (m_config); }
                set { m_config = value; }
            }

            /// <summary>
            /// constructs handle in 'not running state' so you can check isSleeping to see if thread is created yet without having to catch nullexception
            /// </summary>
            internal MonitorHandle(CyDataToolConfigInfo info, bool isTest)
            {
                m_isSleeping = false;
                m_isTest = isTest;
                m_config = info;
            }

            /// <summary>
            /// create thread and start background monitoring thread
            /// </summary>
            internal bool pvt_Start()
            {
                bool result = false;
                try
                {
                    m_thread = new Thread(this.RunMonitor);
                    m_thread.Priority = ThreadPriority.BelowNormal;
                    m_thread.IsBackground = true; // do not linger if parent process exits
                    m_thread.Name = "Data Tool Queue Monitor";
                    // The mutex is created owned by the calling thread. The monitor thread's
                    // WaitOne times out each interval until that owner releases it in Stop, and an
                    // owner that exits without releasing makes the wait throw
                    // AbandonedMutexException, which also ends the loop. Stop must therefore be
                    // called on the thread that started the monitor.
                    m_killswitch = new Mutex(true);

                    m_thread.Start();
                    result = true;
                }
                catch (Exception)
                {
                    result = false;
                }
                return result;
            }

            /// <summary>
            /// actual monitor thread implementation
            /// </summary>
            private void RunMonitor()
            {
                try
                {
                    do
                    {
                        m_isSleeping = false; // signal caller - we're going to send for real now
                        int junk;

                        // A timeout of 0 skips the pass at once when another sender holds the
                        // queue mutex. The result is ignored, and the next interval tries again.
                        CyDataTool.pvt_Send(DatatoolConfig, 0, m_isTest, out junk);

                        m_isSleeping = true; // signal caller - we're going back to sleep for the monitor interval
                    } while (!m_killswitch.WaitOne((int)this.DatatoolConfig.MonitorIntervalMS, false));
                }
                catch (AbandonedMutexException)
                {
                }
            }

            /// <summary>
            /// signals monitoring thread to exit
            /// </summary>
            public bool Stop(int maxWaitTimeMs)
            {
                m_killswitch.ReleaseMutex();
                return (!m_thread.IsAlive || m_thread.Join(maxWaitTimeMs));
            }

            #region "public properties"
            internal bool IsSleeping
            {
                get { return m_isSleeping; }
            }

            public bool IsAlive
            {
                get
                {
                    if (null == m_thread)
                        return false;
                    return m_thread.IsAlive;
                }
            }
            #endregion
        } // class MonitorHandle

        /// <summary>
        /// Holds the data tool configuration settings.
        /// </summary>
        [Serializable()]
        public class CyDataToolConfigInfo : MarshalByRefObject
        {
            public String QueueExtension { get; private set; }
            public uint MonitorIntervalMS { get; private set; }
            public uint SendThresholdBytes { get; private set; }
            public ICyDataCollectionService DataCollectionService { get; private set; }
            public TimeSpan DataAgeThreshold { get; private set; }

            internal CyDataToolConfigInfo(
                ICyDataCollectionService dataCollectionService,
                String queueExtension,
                uint monitorIntervalMS,
                uint sendThresholdBytes,
                TimeSpan dataAgeThreshold
                )
            {
                DataCollectionService = dataCollectionService;
                QueueExtension = queueExtension;
                MonitorIntervalMS = monitorIntervalMS;
                SendThresholdBytes = sendThresholdBytes;
                DataAgeThreshold = dataAgeThreshold;
            }

            public override Object InitializeLifetimeService()
            {
                // A null lease keeps a remoted instance alive for as long as its AppDomain lives,
                // instead of expiring on the default lease.
                return null;
            }
        } // class CyDataToolConfigInfo

        /// <summary>
        /// Mutable copy of a configuration. Its defaults (null, 0, TimeSpan.Zero) are the "leave
        /// unchanged" values that ConfigureDataTool checks for.
        /// </summary>
        public class CyDataToolConfigInfoBuilder
        {
            public String QueueExtension { get; set; }
            public uint MonitorIntervalMS { get; set; }
            public uint SendThresholdBytes { get; set; }
            public ICyDataCollectionService DataCollectionService { get; set; }
            public TimeSpan DataAgeThreshold { get; set; }

            public CyDataToolConfigInfoBuilder()
            {
                this.QueueExtension = null;
                this.MonitorIntervalMS = 0;
                this.SendThresholdBytes = 0;
                this.DataCollectionService = null;
                this.DataAgeThreshold = TimeSpan.Zero;
            }

            public CyDataToolConfigInfoBuilder(CyDataToolConfigInfo oldConfig)
            {
                this.QueueExtension = oldConfig.QueueExtension;
                this.MonitorIntervalMS = oldConfig.MonitorIntervalMS;
                this.SendThresholdBytes = oldConfig.SendThresholdBytes;
                this.DataCollectionService = oldConfig.DataCollectionService;
                this.DataAgeThreshold = oldConfig.DataAgeThreshold;
            }

            public CyDataToolConfigInfo BuildConfigInfo()
            {
                return new CyDataToolConfigInfo(
                    this.DataCollectionService, this.QueueExtension,
                    this.MonitorIntervalMS, this.SendThresholdBytes,
                    this.DataAgeThreshold);
            }
        }// class CyDataToolConfigInfoBuilder
        #endregion
    }
} // LanmeFen
