/*
 * Captures the usage-data packet that one build queues at reporting level 2, and checks it in two
 * ways. BuildPacket makes a new design project, raises the registration's reporting level, and
 * runs a build reporter through Start, Finish(true) and ReportCollectedData on the shell thread.
 * The packet is the single Creator_build_v3.* file in the storage folder that was not there
 * beforehand. The finally block puts the old level back, deletes every new packet and closes the
 * workspace. One test parses the bytes as XML and the other reads them as UTF-8 text.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using LanmeFen;
using LanmeFen.Private;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Projects
{
    // The usage-data packet of a build (reporting level 2), as the project's build queues it.
    [Collection("Shell")]
    public class BuildUsageDataTests : ProjectSteps
    {
        public BuildUsageDataTests(ShellFixture shell) : base(shell) { }

        private static string[] QueuedBuildData()
        {
            // When the storage folder does not exist yet, this gives an empty array, so the
            // before/after difference still works on the first build.
            return Directory.Exists(CyDataTool.StoragePath) ? Directory.GetFiles(CyDataTool.StoragePath, "Creator_build_v3.*") : new string[0];
        }

        /// <summary>The bytes queued for one build of a new project.</summary>
        private byte[] BuildPacket()
        {
            string key = CyApp.UserRegistrationID.ToString();
            // The current level is read before anything changes so the finally block can restore
            // it.
            int level = CyRegistrationStore.GetReportingLevel(key);
            string[] before = QueuedBuildData();
            try
            {
                CyPrjMgmtProjectPrivoNoExe project = NewDesignProject(NewFolder("usage"), "Reported");
                CyRegistrationStore.SetReportingLevel(key, CyRegistration.ReportingLevel2);
                Shell.Run(() =>
                {
                    CyBuildReporter reporter = new CyBuildReporter(project, project.GetBuildContexts().First());
                    reporter.Start();
                    reporter.Finish(true);
                    reporter.ReportCollectedData();
                });
                // Single throws when the reporter queued no new file or more than one.
                return File.ReadAllBytes(QueuedBuildData().Except(before).Single());
            }
            finally
            {
                CyRegistrationStore.SetReportingLevel(key, level);
                foreach (string packet in QueuedBuildData().Except(before))
                    File.Delete(packet);
                CloseWorkspace();
            }
        }

        [Fact]
        public void ThePacketReadsInTheEncodingItDeclares()
        {
            XmlDocument packet = new XmlDocument();
            // Loading from a stream lets XmlDocument take the encoding from the packet's own
            // declaration or byte order mark, not from an assumed one.
            packet.Load(new MemoryStream(BuildPacket()));
            Assert.Equal("build_info", packet.DocumentElement.Name);
        }

        [Fact]
        public void ThePacketHasTheCompilerSettingsButNoIncludeDirectories()
        {
            string packet = Encoding.UTF8.GetString(BuildPacket());
            Assert.Contains("@Optimization Level\"", packet);
            Assert.DoesNotContain("Additional Include Directories", packet);
        }
    }
}
