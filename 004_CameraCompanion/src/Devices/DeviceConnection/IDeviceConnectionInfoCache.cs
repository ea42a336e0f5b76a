using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.DeviceConnection.Private.DeviceConnectionInfoCache"/> that its callers use.
    /// </summary>
    public interface IDeviceConnectionInfoCache
    {
        IObservable<DeviceConnectionInfo> DeviceConnectionChanged { get; }

        void Initialize(IEnumerable<LogInDevice> loginDevices);

        void SetMissingDeviceConnection(string serialNumber);

        void AddOrUpdate(IEnumerable<DeviceConnectionInfo> deviceConnections);

        void AddOrUpdate(DeviceConnectionInfo deviceConnection);

        void AddOrUpdate(LogInConnectionInfo loginConnectionInfo);

        Task<DeviceConnectionInfo> TryGetDeviceUsingHostAsync(string host);

        Task<DeviceConnectionInfo> GetAsync(Device device);

        Task<DeviceConnectionInfo> GetAsync(string serialNumber);

        bool HasConnectionInfo(string serialNumber);
    }
}
