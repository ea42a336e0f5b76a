/*
 * Runs the credential exchange with the device over an established stream. ConfigureAsync
 * generates a password, sends it in a Signature request and reads back a signature. It then
 * combines the password, salt, signature hash and camera serial to get OAuth credentials from the
 * resolver, and finally sends the token and secret in a SetDeviceCredentials request. Each step
 * needs the previous step's result, and each written request is followed by reading exactly one
 * response from the same stream. A non-success response code at either exchange raises
 * RemoteAccessSetupException.
 */
using System;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Web.OAuth;
using Axis.Web.Unil;
using CameraCompanion.Devices;
using CameraCompanion.RemoteAccess.Installation.Private.Net.Security.OAuth;
using CameraCompanion.RemoteAccess.Private;
using CameraCompanion.RemoteAccess.Acap.Private.Net.Security;

namespace CameraCompanion.RemoteAccess.Installation.Private.Net.Security
{
    internal class TokenConfigurationService : ITokenConfigurationService
    {
        private readonly IMessageWriter writer;
        private readonly IMessageReader reader;
        private readonly IPasswordGenerator passwordGenerator;
        private readonly IOAuthCredentialsResolver credentialsResolver;

        public TokenConfigurationService(
            IMessageWriter writer,
            IMessageReader reader,
            IPasswordGenerator passwordGenerator,
            IOAuthCredentialsResolver credentialsResolver)
        {
            this.writer = writer;
            this.reader = reader;
            this.passwordGenerator = passwordGenerator;
            this.credentialsResolver = credentialsResolver;
        }

        public async Task ConfigureAsync(
            DeviceSerialNumber cameraSerial,
            IStreamWrapper stream,
            X509Certificate2 clientCertificate,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(clientCertificate);
            Parameter.RequiresNotNull(stream);

            // A new password is generated on every call. The same instance is sent to the device
            // and later used for user creation, so both sides get matching values.
            RemotePassword password = passwordGenerator.GeneratePassword();
            Signature signature = await SendPasswordAsync(stream, ct, password);
            OAuthCredentials credentials = await GetDeviceCredentialsAsync(
                password,
                signature,
                cameraSerial,
                clientCertificate,
                ct);
            SetupResponse response = await SendDeviceCredentialsAsync(stream, ct, credentials);
            // The reply to the credentials request is checked here, because
            // SendDeviceCredentialsAsync returns it unchecked.
            if (response.ResponseCode != ResponseCode.Success)
            {
                throw new RemoteAccessSetupException("An error occurred while writing token credentials to ACAP");
            }
        }

        private async Task<SetupResponse> SendDeviceCredentialsAsync(
            IStreamWrapper stream,
            CancellationToken ct,
            OAuthCredentials credentials)
        {
            // Token and secret are joined with "&" using invariant culture, so token "abc" and
            // secret "xyz" give "abc&xyz".
            var deviceCredentials =
                string.Format(CultureInfo.InvariantCulture, "{0}&{1}", credentials.Token, credentials.Secret);

            await writer.WriteAsync(CreateCredentialsRequest(deviceCredentials), stream, ct);
            // The response is read right after the write, which keeps requests and replies paired
            // on the shared stream.
            return await reader.ReadAsync(stream, ct);
        }

        private static SetupRequest CreateCredentialsRequest(string deviceCredentials)
        {
            return new SetupRequest(RemoteAccessRequestType.SetDeviceCredentials, deviceCredentials);
        }

        private async Task<Signature> SendPasswordAsync(
            IStreamWrapper stream,
            CancellationToken ct,
            RemotePassword password)
        {
            SetupRequest passwordRequest = CreateSignatureRequest(password);
            await writer.WriteAsync(passwordRequest, stream, ct);

            SetupResponse response = await reader.ReadAsync(stream, ct);

            // A failed reply stops the exchange before any user is created.
            if (response.ResponseCode != ResponseCode.Success)
            {
                throw new RemoteAccessSetupException("An error occured while sending password to ACAP");
            }

            // On success, the whole raw message of the response becomes the signature.
            return new Signature(response.RawMessage);
        }

        private async Task<OAuthCredentials> GetDeviceCredentialsAsync(
            RemotePassword password,
            Signature signature,
            DeviceSerialNumber cameraSerial,
            X509Certificate2 clientCertificate,
            CancellationToken ct)
        {
            // The serial is converted through ToString into the web library's own
            // DeviceSerialNumber type. The parameters are given in the order serial, signature
            // hash, password, salt.
            var unilRequestData = new CreateUserParameters(
                new Axis.Web.DeviceSignalChannel.DeviceSerialNumber(cameraSerial.ToString()),
                signature.Hash,
                password.Password,
                password.Salt);

            // Exceptions from the resolver, such as MissingCredentialsException or
            // RemoteAccessSetupException, propagate unchanged.
            return await credentialsResolver.GetOAuthCredentialsAsync(unilRequestData, clientCertificate, ct);
        }

        private static SetupRequest CreateSignatureRequest(RemotePassword password)
        {
            // The string form of the password is what gets written to the stream.
            return new SetupRequest(RemoteAccessRequestType.Signature, password.ToString());
        }
    }
}
