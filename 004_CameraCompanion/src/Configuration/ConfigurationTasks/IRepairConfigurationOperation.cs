using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Recordings.ActionRules;
using Common.Extensions;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Configuration.ConfigurationTasks
{
    /// <summary>
    /// The members of RepairConfigurationOperation that its callers use.
    /// </summary>
    internal interface IRepairConfigurationOperation
    {
        string Description { get; }

        Task RunAsync(Camera camera);
    }
}
