// Stand-in for the maker's Axis.Vapix recorder storage API: results of storage device requests.
namespace Axis.Vapix.Nvr.Storage
{
    public enum NvrDeviceResult
    {
        Success,
        AlreadyExists,
        NotFound,
    }
}
