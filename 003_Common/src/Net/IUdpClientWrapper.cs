namespace Common.Net
{
    using System.Net;
    using System.Threading.Tasks;

    /// <summary>
    /// Wrapper for handling UdpClient
    /// </summary>
    public interface IUdpClientWrapper : System.IDisposable
    {
        /// <summary>
        /// Gets the Local Endpoint of the Udp Client
        /// </summary>
        EndPoint LocalEndPoint { get; }

        /// <summary>
        /// Closes the UdpClient.
        /// </summary>
        void Close();

        /// <summary>
        /// Drops a Multicast Group
        /// </summary>
        /// <param name="multicastAddress">The address of the group to be of be dropped</param>
        void DropMulticastGroup(IPAddress multicastAddress);

        /// <summary>
        /// Joins a multicast group
        /// </summary>
        /// <param name="multicastAddress">Address of group to join</param>
        /// <param name="localAddress">Local host address that the group will be joined to</param>
        void JoinMulticastGroup(IPAddress multicastAddress, IPAddress localAddress);

        /// <summary>
        /// Set the time to live for IP packets on a multicast socket
        /// </summary>
        /// <param name="ipMulticastTimeToLive">the time to live</param>
        void SetIPMulticastTimeToLive(int ipMulticastTimeToLive);

        /// <summary>
        /// Sets the time to wait until a receive operation times out
        /// </summary>
        /// <param name="timeout">the time to wait for a receive call to respond, in milliseconds</param>
        void SetReceiveTimeout(int timeout);

        /// <summary>
        /// Sends data asynchronously
        /// </summary>
        /// <param name="data">byte array of data</param>
        /// <param name="numberOfBytes">number of bytes in the data array to send</param>
        /// <param name="endpoint">address where the data will be sent</param>
        /// <returns>Task</returns>
        Task<int> SendAsync(byte[] data, int numberOfBytes, IPEndPoint endpoint);

        /// <summary>
        /// Receives a datagram from specfied endpoint
        /// </summary>
        /// <returns>UdpResponse containing the datagram and the sender endpoint</returns>
        UdpResponse Receive();
    }
}
