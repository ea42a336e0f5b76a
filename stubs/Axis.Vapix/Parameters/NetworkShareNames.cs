// Stand-in for the maker's Axis.Vapix parameter names: holds Properties.NetworkShare.NetworkShare. C# forbids
// a member named like its class, so the constant sits here and is reached through the derived class.
namespace Axis.Vapix.Parameters.Properties
{
    public class NetworkShareNames
    {
        public const string NetworkShare = "Properties.NetworkShare.NetworkShare";
    }
}
