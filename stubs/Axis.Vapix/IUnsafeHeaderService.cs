// Stand-in for the maker's Axis.Vapix library: lets the process's HTTP client accept the loose
// response headers some devices send.
namespace Axis.Vapix
{
    public interface IUnsafeHeaderService
    {
        void Start();
    }
}
