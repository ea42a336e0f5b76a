// Stand-in for the maker's Axis.Vapix device API: parameter names of one I/O port (IOPort.I<n>).
namespace Axis.Vapix.Parameters
{
    public static partial class IOPort
    {
        public static IOPortGroup I(int index) => new IOPortGroup("IOPort.I" + index);
    }

    public class IOPortGroup
    {
        private readonly string name;

        public IOPortGroup(string name)
        {
            this.name = name;
        }

        public string Usage => name + ".Usage";

        public string Configurable => name + ".Configurable";

        public string Direction => name + ".Direction";

        public IOPortOutputGroup Output => new IOPortOutputGroup(name + ".Output");
    }

    public class IOPortOutputGroup
    {
        private readonly string name;

        public IOPortOutputGroup(string name)
        {
            this.name = name;
        }

        public string PulseTime => name + ".PulseTime";
    }
}
