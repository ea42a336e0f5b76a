/*
 * Waits until discovery reports the device to be logged in to, then builds the LogInConnectionInfo
 * for it. TryFindLogInConnectionAsync turns the discovery observable into a task through a
 * TaskCompletionSource. The subscription completes it once a match arrives, or the cancellation
 * token completes it with null. A device with a tunnel needs both the camera and the tunnel device
 * to have been seen; any other device needs only a matching serial number.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Discovery;

namespace CameraCompanion.LogIn.Private
{
    internal class DiscoveryLogInFinder : IDiscoveryLogInFinder
    {
        private readonly IConnectionInfoConverter connectionInfoConverter;

        public DiscoveryLogInFinder(IConnectionInfoConverter connectionInfoConverter)
        {
            this.connectionInfoConverter = connectionInfoConverter;
        }

        public async Task<LogInConnectionInfo> TryFindLogInConnectionAsync(LogInDevice logInDevice,
            IObservable<DiscoveredDevice> discoveredDeviceChanged, CancellationToken ct)
        {
            Parameter.RequiresNotNull(logInDevice);
            Parameter.RequiresNotNull(discoveredDeviceChanged);

            var taskCompletionSource = new TaskCompletionSource<LogInConnectionInfo>();

            // On cancellation the task completes with a null result, not as cancelled, so callers
            // get null instead of an exception.
            using (ct.Register(() => taskCompletionSource.TrySetResult(null)))
            {
                // The subscription stays active while the task is awaited and is disposed once it
                // completes, which stops further callbacks. The cancellation registration is
                // disposed after it.
                using (GetDiscoveredDeviceSubscription(logInDevice, discoveredDeviceChanged, taskCompletionSource))
                {
                    return await taskCompletionSource.Task;
                }
            }
        }

        private IDisposable GetDiscoveredDeviceSubscription(LogInDevice logInDevice,
            IObservable<DiscoveredDevice> discoveredDeviceChanged,
            TaskCompletionSource<LogInConnectionInfo> taskCompletionSource)
        {
            if (logInDevice.Tunnel != null)
            {
                return TryFindTunnelDevice(logInDevice, discoveredDeviceChanged, taskCompletionSource);
            }

            return TryFindDevice(logInDevice, discoveredDeviceChanged, taskCompletionSource);
        }

        private IDisposable TryFindTunnelDevice(LogInDevice logInDevice, IObservable<DiscoveredDevice> discoveredDeviceChanged,
            TaskCompletionSource<LogInConnectionInfo> taskCompletionSource)
        {
            // These captured locals keep the latest event for each device. Camera and tunnel can
            // arrive in either order and in separate events, and one event matching both serial
            // numbers sets both.
            DiscoveredDevice cameraDevice = null;
            DiscoveredDevice tunnelDevice = null;
            return discoveredDeviceChanged.Subscribe(d =>
            {
                if (d.Identifier == logInDevice.SerialNumber)
                {
                    cameraDevice = d;
                }

                if (d.Identifier == logInDevice.Tunnel.SerialNumber)
                {
                    tunnelDevice = d;
                }

                // After both devices have been seen, every later matching event rebuilds the info,
                // but TrySetResult ignores every completion after the first.
                if (cameraDevice != null && tunnelDevice != null)
                {
                    // The tunnel's own connection is built with a null second argument, while the
                    // camera's connection gets logInDevice.Tunnel.
                    var tunnelConnection = connectionInfoConverter.ToDeviceConnectionForLogin(tunnelDevice, null);
                    var logInConnectionInfo = new LogInConnectionInfo(connectionInfoConverter.ToDeviceConnectionForLogin(
                        cameraDevice, logInDevice.Tunnel),
                        logInDevice.LogInApi, tunnelConnection);
                    Log.Debug($"Found {logInDevice} through discovery.");
                    taskCompletionSource.TrySetResult(logInConnectionInfo);
                }
            });
        }

        private IDisposable TryFindDevice(LogInDevice logInDevice, IObservable<DiscoveredDevice> discoveredDeviceChanged,
            TaskCompletionSource<LogInConnectionInfo> taskCompletionSource)
        {
            // The first event whose Identifier equals the serial number completes the task, and
            // TrySetResult ignores later matches.
            return discoveredDeviceChanged.Where(d => d.Identifier == logInDevice.SerialNumber).Subscribe(device =>
            {
                var logInConnectionInfo = new LogInConnectionInfo(connectionInfoConverter.ToDeviceConnectionForLogin(
                    device, logInDevice.ExternalDeviceInfo), logInDevice.LogInApi, null);
                Log.Debug($"Found {logInDevice} through discovery.");
                taskCompletionSource.TrySetResult(logInConnectionInfo);
            });
        }
    }
}
