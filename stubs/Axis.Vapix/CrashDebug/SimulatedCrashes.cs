// Stand-in part of the maker's Axis.Vapix crash-debug API: crashes of the simulated devices. A real
// crash-debug request stays open until the device's software crashes and then streams the dump;
// here Crash(serial) makes a simulated device crash, which answers the open (or the next) request.
namespace Axis.Vapix.CrashDebug
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public static class SimulatedCrashes
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<string, TaskCompletionSource<bool>> Crashes = new Dictionary<string, TaskCompletionSource<bool>>();

        /// <summary>The device's software crashes once.</summary>
        public static void Crash(string serialNumber) => Get(serialNumber).TrySetResult(true);

        /// <summary>Waits until the device crashes; the crash is taken, so the next wait waits for the next crash.</summary>
        internal static async Task WaitAsync(string serialNumber, CancellationToken ct)
        {
            var crash = Get(serialNumber);
            await Task.WhenAny(crash.Task, Task.Delay(Timeout.Infinite, ct)).ConfigureAwait(false);
            ct.ThrowIfCancellationRequested();
            lock (Sync)
            {
                if (Crashes.TryGetValue(serialNumber, out var current) && current == crash)
                {
                    Crashes.Remove(serialNumber);
                }
            }
        }

        private static TaskCompletionSource<bool> Get(string serialNumber)
        {
            lock (Sync)
            {
                if (!Crashes.TryGetValue(serialNumber, out var crash))
                {
                    crash = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                    Crashes[serialNumber] = crash;
                }

                return crash;
            }
        }
    }
}
