using Axis.Core.Logging;
using Common.Settings;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Devices.TimeSettings
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.TimeSettings.Private.NtpSettingsService"/> that its callers use.
    /// </summary>
    public interface INtpSettingsService
    {
        Task<bool> SetNtpServerAsync(NtpParameter parameter, CancellationToken ct);

        Task<DeviceNtpConfig> GetNtpSettingsAsync(Device device, ProductInfo.ProductType productType, CancellationToken ct);
    }
}
