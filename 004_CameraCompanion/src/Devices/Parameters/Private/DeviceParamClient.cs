/*
 * Adapts the program's Device, Camera and connection types to the VAPIX parameter client. Each
 * method turns its target into a VapixDevice and forwards the call to IParamClient together with a
 * user group. Device overloads resolve the VapixDevice through the injected converter,
 * ConnectionInfo overloads build one from address, port, security mode and a caller-supplied
 * credential, and VapixDevice overloads pass it on as given. Calls made through a Device await the
 * conversion first, so a conversion failure surfaces before any parameter request is sent. Apart
 * from the two injected clients, no state is kept between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Param;
using Axis.Vapix.Param.ParameterDefinitions;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ImageSettings;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.Parameters.Private
{
    internal class DeviceParamClient : IDeviceParamClient, IImageSettingsPersister
    {
        private readonly IParamClient paramClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public DeviceParamClient(IParamClient paramClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.paramClient = paramClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// Reads the whole parameter set with UserGroup.AnonymousOrCurrent fixed, unlike the other
        /// Device-based calls here, which use Undefined or the caller's group.
        /// </summary>
        public async Task<NameValueCollection> GetAllParametersAsync(Device device, CancellationToken ct)
        {
            var vapixDevice = await ToVapixDeviceAsync(device);
            return await paramClient.GetAllParametersAsync(vapixDevice, UserGroup.AnonymousOrCurrent, ct);
        }

        public async Task<NameValueCollection> GetParametersAsync(Device device, UserGroup userGroup, IEnumerable<string> parameters, CancellationToken ct, TimeSpan? httpTimeout = null)
        {
            var vapixDevice = await ToVapixDeviceAsync(device);
            // ToList materializes the names once, so a lazy sequence is enumerated here rather
            // than later inside the parameter client.
            return await paramClient.GetParametersAsync(vapixDevice, userGroup, parameters.ToList(), ct, httpTimeout);
        }

        /// <summary>
        /// The caller already holds a VapixDevice, so no conversion is awaited and the client's
        /// task is returned directly; the user group is optional and defaults to Undefined.
        /// </summary>
        public Task<NameValueCollection> GetParametersAsync(VapixDevice vapixDevice,
                                                            IEnumerable<string> parameters,
                                                            CancellationToken ct,
                                                            UserGroup userGroup = UserGroup.Undefined,
                                                            TimeSpan? httpTimeout = null)
        {
            return paramClient.GetParametersAsync(vapixDevice, userGroup, parameters.ToList(), ct, httpTimeout);
        }

        public Task<NameValueCollection> GetParametersAsync(ConnectionInfo connectionInfo,
                                                            NetworkCredential credential,
                                                            UserGroup userGroup,
                                                            IEnumerable<string> parameters,
                                                            CancellationToken ct,
                                                            TimeSpan? httpTimeout = null)
        {
            // A transient VapixDevice is assembled from the connection's address, port and
            // security mode plus the given credential, with no Device or converter involved.
            var vapixDevice = new VapixDevice(connectionInfo.Address, connectionInfo.Port, credential, connectionInfo.SecurityMode);
            return paramClient.GetParametersAsync(vapixDevice, userGroup, parameters.ToList(), ct, httpTimeout);
        }

        public Task<NameValueCollection> GetParametersAsync(Device device, IEnumerable<string> parameters, CancellationToken ct, TimeSpan? httpTimeout = null)
        {
            // Forwards to the Device overload with UserGroup.Undefined, so conversion and list
            // materialization both happen there.
            return GetParametersAsync(device, UserGroup.Undefined, parameters, ct, httpTimeout);
        }

        public async Task SetParametersAsync(Device device, NameValueCollection parameters, CancellationToken ct)
        {
            var vapixDevice = await ToVapixDeviceAsync(device);
            // Writes use UserGroup.Undefined throughout; the Try variant below differs only in
            // calling TrySetParametersAsync on the client.
            await paramClient.SetParametersAsync(vapixDevice, UserGroup.Undefined, parameters, ct);
        }

        public Task SetParametersAsync(VapixDevice vapixDevice, NameValueCollection parameters, CancellationToken ct)
        {
            return paramClient.SetParametersAsync(vapixDevice, UserGroup.Undefined, parameters, ct);
        }

        public async Task TrySetParametersAsync(Device device, NameValueCollection parameters, CancellationToken ct)
        {
            var vapixDevice = await ToVapixDeviceAsync(device);
            await paramClient.TrySetParametersAsync(vapixDevice, UserGroup.Undefined, parameters, ct);
        }

        public async Task<string> AddParametersAsync(Device device, string parentGroup, string parameterTemplate, NameValueCollection parameters, CancellationToken ct)
        {
            var vapixDevice = await ToVapixDeviceAsync(device);
            // The string produced by the client's add call is returned as is, and parentGroup and
            // parameterTemplate are forwarded unchanged.
            return await paramClient.AddParametersAsync(vapixDevice, UserGroup.Undefined, parentGroup, parameterTemplate, parameters, ct);
        }

        public async Task RemoveParametersAsync(Device device, IList<string> parameters, CancellationToken ct)
        {
            var vapixDevice = await ToVapixDeviceAsync(device);
            await paramClient.RemoveParametersAsync(vapixDevice, UserGroup.Undefined, parameters, ct);
        }

        public Task RemoveParametersAsync(ConnectionInfo connectionInfo, NetworkCredential credential, IList<string> parameters, CancellationToken ct)
        {
            // Same direct construction as the ConnectionInfo read overload, here used for removing
            // parameters.
            var vapixDevice = new VapixDevice(connectionInfo.Address, connectionInfo.Port, credential, connectionInfo.SecurityMode);
            return paramClient.RemoveParametersAsync(vapixDevice, UserGroup.Undefined, parameters, ct);
        }

        public async Task<ParameterTree> GetParameterDefinitionsAsync(Device device, string filter, CancellationToken ct)
        {
            var vapixDevice = await ToVapixDeviceAsync(device);
            return await paramClient.GetParameterDefinitionsAsync(vapixDevice, UserGroup.Undefined, filter, ct);
        }

        public async Task<ParameterTree> GetParameterDefinitionsAsync(Device device, IReadOnlyList<string> parameters, CancellationToken ct)
        {
            var vapixDevice = await ToVapixDeviceAsync(device);
            // The names are joined into one comma-separated filter, so ["Image.I0.Appearance",
            // "Image.I1.Appearance"] becomes "Image.I0.Appearance,Image.I1.Appearance" and takes
            // the same path as the string-filter overload above.
            return await paramClient.GetParameterDefinitionsAsync(vapixDevice, UserGroup.Undefined, string.Join(",", parameters), ct);
        }

        public Task<ParameterTree> GetParameterDefinitionsAsync(VapixDevice device, IReadOnlyList<string> parameters, CancellationToken ct)
        {
            return paramClient.GetParameterDefinitionsAsync(device, UserGroup.Undefined, string.Join(",", parameters), ct);
        }

        public Task SetParametersAsync(Camera camera, NameValueCollection parameters, CancellationToken ct)
        {
            // Camera writes resolve to the camera's Device, so they go through the same conversion
            // and Undefined user group as any other Device write.
            return SetParametersAsync(camera.Device, parameters, ct);
        }

        /// <summary>
        /// This is the single place where this class turns a Device into a VapixDevice; every
        /// Device-based method awaits it before sending its request.
        /// </summary>
        private Task<VapixDevice> ToVapixDeviceAsync(Device device)
        {
            return toVapixDeviceConverter.ToVapixDeviceAsync(device);
        }
    }
}
