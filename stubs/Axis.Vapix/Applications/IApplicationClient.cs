// Stand-in for the maker's Axis.Vapix device API: the application (ACAP) client of a device.
namespace Axis.Vapix.Applications
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    public interface IApplicationClient
    {
        Task<ApplicationControlResult> RemoveApplicationAsync(VapixDevice device, string applicationName, CancellationToken ct);

        Task<ApplicationUploadResult> UploadApplicationAsync(VapixDevice device, Func<Stream> application, CancellationToken ct);

        Task<ApplicationResult> SetApplicationConfigurationAsync(VapixDevice device, string applicationName, XDocument configuration, CancellationToken ct);

        Task<XDocument> GetApplicationConfigurationAsync(VapixDevice device, string applicationName, CancellationToken ct);

        Task<LicenseKeyUploadResult> UploadAndInstallLicenseKeyAsync(VapixDevice device, Stream licenseKey, string applicationName, CancellationToken ct);

        Task<ApplicationControlResult> StartApplicationAsync(VapixDevice device, string applicationName, CancellationToken ct);

        Task<ApplicationControlResult> StopApplicationAsync(VapixDevice device, string applicationName, CancellationToken ct);

        Task<IEnumerable<CameraApplication>> ListInstalledApplicationsAsync(VapixDevice device, CancellationToken ct);

        Task<IEnumerable<CameraApplicationV2>> ListInstalledApplicationsV2Async(VapixDevice device, CancellationToken ct);
    }
}
