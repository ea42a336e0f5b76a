namespace Common.Net
{
    using System.Net.Sockets;

    /// <summary>
    /// A factory for creating an Udp socket.
    /// </summary>
    public interface IUdpSocketWrapperFactory
    {
        /// <summary>
        /// Creates a UDP socket wrapper.
        /// </summary>
        /// <param name="addressFamily">The device's address family.</param>
        /// <returns>Udp socket wrapper.</returns>
        IUdpSocketWrapper Create(AddressFamily addressFamily);
    }
}
