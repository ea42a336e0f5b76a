namespace Common.Net
{
    using System.Net;
    using System.Net.Sockets;

    /// <summary>
    /// Interface for a wrapper for the Socket class implementing UDP
    /// </summary>
    public interface IUdpSocketWrapper : System.IDisposable
    {
        /// <summary>
        /// Gets or sets the AddressFamily in the package created in Send
        /// </summary>
        AddressFamily AddressFamily { get; set; }

        /// <summary>
        /// Gets or sets the amount of time, in milliseconds, the Socket will wait to hear back from a Receive call before timing out.
        /// </summary>
        int ReceiveTimeout { get; set; }

        /// <summary>
        /// Gets or sets the amount of time, in milliseconds, in which the socket will wait to hear back from a remote device after sending
        /// data before timing out.
        /// </summary>
        int SendTimeout { get; set; }

        /// <summary>
        /// Create a connection with the specified endpoint.
        /// </summary>
        /// <param name="address">the address of the endpoint</param>
        /// <param name="port">the port on the endpoint</param>
        void Connect(IPAddress address, int port);

        /// <summary>
        /// Sends data to a connected socket
        /// </summary>
        /// <param name="buffer">data to be sent</param>
        /// <returns>the amount of bytes sent</returns>
        int Send(byte[] buffer);

        /// <summary>
        /// Receives data asynchroneously, the caller has to use the result returned to get the data.
        /// </summary>
        /// <param name="buffer">receive buffer</param>
        /// <returns>the amount of bytes received</returns>
        int Receive(byte[] buffer);

        /// <summary>
        /// Close the UDP Socket, no close is handled, and the Dispose method is sufficient.
        /// </summary>
        void Close();
    }
}
