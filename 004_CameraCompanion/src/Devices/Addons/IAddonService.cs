/*
 * Contract for installing a bundled add-on from a stream onto a device and then starting it,
 * reporting success as a boolean.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Addons
{
    public interface IAddonService
    {
        Task<bool> InstallAndStartBundledVersionAsync(Device device, string addonId, Stream stream, TimeSpan postOperationWait, CancellationToken ct);
    }
}
