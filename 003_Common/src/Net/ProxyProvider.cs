/*
 * Looks up the system default proxy for a destination on a long-running task. Returns null when
 * there is no proxy, when the destination bypasses it, or when the proxy is on a loopback address.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Core.Threading;

namespace Common.Net
{
  internal class ProxyProvider : IProxyProvider
  {
    public IWebProxy GetDefaultWebProxy()
    {
      return WebRequest.DefaultWebProxy;
    }

    public async Task<Uri> TryGetProxyUriToUseAsync(Uri destinationUri, CancellationToken ct)
    {
      return await LongRunningTask.Run(() =>
      {
        IWebProxy webProxy = GetDefaultWebProxy();
        if (webProxy == null || webProxy.IsBypassed(destinationUri))
        {
          return null;
        }
        Uri proxyUri = webProxy.GetProxy(destinationUri);
        // A loopback proxy is logged as a warning and ignored.
        if (proxyUri.IsLoopback)
        {
          Log.Warn($"Ignoring loopback proxy {proxyUri}. (Fiddler might be running).");
          return null;
        }
        return proxyUri;
      }, ct);
    }
  }
}
