// Stand-in for the maker's Axis.Vapix device API: the add-on client answered by the simulated
// device. An add-on file is a package as an application's (package.conf: APPNAME is the add-on id,
// APPMAJORVERSION.APPMINORVERSION.APPMICROVERSION its version); it is installed active. Kept as
// applications of the simulated device; the remote-access add-on's setup port follows it (SimulatedRemoteAccessSetup).
namespace Axis.Vapix.Addon
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class AddonClient : IAddonClient
    {
        public Task<IEnumerable<Addon>> ListInstalledAddonsAsync(VapixDevice device, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device);
            lock (simulated.Applications)
            {
                return Task.FromResult(simulated.Applications.Select(a => new Addon(a.Name, a.Version, a.Running ? "active" : "inactive")).ToList().AsEnumerable());
            }
        }

        public Task InstallAsync(VapixDevice device, string filePath, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            Dictionary<string, string> conf = null;
            if (File.Exists(filePath))
            {
                using (var file = File.OpenRead(filePath))
                {
                    conf = Applications.ApplicationClient.ReadPackageConf(file);
                }
            }

            if (conf == null || !conf.TryGetValue("APPNAME", out var id))
            {
                throw new VapixProtocolException($"Add-on file {filePath} could not be read.");
            }

            lock (simulated.Applications)
            {
                simulated.Applications.RemoveAll(a => a.Name == id);
                simulated.Applications.Add(new SimulatedApplication { Name = id, NiceName = id, Version = Applications.ApplicationClient.PackageVersion(conf), Running = true });
            }

            SimulatedRemoteAccessSetup.Follow(simulated);
            return Task.CompletedTask;
        }

        /// <summary>Installs the add-on and starts it; here every install starts it.</summary>
        public Task InstallAndStartRemoteAsync(VapixDevice device, string filePath, CancellationToken ct)
            => InstallAsync(device, filePath, ct);

        public Task UninstallAsync(VapixDevice device, string id, CancellationToken ct, int retries)
            => Change(device, id, ct, (simulated, addon) => simulated.Applications.Remove(addon));

        public Task StartAsync(VapixDevice device, string id, CancellationToken ct, int retries)
            => Change(device, id, ct, (simulated, addon) => addon.Running = true);

        public Task StopAsync(VapixDevice device, string id, CancellationToken ct, int retries)
            => Change(device, id, ct, (simulated, addon) => addon.Running = false);

        private static Task Change(VapixDevice device, string id, CancellationToken ct, Action<SimulatedDevice, SimulatedApplication> change)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            lock (simulated.Applications)
            {
                var addon = simulated.Applications.FirstOrDefault(a => a.Name == id)
                    ?? throw new VapixProtocolException($"Add-on {id} is not installed.", System.Net.HttpStatusCode.NotFound);
                change(simulated, addon);
            }

            SimulatedRemoteAccessSetup.Follow(simulated);
            return Task.CompletedTask;
        }
    }
}
