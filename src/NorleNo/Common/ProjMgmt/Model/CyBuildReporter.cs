using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Toolchains;
using LanmeFen;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Gathers metrics for one build: Start stamps the time, Finish stamps the end and collects
    /// settings and file data, and ReportCollectedData serializes everything to XML and queues it.
    /// Finish must run before ReportCollectedData at reporting level 2 or higher, because
    /// m_buildSettings stays null until then and its Count would throw.
    /// </summary>
    public class CyBuildReporter
    {
        // Private constants

        // XML data schema version
        private const string XML_VERSION = "3";
        /// <summary>
        /// Written only when a current app instance exists, so receivers must treat this element as
        /// optional.
        /// </summary>
        private const string CREATOR_VERSION = "creator_version";

        // Root XML element tag constant
        private const string ROOT_ELEMENT = "build_info";

        // Project related metrics
        private const string PRJ_ID = "project_id";

        // Workspace related metrics
        private const string WKS_ID = "workspace_id";

        // Session and build IDs
        private const string SSN_ID = "session_id";
        private const string BLD_ID = "build_id";

        // Time stamps for build start and finish
        private const string BLD_START = "build_start";
        private const string BLD_END = "build_end";

        // Device
        private const string DEVICE = "device";

        // General build configuration metrics
        private const string CONFIG = "configuration";
        private const string PROCESSOR_TYPE = "processor_type";
        private const string TOOLCHAIN = "toolchain";
        private const string BLD_SETTINGS = "build_settings";
        private const string SETTING = "setting";

        // Build results, memory usage
        private const string RAM = "ram_usage";
        private const string FLASH = "flash_usage";

        // Build result, generated files
        private const string GEN_C_COUNT = "gen_cfile_count";
        private const string GEN_C_SIZE = "gen_cfile_size";

        // Build results, user c file(s)
        private const string USR_C_COUNT = "usr_cfile_count";
        private const string USR_C_SIZE = "usr_cfile_size";

        // Build results, user asm file(s)
        private const string USR_ASM_COUNT = "usr_asm_count";
        private const string USR_ASM_SIZE = "usr_asm_size";

        // Build results, error messages and warnings
        private const string ERR_MSGS = "error_messages";
        private const string MESSAGE = "message";
        private const string ID = "id";
        private const string BLD_PASS = "build_pass";
        private const string MSG_TYPE = "type";

        // Uniquely identifies metrics packet sent during a build
        private const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Tag passed to the upload queue with every packet; it pairs with XML_VERSION, so change
        /// the two together.
        /// </summary>
        private const string QUEUE_TAG = "Creator_build_v3";

        // Private members
        private CyPrjMgmtProject    m_project;
        private CyBuildContext      m_buildContext;

        // Time stamps for build start and finish
        private DateTime            m_startTime;
        private DateTime            m_endTime;

        // Device in the project
        private string              m_device;

        // Settings for the compile
        private Dictionary<string,string>   m_buildSettings;
        private string                      m_toolchainName;

        // Build results, memory usage
        private int                 m_flashUsed;
        private int                 m_ramUsed;

        // Build result, generated files
        private int                 m_genCFileCount;
        private long                m_genCFileSize;

        // Build results, user c file(s)
        private int                 m_userCFileCount;
        private long                m_userCFileSize;

        // Build results, user asm file(s)
        private int                 m_userAsmFileCount;
        private long                m_userAsmFileSize;

        // Build results, error messages and warnings
        private bool                m_buildPassed;
        private List<CyStsMsg>      m_errorMessages;

        // Constructor
        public CyBuildReporter(CyPrjMgmtProject project, CyBuildContext context)
        {
            // Cache the relevant data 
            m_project = project;
            m_buildContext = context;
            m_errorMessages = new List<CyStsMsg>();
        }

        // Mark the start of the build routine, for time stamping
        public void Start()
        {
            // UTC is captured here, so the later ToUniversalTime call leaves the value unchanged.
            m_startTime = DateTime.UtcNow;
        }

        // Mark the end of the build routine, for time stamping
        public void Finish(bool success)
        {
            m_endTime = DateTime.UtcNow;
            m_buildPassed = success;

            // Set the device string
            if (m_project is CyPrjMgmtProjectPrivoNoExe)
            {
                // Only PrivoNo executable projects have a selected device; for other projects
                // m_device stays null and the device element is written empty.
                m_device = ((CyPrjMgmtProjectPrivoNoExe)m_project).SelectedDevice.PartNumber;
            }

            // Settings and file data are gathered at finish time, so they reflect the project as
            // it stands when the build ends, not when it starts.
            CollectBuildSettings();
            CollectSourceFileInfo();
        }

        // Collect flash and RAM memory usage report data
        public void ReportMemoryUsage(int flash, int ram)
        {
            m_flashUsed = flash;
            m_ramUsed = ram;
        }

        public void ReportErrorMessage(CyStsMsg message)
        {
            // Messages are kept in arrival order with no de-duplication, so a repeated message
            // appears twice in the packet.
            m_errorMessages.Add(message);
        }

        // Queue the complete build packet for sending to the metrics server
        public void ReportCollectedData()
        {
            // Data transfer is carried out asynchronously on the CyDataTool side

            // If reporting is disabled, just skip data collection and reporting
            if (CyApp.ReportingLevel < 1)
            {
                // Level 0 means reporting is off, so nothing is built or queued, not even the
                // version header.
                return;
            }

            // Create an XML writer
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = new System.Text.UTF8Encoding(false);
            var sw = new MemoryStream();
            // Written to a byte stream as UTF-8, so the XML declaration matches the bytes
            // queued below.
            var writer = XmlWriter.Create(sw, settings);
                
            writer.WriteStartDocument();
            writer.WriteStartElement(ROOT_ELEMENT);
            writer.WriteAttributeString("version", XML_VERSION);

            
            CyApp cyApp = CyApp.GetCurrentApp();
            if (cyApp != null)
            {
                writer.WriteElementString(CREATOR_VERSION, 
                    cyApp.AppVersion.ToString() + " " + cyApp.AppVersionText.Trim());
            }
           
            // Low reporting level, basic data
            if (CyApp.ReportingLevel >= 1)
            {
                // Add data for levels 1 and above
                writer.WriteElementString(PRJ_ID, m_project.DataReporterProjectID.ToString());
                // Identifying data (project, workspace, session, build and times) is sent at level
                // 1 and above.
                writer.WriteElementString(WKS_ID, m_project.ParentWrkspc.WorkspaceID.ToString());

                // Check for data tool values
                string sessionID = Environment.GetEnvironmentVariable("CY_PC_SESSION_ID");
                string buildID = Environment.GetEnvironmentVariable("CY_PC_BUILD_ID");
                // The session and build IDs come from environment variables and are omitted when
                // unset; an empty value is still written.
                if (sessionID != null)
                {
                    writer.WriteElementString(SSN_ID, sessionID);
                }
                if (buildID != null)
                {
                    writer.WriteElementString(BLD_ID, buildID);
                }
                
                // Add build start/end time stamps, ISO 8601 UTC
                writer.WriteElementString(BLD_START, m_startTime.ToUniversalTime().ToString(DATE_FORMAT));
                // Timestamps have one-second resolution and no zone suffix; both are UTC. Example:
                // "2020-01-02 03:04:05".
                writer.WriteElementString(BLD_END, m_endTime.ToUniversalTime().ToString(DATE_FORMAT));
            }

            // Background reporting level, for non-identifying data
            if (CyApp.ReportingLevel >= 2)
            {
                // Level 2 adds build details without identifying data: device, configuration,
                // processor, toolchain, settings, sizes and messages.
                writer.WriteElementString(DEVICE, m_device);
                writer.WriteElementString(CONFIG, m_buildContext.Configuration);
                writer.WriteElementString(PROCESSOR_TYPE, m_buildContext.Processor.ToString());
                writer.WriteElementString(TOOLCHAIN, m_toolchainName);

                // Build settings sub-element, open tag
                if (m_buildSettings.Count > 0)
                {
                    writer.WriteStartElement(BLD_SETTINGS);

                    // Build settings are name value pairs
                    foreach (string name in m_buildSettings.Keys)
                    {
                        writer.WriteStartElement(SETTING);
                        writer.WriteAttributeString("name", name);
                        writer.WriteAttributeString("v", m_buildSettings[name]);
                        writer.WriteEndElement();
                    }

                    // Close build settings tag
                    writer.WriteEndElement();
                }

                // Memory usage results
                writer.WriteStartElement(RAM);
                writer.WriteValue(m_ramUsed);
                writer.WriteEndElement();
                writer.WriteStartElement(FLASH);
                writer.WriteValue(m_flashUsed);
                writer.WriteEndElement();

                // Generated C file count/size
                writer.WriteStartElement(GEN_C_COUNT);
                writer.WriteValue(m_genCFileCount);
                writer.WriteEndElement();
                writer.WriteStartElement(GEN_C_SIZE);
                writer.WriteValue(m_genCFileSize);
                writer.WriteEndElement();

                // User c file count/size
                writer.WriteStartElement(USR_C_COUNT);
                writer.WriteValue(m_userCFileCount);
                writer.WriteEndElement();
                writer.WriteStartElement(USR_C_SIZE);
                writer.WriteValue(m_userCFileSize);
                writer.WriteEndElement();

                // User asm file count/size
                writer.WriteStartElement(USR_ASM_COUNT);
                writer.WriteValue(m_userAsmFileCount);
                writer.WriteEndElement();
                writer.WriteStartElement(USR_ASM_SIZE);
                writer.WriteValue(m_userAsmFileSize);
                writer.WriteEndElement();

                // Build pass fail
                writer.WriteStartElement(BLD_PASS);
                // WriteValue on a bool writes the XML boolean form "true" or "false".
                writer.WriteValue(m_buildPassed);
                writer.WriteEndElement();

                // Error and warning message list, if any exist
                if (m_errorMessages.Count > 0)
                {
                    writer.WriteStartElement(ERR_MSGS);
                    foreach (CyStsMsg err in m_errorMessages)
                    {
                        writer.WriteStartElement(MESSAGE);
                        writer.WriteAttributeString(MSG_TYPE, 
                            err.MsgType.ToString());
                        // Only the message ID and type are sent, never the message text.
                        writer.WriteValue(err.MsgIdDisplayString);
                        writer.WriteEndElement();
                    }

                    // Close error & warning messages tag
                    writer.WriteEndElement();
                }
            }

            // End of XML ROOT tag
            writer.WriteEndElement();

            // Close and free memory for the stream writer
            writer.Close();

            // Collect the data packet and insert into the HTTP request queue
            // Queued as UTF-8 bytes; the send happens asynchronously elsewhere, so this call does
            // not wait for the network.
            CyDataTool.Queue(sw.ToArray(), QUEUE_TAG);           
        }

        private void CollectBuildSettings()
        {
            ICyToolChain toolchain = CyToolchainMgr.GetAppPlugin().GetToolchain(m_buildContext.ToolchainID);
            // The toolchain's output folder name serves as its reported name.
            m_toolchainName = toolchain.OutputFolderName;

            CyToolChainSettings settings = m_project.GetToolChainSettings(m_buildContext);
            m_buildSettings = new Dictionary<string, string>();

            // Compile settings plus any registered CodeGen tool are scanned together.
            List<JalvaLorettings> allsettings = new List<JalvaLorettings>();
            allsettings.Add(settings.CompileSettings);
            foreach (JalvaLorettings tool in m_project.GlobalSettings.RegisteredTools)
            {
                if (tool.ID == CyPropertyPagesEnums.CodeGen)
                {
                    allsettings.Add(tool);
                }
            }

            foreach (JalvaLorettings tool in allsettings)
            {
                foreach (CyToolChainSetting setting in tool.Settings)
                {
                    if (setting.ID != "Additional Include Directories")
                    {
                        // The key has the form "toolId@category@settingId". Dictionary.Add throws
                        // on a duplicate, so two tools with the same ID and category would fail
                        // the whole collection.
                        string key = tool.ID + "@" + setting.Category + "@" + setting.ID;
                        m_buildSettings.Add(key, setting.CurrentValue);
                    }
                }
            }
        }

        private void CollectSourceFileInfo()
        {
            // Lists for each file type
            List<CyPrjMgmtFile> genCFiles = new List<CyPrjMgmtFile>();
            List<CyPrjMgmtFile> userCFiles = new List<CyPrjMgmtFile>();
            List<CyPrjMgmtFile> userAsmFiles = new List<CyPrjMgmtFile>();

            // Search the project items, fill the lists with valid items
            foreach (CyPrjMgmtFile file in m_project.AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories, true))
            {
                // Only files that build under this context are counted.
                if (file.BuildType.IsValidFor(m_buildContext))
                {
                    if (file.BuildType.FileType == CyFileType.SOURCE_C)
                    {
                        // Check for internal fileset
                        if (file.VirtualName.Contains(CyPrjMgmtResource.GeneratedFilesDirName))
                        {
                            genCFiles.Add(file);
                        }
                        else
                        {
                            userCFiles.Add(file);
                        }
                    }
                    else if (file.BuildType.FileType == CyFileType.SOURCE_ASM)
                    {
                        // We ignore the generated assembly files
                        if (!file.VirtualName.Contains(CyPrjMgmtResource.GeneratedFilesDirName))
                        {
                            userAsmFiles.Add(file);
                        }
                    }
                }
            }

            // Fill the member data
            m_genCFileCount = genCFiles.Count;
            m_userCFileCount = userCFiles.Count;
            m_userAsmFileCount = userAsmFiles.Count;

            m_genCFileSize = GetCumulativeFileSize(genCFiles);
            m_userCFileSize = GetCumulativeFileSize(userCFiles);
            m_userAsmFileSize = GetCumulativeFileSize(userAsmFiles);
        }

        private static long GetCumulativeFileSize(List<CyPrjMgmtFile> files)
        {
            long size = 0;
            foreach (CyPrjMgmtFile file in files)
            {
                // VirtualName is used as a file system path; files that don't exist there add
                // nothing to the size but still add to the count.
                FileInfo info = new FileInfo(file.VirtualName);
                if (info.Exists)
                {
                    size += info.Length;
                }
            }
            return size;
        }

    }
}
