/*
 * Checks whether a device answers over its remote tunnel. Both overloads fetch the device's cached
 * connection info, convert its tunnel part into remote info for the serial number, and ask the
 * connectivity service, treating any result other than NoContact as reachable. The first overload
 * checks once. The second retries every five seconds until contact, until its own timeout expires,
 * or until the caller cancels.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using CameraCompanion.Devices;
    using CameraCompanion.Devices.DeviceConnection;

    using Axis.Core.Contracts;

    internal class AcapConnectionService : IAcapConnectionService
    {
        /// <summary>
        /// Pause between failed attempts in the retrying overload; with a 60-second timeout and
        /// instant NoContact answers, that allows roughly twelve attempts.
        /// </summary>
        private static readonly TimeSpan Delaytime = TimeSpan.FromSeconds(5);
        private readonly IConnectivityService deviceConnectivityService;
        private readonly IConnectionInfoConverter connectionInfoCoverter;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        /// <summary>
        /// Per-attempt limit handed to the connectivity service, separate from the overall timeout
        /// that bounds the whole retry loop.
        /// </summary>
        private readonly TimeSpan connectivityTimeout = TimeSpan.FromSeconds(35);

        public AcapConnectionService(IConnectivityService deviceConnectivityService,
            IConnectionInfoConverter connectionInfoCoverter,
            IDeviceConnectionInfoCache deviceConnectionInfoCache)
        {
            this.deviceConnectivityService = deviceConnectivityService;
            this.connectionInfoCoverter = connectionInfoCoverter;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
        }

        public async Task<bool> TestConnectivityAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            var connectionInfo = await this.deviceConnectionInfoCache.GetAsync(device);
            var remoteInfo = this.connectionInfoCoverter.ConvertToRemote(device.SerialNumber, connectionInfo.Tunnel);

            // Single attempt with no retry: only NoContact gives false, and every other result
            // gives true.
            return await this.deviceConnectivityService.CheckConnectivityAsync(device.SerialNumber, remoteInfo, device.Credentials, ct) != ConnectivityResult.NoContact;
        }

        public async Task<bool> TestConnectivityAsync(Device device, CancellationToken ct, TimeSpan timeout)
        {
            Parameter.RequiresNotNull(device);
            var connectionInfo = await this.deviceConnectionInfoCache.GetAsync(device);
            var remoteInfo = this.connectionInfoCoverter.ConvertToRemote(device.SerialNumber, connectionInfo.Tunnel);

            // The linked token fires when either the overall timeout elapses or the caller
            // cancels, and it is passed to both the check and the delay so that either source can
            // end the loop.
            using (var cts = new CancellationTokenSource(timeout))
            using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cts.Token, ct))
            {
                try
                {
                    while (true)
                    {
                        var connectivity = await this.deviceConnectivityService.CheckConnectivityAsync(
                                               device.SerialNumber,
                                               remoteInfo,
                                               device.Credentials,
                                               linkedCts.Token,
                                               this.connectivityTimeout);
                        if (connectivity != ConnectivityResult.NoContact)
                        {
                            return true;
                        }

                        await Task.Delay(Delaytime, linkedCts.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Tells the two causes apart: a caller cancellation is rethrown, while expiry
                    // of the internal timeout alone falls through to return false.
                    ct.ThrowIfCancellationRequested();
                }

                return false;
            }
        }
    }
}
