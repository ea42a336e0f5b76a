/*
 * Creates a new UdpSocketWrapper for the requested address family on each call.
 */
using System.Net.Sockets;

namespace Common.Net
{
  public class UdpSocketWrapperFactory : IUdpSocketWrapperFactory
  {
    public IUdpSocketWrapper Create(AddressFamily addressFamily)
    {
      return new UdpSocketWrapper(addressFamily);
    }
  }
}
