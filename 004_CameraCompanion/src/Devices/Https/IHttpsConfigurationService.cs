using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.SecurityMode;
using CameraCompanion.Sites.InternetSites.Models;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Https
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Https.Private.HttpsConfigurationService"/> that its callers use.
    /// </summary>
    public interface IHttpsConfigurationService
    {
        Task<bool> ConfigureHttpsAsync(ProductInfo.ProductType productType, Device device);
    }
}
