using System;
using LanmeFen.Private;
using Microsoft.Win32;
using Xunit;

namespace NorleNo.Tests.Shell
{
    // J8/J11: registration state gates usage-data gathering.
    public class RegistrationStoreTests
    {
        [Fact]
        public void GatheringNeedsARegisteredUserAndGatherInfoOffForcesLevelZero()
        {
            string product = "Test" + Guid.NewGuid().ToString("N");
            CyRegistrationStore.CreateProductEntry(product, "Test product");
            try
            {
                CyRegistrationStore.SetReportingLevel(product, 2);
                Assert.False(CyRegistrationStore.IsProductRegistered(product));
                Assert.False(CyRegistrationStore.GetGatherInfo(product));

                CyRegistrationStore.SetProductRegisteredUsername(product, "someone");
                Assert.True(CyRegistrationStore.IsProductRegistered(product));
                Assert.True(CyRegistrationStore.GetGatherInfo(product));
                Assert.Equal(2, CyRegistrationStore.GetReportingLevel(product));

                CyRegistrationStore.SetGatherInfo(product, false);
                Assert.Equal(0, CyRegistrationStore.GetReportingLevel(product));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Contoso\Registration\" + product, false);
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\Contoso\Registration\" + product, false);
            }
        }
    }
}
