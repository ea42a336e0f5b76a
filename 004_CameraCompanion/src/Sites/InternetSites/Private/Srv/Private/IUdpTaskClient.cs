/*
 * Declares a UDP exchange that writes bytes to a DNS address and reads the reply bytes.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private {
    internal interface IUdpTaskClient {
        Task<IEnumerable<byte>> WriteAndReadAsync(string dnsAddress, IEnumerable<byte> data, CancellationToken ct);
    }
}
