using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core;
using Axis.Vapix;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Gateway;
using CameraCompanion.SecurityMode;
using CameraCompanion.SetupWizard;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Volume;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation
{
    /// <summary>
    /// The members of NvrStreamStorageInstallationService that its callers use.
    /// </summary>
    internal interface INvrStreamStorageInstallationService
    {
        Task<IEnumerable<Private.CameraInstallResult>> InstallAsync(IEnumerable<WizardCamera> cameras, string sitePassword, CancellationToken ct, int maxAge = 30);

        Task<bool> InstallStorageAsync(Device device, Device nvrDevice, StreamStorageInfo info, IEnumerable<NvrStorageVolumeInfo> storageVolumes, CancellationToken ct);
    }
}
