// Stand-in for the maker's Axis.Vapix device API: an account on a simulated device.
namespace Axis.Vapix.Simulation
{
    public class SimulatedUser
    {
        public string Name { get; set; }

        public string Password { get; set; }

        public UserGroup Group { get; set; } = UserGroup.Admin;
    }
}
