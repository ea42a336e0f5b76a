namespace Common.Net
{
    using System.Net;

    /// <summary>
    /// Returned value when asynchronously receiving a datagram from UdpClient
    /// </summary>
    public class UdpResponse
    {
        /// <summary>
        /// Gets or sets the response datagram (Data send from peer)
        /// </summary>
        public byte[] Buffer { get; set; }

        /// <summary>
        /// Gets or sets the remote end point
        /// </summary>
        public IPEndPoint Sender { get; set; }
    }
}
