// Stand-in for the maker's Axis.Vapix.Vmd API: the motion detection configurations of one simulated
// device, kept as the JSON text the device would hold. One of the device's tables (SimulatedDevice.Table).
namespace Axis.Vapix.Vmd
{
    using Axis.Vapix.Simulation;

    internal class SimulatedVmd
    {
        public string Vmd4Json { get; set; } = "{\"Cameras\":[],\"Profiles\":[]}";

        public string VmdLiteJson { get; set; } = "{\"Cameras\":[],\"Profiles\":[]}";

        public static SimulatedVmd Of(VapixDevice device, UserGroup required) => SimulatedDevices.Authorize(device, required).Table(nameof(SimulatedVmd), () => new SimulatedVmd());
    }
}
