/*
 * Obtains OAuth credentials for a device in two stages. First it creates a unil user from the
 * stored token credentials, the creation parameters and the client certificate, then it signs that
 * user in. GetOAuthCredentialsAsync checks that token credentials exist, creates the user, and
 * hands off to SignInAsync. SignInAsync waits an initial delay and makes at most two sign-in
 * attempts, pausing RetryDelay between them. Web failures that end either stage are logged and
 * rethrown as RemoteAccessSetupException.
 */
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Web;
using Axis.Web.OAuth;
using Axis.Web.Unil;
using CameraCompanion.RemoteAccess.Private;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using OAuthCredentials = Axis.Web.OAuth.OAuthCredentials;

namespace CameraCompanion.RemoteAccess.Installation.Private.Net.Security.OAuth
{
    internal class OAuthCredentialsResolver : IOAuthCredentialsResolver
    {
        private readonly IUnilService unilService;
        private readonly IDeviceSignInService deviceSignInService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly ISignInDelay signInDelay;
 
        public OAuthCredentialsResolver(
            IUnilService unilService,
            IDeviceSignInService deviceSignInService,
            ITokenCredentialsService tokenCredentialsService,
            ISignInDelay signInDelay)
        {
            this.unilService = unilService;
            this.deviceSignInService = deviceSignInService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.signInDelay = signInDelay;
        }

        public async Task<OAuthCredentials> GetOAuthCredentialsAsync(
            CreateUserParameters parameters,
            X509Certificate2 clientCertificate,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(parameters);
            Parameter.RequiresNotNull(clientCertificate);
            
            // Missing stored credentials throw MissingCredentialsException before any network
            // call. Because this sits outside the try, it is not wrapped.
            if (!tokenCredentialsService.HasCredentials)
            {
                throw new MissingCredentialsException("Credentials could not be found");
            }

            try
            {
                var credentials = tokenCredentialsService.GetCredentials();
                var unilUser = await unilService.CreateUnilUserAsync(parameters, clientCertificate, credentials, ct);

                return await SignInAsync(unilUser, parameters, ct);
            }
            catch (AxisWebException exception)
            {
                Log.Warn("Unable to create or sign in unil user for device {0}. {1}", parameters.SerialNumber, exception);
                throw new RemoteAccessSetupException("Unable to create or sign in unil user", exception);
            }
        }

        /// <summary>
        /// With the default SignInDelay of 1 and 5 seconds, a failed first attempt means the second
        /// one starts about 6 seconds after the user was created, plus call time. Canceling ct
        /// during either delay ends the method with an exception that this method does not catch.
        /// </summary>
        private async Task<OAuthCredentials> SignInAsync(UnilUser unilUser, CreateUserParameters parameters, CancellationToken ct)
        {
            await Task.Delay(signInDelay.InitialDelay, ct);

            try
            {
                Log.Debug("Sign in device {0}, attempt 1", parameters.SerialNumber);
                return await deviceSignInService.SignInDeviceAsync(unilUser.UserName, parameters.Password, ct);
            }
            catch (AxisWebException)
            {
                Log.Debug(
                    "Unil user is probably not yet created for device {0}, trying again in {1} seconds",
                    parameters.SerialNumber,
                    signInDelay.RetryDelay.TotalSeconds);
            }

            // This wait runs only when the first attempt threw AxisWebException, because a
            // successful attempt has already returned.
            await Task.Delay(signInDelay.RetryDelay, ct);
            try
            {
                Log.Debug("Sign in device {0}, attempt 2", parameters.SerialNumber);
                return await deviceSignInService.SignInDeviceAsync(unilUser.UserName, parameters.Password, ct);
            }
            catch (AxisWebException exception)
            {
                // Only the failure of the second attempt reaches the caller.
                Log.Warn("Unable to create or sign in unil user for device {0}. {1}", parameters.SerialNumber, exception);
                throw new RemoteAccessSetupException("Unable to create or sign in unil user", exception);
            }
        }
    }
}
