// Stand-in for the maker's Axis.Vapix network share API: the path of a share on its host, which the
// device keeps as the share name.
namespace Axis.Vapix.Shares
{
    public partial class NetworkShare
    {
        public string Path => ShareName;
    }
}
