using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Common.OS;
using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates.Private
{
    /// <summary>
    /// The version feed answers with the latest product version as plain text, e.g. "1.4.2.0".
    /// A newer version than this program's raises <see cref="NewUpdateAvailable"/>; the installer
    /// is fetched then and started when the user asks for the update.
    /// </summary>
    [SingleInstance]
    internal class ProductUpdatesService : IProductUpdatesService
    {
        private const string InstallerFileName = "ObbeViaSetup.exe";

        private readonly IProductUpdateAddress productUpdateAddress;
        private readonly IVersionInfo versionInfo;
        private readonly IIsInitialUpdateCheckSettings isInitialUpdateCheckSettings;
        private readonly IUpdateCheckPerformedSetting updateCheckPerformedSetting;
        private readonly IInstallerDownloader installerDownloader;
        private readonly IProductVersionParser productVersionParser;
        private readonly IShell shell;

        public ProductUpdatesService(
            IProductUpdateAddress productUpdateAddress,
            IVersionInfo versionInfo,
            IIsInitialUpdateCheckSettings isInitialUpdateCheckSettings,
            IUpdateCheckPerformedSetting updateCheckPerformedSetting,
            IInstallerDownloader installerDownloader,
            IProductVersionParser productVersionParser,
            IShell shell)
        {
            this.productUpdateAddress = productUpdateAddress;
            this.versionInfo = versionInfo;
            this.isInitialUpdateCheckSettings = isInitialUpdateCheckSettings;
            this.updateCheckPerformedSetting = updateCheckPerformedSetting;
            this.installerDownloader = installerDownloader;
            this.productVersionParser = productVersionParser;
            this.shell = shell;
        }

        public event EventHandler<NewUpdateEventArgs> NewUpdateAvailable;

        private static string InstallerPath => Path.Combine(Path.GetTempPath(), InstallerFileName);

        public async Task<UpdateResult> CheckForUpdateAsync(bool isUpdateInitiatedByUser, CancellationToken ct)
        {
            string answer;
            try
            {
                using (var client = new HttpClient())
                using (var response = await client.GetAsync(productUpdateAddress.UpdateServerAddress, ct).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    answer = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
                return UpdateResult.Canceled;
            }
            catch (Exception exception) when (exception is HttpRequestException || exception is OperationCanceledException)
            {
                Log.Info("Update server could not be reached. {0}", exception.Message);
                return UpdateResult.NoContact;
            }

            // The first answered check ends the initial state the feed address marks.
            isInitialUpdateCheckSettings.Value = false;
            updateCheckPerformedSetting.Value = DateTime.Now;

            if (!Version.TryParse(answer?.Trim(), out var latestVersion))
            {
                Log.Warn("Update server answered no version: '{0}'", answer);
                return UpdateResult.Error;
            }

            var currentVersion = versionInfo.Value.ProductVersion;
            Log.Info("Latest version {0}, running version {1}.", latestVersion, currentVersion);
            if (!IsNewer(latestVersion, currentVersion))
            {
                return UpdateResult.UpToDate;
            }

            NewUpdateAvailable?.Invoke(this, new NewUpdateEventArgs(isUpdateInitiatedByUser));
            return UpdateResult.NewVersionExists;
        }

        public async Task CheckForUpdateAndDownloadAsync(CancellationToken ct)
        {
            if (await CheckForUpdateAsync(false, ct).ConfigureAwait(false) == UpdateResult.NewVersionExists)
            {
                await DownloadInstallerAsync().ConfigureAwait(false);
            }
        }

        public async Task DownloadLatestVersionAsync()
        {
            // An installer fetched earlier is used when it is newer than this program; otherwise
            // it is fetched again.
            if (!IsInstallerNewer() && !await DownloadInstallerAsync().ConfigureAwait(false))
            {
                return;
            }

            await shell.StartAsync(InstallerPath).ConfigureAwait(false);
        }

        private async Task<bool> DownloadInstallerAsync()
        {
            try
            {
                return await installerDownloader.DownloadLatestVersionAsync(InstallerPath).ConfigureAwait(false) && IsInstallerNewer();
            }
            catch (Exception exception) when (exception.IsNotFatal())
            {
                Log.Warn("Installer could not be downloaded. {0}", exception);
                return false;
            }
        }

        private bool IsInstallerNewer()
        {
            return File.Exists(InstallerPath)
                   && productVersionParser.TryParseProductVersion(InstallerPath, out var installerVersion)
                   && IsNewer(installerVersion, versionInfo.Value.ProductVersion);
        }

        private static bool IsNewer(Version candidate, Version current)
        {
            // Missing parts count as 0, so 1.4 and 1.4.0.0 are the same version.
            return Normalize(candidate) > Normalize(current ?? new Version(0, 0));
        }

        private static Version Normalize(Version version)
        {
            return new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
        }
    }
}
