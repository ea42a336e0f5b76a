/*
 * Builds connection infos for devices: a local one from a discovered device, a remote one from a
 * serial number, and the address actually dialled when a camera sits behind a tunnel. Remote
 * conversion derives the address from the upper-cased serial and its hash. ConvertToRemoteLogin
 * applies the same remote conversion to a login device and its tunnel, and ToConnectionInfo later
 * merges the camera and tunnel infos into one connection.
 */
using System;
using System.Globalization;
using Axis.Core.Contracts;
using CameraCompanion.Common.Net;

namespace CameraCompanion.Devices.DeviceConnection.Private
{
    internal class DeviceConnectionInfoConverter : IConnectionInfoConverter, IInternalConnectionInfoConverter
    {
        /// <summary>
        /// Composite format for the remote address: upper-cased serial, a dot, then the hash of
        /// that serial.
        /// </summary>
        private const string RemoteAccessAddress = "{0}.{1}";
        private readonly ISecurityModeService securityModeService;
        private readonly ITunnelAddressProvider tunnelAddressProvider;
        private readonly global::Common.Security.IHashCalculator hashCalculator;
        
        public DeviceConnectionInfoConverter(
            ISecurityModeService securityModeService,
             ITunnelAddressProvider tunnelAddressProvider,
            global::Common.Security.IHashCalculator hashCalculator)
        {
            this.securityModeService = securityModeService;
            this.tunnelAddressProvider = tunnelAddressProvider;
            this.hashCalculator = hashCalculator;
        }

        public DeviceConnectionInfo ToDeviceConnectionForLogin(Discovery.DiscoveredDevice device, IExternalDeviceInfo externalDeviceInfo)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            var securityModeInfo = securityModeService.CreateSecurityModeInfoForLogin(device);
            // The discovered device's Identifier serves as the serial number of the resulting
            // connection info.
            var deviceConnectionInfo = new DeviceConnectionInfo(
                device.Identifier,
                device.Ipv4Address,
                securityModeInfo,
                device.Ipv6Address,
                externalDeviceInfo);

            return deviceConnectionInfo;
        }

        public DeviceConnectionInfo ConvertToRemote(string deviceSerialNumber, IExternalDeviceInfo? externalDeviceInfo = null)
        {
            Parameter.RequiresNotNullOrWhiteSpace(deviceSerialNumber, nameof(deviceSerialNumber));

            // The serial is upper-cased before hashing, so "abc123" and "ABC123" give the same
            // remote address, "ABC123.<hash of ABC123>".
            var serialNumberInUpperCaseLetters = deviceSerialNumber.ToUpperInvariant();
            var hash = hashCalculator.ComputeHash(serialNumberInUpperCaseLetters);
            var remoteAccessAddress = string.Format(CultureInfo.InvariantCulture, RemoteAccessAddress,
                serialNumberInUpperCaseLetters, hash);
            // Remote security mode info is requested with port 80.
            var securityModeInfo = securityModeService.GetRemoteCameraSecurityModeInfo(80u);
            var connectionInfo = new ConnectionInfo(remoteAccessAddress, securityModeInfo);
            var deviceConnection = new DeviceConnectionInfo(deviceSerialNumber, connectionInfo, externalDeviceInfo);

            return deviceConnection;
        }

        public LogInConnectionInfo ConvertToRemoteLogin(LogInDevice logInDevice)
        {
            Parameter.RequiresNotNull(logInDevice, nameof(logInDevice));
            var cameraConnectionInfo = ConvertToRemote(logInDevice.SerialNumber, logInDevice.ExternalDeviceInfo);
            var tunnelConnectionInfo =
                logInDevice.Tunnel != null ? ConvertToRemote(logInDevice.Tunnel.SerialNumber) : null;

            return new(cameraConnectionInfo, logInDevice.LogInApi, tunnelConnectionInfo);
        }

        public ConnectionInfo ToConnectionInfo(LogInConnectionInfo loginConnectionInfo)
        {
            var connectionInfo = ToConnectionInfo(loginConnectionInfo.DeviceConnectionInfo,
                loginConnectionInfo.TunnelConnectionInfo);

            return connectionInfo;
        }

        public ConnectionInfo ToConnectionInfo(DeviceConnectionInfo cameraConnectionInfo,
            ConnectionInfo tunnelConnectionInfo)
        {
            Parameter.RequiresNotNull(cameraConnectionInfo, nameof(cameraConnectionInfo));

            // A camera without tunnel details is dialled directly; its own info is returned, and
            // tunnelConnectionInfo may be null only in this case.
            if (cameraConnectionInfo.Tunnel is null)
            {
                return cameraConnectionInfo;
            }

            Parameter.RequiresNotNull(tunnelConnectionInfo, nameof(tunnelConnectionInfo));

            var tunnelInfo = cameraConnectionInfo.Tunnel;

            // The merged info takes the ports from the camera's tunnel details but the security
            // policies from the tunnel device's connection.
            var securityModeInfo = new SecurityMode.SecurityModeInfo(
                tunnelInfo.HttpPort, tunnelInfo.HttpsPort,
                tunnelConnectionInfo.SecurityModeInfo.Policies);
            
            return new(
                address: tunnelAddressProvider.GetAddress(tunnelConnectionInfo.Address, cameraConnectionInfo.SerialNumber),
                securityModeInfo: securityModeInfo,
                ipv6Address: cameraConnectionInfo.Ipv6Address);
        }
    }
}
