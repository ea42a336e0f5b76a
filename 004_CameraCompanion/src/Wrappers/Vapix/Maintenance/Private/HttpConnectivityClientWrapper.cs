/*
 * Checks HTTP connectivity to a device for a given user group and timeout. It accepts either a
 * known Device or raw connection details. Both overloads end in the same client call and differ
 * only in how the VapixDevice is built.
 */
using Axis.Vapix;
using Axis.Vapix.Maintenance;
using Axis.Vapix.Param;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.Maintenance.Private
{
	internal class HttpConnectivityClientWrapper : IHttpConnectivityClientWrapper
	{
		private readonly IToVapixDeviceConverter toVapixDeviceConverter;
		private readonly IHttpConnectivityClient httpConnectivityClient;

		public HttpConnectivityClientWrapper(IToVapixDeviceConverter toVapixDeviceConverter, IHttpConnectivityClient httpConnectivityClient)
		{
			this.toVapixDeviceConverter = toVapixDeviceConverter;
			this.httpConnectivityClient = httpConnectivityClient;
		}

		public async Task<HttpConnectivity> GetConnectivityAsync(
			Device device,
			UserGroup userGroup,
			TimeSpan timeout,
			CancellationToken ct)
		{
			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			return await this.httpConnectivityClient.GetConnectivityAsync(vapixDevice, userGroup, timeout, ct);
		}

		public async Task<HttpConnectivity> GetConnectivityAsync(
			ConnectionInfo connectionInfo,
			UserGroup userGroup,
			NetworkCredential? credentials,
			TimeSpan timeout,
			CancellationToken ct)
		{
			// Builds the VapixDevice synchronously from the connection details and the optional
			// credentials, so this overload works without a Device object. The credentials may be
			// null, as the signature allows.
			var vapixDevice = this.toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);
			return await this.httpConnectivityClient.GetConnectivityAsync(vapixDevice, userGroup, timeout, ct);
		}
	}
}
