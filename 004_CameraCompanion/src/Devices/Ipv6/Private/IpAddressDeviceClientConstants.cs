/*
 * Shared timeout, parameter-name lists and value sets for the IP and IPv6 device requests. The
 * enable set turns IPv6 on and also switches DHCPv6 off and stops accepting router advertisements.
 * The disable set only turns IPv6 off.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Axis.Vapix.Parameters;

namespace CameraCompanion.Devices.Ipv6.Private
{
	using Properties = Axis.Vapix.Parameters.Properties;

	internal static class IpAddressDeviceClientConstants
	{
		public static readonly TimeSpan IpAddressRequestTimeout = TimeSpan.FromSeconds(20);
		public static readonly List<string> IsIpv6SupportedParameters = new List<string>
		{
			Properties.NetworkShare.IPV6
		};
		public static readonly List<string> Ipv6StatusParameters = new List<string>
		{
			Properties.NetworkShare.IPV6,
			Network.IPv6.Enabled,
		};

		public const string Yes = "yes";
		public const string No = "no";
		public const string Off = "off";

		/// <summary>
		/// These lists and collections are static and mutable, so callers must not modify them; any
		/// change would carry into every later request.
		/// </summary>
		public static readonly NameValueCollection EnableIpv6Parameters = new NameValueCollection
		{
			{ Network.IPv6.Enabled, Yes },
			{ Network.IPv6.DHCPv6, Off },
			{ Network.IPv6.AcceptRA, No }
		};
		public static readonly NameValueCollection DisableIpv6Parameters = new NameValueCollection
		{
			{ Network.IPv6.Enabled, No },
		};

		public static readonly List<string> GetIpv4SubnetMaskParameters = new List<string>
		{
			Network.eth_All.IPAddress,
			Network.eth_All.SubnetMask
		};

		public static readonly List<string> GetIpv6AddressParameters = new List<string>
		{
			Network.eth_All.IPAddress,
			Network.eth_All.IPv6.IPAddresses
		};
	}
}
