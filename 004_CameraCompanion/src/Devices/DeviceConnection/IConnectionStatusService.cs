/*
 * Reports each device's ConnectionStatus by serial number, with a change stream, synchronous
 * reads, an async refreshed read and maintenance mode switching.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.DeviceConnection
{
    public interface IConnectionStatusService
    {
        IObservable<ConnectionStatusChangedNotification> ConnectionStatusChanged { get; }

        ConnectionStatus GetStatus(string serialNumber);

        bool HasStatus(string serialNumber, params ConnectionStatus[] status);

        Task<ConnectionStatus> GetRefreshedStatusAsync(string serialNumber, CancellationToken ct);

        void EnableMaintenanceMode(string serialNumber);

        /// <summary>
        /// Disabling maintenance mode requires the newStatus the device should take.
        /// </summary>
        void DisableMaintenanceMode(string serialNumber, ConnectionStatus newStatus);
    }
}
