using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private;
using CameraCompanion.ApplicationWindow.Menu.Private.SystemReport.ZipArchive;
using CameraCompanion.ApplicationWindow.Menu.ProductUpdates;
using CameraCompanion.ApplicationWindow.Menu.ProductUpdates.Private;
using CameraCompanion.Settings;
using Common.Localization;
using Common.Settings;
using Common.Settings.Private;
using Ionic.Zip;
using Xunit;

namespace ObbeVia.Tests
{
    public partial class MenuSettingsTests
    {
        // The setting as a run would give it: the mail server on this machine.
        private class LocalMailServer : IFeedbackMailServerSetting
        {
            public LocalMailServer(string value) { Value = value; }
            public string DefaultValue => Value;
            public string Value { get; }
            public void WriteSetting() { }
            public void SetSettingsService(Common.Settings.ISettingsService settingsService) { }
        }

        /// <summary>
        /// Minimal SMTP listener on 127.0.0.1: accepts one mail and returns its DATA text.
        /// </summary>
        private static async Task<string> ReceiveOneMailAsync(TcpListener listener)
        {
            using (var client = await listener.AcceptTcpClientAsync())
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
            {
                var data = new StringBuilder();
                await writer.WriteLineAsync("220 localhost");
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    if (line.StartsWith("DATA", StringComparison.OrdinalIgnoreCase))
                    {
                        await writer.WriteLineAsync("354 go on");
                        while ((line = await reader.ReadLineAsync()) != ".")
                        {
                            data.AppendLine(line);
                        }
                        await writer.WriteLineAsync("250 queued");
                    }
                    else if (line.StartsWith("QUIT", StringComparison.OrdinalIgnoreCase))
                    {
                        await writer.WriteLineAsync("221 bye");
                        break;
                    }
                    else
                    {
                        await writer.WriteLineAsync("250 ok");
                    }
                }
                return data.ToString();
            }
        }

        // File names and folders the program's ApplicationSettings.cs gives; that file waits for other parts.
        private class PathValue : ProductSetting<string>, IApplicationDataPath, ICurrentUserApplicationDataPath, IApplicationSettingsFileName, IUserSettingsFileName, IUserSiteSettingsFileName, IApplicationSiteSettingsFileName
        {
            public PathValue(string value) : base(value) { }
        }

        private class SettingsVersion : ProductSetting<int>, ISettingsVersion
        {
            public SettingsVersion() : base(2) { }
        }

        private class VersionInfo : ProductSetting<AssemblyInfo>, IVersionInfo
        {
            public VersionInfo(string version) : base(new AssemblyInfo(null, "Company", null, null, "ObbeVia", new Version(version))) { }
        }

        private class IsInitialUpdateCheck : ApplicationSetting<bool>, IIsInitialUpdateCheckSettings
        {
            public IsInitialUpdateCheck() : base(true) { }
        }

        private class English : ILanguageService
        {
            public Language GetSelectedLanguage() => new Language("en");
            public string GetSelectedLanguageCode() => "en";
            public string GetSelectedLanguageEnglish() => "English";
            public void UpdateLanguage(Language language) { }
            public IReadOnlyList<Language> GetInstalledLanguages() => new[] { GetSelectedLanguage() };
        }

        /// <summary>The program's settings service over the settings files of the folder, as a new start builds it.</summary>
        private static ISettingsService StartSettings(string folder)
        {
            var serializer = new SettingsSerializer();
            var upgrade = new SettingsUpgradeService();
            var version = new SettingsVersion();
            var path = new PathValue(folder);
            var currentSite = new CurrentSite();
            var service = new SettingsService(
                new ApplicationSettingsRepository(new ApplicationSettingsFileHandler(path, new PathValue("ApplicationSettings.xml")), serializer, upgrade, version),
                new UserSettingsRepository(new UserSettingsFileHandler(path, new PathValue("UserSettings.xml")), serializer, upgrade, version),
                new Lazy<IUserSiteSettingsRepository>(() => new UserSiteSettingsRepository(new UserSiteSettingsFileHandler(path, new PathValue("UserSiteSettings.xml")), serializer, upgrade, version, currentSite)),
                new Lazy<IApplicationSiteSettingsRepository>(() => new ApplicationSiteSettingsRepository(new ApplicationSiteSettingsFileHandler(path, new PathValue("ApplicationSiteSettings.xml")), serializer, upgrade, version, currentSite)));
            currentSite.SetSettingsService(service);
            return service;
        }

