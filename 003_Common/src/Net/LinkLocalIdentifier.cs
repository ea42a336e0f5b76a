/*
 * Classifies address strings as link-local. IPv4 uses an ordinal prefix check, and IPv6 parses the
 * string and asks IPAddress.
 */
using System;
using System.Net;
using Axis.Core.Contracts;

namespace Common.Net
{
  /// <summary>
  /// Utility class for classification of link local addresses
  /// </summary>
  public static class LinkLocalIdentifier
  {
    private const string LinkLocalPrefix = "169.254.";

    public static bool IsAddressLinkLocal(string address)
    {
      return address.StartsWith(LinkLocalPrefix, StringComparison.Ordinal);
    }

    public static bool IsIpv6LinkLocalAddress(string address)
    {
      Parameter.RequiresNotNull(address);
      return IPAddress.TryParse(address, out IPAddress ipAddress) && ipAddress.IsIPv6LinkLocal;
    }
  }
}
