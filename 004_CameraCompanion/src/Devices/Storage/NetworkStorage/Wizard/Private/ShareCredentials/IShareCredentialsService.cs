using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Https;
using CameraCompanion.Devices.Nvr.System;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.ListShares;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard;
using CameraCompanion.Devices;
using CameraCompanion.SecurityMode;
using Common.Extensions;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.ShareCredentials
{
    /// <summary>
    /// The members of ShareCredentialsService that its callers use.
    /// </summary>
    internal interface IShareCredentialsService
    {
        Task<NetworkCredential> TryFindNvrCredentialsAsync(NetworkShareWizardConfiguration configuration);

        Task<bool> VerifyNvrCredentialsAsync(Device device, CancellationToken ct);

        Task VerifyOrConfigureNvrTrustAsync(string serialNumber, string userName, string password, CancellationToken ct);
    }
}
