using Axis.Core.Logging;
using Axis.Vapix.ActionRules;
using Axis.Vapix.Disks;
using Axis.Vapix.Parameters;
using Axis.Vapix;
using CameraCompanion.Devices.Storage.Private;
using CameraCompanion.Recordings.Schedules;
using CameraCompanion.SetupWizard;
using CameraCompanion.Wrappers.Vapix.Param;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Storage.SDCard
{
    /// <summary>
    /// The members of SDCardAssignmentService that its callers use.
    /// </summary>
    internal interface ISDCardAssignmentService
    {
        Task AssignSDCardsAsync( IEnumerable<Disk> disks, IEnumerable<WizardCamera> camerasWithSameSerial, IEnumerable<ActionRule> deviceActionRules, CancellationToken ct);

        void AssignSDCards(IDictionary<StorageConfiguration, IList<Cameras.Camera>> storageConfigurations, IEnumerable<Cameras.Camera> camerasSameSerial, int maximumCamerasOnCard);
    }
}
