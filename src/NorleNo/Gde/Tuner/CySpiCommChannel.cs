/*
 * Binds an SPI or I2C channel to the shared tuner base, passing the channel and a transport
 * handler built from CommSettings cast to the matching settings interface. A non-null CommSettings
 * of another type makes that cast throw.
 */
using NorleNo.Extensions.Tuner;
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Gde.Tuner {
    internal class CySpiTunerCommChannel : CyTunerCommChannel {

        public CySpiTunerCommChannel(ICySpiChannel channel, CyTunerStatusChangedDelegate statusChanged)
            : base(channel, channel.GetTransportHandler((ICySpiSettings)CommSettings), statusChanged) {
        }
    }

    internal class CyI2cTunerCommChannel : CyTunerCommChannel {

        public CyI2cTunerCommChannel(ICyI2cChannel channel, CyTunerStatusChangedDelegate statusChanged)
            : base(channel, channel.GetTransportHandler((ICyI2cSettings)CommSettings), statusChanged) {
        }
    }
}
