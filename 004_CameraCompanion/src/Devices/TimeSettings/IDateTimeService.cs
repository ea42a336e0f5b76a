using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.DateAndTime;
using Axis.Vapix.Nvr.DateAndTime;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Sites.Access.User;
using Common.Extensions;
using ExceptionExtensions = System.ExceptionExtensions;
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
