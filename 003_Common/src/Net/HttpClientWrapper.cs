/*
 * Sends JSON POST, GET and DELETE requests, optionally with network credentials. Each call creates
 * and disposes its own HttpClient and handler. The GET methods throw on a non-success status and
 * return the body as a string. POST and DELETE return the raw response for the caller to check and
 * dispose.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace Common.Net
{
  public class HttpClientWrapper : IHttpClientWrapper
  {
    private const string ApplicationJson = "application/json";

    public async Task<HttpResponseMessage> PostStringAsync(Uri uri, NetworkCredential credentials, string jsonData, CancellationToken ct)
    {
      Parameter.RequiresNotNull(uri);
      Parameter.RequiresNotNull(credentials);
      Parameter.RequiresNotNull(jsonData);
      // The body is sent as UTF-8 with content type application/json.
      StringContent stringContent = new StringContent(jsonData, Encoding.UTF8, ApplicationJson);
      Log.Trace($"Posting: {stringContent} to: {uri}");
      using (HttpClientHandler handler = new HttpClientHandler() { Credentials = credentials })
      using (HttpClient httpClient = new HttpClient(handler))
      {
        // Awaiting inside the using blocks keeps the client alive until the response arrives.
        // Returning the task unawaited would dispose the client mid-request.
        return await httpClient.PostAsync(uri, stringContent, ct);
      }
    }

    public async Task<string> GetStringAsync(Uri uri, NetworkCredential credentials, CancellationToken ct)
    {
      Parameter.RequiresNotNull(uri);
      Log.Debug($"GET: {uri}");
      // Credentials are not checked here; a null value leaves the handler sending none.
      using (HttpClientHandler handler = new HttpClientHandler() { Credentials = credentials })
      using (HttpClient httpClient = new HttpClient(handler))
      {
        HttpResponseMessage response = await httpClient.GetAsync(uri, ct);
        // Throws HttpRequestException for any status outside 200 to 299, before the body is read.
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadAsStringAsync();
      }
    }

    public async Task<string> GetStringAsync(Uri uri, CancellationToken ct)
    {
      Parameter.RequiresNotNull(uri);
      Log.Debug($"GET: {uri}");
      using (HttpClient httpClient = new HttpClient())
      {
        HttpResponseMessage response = await httpClient.GetAsync(uri, ct);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadAsStringAsync();
      }
    }

    public async Task<HttpResponseMessage> DeleteStringAsync(Uri uri, NetworkCredential credentials,
      CancellationToken ct)
    {
      Parameter.RequiresNotNull(uri);
      Parameter.RequiresNotNull(credentials);
      Log.Debug($"Posting: HTTP DELETE to: {uri}");
      using (HttpClientHandler handler = new HttpClientHandler() { Credentials = credentials })
      using (HttpClient httpClient = new HttpClient(handler))
      {
        return await httpClient.DeleteAsync(uri, ct);
      }
    }
  }
}
