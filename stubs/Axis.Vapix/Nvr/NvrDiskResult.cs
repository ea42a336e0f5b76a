// Stand-in for the maker's Axis.Vapix recorder API: results of storage volume requests.
namespace Axis.Vapix.Nvr
{
    public enum NvrDiskResult
    {
        Ok,
        AlreadyExists,
        NotFound,
        Failed,
    }
}
