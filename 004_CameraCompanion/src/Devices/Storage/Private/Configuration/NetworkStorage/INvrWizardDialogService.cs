using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.SetupWizard;
using CameraCompanion.Sites.Access.Password;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage
{
    /// <summary>
    /// The members of NvrWizardDialogService that its callers use.
    /// </summary>
    internal interface INvrWizardDialogService
    {
        Task<StorageConfiguration> OpenAddNvrDialogAsync(Camera camera);
    }
}
