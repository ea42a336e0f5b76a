// Stand-in for the maker's Axis.Vapix device API: the first-time setup parameters of a simulated
// device (web interface setup and the device's own setup wizard), not yet done when seeded.
namespace Axis.Vapix.Simulation
{
    public partial class SimulatedDevice
    {
        private void SeedSetupParameters()
        {
            SetDefault("WebGui.InitialSetupDone", "no");
            SetDefault("System.SkipSetupWizard", "no");
        }
    }
}