        private static T On<T>(T setting, ISettingsService service) where T : ISetting
        {
            setting.SetSettingsService(service);
            return setting;
        }

        [Fact]
        public void ApplicationSettingsAreKeptAcrossARestart()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ObbeViaSettings_" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var checkedAt = new DateTime(2026, 12, 1, 8, 30, 0);
                var first = StartSettings(folder);
                On(new UpdateCheckPerformed(), first).Value = checkedAt;
                On(new RecordingsVolumeSetting(), first).Value = 40;

                var second = StartSettings(folder);
                Assert.Equal(checkedAt, On(new UpdateCheckPerformed(), second).Value);
                Assert.Equal(40, On(new RecordingsVolumeSetting(), second).Value);
                Assert.True(File.Exists(Path.Combine(folder, "ApplicationSettings.xml")));
                Assert.True(File.Exists(Path.Combine(folder, "UserSettings.xml")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Version feed on 127.0.0.1 answering every request with the version; the update address setting
        /// points at it. Returns the service and the requests the feed saw.
        /// </summary>
        private static async Task<(UpdateResult result, bool raised, List<string> requests, bool stillInitial)> CheckAgainstFeedAsync(string latestVersion, string runningVersion)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var requests = new List<string>();
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ObbeViaUpdates_" + Guid.NewGuid().ToString("N"))).FullName;
            using (var feed = new HttpListener())
            {
                feed.Prefixes.Add("http://127.0.0.1:" + port + "/");
                feed.Start();
                var serving = Task.Run(async () =>
                {
                    var context = await feed.GetContextAsync();
                    requests.Add(context.Request.Url.PathAndQuery);
                    var body = Encoding.ASCII.GetBytes(latestVersion);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });
                try
                {
                    var settings = StartSettings(folder);
                    settings.WriteSetting(new UpdateServerAddress(), "http://127.0.0.1:" + port + "/r?keyword=prodversion&current={0}&os={1}&lang={2}");
                    var versionInfo = new VersionInfo(runningVersion);
                    var initial = On(new IsInitialUpdateCheck(), settings);
                    var address = new ProductUpdateAddress(On(new UpdateServerAddress(), settings), versionInfo, new OSVersion(), new English(), initial);
                    var service = new ProductUpdatesService(address, versionInfo, initial, On(new UpdateCheckPerformed(), settings), null, new ProductVersionParser(), null);
                    var raised = false;
                    service.NewUpdateAvailable += (sender, e) => raised = true;

                    var result = await service.CheckForUpdateAsync(true, CancellationToken.None);
                    await serving;
                    return (result, raised, requests, initial.Value);
                }
                finally
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public async Task NewerVersionOnTheFeedRaisesTheUpdateEvent()
        {
            var check = await CheckAgainstFeedAsync("1.5.0.0", "1.4.2.0");

            Assert.Equal(UpdateResult.NewVersionExists, check.result);
            Assert.True(check.raised);
            Assert.Contains("current=1.4.2.0", check.requests.Single());
            Assert.EndsWith("&lang=en&initial", check.requests.Single());
            Assert.False(check.stillInitial);
        }

        [Fact]
        public async Task SameVersionWithFewerPartsIsUpToDate()
        {
            var check = await CheckAgainstFeedAsync("1.4", "1.4.0.0");

            Assert.Equal(UpdateResult.UpToDate, check.result);
            Assert.False(check.raised);
        }
    }
}
