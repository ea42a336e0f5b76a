// Stand-in for the maker's Axis.Vapix device API: the applications installed on a simulated device.
namespace Axis.Vapix.Simulation
{
    using System.Collections.Generic;
    using System.Xml.Linq;

    public partial class SimulatedDevice
    {
        /// <summary>Null only in a state file of the earlier kind, which did not keep them (see SimulatedDevices.Load).</summary>
        public List<SimulatedApplication> Applications { get; set; }
    }

    public class SimulatedApplication
    {
        public string Name { get; set; }

        /// <summary>The id the package gives (APPID), if any.</summary>
        public string ApplicationId { get; set; }

        public string NiceName { get; set; }

        public string Version { get; set; }

        public bool Running { get; set; }

        public bool Licensed { get; set; } = true;

        public XDocument Configuration { get; set; }
    }
}
