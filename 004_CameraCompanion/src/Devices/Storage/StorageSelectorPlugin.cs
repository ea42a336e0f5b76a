/*
 * Abstract base for plugins that pick a storage type. Each plugin has a priority and fills in
 * storage information from a device's cameras, action rules and disks.
 */
using Axis.Vapix.ActionRules;
using Axis.Vapix.Disks;
using CameraCompanion.SetupWizard;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage;

internal abstract class StorageSelectorPlugin : IStorageSelectorPlugin
{
    protected StorageSelectorPlugin()
    {
    }

    public abstract StorageTypePriority Priority { get; }

    public abstract Task SetStorageInformationAsync(
        IEnumerable<WizardCamera> camerasOnDevice,
        IReadOnlyList<ActionRule> actionRules,
        IReadOnlyList<Disk> disks,
        CancellationToken ct
    );

    /// <summary>
    /// Does nothing by default; plugins override it when they need the site password before setting
    /// storage information.
    /// </summary>
    public virtual Task InitializeAsync(string sitePassword, CancellationToken ct)
    {
        return Task.CompletedTask;
    }
}
