/*
 * Builds the Vapix connection objects (VapixCamera, VapixDevice, VapixVideoSource) from the app's
 * Camera, Device and InstallCamera models. Every conversion looks up address, port and security
 * mode in the connection info cache by the source's serial number. The source model supplies
 * credentials, the video source index and, for InstallCamera, the multi-port and multi-view flags.
 * The methods share no state besides the cache and can be called in any order.
 */
using System;
using Axis.Vapix;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.SetupWizard.InstallCameras;
using Device = CameraCompanion.Devices.Device;
using VapixDevice = Axis.Vapix.VapixDevice;

namespace CameraCompanion.Cameras
{
    public class CameraConverter : ICameraConverter
    {
        /// <summary>
        /// Lazy, so the cache is resolved on the first conversion rather than when the converter is
        /// constructed; every method then reads the same instance through Value.
        /// </summary>
        private readonly Lazy<IConnectionInfoCache> connectionInfoCache;

        public CameraConverter(Lazy<IConnectionInfoCache> connectionInfoCache)
        {
            this.connectionInfoCache = connectionInfoCache;

        }

        /// <summary>
        /// Camera does not supply the multi-port and multi-view flags here, so the caller passes
        /// them, unlike the InstallCamera overload below. No credentials are passed; the
        /// VapixCamera receives camera.Device instead.
        /// </summary>
        public VapixCamera ToVapixCamera(Camera camera, bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            var connectionInfo = this.connectionInfoCache.Value.GetConnectionInfo(camera.SerialNumber);

            return new VapixCamera(
                camera.Device,
                connectionInfo.Address,
                connectionInfo.Port,
                camera.VideoSourceIndex,
                isMultiplePortDevice,
                isMultipleViewDevice,
                connectionInfo.SecurityMode);
        }

        public VapixDevice ToVapixDevice(Camera camera)
        {
            var connectionInfo = this.connectionInfoCache.Value.GetConnectionInfo(camera.SerialNumber);

            return new VapixDevice(connectionInfo.Address, connectionInfo.Port, camera.Credentials, connectionInfo.SecurityMode);
        }

        /// <summary>
        /// Same lookup as the Camera overload, keyed on the device's serial number and using the
        /// device's own credentials.
        /// </summary>
        public VapixDevice ToVapixDevice(Device source)
        {
            var connectionInfo = this.connectionInfoCache.Value.GetConnectionInfo(source.SerialNumber);

            return new VapixDevice(connectionInfo.Address, connectionInfo.Port, source.Credentials, connectionInfo.SecurityMode);
        }

        public VapixVideoSource ToVapixVideoSource(Camera source)
        {
            var connectionInfo = this.connectionInfoCache.Value.GetConnectionInfo(source.SerialNumber);

            // The video source index is cast to int to fit the VapixVideoSource constructor.
            return new VapixVideoSource(connectionInfo.Address, connectionInfo.Port, source.Credentials, (int)source.VideoSourceIndex, connectionInfo.SecurityMode);
        }

        public VapixDevice ToVapixDevice(InstallCamera source)
        {
            var connectionInfo = this.connectionInfoCache.Value.GetConnectionInfo(source.SerialNumber);

            return new VapixDevice(connectionInfo.Address, connectionInfo.Port, source.Credentials, connectionInfo.SecurityMode);
        }

        public VapixCamera ToVapixCamera(InstallCamera source)
        {
            var connectionInfo = this.connectionInfoCache.Value.GetConnectionInfo(source.SerialNumber);

            // The device is rebuilt from the install model with ToDevice(), and both flags come
            // from the InstallCamera itself.
            return new VapixCamera(source.ToDevice(), connectionInfo.Address, connectionInfo.Port, source.VideoSourceIndex, source.IsMultiplePortDevice, source.IsMultipleViewDevice, connectionInfo.SecurityMode);
        }
    }
}
