// Stand-in for the maker's Axis.Vapix device API: the device has no accounts yet (new or factory
// defaulted) and must be given its first one before it answers requests.
namespace Axis.Vapix
{
    using System;

    public class UserSetupRequiredException : VapixException
    {
        public UserSetupRequiredException(string message = "The device has no user accounts yet.", Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
