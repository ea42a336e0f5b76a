using Axis.Vapix.Applications;
using CameraCompanion.Devices;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace CameraCompanion.Wrappers.Vapix.Application
{
    /// <summary>
    /// Application HTTP client wrapper.
    /// </summary>
    public interface IApplicationClientWrapper
    {
        /// <summary>
        /// Gets application configuration.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="applicationName">Application name.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns>Configuration content.</returns>
        Task<XDocument> GetApplicationConfigurationAsync(Device device, string applicationName, CancellationToken ct);


        /// <summary>
        /// Gets all installed applications.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="IEnumerable{CameraApplication}"/>.</returns>
        Task<IEnumerable<CameraApplication>> ListInstalledApplicationsAsync(Device device, CancellationToken ct);


        /// <summary>
        /// Gets all installed applications.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="IEnumerable{CameraApplicationV2}"/>.</returns>
        Task<IEnumerable<CameraApplicationV2>> ListInstalledApplicationsV2Async(Device device, CancellationToken ct);


        /// <summary>
        /// Removes an application.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="applicationName">Application name.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="ApplicationControlResult"/></returns>
        Task<ApplicationControlResult> RemoveApplicationAsync(Device device, string applicationName, CancellationToken ct);


        /// <summary>
        /// Sets application configuration.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="applicationName">Application name.</param>
        /// <param name="configuration">Configuration as <see cref="XDocument"/>.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="ApplicationResult"/></returns>
        Task<ApplicationResult> SetApplicationConfigurationAsync(Device device, string applicationName,
            XDocument configuration, CancellationToken ct);


        /// <summary>
        /// Starts an application.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="applicationName">Application name.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="ApplicationControlResult"/></returns>
        Task<ApplicationControlResult> StartApplicationAsync(Device device, string applicationName, CancellationToken ct);


        /// <summary>
        /// Stops an application.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="applicationName">Application name.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="ApplicationControlResult"/></returns>
        Task<ApplicationControlResult> StopApplicationAsync(Device device, string applicationName, CancellationToken ct);

        /// <summary>
        /// Install license key.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="licenseKey">Key as <see cref="Stream"/>.</param>
        /// <param name="applicationName">Application name.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="LicenseKeyUploadResult"/>.</returns>
        Task<LicenseKeyUploadResult> UploadAndInstallLicenseKeyAsync(Device device, Stream licenseKey, string applicationName, CancellationToken ct);

        /// <summary>
        /// Uploads application EAP file.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="application">Application content.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns>An instance of <see cref="ApplicationUploadResult"/>.</returns>
        Task<ApplicationUploadResult> UploadApplicationAsync(Device device, Stream application, CancellationToken ct);
    }
}
