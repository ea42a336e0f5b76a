// Stand-in for the maker's Axis.Vapix device API: the application (ACAP) client answered by the
// simulated device. An upload is a gzip'ed tar package holding package.conf (APPNAME, APPID, PACKAGENAME,
// APPMAJORVERSION, APPMINORVERSION, APPMICROVERSION); the device installs it stopped.
namespace Axis.Vapix.Applications
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using Axis.Vapix.Simulation;

    public class ApplicationClient : IApplicationClient
    {
        public Task<ApplicationControlResult> RemoveApplicationAsync(VapixDevice device, string applicationName, CancellationToken ct)
            => Control(device, applicationName, ct, (simulated, app) =>
            {
                simulated.Applications.Remove(app);
                return ApplicationControlResult.Ok;
            });

        public Task<ApplicationControlResult> StartApplicationAsync(VapixDevice device, string applicationName, CancellationToken ct)
            => Control(device, applicationName, ct, (simulated, app) =>
            {
                if (app.Running)
                {
                    return ApplicationControlResult.ApplicationAlreadyRunning;
                }

                if (!app.Licensed)
                {
                    return ApplicationControlResult.CouldNotStartApplication;
                }

                app.Running = true;
                return ApplicationControlResult.Ok;
            });

        public Task<ApplicationControlResult> StopApplicationAsync(VapixDevice device, string applicationName, CancellationToken ct)
            => Control(device, applicationName, ct, (simulated, app) =>
            {
                if (!app.Running)
                {
                    return ApplicationControlResult.ApplicationNotRunning;
                }

                app.Running = false;
                return ApplicationControlResult.Ok;
            });

        public Task<ApplicationUploadResult> UploadApplicationAsync(VapixDevice device, Func<Stream> application, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            var conf = ReadPackageConf(application());
            if (conf == null || !conf.TryGetValue("APPNAME", out var name))
            {
                return Task.FromResult(ApplicationUploadResult.Failure);
            }

            lock (simulated.Applications)
            {
                simulated.Applications.RemoveAll(a => a.Name == name);
                simulated.Applications.Add(new SimulatedApplication
                {
                    Name = name,
                    ApplicationId = conf.TryGetValue("APPID", out var id) ? id : null,
                    NiceName = conf.TryGetValue("PACKAGENAME", out var nice) ? nice : name,
                    Version = PackageVersion(conf),
                });
            }

            return Task.FromResult(ApplicationUploadResult.Ok);
        }

        public Task<ApplicationResult> SetApplicationConfigurationAsync(VapixDevice device, string applicationName, XDocument configuration, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var app = Find(SimulatedDevices.Authorize(device, UserGroup.Admin), applicationName);
            if (app == null)
            {
                return Task.FromResult(new ApplicationResult(false, "NotFound", $"Application {applicationName} is not installed."));
            }

            app.Configuration = new XDocument(configuration);
            return Task.FromResult(new ApplicationResult(true));
        }

        public Task<XDocument> GetApplicationConfigurationAsync(VapixDevice device, string applicationName, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var app = Find(SimulatedDevices.Authorize(device, UserGroup.Admin), applicationName)
                ?? throw new VapixProtocolException($"Application {applicationName} is not installed.", System.Net.HttpStatusCode.NotFound);
            return Task.FromResult(app.Configuration == null ? new XDocument(new XElement("config")) : new XDocument(app.Configuration));
        }

        /// <summary>Any non-empty key licenses the installed application.</summary>
        public Task<LicenseKeyUploadResult> UploadAndInstallLicenseKeyAsync(VapixDevice device, Stream licenseKey, string applicationName, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var app = Find(SimulatedDevices.Authorize(device, UserGroup.Admin), applicationName);
            if (app == null || licenseKey == null || licenseKey.ReadByte() < 0)
            {
                return Task.FromResult(LicenseKeyUploadResult.Failure);
            }

            app.Licensed = true;
            return Task.FromResult(LicenseKeyUploadResult.Ok);
        }

        public Task<IEnumerable<CameraApplication>> ListInstalledApplicationsAsync(VapixDevice device, CancellationToken ct)
            => Task.FromResult(List(device, ct).Select(a => new CameraApplication(a.Name, a.NiceName, a.Version, Status(a), a.Name)).ToList().AsEnumerable());

        public Task<IEnumerable<CameraApplicationV2>> ListInstalledApplicationsV2Async(VapixDevice device, CancellationToken ct)
            => Task.FromResult(List(device, ct).Select(a => new CameraApplicationV2(a.Name, string.Empty, Status(a), a.Licensed ? ApplicationLicenseStatus.Valid : ApplicationLicenseStatus.Invalid, a.ApplicationId ?? a.Name, a.Version, string.Empty, a.NiceName, DateTime.MaxValue, string.Empty)).ToList().AsEnumerable());

        private static ApplicationStatus Status(SimulatedApplication app)
            => !app.Licensed ? ApplicationStatus.LicenseError : app.Running ? ApplicationStatus.Running : ApplicationStatus.Stopped;

        private static List<SimulatedApplication> List(VapixDevice device, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device);
            lock (simulated.Applications)
            {
                return simulated.Applications.ToList();
            }
        }

        private static SimulatedApplication Find(SimulatedDevice simulated, string name)
        {
            lock (simulated.Applications)
            {
                return simulated.Applications.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.Ordinal));
            }
        }

        private static Task<ApplicationControlResult> Control(VapixDevice device, string applicationName, CancellationToken ct, Func<SimulatedDevice, SimulatedApplication, ApplicationControlResult> action)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            var app = Find(simulated, applicationName);
            if (app == null)
            {
                return Task.FromResult(ApplicationControlResult.NotFound);
            }

            lock (simulated.Applications)
            {
                return Task.FromResult(action(simulated, app));
            }
        }

        /// <summary>APPMAJORVERSION.APPMINORVERSION.APPMICROVERSION of a package.conf (0 for a part it lacks).</summary>
        internal static string PackageVersion(Dictionary<string, string> conf)
            => string.Join(".", new[] { "APPMAJORVERSION", "APPMINORVERSION", "APPMICROVERSION" }.Select(k => conf.TryGetValue(k, out var v) ? v : "0"));

        /// <summary>The KEY="value" lines of package.conf in a gzip'ed tar, or null when the package holds none.</summary>
        internal static Dictionary<string, string> ReadPackageConf(Stream package)
        {
            try
            {
                var tar = new MemoryStream();
                using (var gzip = new GZipStream(package, CompressionMode.Decompress, true))
                {
                    gzip.CopyTo(tar);
                }

                var bytes = tar.ToArray();
                for (var offset = 0; offset + 512 <= bytes.Length;)
                {
                    var name = Encoding.ASCII.GetString(bytes, offset, 100).TrimEnd('\0');
                    if (name.Length == 0)
                    {
                        break;
                    }

                    var size = Convert.ToInt32(Encoding.ASCII.GetString(bytes, offset + 124, 12).Trim('\0', ' '), 8);
                    if (Path.GetFileName(name) == "package.conf")
                    {
                        return Encoding.UTF8.GetString(bytes, offset + 512, size)
                            .Split('\n')
                            .Select(line => line.Trim().Split(new[] { '=' }, 2))
                            .Where(pair => pair.Length == 2)
                            .GroupBy(pair => pair[0].Trim())
                            .ToDictionary(g => g.Key, g => g.Last()[1].Trim().Trim('"'));
                    }

                    offset += 512 + ((size + 511) / 512 * 512);
                }
            }
            catch (InvalidDataException)
            {
            }

            return null;
        }
    }
}
