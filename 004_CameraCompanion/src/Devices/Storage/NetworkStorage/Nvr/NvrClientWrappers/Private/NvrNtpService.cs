/*
 * Reads and sets the NTP server address of a Device through an injected NTP client. Both methods
 * check their arguments, convert the Device with the injected converter, and await the client task
 * through NvrClientCallsWrapper.AwaitNvrRequestAsync, returning its result unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.Nvr.Ntp;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private {
    internal class NvrNtpService : INvrNtpService {

        private readonly INtpClient ntpClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrNtpService( INtpClient ntpClient,
                              IToVapixDeviceConverter toVapixDeviceConverter ) {
            this.ntpClient = ntpClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task SetNtpServerAsync(Device device, string ntpAddress, CancellationToken ct) {
            Parameter.RequiresNotNull(device);
            // Only null is checked here, so an empty or whitespace address goes on to the client,
            // unlike the blank-zone check in the date-time service.
            Parameter.RequiresNotNull(ntpAddress);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync( device );
            await NvrClientCallsWrapper.AwaitNvrRequestAsync( 
                ntpClient.SetNtpServerAsync( vapixDevice, ntpAddress, ct ) );
        }

        public async Task<string> GetNtpServerAsync(Device device, CancellationToken ct) {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync( device );
            return await NvrClientCallsWrapper.AwaitNvrRequestAsync( 
                ntpClient.GetNtpServerAsync( vapixDevice, ct ) );
        }
    }
}
