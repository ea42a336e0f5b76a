using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Vapix;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private
{
    /// <summary>
    /// Runs the camera's own share test: a camera that cannot be reached gives ContactError, a
    /// test the camera ran and failed gives MountError.
    /// </summary>
    internal class NetworkShareTester : INetworkShareTester
    {
        private readonly INetworkShareService networkShareService;

        public NetworkShareTester(INetworkShareService networkShareService)
        {
            this.networkShareService = networkShareService;
        }

        public async Task<NetworkShareStatus> TestShareAsync(NetworkShareInfo networkShare, Device camera, CancellationToken ct)
        {
            try
            {
                var result = await networkShareService.TestNetworkShareAsync(camera, networkShare, ct);
                if (result.Passed)
                    return NetworkShareStatus.Ok;

                Log.Info($"Camera {camera.SerialNumber} could not use share {networkShare.Address}/{networkShare.ShareName}: {result.Message}");
                return NetworkShareStatus.MountError;
            }
            catch (OperationCanceledException)
            {
                return NetworkShareStatus.Canceled;
            }
            catch (VapixException exception)
            {
                Log.Info($"Camera {camera.SerialNumber} could not test share {networkShare.Address}/{networkShare.ShareName}: {exception.Message}");
                return NetworkShareStatus.ContactError;
            }
        }
    }
}
