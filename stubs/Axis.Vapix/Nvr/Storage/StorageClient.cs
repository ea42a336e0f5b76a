// Stand-in for the maker's Axis.Vapix recorder storage API: answers from the simulated recorder
// (SimulatedRecorder); a share is reachable at \\<recorder address>\<serial>, with its own user.
namespace Axis.Vapix.Nvr.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public class StorageClient : IStorageClient
    {
        public async Task<NvrDeviceResult> CreateStorageDeviceAsync(VapixDevice device, string serial, string description, CancellationToken ct)
            => await CreateTunnelDeviceAsync(device, serial, description, null, null, null, ct);

        public async Task<NvrDeviceResult> CreateTunnelDeviceAsync(VapixDevice device, string serial, string description, string userName, string password, string address, CancellationToken ct)
        {
            var recorder = SimulatedRecorder.Of(device);
            if (Find(recorder, serial) != null)
            {
                return NvrDeviceResult.AlreadyExists;
            }

            // Without an address the recorder finds the camera on its network by serial number.
            address = address ?? Axis.Vapix.Simulation.SimulatedDevices.TryFindBySerialNumber(serial)?.Address ?? string.Empty;
            recorder.StorageDevices.Add(new NvrStorageDevice(serial, address, description ?? string.Empty) { TunnelUserName = userName, TunnelPassword = password });
            return NvrDeviceResult.Success;
        }

        public async Task<NvrDeviceResult> UpdateTunnelDeviceAsync(VapixDevice device, string serial, string description = null, string userName = null, string password = null, string address = null, CancellationToken ct = default)
        {
            var storageDevice = Find(SimulatedRecorder.Of(device), serial);
            if (storageDevice == null)
            {
                return NvrDeviceResult.NotFound;
            }

            // Values left null keep what the recorder has.
            storageDevice.Description = description ?? storageDevice.Description;
            storageDevice.Address = address ?? storageDevice.Address;
            storageDevice.TunnelUserName = userName ?? storageDevice.TunnelUserName;
            storageDevice.TunnelPassword = password ?? storageDevice.TunnelPassword;
            return NvrDeviceResult.Success;
        }

        public async Task<NvrDeviceResult> DeleteStorageDeviceAsync(VapixDevice device, string serial, CancellationToken ct)
        {
            var recorder = SimulatedRecorder.Of(device);
            var storageDevice = Find(recorder, serial);
            if (storageDevice == null)
            {
                return NvrDeviceResult.NotFound;
            }

            recorder.StorageDevices.Remove(storageDevice);
            return NvrDeviceResult.Success;
        }

        public async Task<IEnumerable<NvrStorageDevice>> ListStorageDevicesAsync(VapixDevice device, CancellationToken ct)
            => SimulatedRecorder.Of(device, UserGroup.Viewer).StorageDevices.ToList();

        public async Task<NvrNetworkShare> AddShareAsync(VapixDevice device, string serial, string description, string password, int quota, CancellationToken ct)
        {
            var recorder = SimulatedRecorder.Of(device);
            if (FindShare(recorder, serial) != null)
            {
                throw new VapixProtocolException($"A share for {serial} exists already on {device}.");
            }

            var share = new NvrListedNetworkShare { Path = $@"\\{device.Address}\{serial}", Mac = serial, UserName = serial.ToLowerInvariant(), Description = description, QuotaSizeMB = (uint)quota };
            recorder.Shares.Add(share);
            recorder.SharePasswords[serial] = password;
            return new NvrNetworkShare(share.Path, share.UserName, password);
        }

        public async Task<bool> RemoveShareAsync(VapixDevice device, string serial, CancellationToken ct)
        {
            var recorder = SimulatedRecorder.Of(device);
            var removed = recorder.Shares.Remove(FindShare(recorder, serial));
            recorder.SharePasswords.Remove(serial ?? string.Empty);
            return removed;
        }

        public async Task<bool> UpdateShareAsync(VapixDevice device, string serial, CancellationToken ct, int quota, string description = null, string userName = null, string password = null)
        {
            var recorder = SimulatedRecorder.Of(device);
            var share = FindShare(recorder, serial);
            if (share == null)
            {
                return false;
            }

            share.QuotaSizeMB = (uint)quota;
            share.Description = description ?? share.Description;
            share.UserName = userName ?? share.UserName;
            if (password != null)
            {
                recorder.SharePasswords[serial] = password;
            }

            return true;
        }

        public async Task<IEnumerable<NvrListedNetworkShare>> ListSharesAsync(VapixDevice device, CancellationToken ct)
            => SimulatedRecorder.Of(device, UserGroup.Viewer).Shares.ToList();

        private static NvrStorageDevice Find(SimulatedRecorder recorder, string serial)
            => recorder.StorageDevices.FirstOrDefault(d => string.Equals(d.MacAddress, serial, StringComparison.OrdinalIgnoreCase));

        private static NvrListedNetworkShare FindShare(SimulatedRecorder recorder, string serial)
            => recorder.Shares.FirstOrDefault(s => string.Equals(s.Mac, serial, StringComparison.OrdinalIgnoreCase));
    }
}
