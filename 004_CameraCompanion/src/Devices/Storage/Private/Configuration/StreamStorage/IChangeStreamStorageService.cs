using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Disks;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Devices.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Refresh;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.Private.StorageResolver;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.SetupWizard;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage
{
    /// <summary>
    /// The members of ChangeStreamStorageService that its callers use.
    /// </summary>
    internal interface IChangeStreamStorageService
    {
        Task ChangeStorageAsync(SetupWizard.WizardCamera wizardCamera, SelectableNvr selectedNvr, int? maxDays, bool haveStorage, CancellationToken ct);

        Task UpdateMaxAgeAsync(Device device, string nvrSerial, string storageId, int? maxAge, CancellationToken ct);
    }
}
