using CameraCompanion.Devices.ProductInfo;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.TimeSettings
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.TimeSettings.Private.DateTimeService"/> that its callers use.
    /// </summary>
    public interface IDateTimeService
    {
        Task<Common.Service.ClientResponse<DateTime>> GetDateTimeAsync(Device device, ProductType productType, CancellationToken ct);

        Task<bool> SetDateTimeAsync(Device device, ProductType productType, DateTime dateTime, CancellationToken ct, bool setLocalDateTime = false);
    }
}
