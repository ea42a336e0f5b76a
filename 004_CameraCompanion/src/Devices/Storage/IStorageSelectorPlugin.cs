/*
 * Plugin that supplies storage information for wizard cameras, ranked by a StorageTypePriority.
 * InitializeAsync takes the site password. SetStorageInformationAsync receives the cameras on a
 * device together with that device's action rules and disks.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.ActionRules;
using Axis.Vapix.Disks;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage
{
    internal interface IStorageSelectorPlugin
    {
        StorageTypePriority Priority { get; }

        Task InitializeAsync(string sitePassword, CancellationToken ct);

        Task SetStorageInformationAsync(IEnumerable<WizardCamera> camerasOnDevice, IReadOnlyList<ActionRule> actionRules, IReadOnlyList<Disk> disks, CancellationToken ct);
    }
}
