using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.RemoteAccess.Installation.Private.Net
{
    /// <summary>
    /// TCP connection to a device's setup or backup port.
    /// </summary>
    internal class TcpClientWrapper : ITcpClientWrapper
    {
        private readonly TcpClient client = new TcpClient();

        public async Task ConnectAsync(IPAddress address, int port, CancellationToken ct)
        {
            using (ct.Register(() => client.Close()))
            {
                await client.ConnectAsync(address, port);
            }
        }

        public IStreamWrapper GetStream() => new StreamWrapper(client.GetStream());

        public void Dispose() => client.Close();
    }
}
