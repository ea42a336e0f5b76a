/*
 * Unlocks a door station's door by sending a CGI request that pulses its door I/O port, then waits
 * for a door event reporting the port inactive. OpenDoorAsync finds the device and its door port
 * and subscribes to door events. ActivateDoorAsync then builds the request from the cached
 * connection info and the port settings and sends it with the device credentials. The outcome
 * comes from a completion source: the first inactive door event sets it to true, and an 80-second
 * timer cancels it, which returns false.
 */
using System;
using System.Net;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core;
using Axis.Core.Logging;
using Common.Net;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.IOPorts;
using CameraCompanion.Metadata.DoorEvent;

namespace CameraCompanion.LiveView.DoorStation.Private
{
    /// <summary>
    /// Service class allowing Door Stations to be controlled by requesting
    /// a state change of it's IO port
    /// </summary>
    internal class DoorControlService : IDoorControlService
    {
        /// <summary>
        /// Placeholders are filled by position: {0} protocol, {1} address and {2} port from the
        /// connection info, {3} the I/O port index and {4} the pulse time in milliseconds.
        /// </summary>
        private const string OpenDoorCgiPath =
            "{0}://{1}:{2}/axis-cgi/io/port.cgi?action={3}%3A%2F{4}%5C";

        /// <summary>
        /// Used both as the overall wait for the door event and as the timeout passed to the HTTP
        /// request.
        /// </summary>
        private const int TimeoutSeconds = 80;

        private readonly IDoorStationPortFinder doorStationPortFinder;

        private readonly IBasicAuthenticationWebTaskClient webTaskClient;

        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;

        private readonly ICameraService cameraService;

        private readonly IDoorEventStateChangedNotifier doorEventStateChangedNotifier;

        public DoorControlService(
            IDoorStationPortFinder doorStationPortFinder,
            IBasicAuthenticationWebTaskClient webTaskClient,
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            ICameraService cameraService,
            IDoorEventStateChangedNotifier doorEventStateChangedNotifier)
        {
            this.doorStationPortFinder = doorStationPortFinder;
            this.webTaskClient = webTaskClient;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.cameraService = cameraService;
            this.doorEventStateChangedNotifier = doorEventStateChangedNotifier;
        }

        /// <summary>
        /// Allow a door to be unlocked. False is returned if the door unlock
        /// times out. This will occur if we do not receive a door event
        /// notification within 80 seconds of originally asking it to unlock.
        /// </summary>
        /// <param name="serialNumber">Device identification</param>
        /// <returns>True if the unlock Vapix request was successful - we are informed the door is open</returns>
        public async Task<bool> OpenDoorAsync(string serialNumber)
        {
            Log.Info("Opening door");

            var device = this.cameraService.TryGetDevice(serialNumber);

            if (device == null)
            {
                Log.Warn($"Could not find device for {serialNumber}. Unlock door failed.");
                return false;
            }

            var port = await doorStationPortFinder.TryGetDoorStationPortAsync(device.SerialNumber);

            // Without a port whose usage is door, no request is sent and the unlock fails.
            if (port == null)
            {
                Log.Error($"Door port missing for {device}");
                return false;
            }

            // Whichever happens first completes it: the door event sets true, or the timeout
            // cancels it; the Try methods make the later attempt a no-op.
            var taskCompletionSource = new TaskCompletionSource<bool>();

            using (var cancellationSource = new CancellationTokenSource(TimeSpan.FromSeconds(TimeoutSeconds)))
            {
                cancellationSource.Token.Register(() => taskCompletionSource.TrySetCanceled());

                // The subscription is made before the request is sent, so an inactive event that
                // arrives right after activation is not missed. Any door event with state Inactive
                // ends the wait.
                using (this.doorEventStateChangedNotifier.DoorEventChanged
                    .Where(d => d.State == PortState.Inactive)
                    .Subscribe(n => taskCompletionSource.TrySetResult(true)))
                {
                    try
                    {
                        // A failed request is only logged inside ActivateDoorAsync, so the code
                        // still waits here until an event or the timeout.
                        await this.ActivateDoorAsync(device, port, cancellationSource.Token);

                        return await taskCompletionSource.Task;
                    }
                    catch (OperationCanceledException e)
                    {
                        // Reached when the timeout cancels the completion source, because awaiting
                        // it throws TaskCanceledException, an OperationCanceledException; either
                        // way the unlock counts as failed.
                        Log.Debug($"Operation cancelled. Exception: {e}");
                        return false;
                    }
                }
            }
        }

        private async Task ActivateDoorAsync(Device device, IOPort ioPort, CancellationToken ct)
        {
            Log.Info("Activating door");

            var connectionInfo = await this.deviceConnectionInfoCache.GetAsync(device);

            // Converts seconds to milliseconds for the request, e.g. 3 becomes 3000.
            var pulseTime = ioPort.PulseTimeInSeconds * 1000;

            var openDoorCgiFullyQualifiedUri =
                    OpenDoorCgiPath.FormatInvariant(
                        connectionInfo.Protocol, connectionInfo.Address, connectionInfo.Port, ioPort.PortIndex, pulseTime);

            var uri = new Uri(openDoorCgiFullyQualifiedUri);

            try
            {
                // The response body is ignored. Exceptions other than WebException reach
                // OpenDoorAsync, which catches only OperationCanceledException.
                await this.webTaskClient.GetStringAsync(uri, device.Credentials, ct, TimeSpan.FromSeconds(TimeoutSeconds));
            }
            catch (WebException ex)
            {
                Log.Warn($"Failed to unlock door on {device}.", ex);
            }

            Log.Info("Finished activating door");
        }
    }
}
