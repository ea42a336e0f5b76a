/*
 * Reads, writes, adds and removes device parameters and fetches parameter definitions by
 * forwarding each call to the param client. The overloads differ in how they obtain a VapixDevice.
 * A Device is converted asynchronously through the private helper. ConnectionInfo plus a
 * credential is converted synchronously. A ready VapixDevice is used as it is. Overloads without a
 * user group use UserGroup.AnonymousOrCurrent, and the Camera overload of SetParametersAsync
 * routes into the Device path.
 */
using Axis.Vapix;
using Axis.Vapix.Param;
using Axis.Vapix.Param.ParameterDefinitions;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ImageSettings;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.Param
{
	internal class ParamClientWrapper : IParamClientWrapper, IImageSettingsPersister
	{
		private readonly IParamClient paramClient;
		private readonly IToVapixDeviceConverter toVapixDeviceConverter;

		public ParamClientWrapper(IParamClient paramClient, IToVapixDeviceConverter toVapixDeviceConverter)
		{
			this.paramClient = paramClient;
			this.toVapixDeviceConverter = toVapixDeviceConverter;
		}

		public async Task<NameValueCollection> GetAllParametersAsync(
			Device device,
			CancellationToken ct)
		{
			return await this.paramClient.GetAllParametersAsync(
				await this.ToVapixDeviceAsync(device),
				UserGroup.AnonymousOrCurrent,
				ct);
		}

		public async Task<NameValueCollection> GetParametersAsync(
			Device device,
			UserGroup userGroup,
			IEnumerable<string> parameters,
			CancellationToken ct,
			TimeSpan? httpTimeout = null)
		{
			// ToList copies the parameter names once, after the device conversion has completed. A
			// null sequence makes ToList throw, and because this method is async, the exception is
			// carried by the returned task.
			return await this.paramClient.GetParametersAsync(
				await this.ToVapixDeviceAsync(device),
				userGroup,
				parameters.ToList(),
				ct,
				httpTimeout);
		}

		public Task<NameValueCollection> GetParametersAsync(
			VapixDevice vapixDevice,
			IEnumerable<string> parameters,
			CancellationToken ct,
			UserGroup userGroup = UserGroup.AnonymousOrCurrent,
			TimeSpan? httpTimeout = null)
		{
			// This method is not async, so the client's task is returned directly. A null
			// parameter sequence therefore throws from ToList at the call itself, not inside a
			// task.
			return this.paramClient.GetParametersAsync(
				vapixDevice,
				userGroup,
				parameters.ToList(),
				ct,
				httpTimeout);
		}

		public Task<NameValueCollection> GetParametersAsync(
			ConnectionInfo connectionInfo,
			NetworkCredential credential,
			UserGroup userGroup,
			IEnumerable<string> parameters,
			CancellationToken ct,
			TimeSpan? httpTimeout = null)
		{
			// The VapixDevice is built synchronously from the connection details, so this read
			// needs no Device object.
			return this.paramClient.GetParametersAsync(
				this.toVapixDeviceConverter.ToVapixDevice(connectionInfo, credential),
				userGroup,
				parameters.ToList(),
				ct,
				httpTimeout);
		}

		public Task<NameValueCollection> GetParametersAsync(
			Device device,
			IEnumerable<string> parameters,
			CancellationToken ct,
			TimeSpan? httpTimeout = null)
		{
			// Delegates to the Device overload that takes a user group, fixing the group to
			// AnonymousOrCurrent. An explicit group needs that other overload.
			return this.GetParametersAsync(
				device,
				UserGroup.AnonymousOrCurrent,
				parameters,
				ct,
				httpTimeout);
		}

		public async Task SetParametersAsync(
			Device device,
			NameValueCollection parameters,
			CancellationToken ct)
		{
			await this.paramClient.SetParametersAsync(
				await this.ToVapixDeviceAsync(device),
				UserGroup.AnonymousOrCurrent,
				parameters,
				ct);
		}

		public Task SetParametersAsync(
			VapixDevice vapixDevice,
			NameValueCollection parameters,
			CancellationToken ct)
		{
			return this.paramClient.SetParametersAsync(
				vapixDevice,
				UserGroup.AnonymousOrCurrent,
				parameters,
				ct);
		}

		public async Task TrySetParametersAsync(
			Device device,
			NameValueCollection parameters,
			CancellationToken ct)
		{
			await this.paramClient.TrySetParametersAsync(
				await this.ToVapixDeviceAsync(device),
				UserGroup.AnonymousOrCurrent,
				parameters,
				ct);
		}

		public async Task<string> AddParametersAsync(
			Device device,
			string parentGroup,
			string parameterTemplate,
			NameValueCollection parameters,
			CancellationToken ct)
		{
			return await this.paramClient.AddParametersAsync(
				await this.ToVapixDeviceAsync(device),
				UserGroup.AnonymousOrCurrent,
				parentGroup,
				parameterTemplate,
				parameters,
				ct);
		}

		public async Task RemoveParametersAsync(
			Device device,
			IList<string> parameters,
			CancellationToken ct)
		{
			await this.paramClient.RemoveParametersAsync(
				await this.ToVapixDeviceAsync(device),
				UserGroup.AnonymousOrCurrent,
				parameters,
				ct);
		}

		public Task RemoveParametersAsync(
			ConnectionInfo connectionInfo,
			NetworkCredential credential,
			IList<string> parameters,
			CancellationToken ct)
		{
			return this.paramClient.RemoveParametersAsync(
				this.toVapixDeviceConverter.ToVapixDevice(connectionInfo, credential),
				UserGroup.AnonymousOrCurrent,
				parameters,
				ct);
		}

		public async Task<ParameterTree> GetParameterDefinitionsAsync(
			Device device,
			string? filter,
			CancellationToken ct)
		{
			return await this.paramClient.GetParameterDefinitionsAsync(
				await this.ToVapixDeviceAsync(device),
				UserGroup.AnonymousOrCurrent,
				filter,
				ct);
		}

		public async Task<ParameterTree> GetParameterDefinitionsAsync(
			Device device,
			IReadOnlyList<string> parameters,
			CancellationToken ct)
		{
			// The parameter names are joined into one comma-separated filter, so A.B and C become
			// "A.B,C". The result goes through the same client call as the string-filter overload.
			return await this.paramClient.GetParameterDefinitionsAsync(
			await this.ToVapixDeviceAsync(device),
			UserGroup.AnonymousOrCurrent,
			string.Join(",", parameters),
			ct);
		}

		public Task SetParametersAsync(
			Camera camera,
			NameValueCollection parameters,
			CancellationToken ct)
		{
			// Uses the camera's Device with the Device overload, so conversion and the
			// AnonymousOrCurrent group apply as for any device. A null camera throws when
			// camera.Device is read.
			return this.SetParametersAsync(camera.Device, parameters, ct);
		}

		/// <summary>
		/// The single point where the Device overloads convert. The Device-based methods here await
		/// it before their client call.
		/// </summary>
		private Task<VapixDevice> ToVapixDeviceAsync(Device device)
		{
			return this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
		}
	}
}
