/*
 * Contract that sends an NVR request URI with credentials and returns the response as a string;
 * the timeout is optional and defaults to null.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    internal interface INvrWebClient
    {
        Task<string> GetNvrStringAsync(Uri request, NetworkCredential credentials, System.Threading.CancellationToken ct, TimeSpan? timeout = null);
    }
}
