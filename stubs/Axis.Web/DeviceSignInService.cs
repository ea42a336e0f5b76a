// Stand-in for the maker's Axis.Web library: signs in device users the cloud-user stand-in
// (UnilService) made, with their password; anything else is refused.
namespace Axis.Web
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Web.OAuth;
    using Axis.Web.Unil;

    public class DeviceSignInService : IDeviceSignInService
    {
        public Task<OAuthCredentials> SignInDeviceAsync(string userName, string password, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            if (userName == null || !UnilService.Users.TryGetValue(userName, out var known) || known != password)
            {
                throw new AxisWebException("Unknown device user or wrong password.");
            }

            return Task.FromResult(new OAuthCredentials(Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N")));
        }
    }
}
