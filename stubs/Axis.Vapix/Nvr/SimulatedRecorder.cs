// Stand-in for the maker's Axis.Vapix recorder (NVR) API: the recorder-side state of each
// simulated device with the Storage capability (storage devices, shares, volumes, recording limits,
// PoE ports; its users are the device's accounts). One of the device's tables (SimulatedDevice.Table).
namespace Axis.Vapix.Nvr
{
    using System.Collections.Generic;
    using Axis.Vapix.Simulation;
    using Newtonsoft.Json;

    public class SimulatedRecorder
    {
        public const int PortCount = 8;

        public List<Storage.NvrStorageDevice> StorageDevices { get; } = new List<Storage.NvrStorageDevice>();

        public List<Storage.NvrListedNetworkShare> Shares { get; } = new List<Storage.NvrListedNetworkShare>();

        public Dictionary<string, string> SharePasswords { get; } = new Dictionary<string, string>();

        public List<Storage.Volume.NvrStorageVolume> Volumes { get; } = new List<Storage.Volume.NvrStorageVolume>();

        public Dictionary<string, long> Limits { get; } = new Dictionary<string, long>();

        [JsonProperty]
        public bool[] PortPower { get; private set; } = { true, true, true, true, true, true, true, true };

        [JsonProperty]
        public int[] PortCycles { get; private set; } = new int[PortCount];

        /// <summary>The recorder state of the device; no contact unless it is a recorder with storage.</summary>
        public static SimulatedRecorder Of(VapixDevice vapixDevice, UserGroup required = UserGroup.Admin)
        {
            var device = SimulatedDevices.Authorize(vapixDevice, required);
            if (!device.HasCapability("Storage"))
            {
                throw new VapixProtocolException($"{vapixDevice} is no recorder.");
            }

            return Of(device);
        }

        /// <summary>The recorder state of a simulated recorder, as its own services (share host, gateway) see it.</summary>
        public static SimulatedRecorder Of(SimulatedDevice device) => device.Table(nameof(SimulatedRecorder), () => new SimulatedRecorder());
    }
}
