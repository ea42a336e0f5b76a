// Stand-in for the maker's Axis.Vapix recorder external device API (version 2): answers from the
// simulated recorder's storage devices (SimulatedRecorder), the same list the older storage API keeps.
namespace Axis.Vapix.Nvr.ExternalDevice
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Nvr.Storage;

    public partial class ExternalDeviceClientV2 : IExternalDeviceClientV2
    {
        public async Task CreateDeviceAsync(VapixDevice device, CreateExternalDeviceRequest request, CancellationToken ct)
        {
            var recorder = SimulatedRecorder.Of(device);
            if (Find(recorder, request.Id) != null)
            {
                throw new VapixProtocolException($"External device {request.Id} exists already on {device}.");
            }

            recorder.StorageDevices.Add(new NvrStorageDevice(request.Id, request.Address, request.Description ?? string.Empty) { TunnelUserName = request.UserName, TunnelPassword = request.Password });
        }

        public async Task UpdateDeviceAsync(VapixDevice device, UpdateExternalDeviceRequest request, CancellationToken ct)
        {
            var storageDevice = Find(SimulatedRecorder.Of(device), request.Id)
                ?? throw new VapixProtocolException($"No external device {request.Id} on {device}.");

            // Values left null keep what the recorder has.
            storageDevice.Description = request.Description ?? storageDevice.Description;
            storageDevice.Address = request.Address ?? storageDevice.Address;
            storageDevice.TunnelUserName = request.UserName ?? storageDevice.TunnelUserName;
            storageDevice.TunnelPassword = request.Password ?? storageDevice.TunnelPassword;
        }

        public async Task DeleteDeviceAsync(VapixDevice device, string id, CancellationToken ct)
        {
            var recorder = SimulatedRecorder.Of(device);
            if (!recorder.StorageDevices.Remove(Find(recorder, id)))
            {
                throw new VapixProtocolException($"No external device {id} on {device}.");
            }
        }

        public async Task<IEnumerable<ListedExternalDevice>> ListDevicesAsync(VapixDevice device, CancellationToken ct)
            => SimulatedRecorder.Of(device, UserGroup.Viewer).StorageDevices.Select(d => new ListedExternalDevice(d.MacAddress, d.Address, d.Description)).ToList();

        private static NvrStorageDevice Find(SimulatedRecorder recorder, string id)
            => recorder.StorageDevices.FirstOrDefault(d => string.Equals(d.MacAddress, id, StringComparison.OrdinalIgnoreCase));
    }
}
