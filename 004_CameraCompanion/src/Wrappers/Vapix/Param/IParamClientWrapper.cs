using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Param;
using Axis.Vapix.Param.ParameterDefinitions;
using CameraCompanion.Cameras.ImageSettings;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Wrappers.Vapix.Param
{
    /// <summary>
    /// Parameter HTTP client wrapper.
    /// </summary>
    public interface IParamClientWrapper : IImageSettingsPersister
    {
        /// <summary>        
        /// Gets all parameters.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="NameValueCollection"/>.</returns>
        Task<NameValueCollection> GetAllParametersAsync(Device device, CancellationToken ct);


        /// <summary>
        /// Gets parameters with specified user privileges.
        /// </summary>        
        /// <param name="device">Target device.</param>
        /// <param name="userGroup">User privileges.</param>
        /// <param name="parameters">Parameters to get.</param>
        /// <param name="httpTimeout">Optional HTTP timeout</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns></returns>
        Task<NameValueCollection> GetParametersAsync(Device device, UserGroup userGroup,
            IEnumerable<string> parameters, CancellationToken ct, TimeSpan? httpTimeout = null);


        /// <summary>
        /// Gets parameters from a <see cref="VapixDevice"/>. Suitable for when the device has not been 
        /// discovered so a <see cref="Device"/> object does not exist yet.
        /// User privileges for the request may optionally be provided in this overload.
        /// </summary>
        /// <param name="vapixDevice">Device Vapix information.</param>
        /// <param name="parameters">Parameters to get.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <param name="userGroup">Optional User privileges for the request as <see cref="UserGroup"/>.</param>
        /// <param name="httpTimeout">Optional HTTP timeout</param>
        /// <returns><see cref="NameValueCollection"/>.</returns>
        Task<NameValueCollection> GetParametersAsync(VapixDevice vapixDevice, IEnumerable<string> parameters,
            CancellationToken ct, UserGroup userGroup = UserGroup.Unset, TimeSpan? httpTimeout = null);


        /// <summary>
        /// Gets parameters from a device using either <see cref="ConnectionInfo"/> or a <see cref="Device"/> object.
        /// </summary>
        /// <remarks>
        /// Either a <see cref="ConnectionInfo"/> object and <see cref="NetworkCredential"/> can be provided or a 
        /// <see cref="Device"/> object to perform the request.
        /// If <see cref="ConnectionInfo"/> object is null, then <see cref="ConnectionInfo"/> and 
        /// <see cref="NetworkCredential"/> will be picked from the device.
        /// </remarks>
        /// <param name="connectionInfo">Connection protocol, IP address and port.</param>
        /// <param name="credential">Username and password.</param> 
        /// <param name="userGroup">User privileges.</param>
        /// <param name="parameters">Parameters to get.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <param name="httpTimeout">Optional HTTP timeout</param>
        /// <returns><see cref="NameValueCollection"/>.</returns>
        Task<NameValueCollection> GetParametersAsync(ConnectionInfo connectionInfo, NetworkCredential credential,
            UserGroup userGroup, IEnumerable<string> parameters, CancellationToken ct, TimeSpan? httpTimeout = null);


        /// <summary>
        /// Gets parameters from device.
        /// </summary>
        /// <remarks>
        /// Parameters are fetched with the same user level as used for the connection.
        /// </remarks>
        /// <param name="device">Target device.</param>
        /// <param name="parameters">Parameters to get.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <param name="httpTimeout">Optional HTTP timeout</param>
        /// <returns>A <see cref="NameValueCollection"/> containing returned HTTP key value pairs.</returns>
        Task<NameValueCollection> GetParametersAsync(Device device, IEnumerable<string> parameters,
            CancellationToken ct = default, TimeSpan? httpTimeout = null);

        /// <summary>
        /// Sets parameter using a <see cref="VapixDevice"/> (typically when establishing
        /// the connection, a <see cref="Device"/> may not exist yet).
        /// </summary>
        /// <param name="parameters">Parameters to set.</param>
        /// <param name="vapixDevice">Device Vapix information.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task SetParametersAsync(VapixDevice vapixDevice, NameValueCollection parameters, CancellationToken ct);


        /// <summary>
        /// Sets parameters.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="parameters">Parameters to set.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>        
        Task SetParametersAsync(Device device, NameValueCollection parameters, CancellationToken ct = default);


        /// <summary>
        /// Tries to set parameters and swallows any exceptions. Logging is done when an exception occurs.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="parameters">Parameters to set.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task TrySetParametersAsync(Device device, NameValueCollection parameters, CancellationToken ct);


        /// <summary>
        /// Adds a parameter.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="parentGroup">Parent group, i.e VideoSource.</param>
        /// <param name="parameterTemplate">Parameter template, i.e MyOwnVideoProfile.</param>
        /// <param name="parameters">Parameters to set.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns>Added variable, i.e C3 in Camera1.Profile.C3.</returns>
        Task<string> AddParametersAsync(Device device, string parentGroup, string parameterTemplate, 
            NameValueCollection parameters, CancellationToken ct);


        /// <summary>
        /// Removes parameters.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="parameters">Parameters to remove.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task RemoveParametersAsync(Device device, IList<string> parameters, CancellationToken ct);

        /// <summary>
        /// Removes parameters using alternative connectionInfo and credentials.
        /// </summary>
        /// <param name="connectionInfo">Device connection information.</param>
        /// <param name="credentials">Device authentication information.</param>
        /// <param name="parameters">Parameters to remove.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task RemoveParametersAsync(ConnectionInfo connectionInfo, NetworkCredential credentials,
            IList<string> parameters, CancellationToken ct);

        /// <summary>
        /// Discovers existing parameters on device, extra meta data per parameter include valid values, simple type, max length, and more.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="filter">Filter on wanted parameters.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <remarks>
        /// Empty result does NOT mean this feature is unsupported, it could be lack of rights using Get_Params.cgi (set to ViewerAccess).
        /// </remarks>
        Task<ParameterTree> GetParameterDefinitionsAsync(Device device, string filter, CancellationToken ct);


        /// <summary>
        /// Discovers existing parameters on device, extra meta data per parameter include valid values, simple type, max length, and more.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="parameters">Parameters to filter by.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <remarks>
        /// Empty result does NOT mean this feature is unsupported, it could be lack of rights using Get_Params.cgi (set to ViewerAccess).
        /// </remarks>
        Task<ParameterTree> GetParameterDefinitionsAsync(Device device, IReadOnlyList<string> parameters, CancellationToken ct);
    }
}
