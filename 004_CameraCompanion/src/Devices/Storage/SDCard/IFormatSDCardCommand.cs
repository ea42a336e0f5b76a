using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service.Dialog;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Configuration;
using CameraCompanion.Devices.Refresh;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Properties;
using Common.Commands;
using Common.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Storage.SDCard
{
    /// <summary>
    /// The members of FormatSDCardCommand that its callers use.
    /// </summary>
    internal interface IFormatSDCardCommand
    {
        bool IsLocalStorageSelected { get; }
    }
}
