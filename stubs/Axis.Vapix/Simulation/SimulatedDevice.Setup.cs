// Stand-in for the maker's Axis.Vapix device API: the first-time setup parameters of a simulated
// device (web interface setup and the device's own setup wizard, not yet done when seeded; name servers from DHCP;
// plain HTTP for every user group).
namespace Axis.Vapix.Simulation
{
    public partial class SimulatedDevice
    {
        private void SeedSetupParameters()
        {
            SetDefault("WebGui.InitialSetupDone", "no");
            SetDefault("System.SkipSetupWizard", "no");
            // Name servers from DHCP, as a device out of the box (the install's DNS step reads these).
            SetDefault("Network.Resolver.ObtainFromDHCP", "yes");
            SetDefault("Network.Resolver.NameServer1", "");
            SetDefault("Network.Resolver.NameServer2", "");
            SetDefault("Network.DNSServer1", "");
            SetDefault("Network.DNSServer2", "");
            // Every user group reaches the device over plain HTTP until the program sets up HTTPS.
            foreach (var group in new[] { "admin", "operator", "viewer" })
            {
                SetDefault("System.BoaGroupPolicy." + group, "http");
            }
        }
    }
}
