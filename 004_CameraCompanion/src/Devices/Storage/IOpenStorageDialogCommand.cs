using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.Vapix;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Cameras;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Common.UI.Scheduling.UI.Scheduling;
using CameraCompanion.Common.UI.Scheduling;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.Refresh;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.Private.Configuration;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.ActionRules;
using Common.Commands;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// The members of OpenStorageDialogCommand that its callers use.
    /// </summary>
    internal interface IOpenStorageDialogCommand : IDisposable
    {

    }
}
