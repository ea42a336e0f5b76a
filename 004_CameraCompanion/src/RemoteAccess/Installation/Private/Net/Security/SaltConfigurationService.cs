using System;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.RemoteAccess.Private;

namespace CameraCompanion.RemoteAccess.Installation.Private.Net.Security
{
    /// <summary>
    /// Sends the device a new random salt (SetSalt) and checks that it was taken.
    /// </summary>
    internal class SaltConfigurationService : ISaltConfigurationService
    {
        private readonly IMessageWriter writer;
        private readonly IMessageReader reader;

        public SaltConfigurationService(IMessageWriter writer, IMessageReader reader)
        {
            this.writer = writer;
            this.reader = reader;
        }

        public async Task ConfigureAsync(IStreamWrapper stream, CancellationToken ct)
        {
            var salt = new byte[16];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }

            await writer.WriteAsync(new SetupRequest(RemoteAccessRequestType.SetSalt, Convert.ToBase64String(salt)), stream, ct);
            if ((await reader.ReadAsync(stream, ct)).ResponseCode != ResponseCode.Success)
            {
                throw new RemoteAccessSetupException("The device refused the salt.");
            }
        }
    }
}
