// Stand-in for the maker's Axis.Vapix device API: the MAC address of a simulated device (its serial number
// read as hex pairs) and what is plugged into the switch ports of a simulated recorder, seeded as "SwitchPorts"
// (port number -> serial numbers of simulated devices) and, like Capabilities, taken from the seed on every load.
namespace Axis.Vapix.Simulation
{
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;

    public partial class SimulatedDevice
    {
        /// <summary>Port number -> serial numbers of the simulated devices plugged into that port of the device's switch.</summary>
        public Dictionary<int, List<string>> SwitchPorts { get; set; } = new Dictionary<int, List<string>>();

        /// <summary>The serial number read as hex pairs: ACCC8E000011 has ac:cc:8e:00:00:11.</summary>
        [JsonIgnore]
        public string MacAddress => string.Join(":", Enumerable.Range(0, SerialNumber.Length / 2).Select(i => SerialNumber.Substring(i * 2, 2))).ToLowerInvariant();

        /// <summary>The simulated device of that serial number when this recorder's gateway relays it (lists it), else null.</summary>
        public SimulatedDevice RelayedDevice(string serialNumber) => SimulatedRecorderHttpRoutes.Relayed(this, serialNumber);

        /// <summary>The simulated devices plugged into <paramref name="port"/> of the device's switch (a serial no simulated device has is not seen).</summary>
        public IList<SimulatedDevice> PluggedInto(int port)
            => SwitchPorts.TryGetValue(port, out var serials)
                ? serials.Select(SimulatedDevices.TryFindBySerialNumber).Where(d => d != null).ToList()
                : new List<SimulatedDevice>();
    }
}
