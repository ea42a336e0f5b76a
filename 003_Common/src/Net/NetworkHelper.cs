/*
 * Queries the machine's network interfaces for two results: the distinct IPv4 DNS server addresses
 * across all interfaces, and one IPv4 address for each usable interface. GetInterfaceAddresses
 * filters interfaces with IsValidNetworkInterface, logs every unicast address it finds, and has
 * GetInterfaceAddress pick the address to register. Both methods ask the operating system again on
 * each call and keep no state.
 */
using Axis.Core.Logging;

namespace Common.Net
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;

    public class NetworkHelper : INetworkHelper
    {
        private const string InvalidIpAddress = "0.0.0.0";

        public IList<string> GetComputerDnsServers()
        {
            var invalidIp = IPAddress.Parse(InvalidIpAddress);

            IList<string> addresses = new List<string>();
            foreach (NetworkInterface networkInterface in  NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (var ipAddress in networkInterface.GetIPProperties().DnsAddresses)
                {
                    if (ipAddress.AddressFamily == AddressFamily.InterNetwork
                        && addresses.All(address => address != ipAddress.ToString())
                        && !ipAddress.Equals(invalidIp))
                    {
                        Log.Info(
                            $"Found new IPv4 static IP address: {ipAddress}");
                        addresses.Add(ipAddress.ToString());
                    }
                }
            }
            return addresses;
        }

        public IEnumerable<IPAddress> GetInterfaceAddresses()
        {
            IList<IPAddress> interfaceAddresses = new List<IPAddress>();
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces().Where(IsValidNetworkInterface))
            {
                var unicastAddresses = networkInterface.GetIPProperties().UnicastAddresses;
                // An interface with no unicast addresses is only logged. An interface whose
                // addresses are all IPv6 is logged but registers nothing, because
                // GetInterfaceAddress returns null for it.
                if (unicastAddresses.Any())
                {
                    var addressesString = unicastAddresses
                        .Select(u => u.Address.ToString())
                        .DefaultIfEmpty("No addresses found")
                        .Aggregate((first, second) => $"{first}, {second}");
                    Log.Info("Found addresses: {0} on {1}", addressesString, networkInterface.Name);

                    var address = GetInterfaceAddress(unicastAddresses);
                    if (address != null)
                    {
                        Log.Info("Interface registered: {0}", address.Address);
                        interfaceAddresses.Add(address.Address);
                    }
                }
                else
                {
                    Log.Info("No addresses found on interface: {0}", networkInterface.Name);
                }
            }
            return interfaceAddresses;
        }

        private static UnicastIPAddressInformation GetInterfaceAddress(
            UnicastIPAddressInformationCollection unicastAddresses)
        {
            // Sorting on link local addresses, preferring "real" addresses
            var ip = unicastAddresses.FirstOrDefault(
            a => a.Address.AddressFamily == AddressFamily.InterNetwork && !LinkLocalIdentifier.IsAddressLinkLocal(a.Address.ToString()));
            if (ip == null)
            {
                ip = unicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
            }

            return ip;
        }

        /// <summary>
        /// Only interfaces that are up, can send, and are neither loopback nor tunnel adapters are
        /// considered.
        /// </summary>
        private static bool IsValidNetworkInterface(NetworkInterface networkInterface)
        {
            return !networkInterface.IsReceiveOnly
                   && networkInterface.OperationalStatus == OperationalStatus.Up
                   && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback
                   && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel;
        }
    }
}
