/*
 * Sends one SetParameter request over the stream and reads one response. Any response code other
 * than Success throws RemoteAccessSetupException. The port and proxy services use it for each
 * parameter they send.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.RemoteAccess.Installation.Private.Net;
using CameraCompanion.RemoteAccess.Private;

namespace CameraCompanion.RemoteAccess.Installation.Addons.Private
{
    internal class RemoteAccessParameterService : IRemoteAccessParameterService
    {
        private readonly IMessageWriter writer;
        private readonly IMessageReader reader;

        public RemoteAccessParameterService(IMessageWriter writer, IMessageReader reader)
        {
            this.writer = writer;
            this.reader = reader;
        }

        public async Task SetParameterAsync(IStreamWrapper stream, string parameter, CancellationToken ct)
        {
            Parameter.RequiresNotNull(stream, nameof(stream));
            Parameter.RequiresNotNullOrWhiteSpace(parameter, nameof(parameter));

            var request = new SetupRequest(RemoteAccessRequestType.SetParameter, parameter);
            // The write is awaited before the read, so each response is matched to the request
            // just sent, with one request outstanding at a time.
            await writer.WriteAsync(request, stream, ct);
            var response = await reader.ReadAsync(stream, ct);

            if (response.ResponseCode != ResponseCode.Success)
            {
                throw new RemoteAccessSetupException("An error occured while configuring addresses on Addon", null);
            }
        }
    }
}
