using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Common.Tests
{
    /// <summary>An HTTP listener on 127.0.0.1 that answers every request with the handler's text (null: 404).</summary>
    internal sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public LocalHttpServer(Func<HttpListenerContext, string> handler, AuthenticationSchemes schemes = AuthenticationSchemes.Anonymous)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUri = new Uri($"http://127.0.0.1:{port}/");
            listener.Prefixes.Add(BaseUri.ToString());
            listener.AuthenticationSchemes = schemes;
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    var text = handler(context);
                    context.Response.StatusCode = text == null ? 404 : 200;
                    var body = Encoding.UTF8.GetBytes(text ?? string.Empty);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
        }

        public Uri BaseUri { get; }

        public void Dispose() => listener.Close();
    }
}
