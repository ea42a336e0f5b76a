// Stand-in for the maker's Axis.Vapix network share API: the share's name on its host, as the
// device's NetworkShare.Share parameter names it.
namespace Axis.Vapix.Shares
{
    public partial class NetworkShare
    {
        public string Share => ShareName;
    }
}
