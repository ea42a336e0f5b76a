/*
 * Builds Vapix client objects (VapixCamera, VapixDevice, VapixVideoSource) from the program's
 * several camera and device models. The async overloads resolve the current address, port and
 * security mode through the lazily created connection info provider, keyed by serial number. The
 * synchronous overloads use a ConnectionInfo or SecurityModeInfo the caller already holds. Every
 * path goes through ConvertPort and ConvertSecurityMode, which read the use-HTTP setting on each
 * call. With the setting on, each object targets the HTTP port in Http mode; with it off, the
 * stored port and security mode are kept.
 */
namespace CameraCompanion.Cameras
{
    using System;
    using System.Threading.Tasks;
    using Axis.Vapix;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.Cache;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.LiveView.MechanicalPtz;
    using CameraCompanion.NonCameraDevices;
    using CameraCompanion.SecurityMode;
    using CameraCompanion.SetupWizard;
    using CameraCompanion.SetupWizard.InstallCameras;

    public class ToVapixDeviceConverter : IToVapixDeviceConverter
    {
        /// <summary>
        /// Held as Lazy so the provider is resolved only when an async overload first reads Value;
        /// each conversion awaits a fresh CreateAsync and nothing is kept here.
        /// </summary>
        private readonly Lazy<IConnectionInfoProvider> connectionInfoProvider;
        private readonly IDeviceInfoCache deviceInfoCache;
        /// <summary>
        /// Its Value is read on every port and security-mode conversion and is never stored in this
        /// class.
        /// </summary>
        private readonly IUseHttpSetting useHttpSetting;

        public ToVapixDeviceConverter(
            Lazy<IConnectionInfoProvider> connectionInfoProvider,
            IDeviceInfoCache deviceInfoCache,
            IUseHttpSetting useHttpSetting)
        {
            this.connectionInfoProvider = connectionInfoProvider;
            this.deviceInfoCache = deviceInfoCache;
            this.useHttpSetting = useHttpSetting;
        }

        /// <summary>
        /// Looks up cached device info only to learn the multiple-port and multiple-view flags,
        /// then delegates to the overload that takes them. That overload fetches connection info
        /// separately, so this path does two lookups by the same serial number.
        /// </summary>
        public async Task<VapixCamera> ToVapixCameraAsync(Camera source)
        {
            var vapixDevice = await this.deviceInfoCache.GetDeviceInfoAsync(source.SerialNumber);
           
            return await this.ToVapixCameraAsync(source, vapixDevice.IsMultiplePortDevice, vapixDevice.IsMultipleViewDevice);
        }

        /// <summary>
        /// For callers that already know the flags and video source index; the device object itself
        /// goes into the VapixCamera.
        /// </summary>
        public async Task<VapixCamera> ToVapixCameraAsync(Device device, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            var connectionInfo = await this.connectionInfoProvider.Value.CreateAsync(device.SerialNumber);

            return new VapixCamera(
                device,
                connectionInfo.Address,
                this.ConvertPort(connectionInfo),
                videoSourceIndex,
                isMultiplePortDevice,
                isMultipleViewDevice,
                this.ConvertSecurityMode(connectionInfo.SecurityMode));
        }

        /// <summary>
        /// InstallCamera carries its own flags and index, so no device-info lookup is needed;
        /// ToDevice supplies the device.
        /// </summary>
        public async Task<VapixCamera> ToVapixCameraAsync(InstallCamera source)
        {
            var connectionInfo = await this.connectionInfoProvider.Value.CreateAsync(source.SerialNumber);

            return new VapixCamera(source.ToDevice(),
                connectionInfo.Address,
                this.ConvertPort(connectionInfo),
                source.VideoSourceIndex,
                source.IsMultiplePortDevice,
                source.IsMultipleViewDevice,
                this.ConvertSecurityMode(connectionInfo.SecurityMode));
        }

        /// <summary>
        /// Same as the Device overload, but the device and video source index come from the Camera.
        /// </summary>
        public async Task<VapixCamera> ToVapixCameraAsync(Camera source, bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            var connInfo = await this.connectionInfoProvider.Value.CreateAsync(source.SerialNumber);

            return new VapixCamera(
                source.Device,
                connInfo.Address,
                this.ConvertPort(connInfo),
                source.VideoSourceIndex,
                isMultiplePortDevice,
                isMultipleViewDevice,
                this.ConvertSecurityMode(connInfo.SecurityMode));
        }

        /// <summary>
        /// Synchronous: there is no provider lookup, and the caller's connection info and
        /// credentials are used as given. The two trailing nulls are passed on every VapixDevice
        /// and VapixVideoSource built in this class.
        /// </summary>
        public VapixDevice ToVapixDevice(ConnectionInfo connectionInfo, System.Net.NetworkCredential credentials)
        {
            return new VapixDevice(
                connectionInfo.Address,
                this.ConvertPort(connectionInfo),
                credentials,
                this.ConvertSecurityMode(connectionInfo.SecurityMode),
                null,
                null);
        }

        /// <summary>
        /// For when only an address and a SecurityModeInfo are at hand; the port comes from the
        /// SecurityModeInfo overload of ConvertPort.
        /// </summary>
        public VapixDevice ToVapixDevice(string address, System.Net.NetworkCredential credentials, SecurityModeInfo securityMode)
        {
            return new VapixDevice(
                address,
                this.ConvertPort(securityMode),
                credentials,
                this.ConvertSecurityMode(securityMode.SecurityMode),
                null,
                null);
        }

