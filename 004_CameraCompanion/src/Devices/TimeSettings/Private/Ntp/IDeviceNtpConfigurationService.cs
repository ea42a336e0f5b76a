using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.NonCameraDevices;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp
{
    /// <summary>
    /// The members of <see cref="DeviceNtpConfigurationService"/> that its callers use.
    /// </summary>
    internal interface IDeviceNtpConfigurationService
    {
        Task<NtpOperationResult> SetNtpServerAsync(IEnumerable<Device> devices, string ntpServerAddress, CancellationToken ct);

        Task<IEnumerable<DeviceNtpConfig>> GetNtpSettingsAsync(CancellationToken ct);
    }
}
