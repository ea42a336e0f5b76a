// Stand-in for the maker's Axis.Vapix recorder storage API: results of storage device requests.
namespace Axis.Vapix.Nvr.Storage
{
    public enum NvrDeviceResult
    {
        Success,

        // The newer storage code names success Ok; both names are the one result.
        Ok = Success,
        AlreadyExists,
        NotFound,
    }
}
