// Stand-in for the maker's Axis.Vapix recorder PoE API: one switch port of the recorder.
namespace Axis.Vapix.Nvr.Poe
{
    public class PortStatus
    {
        public PortStatus(uint portNumber, bool enabled, string description, string extra, double classPowerLimit)
        {
            PortNumber = portNumber;
            Enabled = enabled;
            Description = description;
            Extra = extra;
            ClassPowerLimit = classPowerLimit;
        }

        public uint PortNumber { get; }

        public bool Enabled { get; }

        public string Description { get; }

        public string Extra { get; }

        public double ClassPowerLimit { get; }
    }
}
