using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.TimeSettings.Private.Ntp;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.OS;
using Common.SystemServices;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.TimeSettings.Private.Installation
{
    /// <summary>
    /// The members of <see cref="CameraTimeInstallation"/> that its callers use.
    /// </summary>
    public interface ICameraTimeInstallation
    {
        Task InstallTimeAsync(Device device, ProductInfo.ProductType productType, IStorageInformation storageInformation, CancellationToken ct);
    }
}
