using System;
using System.IO;
using LanmeFen;
using Xunit;

namespace NorleNo.Tests.Shell
{
    // J11: usage data waits in the queue until there is enough of it, then is sent and leaves the
    // queue. The test path of the data tool uses its own file extension and sends nothing out.
    public class UsageDataQueueTests
    {
        private static string[] Queued(string tag)
        {
            return Directory.GetFiles(CyDataTool.StoragePath, tag + ".*" + CyDataTool.TEST_EXTENSION);
        }

        [Fact]
        public void QueuedDataIsSentOnceOverTheSizeThresholdAndThenRemoved()
        {
            string tag = "t" + Guid.NewGuid().ToString("N").Substring(0, 12);
            Assert.True(CyDataTool.pvt_Queue(new byte[100], tag, true, DateTime.UtcNow));
            Assert.Single(Queued(tag));

            int sent;
            CyDataTool.CyDataToolConfigInfo belowThreshold = new CyDataTool.CyDataToolConfigInfo(
                null, CyDataTool.TEST_EXTENSION, 0, uint.MaxValue, TimeSpan.FromDays(7));
            Assert.True(CyDataTool.pvt_Send(belowThreshold, 1000, true, out sent));
            Assert.Single(Queued(tag));

            CyDataTool.CyDataToolConfigInfo overThreshold = new CyDataTool.CyDataToolConfigInfo(
                null, CyDataTool.TEST_EXTENSION, 0, 0, TimeSpan.FromDays(7));
            Assert.True(CyDataTool.pvt_Send(overThreshold, 1000, true, out sent));
            Assert.True(sent >= 1);
            Assert.Empty(Queued(tag));
        }

        [Fact]
        public void ATagThatCannotBeAFileNameIsRefused()
        {
            Assert.False(CyDataTool.pvt_Queue(new byte[1], "bad.tag", true, DateTime.UtcNow));
            Assert.False(CyDataTool.pvt_Queue(new byte[1], new string('a', 31), true, DateTime.UtcNow));
        }
    }
}
