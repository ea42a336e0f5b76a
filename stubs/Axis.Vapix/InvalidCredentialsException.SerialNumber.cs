// Stand-in for the maker's Axis.Vapix exception: the refusing device's serial number, when known.
namespace Axis.Vapix
{
    public partial class InvalidCredentialsException
    {
        public string SerialNumber { get; set; }
    }
}
