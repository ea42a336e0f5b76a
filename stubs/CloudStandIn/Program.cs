// Stand-in for the maker's cloud service that 006_NorraRia calls: starts CloudServer on 127.0.0.1.
namespace CloudStandIn
{
    using System;
    using System.Threading;

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: mono CloudStandIn.exe <port> [current-user-email]");
                return 2;
            }

            using (var server = new CloudServer(port, args.Length > 1 ? args[1] : CloudServer.DefaultUserEmail))
            {
                server.Start();
                Console.WriteLine($"Cloud stand-in listening on {server.BaseAddress} (Ctrl+C stops it)");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }

            return 0;
        }
    }
}