        /// <summary>
        /// The three async VapixDevice overloads differ only in source type, and each takes its
        /// credentials from the source rather than from the connection info.
        /// </summary>
        public async Task<VapixDevice> ToVapixDeviceAsync(Camera source)
        {
            var connInfo = await this.connectionInfoProvider.Value.CreateAsync(source.SerialNumber);

            return new VapixDevice(
                connInfo.Address,
                this.ConvertPort(connInfo),
                source.Credentials,
                this.ConvertSecurityMode(connInfo.SecurityMode),
                null,
                null);
        }

        public async Task<VapixDevice> ToVapixDeviceAsync(Device source)
        {
            var connInfo = await this.connectionInfoProvider.Value.CreateAsync(source.SerialNumber);

            return new VapixDevice(
                connInfo.Address,
                this.ConvertPort(connInfo),
                source.Credentials,
                this.ConvertSecurityMode(connInfo.SecurityMode),
                null,
                null);
        }

        public async Task<VapixDevice> ToVapixDeviceAsync(InstallCamera source)
        {
            var connInfo = await this.connectionInfoProvider.Value.CreateAsync(source.SerialNumber);

            return new VapixDevice(
                connInfo.Address,
                this.ConvertPort(connInfo),
                source.Credentials,
                this.ConvertSecurityMode(connInfo.SecurityMode),
                null,
                null);
        }

        /// <summary>
        /// The uint index is cast to int for VapixVideoSource; under the default unchecked cast, an
        /// index above int.MaxValue becomes negative.
        /// </summary>
        public VapixVideoSource ToVapixVideoSource(ConnectionInfo connectionInfo, System.Net.NetworkCredential credentials, uint videoSourceIndex)
        {
            return new VapixVideoSource(
                connectionInfo.Address,
                this.ConvertPort(connectionInfo),
                credentials,
                (int)videoSourceIndex,
                this.ConvertSecurityMode(connectionInfo.SecurityMode),
                null,
                null);
        }

        public async Task<VapixVideoSource> ToVapixVideoSourceAsync(Camera source)
        {
            var connInfo = await this.connectionInfoProvider.Value.CreateAsync(source.SerialNumber);

            return new VapixVideoSource(
                connInfo.Address,
                this.ConvertPort(connInfo),
                source.Credentials,
                (int)source.VideoSourceIndex,
                this.ConvertSecurityMode(connInfo.SecurityMode),
                null,
                null);
        }

        /// <summary>
        /// Address, port, security mode and credentials all come from the rvp arguments; only the
        /// video source index comes from the camera. The resulting source therefore points at the
        /// rvp address, not the camera's own connection info.
        /// </summary>
        public VapixVideoSource ToVapixVideoSource(Camera source, ConnectionInfo rvpConnectionInfo, System.Net.NetworkCredential rvpCredentials)
        {
            return new VapixVideoSource(
                rvpConnectionInfo.Address,
                this.ConvertPort(rvpConnectionInfo),
                rvpCredentials,
                (int)source.VideoSourceIndex,
                this.ConvertSecurityMode(rvpConnectionInfo.SecurityMode),
                null,
                null);
        }

        public async Task<VapixVideoSource> ToVapixVideoSourceAsync(Device source, uint videoSourceIndex)
        {
            var connInfo = await this.connectionInfoProvider.Value.CreateAsync(source.SerialNumber);

            return new VapixVideoSource(
                connInfo.Address,
                this.ConvertPort(connInfo),
                source.Credentials,
                (int)videoSourceIndex,
                this.ConvertSecurityMode(connInfo.SecurityMode),
                null,
                null);
        }
        
        /// <summary>
        /// The WizardCamera and PtzDevice overloads mirror the Camera one, each taking serial
        /// number, credentials and index from its source.
        /// </summary>
        public async Task<VapixVideoSource> ToVapixVideoSourceAsync(WizardCamera source)
        {
            var connInfo = await this.connectionInfoProvider.Value.CreateAsync(source.SerialNumber);

            return new VapixVideoSource(
                connInfo.Address,
                this.ConvertPort(connInfo),
                source.Credentials,
                (int)source.VideoSourceIndex,
                this.ConvertSecurityMode(connInfo.SecurityMode),
                null,
                null);
        }

        public async Task<VapixVideoSource> ToVapixVideoSourceAsync(PtzDevice source)
        {
            var connInfo = await this.connectionInfoProvider.Value.CreateAsync(source.SerialNumber);

            return new VapixVideoSource(
                connInfo.Address,
                this.ConvertPort(connInfo),
                source.Credentials,
                (int)source.VideoSourceIndex,
                this.ConvertSecurityMode(connInfo.SecurityMode),
                null,
                null);
        }

        /// <summary>
        /// Delegates to the SecurityModeInfo overload so both entry points choose the port by one
        /// rule.
        /// </summary>
        private int ConvertPort(ConnectionInfo connectionInfo) =>
            this.ConvertPort(connectionInfo.SecurityModeInfo);

        /// <summary>
        /// Example: with HttpPort 80 and Port 443, the result is 80 when the setting is on and 443
        /// when it is off.
        /// </summary>
        private int ConvertPort(SecurityModeInfo securityModeInfo) =>
            this.useHttpSetting.Value
                ? (int)securityModeInfo.HttpPort
                : (int)securityModeInfo.Port;

        /// <summary>
        /// With the setting on, any stored mode is replaced by Http, matching the HTTP port
        /// ConvertPort picks; with it off, the stored mode passes through unchanged.
        /// </summary>
        private VapixSecurityMode ConvertSecurityMode(VapixSecurityMode securityMode) =>
            this.useHttpSetting.Value
                ? VapixSecurityMode.Http
                : securityMode;
    }
}
