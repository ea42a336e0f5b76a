/*
 * Installs recorder configuration on one Device or on a read-only list of them.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation
{
    internal interface INvrConfigurationService
    {
        Task InstallAsync(IReadOnlyList<Device> nvrDevices, CancellationToken ct);

        Task InstallAsync(Device device, CancellationToken ct);
    }
}
