// Stand-in for the devices' own plain HTTP server: answers the requests the program sends straight over
// HTTP (not through the Vapix clients) to a simulated device's address and port. Each answer is a static
// method of this assembly marked [SimulatedHttpRoute("/path")], computed from the device's state; a path
// no route names is 404. Listens on every simulated device's address at its HTTP port, at its HTTPS port
// (the same routes over TLS, see SimulatedTls) and at each port a route names. Started with the container
// (Autofac IStartable) or by a test; a taken port stays silent.
namespace Axis.Vapix.Simulation
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Security;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Security.Authentication;
    using System.Text;
    using System.Threading.Tasks;
    using Autofac;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SimulatedHttpRouteAttribute : Attribute
    {
        public SimulatedHttpRouteAttribute(string path) => Path = path;

        public string Path { get; }

        /// <summary>The port the route is served on; 0 is the device's HTTP port and its HTTPS port.</summary>
        public int Port { get; set; }
    }

    public class SimulatedHttpRequest
    {
        public string Method { get; set; }

        public string Path { get; set; }

        public Dictionary<string, string> Query { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string Body { get; set; }

        /// <summary>The user and password of a Basic authorization header, or null.</summary>
        public NetworkCredential Credentials { get; set; }
    }

    public class SimulatedHttpResponse
    {
        public SimulatedHttpResponse(int status, string body, string contentType = "text/plain")
        {
            Status = status;
            Body = body ?? string.Empty;
            ContentType = contentType;
        }

        public int Status { get; }

        public string Body { get; }

        public string ContentType { get; }

        public static SimulatedHttpResponse Json(string body) => new SimulatedHttpResponse(200, body, "application/json");

        /// <summary>The device's answer to a request whose log-in is not of the group (401, or 403 for too low a group), else null.</summary>
        public static SimulatedHttpResponse Refusal(SimulatedDevice device, SimulatedHttpRequest request, UserGroup required)
        {
            try
            {
                SimulatedDevices.Authorize(new VapixDevice(device.Address, device.HttpPort, request.Credentials), required);
                return null;
            }
            catch (VapixForbiddenException e)
            {
                return new SimulatedHttpResponse(403, e.Message);
            }
            catch (VapixException e)
            {
                return new SimulatedHttpResponse(401, e.Message);
            }
        }
    }

    [SingleInstance]
    public sealed class SimulatedHttpResponder : IStartable
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<string, TcpListener> Listeners = new Dictionary<string, TcpListener>();
        private static readonly List<(SimulatedHttpRouteAttribute Route, MethodInfo Method)> Routes = typeof(SimulatedHttpResponder).Assembly
            .GetTypes()
            .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Select(m => (Route: m.GetCustomAttribute<SimulatedHttpRouteAttribute>(), Method: m))
            .Where(r => r.Route != null)
            .ToList();

        public void Start() => EnsureStarted();

        /// <summary>Listens for every simulated device that has no listener yet; the same in every caller of the process.</summary>
        public static void EnsureStarted()
        {
            lock (Sync)
            {
                // Mono sets up its TLS and certificate providers on first use under two locks taken in opposite orders: the program's
                // first HTTPS request and this server's first handshake, at once, deadlocked both. Set up here, before any connection.
                new SslStream(new MemoryStream()).Dispose();
                foreach (var device in SimulatedDevices.All.Where(d => IPAddress.TryParse(d.Address, out _)))
                {
                    foreach (var port in Routes.Select(r => r.Route.Port == 0 ? device.HttpPort : r.Route.Port).Append(device.HttpPort).Append(device.HttpsPort).Distinct())
                    {
                        Listen(device.Address, port);
                    }
                }
            }
        }

        /// <summary>The answer of the simulated device at <paramref name="address"/> to a request on <paramref name="port"/>.</summary>
        public static SimulatedHttpResponse Answer(string address, int port, SimulatedHttpRequest request)
        {
            var device = SimulatedDevices.TryFind(address);
            var route = Routes.FirstOrDefault(r => string.Equals(r.Route.Path, request.Path, StringComparison.OrdinalIgnoreCase)
                && (r.Route.Port == 0 ? device?.HttpPort == port || device?.HttpsPort == port : r.Route.Port == port));
            if (device == null || route.Method == null)
            {
                return new SimulatedHttpResponse(404, "Not found");
            }

            return (SimulatedHttpResponse)route.Method.Invoke(null, new object[] { device, request });
        }

        private static void Listen(string address, int port)
        {
            var key = address + ":" + port;
            if (Listeners.ContainsKey(key))
            {
                return;
            }

            try
            {
                var listener = new TcpListener(IPAddress.Parse(address), port);
                listener.Start();
                Listeners[key] = listener;
                Task.Run(() => AcceptLoop(listener, address, port));
            }
            catch (SocketException e)
            {
                Listeners[key] = null;
                Log.Warn("Simulated device HTTP not listening on {0}: {1}", key, e.Message);
            }
        }

        private static async Task AcceptLoop(TcpListener listener, string address, int port)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync().ConfigureAwait(false);
                }
                catch (Exception e) when (e is ObjectDisposedException || e is SocketException)
                {
                    return;
                }

                _ = Task.Run(() => Serve(client, address, port));
            }
        }

        private static void Serve(TcpClient client, string address, int port)
        {
            using (client)
            {
                try
                {
                    var device = SimulatedDevices.TryFind(address);
                    var stream = device != null && port == device.HttpsPort ? SimulatedTls.AuthenticateAsServer(device, client.GetStream()) : (Stream)client.GetStream();
                    var request = Read(stream);
                    if (request == null)
                    {
                        return;
                    }

                    SimulatedHttpResponse response;
                    try
                    {
                        response = Answer(address, port, request);
                    }
                    catch (Exception e)
                    {
                        response = new SimulatedHttpResponse(500, (e.InnerException ?? e).Message);
                    }

                    var body = Encoding.UTF8.GetBytes(response.Body);
                    var head = $"HTTP/1.1 {response.Status} {(response.Status < 400 ? "OK" : "Error")}\r\nContent-Type: {response.ContentType}; charset=utf-8\r\n"
                        + (response.Status == 401 ? "WWW-Authenticate: Basic realm=\"device\"\r\n" : string.Empty)
                        + $"Content-Length: {body.Length}\r\nConnection: close\r\n\r\n";
                    var headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(body, 0, body.Length);
                }
                catch (Exception e) when (e is IOException || e is AuthenticationException)
                {
                    Log.Warn(e, "Simulated device HTTP on {0}:{1} ended a connection.", address, port);
                }
            }
        }

        private static SimulatedHttpRequest Read(Stream stream)
        {
            var lines = new List<string>();
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (b == '\n')
                {
                    var text = line.ToString().TrimEnd('\r');
                    line.Clear();
                    if (text.Length == 0)
                    {
                        break;
                    }

                    lines.Add(text);
                }
                else
                {
                    line.Append((char)b);
                }
            }

            if (lines.Count == 0)
            {
                return null;
            }

            var first = lines[0].Split(' ');
            var target = first.Length > 1 ? first[1] : "/";
            var request = new SimulatedHttpRequest { Method = first[0], Path = target.Split('?')[0] };
            foreach (var pair in target.Contains("?") ? target.Substring(target.IndexOf('?') + 1).Split('&') : new string[0])
            {
                var parts = pair.Split(new[] { '=' }, 2);
                request.Query[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : string.Empty;
            }

            foreach (var header in lines.Skip(1).Select(l => l.Split(new[] { ':' }, 2)).Where(h => h.Length == 2))
            {
                request.Headers[header[0].Trim()] = header[1].Trim();
            }

            if (request.Headers.TryGetValue("Authorization", out var authorization) && authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                var decoded = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim())).Split(new[] { ':' }, 2);
                request.Credentials = new NetworkCredential(decoded[0], decoded.Length > 1 ? decoded[1] : string.Empty);
            }

            var length = request.Headers.TryGetValue("Content-Length", out var value) && int.TryParse(value, out var n) ? n : 0;
            var body = new byte[length];
            var read = 0;
            while (read < length && (b = stream.Read(body, read, length - read)) > 0)
            {
                read += b;
            }

            request.Body = Encoding.UTF8.GetString(body, 0, read);
            return request;
        }
    }
}
