// Stand-in for the maker's Axis.Vapix.ActionRules API: the action rules, schedules and virtual inputs
// one simulated device holds, one of the device's tables (SimulatedDevice.Table).
namespace Axis.Vapix.ActionRules
{
    using System.Collections.Generic;
    using Axis.Vapix.ActionRules.Schedules;
    using Axis.Vapix.Simulation;
    using Newtonsoft.Json;

    public class SimulatedActionRules
    {
        [JsonIgnore]
        public object Sync { get; } = new object();

        public List<ActionRule> Rules { get; } = new List<ActionRule>();

        public List<Schedule> Schedules { get; } = new List<Schedule>();

        public Dictionary<uint, bool> VirtualInputs { get; } = new Dictionary<uint, bool>();

        public int NextId { get; set; } = 1;

        public static SimulatedActionRules Of(SimulatedDevice device) => device.Table(nameof(SimulatedActionRules), () => new SimulatedActionRules());
    }
}
