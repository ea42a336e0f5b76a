/*
 * Tests whether two IPv4 address strings fall in the same subnet by masking them byte by byte. Any
 * unparsable input, or either address not being IPv4, gives false.
 */
using System.Net;
using System.Net.Sockets;

namespace Common.Net
{
  /// <summary>
  /// Network utilities class for IP address operations
  /// </summary>
  public static class NetworkUtilities
  {
    public static bool IsIpv4AddressesInSameSubnet(string address1, string address2, string subnetMask)
    {
      if (IPAddress.TryParse(address1, out IPAddress ipAddress1) &&
        IPAddress.TryParse(subnetMask, out IPAddress ipSubnetMask) &&
        IPAddress.TryParse(address2, out IPAddress ipAddress2) &&
        ipAddress1.AddressFamily == AddressFamily.InterNetwork &&
        ipAddress2.AddressFamily == AddressFamily.InterNetwork)
      {
        byte[] maskBytes = ipSubnetMask.GetAddressBytes();
        byte[] addressBytes1 = ipAddress1.GetAddressBytes();
        byte[] addressBytes2 = ipAddress2.GetAddressBytes();
        for (int index = 0; index < 4; index++)
        {
          byte maskByte = maskBytes[index];
          if ((addressBytes1[index] & maskByte) != (addressBytes2[index] & maskByte))
          {
            return false;
          }
        }
        return true;
      }

      return false;
    }
  }
}
