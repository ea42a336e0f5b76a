// Stand-in for the maker's Axis.Vapix device API: parameter names of one network share (NetworkShare.N<n>).
namespace Axis.Vapix.Parameters
{
    public static class NetworkShare
    {
        public static NetworkShareGroup N(int index) => new NetworkShareGroup("NetworkShare.N" + index);
    }

    public class NetworkShareGroup
    {
        private readonly string name;

        public NetworkShareGroup(string name)
        {
            this.name = name;
        }

        public string Name => name + ".Name";

        public string Address => name + ".Address";

        public string Share => name + ".Share";

        public string Username => name + ".Username";
    }
}
