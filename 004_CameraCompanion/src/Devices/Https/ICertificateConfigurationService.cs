using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.DeviceService;
using Axis.Vapix;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.SecurityMode;
using CameraCompanion.SetupWizard.Https;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Threading;
using System;
using static Axis.Core.Logging.Log;

namespace CameraCompanion.Devices.Https
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Https.Private.CertificateConfigurationService"/> that its callers use.
    /// </summary>
    public interface ICertificateConfigurationService
    {
        Task ConfigureCertificateAsync(ProductType productType, VapixDevice vapixDevice, string serialNumber);
    }
}
