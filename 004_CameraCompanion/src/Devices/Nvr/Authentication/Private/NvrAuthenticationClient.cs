/*
 * Checks that an NVR accepts a set of credentials by sending it one cheap authenticated request,
 * and completes without a result when the request succeeds. Both public overloads build a
 * VapixVideoSource for video source 0: one from a stored Device through the converter, the other
 * directly from connection info and credentials. Both then go through one private path, where the
 * probe runs inside NvrClientCallsWrapper.AwaitNvrRequestAsync. The probe lists recordings and, if
 * that raises VapixProtocolException, asks for the firmware version instead.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Recordings;
using CameraCompanion.Wrappers.Vapix.Nvr.Info;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;

namespace CameraCompanion.Devices.Nvr.Authentication.Private
{
    /// <summary>
    /// IMPORTANT: This class assumes that the NVR is responding at the ip-address that is identified
    /// as belonging to its serial number (mac address)
    /// </summary>
    internal class NvrAuthenticationClient : INvrAuthenticationClient
    {
        /// <summary>
        /// Used for the main probe; nvrInfoClientWrapper is used only for the fallback probe.
        /// </summary>
        private readonly IRecordingClient recordingClient;
        private readonly INvrInfoClientWrapper nvrInfoClientWrapper;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrAuthenticationClient(
            IRecordingClient recordingClient,
            INvrInfoClientWrapper nvrInfoClientWrapper,
            IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.recordingClient = recordingClient;
            this.nvrInfoClientWrapper = nvrInfoClientWrapper;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task CheckAuthenticationAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            var nvrVapixDevice = await toVapixDeviceConverter.ToVapixVideoSourceAsync(device, 0);
            await CheckAuthenticationAsync(nvrVapixDevice, ct);
        }

        public Task CheckAuthenticationAsync(ConnectionInfo connectionInfo, NetworkCredential credentials,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo, nameof(connectionInfo));
            Parameter.RequiresNotNull(credentials, nameof(credentials));

            // The address, port and security mode come from the connection info, and the
            // credentials are the ones under test rather than any stored ones.
            var nvrVapixDevice =
                new VapixVideoSource(connectionInfo.Address, connectionInfo.Port, credentials, 0,
                    connectionInfo.SecurityMode);
            return CheckAuthenticationAsync(nvrVapixDevice, ct);
        }

        private Task CheckAuthenticationAsync(VapixVideoSource source, CancellationToken ct)
        {
            // The probe task is created here and handed to the wrapper, so whatever handling that
            // helper applies covers both the recording request and its fallback.
            return NvrClientCallsWrapper.AwaitNvrRequestAsync(RunAuthenticationTasksAsync(source, ct));
        }

        private async Task RunAuthenticationTasksAsync(VapixVideoSource source, CancellationToken ct)
        {
            try
            {
                // Only whether the request is authorized matters and the result is discarded, so
                // asking for at most one recording keeps the response small.
                var searchOptions = new SearchOptions(maximumResults: 1);
                await recordingClient.ListRecordingsAsync(source, searchOptions, ct);
            }
            catch (VapixProtocolException)
            {
                Log.Info(
                    "Authentication api was not available, probably due to older firmware, using api compatible with older firmware.");
                // This call is given CancellationToken.None, so the caller's token does not cancel
                // it, and any exception it raises reaches the caller.
                await nvrInfoClientWrapper.GetFirmwareVersionAsync(source, CancellationToken.None);
            }
        }
    }
}
