// Stand-in for the maker's Axis.Bits wrapper of Windows BITS: whose jobs to list.
namespace Axis.Bits
{
    public enum JobOwner
    {
        CurrentUser,
        AllUsers,
    }
}
