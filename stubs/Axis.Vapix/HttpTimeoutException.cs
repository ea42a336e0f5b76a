// Stand-in for the maker's Axis.Vapix timeout error of an HTTP request to a device.
namespace Axis.Vapix
{
    /// <summary>The device's HTTP request did not get an answer in time.</summary>
    public class HttpTimeoutException : VapixTimeoutException
    {
        public HttpTimeoutException(string message)
            : base(message)
        {
        }
    }
}
