// Stand-in for the maker's Axis.Vapix device API: the allowed values of enum parameters of one simulated device,
// seeded from SimulatedDevices.json ("ParameterOptions": { name: "key:label,key:label" }).
namespace Axis.Vapix.Simulation
{
    using System.Collections.Generic;

    public partial class SimulatedDevice
    {
        public Dictionary<string, string> ParameterOptions { get; set; } = new Dictionary<string, string>();

        public string GetParameterOptions(string name)
            => ParameterOptions.TryGetValue(name, out var options) ? options : null;
    }
}
