using Autofac;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Devices.Nvr.ConnectedDevices;
using CameraCompanion.Devices.Nvr.System;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;
using CameraCompanion.Devices.Storage.Nvr;
using CameraCompanion.SetupWizard;
using CameraCompanion.Sites;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage
{
    /// <summary>
    /// The members of SelectableNvrProvider that its callers use.
    /// </summary>
    internal interface ISelectableNvrProvider
    {
        Task<SelectableNvr> TryGetSelectableNvrAsync(Device device, string nvrName, CancellationToken ct);
    }
}
