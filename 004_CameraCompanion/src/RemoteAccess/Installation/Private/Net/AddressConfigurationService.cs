using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Web.WebService;
using CameraCompanion.RemoteAccess.Private;

namespace CameraCompanion.RemoteAccess.Installation.Private.Net
{
    /// <summary>
    /// Tells the device which web service host its remote access connects to (SetAddress).
    /// </summary>
    internal class AddressConfigurationService : IAddressConfigurationService
    {
        private readonly IMessageWriter writer;
        private readonly IMessageReader reader;
        private readonly IAxisWebServiceHostsService webServiceHostsService;

        public AddressConfigurationService(IMessageWriter writer, IMessageReader reader, IAxisWebServiceHostsService webServiceHostsService)
        {
            this.writer = writer;
            this.reader = reader;
            this.webServiceHostsService = webServiceHostsService;
        }

        public async Task ConfigureAsync(IStreamWrapper stream, CancellationToken ct)
        {
            var host = webServiceHostsService.GetAxisWebServiceHosts().First();
            await writer.WriteAsync(new SetupRequest(RemoteAccessRequestType.SetAddress, host.ToString()), stream, ct);
            if ((await reader.ReadAsync(stream, ct)).ResponseCode != ResponseCode.Success)
            {
                throw new RemoteAccessSetupException("The device refused the address.");
            }
        }
    }
}
