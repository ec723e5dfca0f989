using System;
using LanmeFen;
using Xunit;

namespace NorleNo.Tests.Shell
{
    // The usage-data queue keeps each packet in a file named after its tag.
    public class UsageDataQueueTests
    {
        [Fact]
        public void ATagThatCannotBeAFileNameIsRefused()
        {
            Assert.False(CyDataTool.pvt_Queue(new byte[1], "bad.tag", true, DateTime.UtcNow));
            Assert.False(CyDataTool.pvt_Queue(new byte[1], new string('a', 31), true, DateTime.UtcNow));
        }
    }
}
