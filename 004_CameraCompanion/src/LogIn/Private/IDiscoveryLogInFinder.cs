using System;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Discovery;

namespace CameraCompanion.LogIn.Private
{
    /// <summary>
    /// Try to find a connection that can be used to log in to a device. This service uses device discovery.
    /// </summary>
    internal interface IDiscoveryLogInFinder
    {
        /// <summary>
        /// Start discovery in search of a device and try to find a connection info that can be used to connect to the device.
        /// </summary>
        /// <param name="logInDevice">The device to search for.</param>
        /// <param name="discoveredDeviceChanged">A source of changes in discovery. If an event is observed, the service tries to match an IP address to a connection info if found.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>A connection info to use for logging in to the device.</returns>
        Task<LogInConnectionInfo> TryFindLogInConnectionAsync(LogInDevice logInDevice, 
            IObservable<DiscoveredDevice> discoveredDeviceChanged, 
            CancellationToken ct);

    }
}
