// Stand-in for the recorder's remote-access add-on (axis-remoteaccess): while the add-on runs on a simulated
// device, it takes the program's one-time setup on TCP port 2902 over TLS, with a certificate of its own
// named "Remote Access" (made once for the device, when the add-on first runs). Each request is a two-byte type, a two-byte length and
// that much UTF-8 text; each reply a two-byte code (0 taken, 1 refused), a two-byte length and its bytes,
// all big-endian. It keeps what it is given in SimulatedDevice.RemoteAccessSetup; the password step is
// answered with the password signed by the add-on's key. The device listens there only while the add-on runs
// (the add-on client follows each change of it); a taken port stays silent.
namespace Axis.Vapix.Simulation
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Authentication;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading.Tasks;
    using Axis.Core.Logging;
    using Axis.Vapix.DeviceService;

    public static class SimulatedRemoteAccessSetup
    {
        private const int Port = 2902;

        private const int Signature = 2;
        private const int SetAddress = 3;
        private const int SetDeviceCredentials = 4;
        private const int SetSalt = 5;
        private const int SetParameter = 7;

        private static readonly Dictionary<string, TcpListener> Listeners = new Dictionary<string, TcpListener>();

        /// <summary>Listens on the device's address while its remote-access add-on runs, and stops listening when it does not.</summary>
        public static void Follow(SimulatedDevice device)
        {
            lock (Listeners)
            {
                Listeners.TryGetValue(device.Address, out var listener);
                if (IsRunning(device) && device.RemoteAccessCertificate == null)
                {
                    var der = SelfSignedCertificate.Create("Remote Access", DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddYears(5), out var key);
                    device.RemoteAccessCertificate = new SimulatedCertificate { Der = der, Key = key };
                }

                if (IsRunning(device) && listener == null && IPAddress.TryParse(device.Address, out var address))
                {
                    try
                    {
                        listener = new TcpListener(address, Port);
                        listener.Start();
                        Listeners[device.Address] = listener;
                        Task.Run(() => AcceptLoop(listener, device.Address));
                    }
                    catch (SocketException e)
                    {
                        Log.Warn("Simulated remote-access setup not listening on {0}:{1}: {2}", device.Address, Port, e.Message);
                    }
                }
                else if (!IsRunning(device) && listener != null)
                {
                    listener.Stop();
                    Listeners.Remove(device.Address);
                }
            }
        }

        private static bool IsRunning(SimulatedDevice device)
        {
            lock (device.Applications)
            {
                return device.Applications.Any(a => a.Name == "axis-remoteaccess" && a.Running);
            }
        }

        private static async Task AcceptLoop(TcpListener listener, string address)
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

                _ = Task.Run(() => Serve(client, address));
            }
        }

        private static void Serve(TcpClient client, string address)
        {
            using (client)
            {
                var device = SimulatedDevices.TryFind(address);
                var certificate = device?.RemoteAccessCertificate;
                if (certificate == null || !IsRunning(device))
                {
                    Log.Warn("Simulated remote-access setup on {0}:{1} closed a connection: no certificate, or the add-on does not run.", address, Port);
                    return;
                }

                try
                {
                    using (var stream = SimulatedTls.AuthenticateAsServer(certificate, client.GetStream()))
                    {
                        byte[] header;
                        while ((header = Read(stream, 4)) != null)
                        {
                            var text = Encoding.UTF8.GetString(Read(stream, (header[2] << 8) | header[3]) ?? throw new EndOfStreamException());
                            var reply = Answer(device, certificate, (header[0] << 8) | header[1], text);
                            var body = reply ?? new byte[0];
                            var message = new byte[] { 0, (byte)(reply == null ? 1 : 0), (byte)(body.Length >> 8), (byte)body.Length }.Concat(body).ToArray();
                            stream.Write(message, 0, message.Length);
                        }
                    }
                }
                catch (Exception e) when (e is IOException || e is AuthenticationException)
                {
                    Log.Warn(e, "Simulated remote-access setup on {0}:{1} ended a connection.", address, Port);
                }
            }
        }

        /// <summary>The reply's bytes when the step is taken, null when it is refused.</summary>
        private static byte[] Answer(SimulatedDevice device, SimulatedCertificate certificate, int type, string text)
        {
            var setup = device.RemoteAccessSetup;
            lock (setup)
            {
                switch (type)
                {
                    case SetParameter when text.IndexOf(':') > 0:
                        setup[text.Substring(0, text.IndexOf(':'))] = text.Substring(text.IndexOf(':') + 1);
                        return new byte[0];
                    case SetSalt:
                        setup["Salt"] = text;
                        return new byte[0];
                    case SetAddress:
                        setup["Address"] = text;
                        return new byte[0];
                    case Signature:
                        setup["Password"] = text;
                        using (var key = new RSACryptoServiceProvider())
                        {
                            key.ImportParameters(certificate.Key);
                            return key.SignData(Encoding.UTF8.GetBytes(text), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                        }

                    case SetDeviceCredentials when text.IndexOf('&') > 0:
                        setup["Token"] = text.Substring(0, text.IndexOf('&'));
                        setup["Secret"] = text.Substring(text.IndexOf('&') + 1);
                        return new byte[0];
                    default:
                        return null;
                }
            }
        }

        /// <summary>Exactly <paramref name="length"/> bytes, or null when the stream ends before the first.</summary>
        private static byte[] Read(Stream stream, int length)
        {
            var buffer = new byte[length];
            for (var read = 0; read < length;)
            {
                var count = stream.Read(buffer, read, length - read);
                if (count == 0)
                {
                    return read == 0 ? null : throw new EndOfStreamException();
                }

                read += count;
            }

            return buffer;
        }
    }
}
