// Stand-in for the maker's Axis.Vapix.ActionRules API: the action rules, schedules and virtual inputs
// one simulated device holds. Kept beside the device object, so SimulatedDevices.Reset() drops it too.
namespace Axis.Vapix.ActionRules
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Axis.Vapix.ActionRules.Schedules;
    using Axis.Vapix.Simulation;

    public class SimulatedActionRules
    {
        private static readonly ConditionalWeakTable<SimulatedDevice, SimulatedActionRules> States = new ConditionalWeakTable<SimulatedDevice, SimulatedActionRules>();

        public object Sync { get; } = new object();

        public List<ActionRule> Rules { get; } = new List<ActionRule>();

        public List<Schedule> Schedules { get; } = new List<Schedule>();

        public Dictionary<uint, bool> VirtualInputs { get; } = new Dictionary<uint, bool>();

        public int NextId { get; set; } = 1;

        public static SimulatedActionRules Of(SimulatedDevice device) => States.GetValue(device, d => new SimulatedActionRules());
    }
}
