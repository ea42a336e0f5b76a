namespace Common.NetUtilities.AddressAvailability
{
    using System.Threading.Tasks;

    /// <summary>
    /// Return results when checking if an IP address is free.
    /// </summary>
    public enum AvailabilityResult
    {
        /// <summary>
        /// Requested IP is available for usage.
        /// </summary>
        Available,

        /// <summary>
        /// Requested IP is reserved and not available for usage.
        /// </summary>
        Unavailable,

        /// <summary>
        /// Unknown if requested IP is available.
        /// </summary>
        Unknown
    }

    /// <summary>
    /// Interface for a service that check for if IP address is available.
    /// </summary>
    public interface IAddressAvailabilityService
    {
        /// <summary>
        /// Checks is a given IP address is available for use.
        /// </summary>
        /// <param name="address">IP address to be checked.</param>
        /// <returns>A task with the availability result.</returns>
        Task<AvailabilityResult> IsAddressAvailableAsync(string address);
    }
}
