// Stand-in for the maker's Axis.Vapix network share API: keeps each simulated device's shares in
// memory. A share is reachable when a simulated device (the recorder) answers at its address and
// holds that share (the last part of its path), and the log-in is the user and password the recorder
// created for the share; binding mounts the device's NetworkShare disk.
namespace Axis.Vapix.Shares
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Disks;
    using Axis.Vapix.Simulation;

    public class ShareClient : IShareClient
    {
        public Task<NetworkShareTestResult> TestNetworkStorageAsync(VapixDevice device, string niceName, string address, string shareName, string userName, string password, CancellationToken ct)
        {
            SimulatedDevices.Authorize(device, UserGroup.Admin);
            string error = CheckShare(address, shareName, userName, password);
            return Task.FromResult(new NetworkShareTestResult(error == null, error ?? "OK"));
        }

        public Task<string> AddNetworkShareAsync(VapixDevice device, string niceName, string address, string shareName, string userName, string password, CancellationToken ct)
        {
            var shares = Of(device);
            lock (shares)
            {
                if (shares.Any(s => s.NiceName == niceName))
                {
                    throw new VapixProtocolException($"A share named {niceName} exists already.");
                }

                string shareId = "share" + (shares.Count + 1).ToString(CultureInfo.InvariantCulture);
                shares.Add(new NetworkShare(shareId, niceName, address, shareName, userName, password, false, null));
                return Task.FromResult(shareId);
            }
        }

        public Task<string> ModifyNetworkShareAsync(VapixDevice device, string shareId, string niceName, string address, string shareName, string userName, string password, CancellationToken ct)
        {
            var shares = Of(device);
            lock (shares)
            {
                var old = Find(shares, shareId);
                shares[shares.IndexOf(old)] = new NetworkShare(shareId, niceName, address, shareName, userName, password, old.IsBound, old.DiskId);
                return Task.FromResult(shareId);
            }
        }

        public Task<string> RemoveNetworkShareAsync(VapixDevice device, string shareId, CancellationToken ct)
        {
            var shares = Of(device);
            lock (shares)
            {
                var share = Find(shares, shareId);
                if (share.IsBound)
                {
                    throw new VapixProtocolException($"Share {shareId} is bound; unbind it first.");
                }

                shares.Remove(share);
                return Task.FromResult(shareId);
            }
        }

        public Task<string> BindNetworkShareAsync(VapixDevice device, string shareId, CancellationToken ct, bool autoMount = false)
        {
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            var shares = Of(device);
            lock (shares)
            {
                var share = Find(shares, shareId);
                string error = CheckShare(share.Address, share.ShareName, share.UserName, share.Password);
                var disk = SimulatedDisks.Find(simulated, Disk.NetworkShareId);
                shares[shares.IndexOf(share)] = new NetworkShare(shareId, share.NiceName, share.Address, share.ShareName, share.UserName, share.Password, true, disk.Id);
                disk.Status = error != null ? DiskStatus.Failed : autoMount ? DiskStatus.Mounted : DiskStatus.UNMOUNTED;
                disk.FileSystem = DiskFileSystem.Unknown;
                disk.TotalSize = error != null ? 0 : 976_562_500;
                disk.FreeSize = disk.TotalSize;
                return Task.FromResult(disk.Id);
            }
        }

        public Task UnbindNetworkShareAsync(VapixDevice device, string shareId, CancellationToken ct)
        {
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            var shares = Of(device);
            lock (shares)
            {
                var share = Find(shares, shareId);
                shares[shares.IndexOf(share)] = new NetworkShare(shareId, share.NiceName, share.Address, share.ShareName, share.UserName, share.Password, false, null);
                var disk = SimulatedDisks.Find(simulated, Disk.NetworkShareId);
                disk.Status = DiskStatus.NotAvailable;
                disk.TotalSize = 0;
                disk.FreeSize = 0;
            }

            return Task.CompletedTask;
        }

        public Task<IEnumerable<NetworkShare>> ListNetworkSharesAsync(VapixDevice device, CancellationToken ct)
        {
            var shares = SimulatedDevices.Authorize(device).Table(nameof(NetworkShare), () => new List<NetworkShare>());
            lock (shares)
            {
                return Task.FromResult<IEnumerable<NetworkShare>>(shares.ToList());
            }
        }

        /// <summary>Null when the share answers and takes the credentials, else why not.</summary>
        private static string CheckShare(string address, string shareName, string userName, string password)
        {
            var host = SimulatedDevices.TryFind(address);
            if (host == null || !host.HasCapability("Storage"))
            {
                return $"No share host answers at {address}.";
            }

            if (string.IsNullOrEmpty(shareName))
            {
                return "No share name.";
            }

            var recorder = Nvr.SimulatedRecorder.Of(host);
            var name = shareName.Split('\\', '/').LastOrDefault(part => part.Length > 0);
            var share = recorder.Shares.FirstOrDefault(s => string.Equals(s.Path.Split('\\').Last(), name, System.StringComparison.OrdinalIgnoreCase));
            if (share == null)
            {
                return $"No share {name} on {address}.";
            }

            return share.UserName == userName && recorder.SharePasswords.TryGetValue(share.Mac, out var secret) && secret == password
                ? null
                : $"The credentials were refused by {address}.";
        }

        private static List<NetworkShare> Of(VapixDevice device) => SimulatedDevices.Authorize(device, UserGroup.Admin).Table(nameof(NetworkShare), () => new List<NetworkShare>());

        private static NetworkShare Find(List<NetworkShare> shares, string shareId)
            => shares.FirstOrDefault(s => s.ShareId == shareId) ?? throw new VapixProtocolException($"No share {shareId}.");
    }
}
