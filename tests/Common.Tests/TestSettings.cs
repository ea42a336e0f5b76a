using System;
using System.IO;
using Common.Localization;
using Common.Settings;
using Common.Settings.Private;
using Common.Telemetry;

namespace Common.Tests
{
    // The program's settings live in 004; these are the same kinds of settings for the tests.
    internal class Value : ProductSetting<string>, IApplicationDataPath, ICurrentUserApplicationDataPath, IApplicationSettingsFileName,
        IUserSettingsFileName, IUserSiteSettingsFileName, IApplicationSiteSettingsFileName, IEntryAssemblyPath, IProductVersion
    {
        public Value(string value) : base(value) { }
    }

    internal class SettingsVersion : ProductSetting<int>, ISettingsVersion
    {
        public SettingsVersion() : base(2) { }
    }

    internal class SendTelemetry : ApplicationSetting<bool>, ISendTelemetrySetting
    {
        public SendTelemetry() : base(true) { }
    }

    internal class PreferredLanguage : ApplicationSetting<string>, IPreferredLanguageSetting
    {
        public PreferredLanguage() : base(null) { }
    }

    internal class Volume : UserSetting<int>
    {
        public Volume() : base(75) { }
    }

    internal class SitePassword : ReadWriteSetting<string>, IUserSiteSetting<string>
    {
        public SitePassword() : base(string.Empty) { }
    }

    internal class CurrentSite : ApplicationSetting<SettingsGroupSerializable>, ICurrentSettingsGroupSetting
    {
        public CurrentSite() : base(new SettingsGroupSerializable()) { }
    }

    internal static class TestSettings
    {
        public static string NewFolder() =>
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "CommonTests", Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>The program's settings service over the four settings files in the folder.</summary>
        public static ISettingsService CreateService(string folder, CurrentSite currentSite)
        {
            var serializer = new SettingsSerializer();
            var upgrade = new SettingsUpgradeService();
            var version = new SettingsVersion();
            var path = new Value(folder);
            var service = new SettingsService(
                new ApplicationSettingsRepository(new ApplicationSettingsFileHandler(path, new Value("ApplicationSettings.xml")), serializer, upgrade, version),
                new UserSettingsRepository(new UserSettingsFileHandler(path, new Value("UserSettings.xml")), serializer, upgrade, version),
                new Lazy<IUserSiteSettingsRepository>(() => new UserSiteSettingsRepository(new UserSiteSettingsFileHandler(path, new Value("UserSiteSettings.xml")), serializer, upgrade, version, currentSite)),
                new Lazy<IApplicationSiteSettingsRepository>(() => new ApplicationSiteSettingsRepository(new ApplicationSiteSettingsFileHandler(path, new Value("ApplicationSiteSettings.xml")), serializer, upgrade, version, currentSite)));
            currentSite.SetSettingsService(service);
            return service;
        }

        public static T With<T>(this T setting, ISettingsService service) where T : ISetting
        {
            setting.SetSettingsService(service);
            return setting;
        }
    }
}
