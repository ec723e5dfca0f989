/*
 * Follows launch data from report to upload against a usage-data service run on this machine. Both
 * service URLs are pointed at its port, the user is reset to unregistered and the queue is
 * flushed. After that, a report must queue nothing. Once the user is registered and data
 * collection is set to level 1, a report queues one launch file and a flush empties the queue. The
 * one packet the service received is then unzipped and checked for launch XML. The finally block
 * resets the registration and the URLs.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using LanmeFen;
using LanmeFen.Private;
using LanmeFenService;
using NorleNo.Common.Base;
using Xunit;

namespace NorleNo.Tests.Shell
{
    // The launch data of a run is queued only for a registered user who lets usage data be
    // gathered, and the queue is uploaded to the usage-data service (its stand-in on this machine).
    [Collection("Shell")]
    public class UsageDataUploadTests
    {
        private readonly ShellFixture m_shell;
        public UsageDataUploadTests(ShellFixture shell) { m_shell = shell; }

        /// <summary>
        /// A missing storage folder counts as zero, so the check made before anything is queued
        /// does not throw.
        /// </summary>
        private static int QueuedLaunchData()
        {
            return Directory.Exists(CyDataTool.StoragePath) ? Directory.GetFiles(CyDataTool.StoragePath, "launch.*.dat").Length : 0;
        }

        [Fact]
        public void LaunchDataIsQueuedOnlyOnceRegisteredAndThenUploaded()
        {
            // The registration ID keys every store entry this test sets and resets.
            string key = CyApp.UserRegistrationID.ToString();
            int port;
            // Start reports its port through the out parameter, and the using block stops the
            // service when the test ends.
            using (CyServiceStandIn service = ServiceStandIn.Start(out port))
            {
                LanmeFen.Properties.Settings settings = LanmeFen.Properties.Settings.Default;
                // The configured URLs are kept so the finally block can restore them.
                string registrationUrl = settings.RegistrationServiceUrl, dataUrl = settings.DataCollectionServiceUrl;
                settings.RegistrationServiceUrl = "http://127.0.0.1:" + port + "/api/SoftwareRegistration.cfc";
                settings.DataCollectionServiceUrl = "http://127.0.0.1:" + port + "/api/DataCollection.cfc";
                try
                {
                    // A user who never registered has no reporting level.
                    CyRegistrationStore.SetProductRegisteredUsername(key, string.Empty);
                    // An empty username and level 0 make the user unregistered before any report.
                    CyRegistrationStore.SetReportingLevel(key, 0);
                    // Sends what earlier runs queued, so the queue starts empty.
                    Assert.True(CyDataTool.pvt_Flush(new CyDataCollectionWebService(), 5000));
                    // The count of packets received so far lets Skip look only at the ones sent
                    // later.
                    int sent = service.Packets.Count;
                    Assert.False(CyRegistrationStore.IsProductRegistered(key));
                    // The user is unregistered, so this report must leave no launch file.
                    m_shell.Run(() => m_shell.Framework.DataReporter.ReportCollectedData());
                    Assert.Equal(0, QueuedLaunchData());

                    // Set before pvt_Register, which must then return OK.
                    service.Registered = true;
                    Assert.Equal(CyStatusType.OK, CyUserRegistrationForm.pvt_Register("NorleNo", "1.0", key, "someone@example.com", "secret", true, false));
                    CyUserRegistrationForm.pvt_SetDataCollection(key, true, CyRegistration.ReportingLevel1);

                    m_shell.Run(() => m_shell.Framework.DataReporter.ReportCollectedData());
                    // The report after registering queues exactly one launch file.
                    Assert.Equal(1, QueuedLaunchData());
                    Assert.True(CyDataTool.pvt_Flush(new CyDataCollectionWebService(), 5000));
                    Assert.Equal(0, QueuedLaunchData());

                    // Single requires that exactly one new packet arrived; its Key is the tag and
                    // its Value the gzip bytes.
                    var packet = service.Packets.Skip(sent).Single();
                    Assert.StartsWith("launch.", packet.Key);
                    using (StreamReader reader = new StreamReader(new GZipStream(new MemoryStream(packet.Value), CompressionMode.Decompress)))
                        Assert.Contains("<launch version=\"1\">", reader.ReadToEnd());
                }
                finally
                {
                    // Back to unregistered with no level, as at the start, so the next run begins
                    // the same way.
                    CyRegistrationStore.SetProductRegisteredUsername(key, string.Empty);
                    CyRegistrationStore.SetReportingLevel(key, 0);
                    settings.RegistrationServiceUrl = registrationUrl;
                    settings.DataCollectionServiceUrl = dataUrl;
                }
            }
        }
    }
}
