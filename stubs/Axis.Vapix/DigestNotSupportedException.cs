// Stand-in for the maker's Axis.Vapix exception thrown when a device does not offer HTTP digest authentication.
namespace Axis.Vapix
{
    public class DigestNotSupportedException : VapixException
    {
        public DigestNotSupportedException(string message)
            : base(message, null)
        {
        }
    }
}
