/*
 * Starts a cancellable discovery run that hands discovered devices to the supplied callback.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Discovery;

namespace CameraCompanion.LogIn.Private
{
    internal interface ILogInDiscoveryService
    {
        Task StartDiscoveryAsync(Action<DiscoveredDevice> logInAttempts, CancellationToken ct);
    }
}
