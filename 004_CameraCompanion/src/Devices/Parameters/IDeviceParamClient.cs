using System;
using System.Diagnostics.CodeAnalysis;
using Axis.Vapix;
using Axis.Vapix.Param;

namespace CameraCompanion.Devices.Parameters
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Param.ParameterDefinitions;
    using Cameras.ImageSettings;

    /// <summary>
    /// Reads, writes, adds and removes device parameters and their definitions, and through
    /// IImageSettingsPersister also stores image settings.
    /// </summary>
    public interface IDeviceParamClient : IImageSettingsPersister
    {
        /// <summary>
        /// Gets all parameters for the specified device.
        /// </summary>
        /// <param name="device">Device.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Parameter collection containing name/value pairs.</returns>
        Task<NameValueCollection> GetAllParametersAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Gets parameters for the specified device.
        /// </summary>
        /// <param name="device">Device.</param>
        /// <param name="userGroup">User group to get parameters with.</param>
        /// <param name="parameters">Parameter identifiers.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <param name="httpTimeout">Optional timeout. When left null the default device timeout is used.</param>
        /// <returns>Parameter collection containing name/value pairs.</returns>
        Task<NameValueCollection> GetParametersAsync(Device device, UserGroup userGroup, IEnumerable<string> parameters, CancellationToken ct, TimeSpan? httpTimeout = null);

        /// <summary>
        /// Gets parameters for the specified device.
        /// </summary>
        /// <param name="vapixDevice">Vapix Device.</param>
        /// <param name="parameters">Parameter identifiers.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <param name="userGroup">User group to get parameters with.</param>
        /// <param name="httpTimeout">Optional timeout. When left null the default device timeout is used.</param>
        /// <returns>Parameter collection containing name/value pairs.</returns>
        Task<NameValueCollection> GetParametersAsync(VapixDevice vapixDevice, IEnumerable<string> parameters, CancellationToken ct, UserGroup userGroup = UserGroup.Root, TimeSpan? httpTimeout = null);

        /// <summary>
        /// Gets parameters for the specified device.
        /// </summary>
        /// <param name="connectionInfo">Connection info.</param>
        /// <param name="credential">Credential.</param>
        /// <param name="userGroup">User group to get parameters with.</param>
        /// <param name="parameters">Parameter identifiers.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <param name="httpTimeout">Optional timeout. When left null the default device timeout is used.</param>
        /// <returns>Parameter collection containing name/value pairs.</returns>
        [SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings",
            Justification = "Data is obtained from a user")]
        Task<NameValueCollection> GetParametersAsync(DeviceConnection.ConnectionInfo connectionInfo, NetworkCredential credential, UserGroup userGroup, IEnumerable<string> parameters, CancellationToken ct, TimeSpan? httpTimeout = null);

        /// <summary>
        /// Gets parameters for the specified device.
        /// </summary>
        /// <param name="device">Device.</param>
        /// <param name="parameters">Parameter identifiers.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <param name="httpTimeout">Optional timeout. When left null the default device timeout is used.</param>
        /// <returns>Parameter collection containing name/value pairs.</returns>
        Task<NameValueCollection> GetParametersAsync(Device device, IEnumerable<string> parameters, CancellationToken ct, TimeSpan? httpTimeout = null);

        /// <summary>
        /// Writes the name/value pairs directly to an already resolved VapixDevice, skipping the
        /// Device-to-VapixDevice conversion the Device overload needs.
        /// </summary>
        Task SetParametersAsync(VapixDevice vapixDevice, NameValueCollection parameters, CancellationToken ct);

        /// <summary>
        /// Sets the specified parameters for the specified device.
        /// </summary>
        /// <param name="device">Device.</param>
        /// <param name="parameters">Collection containing parameter name/value pairs.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Task.</returns>
        Task SetParametersAsync(Device device, NameValueCollection parameters, CancellationToken ct);

        /// <summary>
        /// Try to change the specified parameters for the specified device.
        /// </summary>
        /// <param name="device">Device.</param>
        /// <param name="parameters">Collection containing parameter name/value pairs.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Task.</returns>
        Task TrySetParametersAsync(Device device, NameValueCollection parameters, CancellationToken ct);

        /// <summary>
        /// Add parameter(s) to a device
        /// </summary>
        /// <param name="device">Device</param>
        /// <param name="parentGroup">Parent group, e.g. root.Network.VideoSender.CurrentReceivers</param>
        /// <param name="parameterTemplate">Template variable, e.g. Address</param>
        /// <param name="parameters">Parameters to add, including values. Each key will be prepended with the parentGroup e.g. 'Data[1].Address</param>
        /// <param name="ct">Cancellation token</param>
        Task<string> AddParametersAsync(Device device, string parentGroup, string parameterTemplate, NameValueCollection parameters, CancellationToken ct);

        /// <summary>
        /// Removes the specified device parameters.
        /// </summary>
        /// <param name="device">Device.</param>
        /// <param name="parameters">Parameters to remove.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Task</returns>
        Task RemoveParametersAsync(Device device, IList<string> parameters, CancellationToken ct);

        /// <summary>
        /// Removes parameters using raw connection info and credentials, for use when no Device
        /// record is available for the target.
        /// </summary>
        Task RemoveParametersAsync(DeviceConnection.ConnectionInfo connectionInfo, NetworkCredential credentials, IList<string> parameters, CancellationToken ct);

        /// <summary>
        /// Gets the specified parameter definitions.
        /// </summary>
        /// <param name="device">Device.</param>
        /// <param name="filter">
        /// Optional filter that selects the parameter definitions to get.
        /// The filter must end in either '&amp;' or a '.'. null means no filtering is applied. 
        /// </param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Parameter definitions.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords",
            MessageId = "Param", Justification = "Param is the name used for parametrs")]
        Task<ParameterTree> GetParameterDefinitionsAsync(Device device, string filter, CancellationToken ct);

        /// <summary>
        /// Gets definitions only for the named parameters, unlike the filter overload that selects
        /// them by prefix.
        /// </summary>
        Task<ParameterTree> GetParameterDefinitionsAsync(Device device, IReadOnlyList<string> parameters, CancellationToken ct);

        /// <summary>
        /// Same as the Device overload but takes an already resolved VapixDevice.
        /// </summary>
        Task<ParameterTree> GetParameterDefinitionsAsync(VapixDevice device, IReadOnlyList<string> parameters, CancellationToken ct);
    }
}
