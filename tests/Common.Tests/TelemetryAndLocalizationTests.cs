using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Common.Localization.Private;
using Common.OS.Private;
using Common.Telemetry;
using Common.Telemetry.Private;
using Microsoft.Win32;
using Telvonex.Telemetry;
using Xunit;

namespace Common.Tests
{
    // SystemInformationService reads the screens through WinForms, which needs an X display under Mono.
    internal class ScreenlessSystemInformation : ISystemInformationService
    {
        private readonly SystemInformationService system = new SystemInformationService();
        public string GetOperatingSystem() => system.GetOperatingSystem();
        public string GetSystemType() => system.GetSystemType();
        public string GetOperatingSystemLanguage() => system.GetOperatingSystemLanguage();
        public string GetCpu() => system.GetCpu();
        public int GetRamSizeGB() => system.GetRamSizeGB();
        public string GetGpu() => system.GetGpu();
        public string GetGpuDriverVersion() => system.GetGpuDriverVersion();
        public int GetNumberOfScreens() => 1;
        public string GetHighestResolution() => "1920x1080";
    }

    public class TelemetryAndLocalizationTests
    {
        private const string ApplicationKeyName = @"SOFTWARE\Telvonex Communications\TELVONEX Companion";

        private static LanguageService CreateLanguageService(string programFolder, PreferredLanguage preferred) =>
            new LanguageService(preferred, new LanguageRegistryReader(new RegistryReader()), new DirectoryHelper(), new Value(programFolder), new LanguageSetting());

        [Fact]
        public void TrackRecordsEventsWithIdsAndTheSettingTurnsItOff()
        {
            var trackId = Guid.NewGuid().ToString();
            using (var key = Registry.LocalMachine.CreateSubKey(ApplicationKeyName))
            {
                key.SetValue("TrackId", trackId);
            }

            try
            {
                var service = TestSettings.CreateService(TestSettings.NewFolder(), new CurrentSite());
                var context = new TelemetryContext(new SystemInformationService(), new ProductVersionProvider(), new TrackIdProvider(new RegistryReader()), new SessionIdProvider());
                var instance = new TelemetryInstance(context) { FilePath = Path.Combine(TestSettings.NewFolder(), "telemetry.log") };
                var sendTelemetry = new SendTelemetry().With(service);
                new Track(instance, sendTelemetry, new ScreenlessSystemInformation(), CreateLanguageService(TestSettings.NewFolder(), new PreferredLanguage().With(service)));

                Track.Event(TelemetryCategory.Usage, TelemetryLabel.CommandEvent, TrackData.Create().AddName("Add camera").Add("SiteId", new AnonymousId("site-1").Value));

                var item = instance.PendingItems.Single();
                Assert.Equal(TelemetryCategory.Usage.ToInvariantString(), item.Category);
                Assert.Equal(TelemetryLabelStringConverter.GetString(TelemetryLabel.CommandEvent), item.Label);
                Assert.Equal(context.SessionId, item.Properties["SessionId"]);
                Assert.Equal(trackId, item.Properties["TrackId"]);
                Assert.Equal("site-1", item.Properties["SiteId"]);

                new TelemetrySettingService(sendTelemetry, instance).Disable();
                Track.Event(TelemetryCategory.Usage, TelemetryLabel.CommandEvent);
                Assert.Empty(instance.PendingItems);
                Assert.False(new SendTelemetry().With(service).Value);
            }
            finally
            {
                using (var key = Registry.LocalMachine.OpenSubKey(ApplicationKeyName, true))
                {
                    key?.DeleteValue("TrackId", false);
                }
            }
        }

        [Fact]
        public void TheLanguageComesFromTheSettingOrTheOperatingSystem()
        {
            var programFolder = TestSettings.NewFolder();
            Directory.CreateDirectory(Path.Combine(programFolder, "sv-SE"));
            Directory.CreateDirectory(Path.Combine(programFolder, "help"));
            var preferred = new PreferredLanguage().With(TestSettings.CreateService(TestSettings.NewFolder(), new CurrentSite()));
            var languageService = CreateLanguageService(programFolder, preferred);

            Assert.Equal(new[] { "en", "sv-SE" }, languageService.GetInstalledLanguages().Select(l => l.Code).OrderBy(c => c));
            // Nothing chosen: the OS language when installed, else English.
            var osLanguage = CultureInfo.InstalledUICulture.Name == "sv-SE" ? "sv-SE" : "en";
            Assert.Equal(osLanguage, languageService.GetSelectedLanguageCode());

            languageService.UpdateLanguage(languageService.GetInstalledLanguages().Single(l => l.Code == "sv-SE"));
            var uiThread = new Thread(() => { });
            Assert.True(languageService.SetCurrentLanguage(uiThread));
            Assert.Equal("sv-SE", uiThread.CurrentUICulture.Name);
            Assert.Equal("Swedish (Sweden)", languageService.GetSelectedLanguageEnglish());
        }

        [Fact]
        public void AnUninstalledLanguageIsNotSupported()
        {
            var preferred = new PreferredLanguage().With(TestSettings.CreateService(TestSettings.NewFolder(), new CurrentSite()));
            preferred.Value = "fr-FR";

            Assert.False(CreateLanguageService(TestSettings.NewFolder(), preferred).SetCurrentLanguage(new Thread(() => { })));
        }
    }
}
