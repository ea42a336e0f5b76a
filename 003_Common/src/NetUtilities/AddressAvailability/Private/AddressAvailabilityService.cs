/*
 * Decides whether an IP address is free by pinging it once and logging both the question and the
 * outcome inside a log context.
 */
namespace Common.NetUtilities.AddressAvailability.Private
{
    using System.Net.NetworkInformation;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;

    internal class AddressAvailabilityService : IAddressAvailabilityService
    {
        /// <summary>
        /// A host that replies slower than 200 ms is treated as silent, so its address is reported
        /// Available.
        /// </summary>
        private const int PingTimeoutMs = 200;

        public Task<AvailabilityResult> IsAddressAvailableAsync(string address)
        {
            Parameter.RequiresNotNull(address);
            return Log.Context(async () =>
            {
                Log.Info($"Checking availablility for {address}.");
                AvailabilityResult result;
                try
                {
                    var ping = new Ping();
                    var reply = await ping.SendPingAsync(address, PingTimeoutMs);
                    // A successful reply means something already uses the address. Any other
                    // status, such as a timeout, counts as free.
                    result = reply.Status == IPStatus.Success ? AvailabilityResult.Unavailable : AvailabilityResult.Available;
                }
                catch (PingException e)
                {
                    // Only PingException maps to Unknown. Other exceptions leave the returned task
                    // faulted.
                    Log.Warn($"Failed to ping {address}. {e}.");
                    result = AvailabilityResult.Unknown;
                }

                Log.Info($"Availablility for {address} is {result}.");
                return result;
            });
        }
    }
}
