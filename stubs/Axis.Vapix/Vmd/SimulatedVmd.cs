// Stand-in for the maker's Axis.Vapix.Vmd API: the motion detection configurations of one simulated
// device, kept as the JSON text the device would hold. Dropped with the device on SimulatedDevices.Reset().
namespace Axis.Vapix.Vmd
{
    using System.Runtime.CompilerServices;
    using Axis.Vapix.Simulation;

    internal class SimulatedVmd
    {
        private static readonly ConditionalWeakTable<SimulatedDevice, SimulatedVmd> States = new ConditionalWeakTable<SimulatedDevice, SimulatedVmd>();

        public string Vmd4Json { get; set; } = "{\"Cameras\":[],\"Profiles\":[]}";

        public string VmdLiteJson { get; set; } = "{\"Cameras\":[],\"Profiles\":[]}";

        public static SimulatedVmd Of(VapixDevice device, UserGroup required) => States.GetValue(SimulatedDevices.Authorize(device, required), d => new SimulatedVmd());
    }
}
