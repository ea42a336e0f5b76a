using Axis.Core.Logging;
using Axis.Vapix.Parameters.Time;
using Axis.Vapix;
using CameraCompanion.Wrappers.Vapix.Param;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp
{
    /// <summary>
    /// The members of <see cref="CameraDeviceNtpService"/> that its callers use.
    /// </summary>
    public interface ICameraDeviceNtpService
    {
        Task<DeviceNtpConfig> GetNtpSettingsAsync(Device device, CancellationToken ct);

        Task<bool> SetNtpServerAsync(Device device, string address, CancellationToken ct);
    }
}
