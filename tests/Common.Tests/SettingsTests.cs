using System;
using System.IO;
using System.Xml.Linq;
using Common.Settings;
using Xunit;

namespace Common.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void UserApplicationAndSiteSettingsAreWrittenAndReadBack()
        {
            var folder = TestSettings.NewFolder();
            var site = new CurrentSite();
            var service = TestSettings.CreateService(folder, site);
            new SendTelemetry().With(service).Value = false;
            new Volume().With(service).Value = 30;
            site.Value = new SettingsGroupSerializable { Id = Guid.NewGuid(), Name = "Home" };
            new SitePassword().With(service).Value = "home-secret";

            var reread = TestSettings.CreateService(folder, new CurrentSite());
            Assert.False(new SendTelemetry().With(reread).Value);
            Assert.Equal(30, new Volume().With(reread).Value);
            Assert.Equal("home-secret", new SitePassword().With(reread).Value);
            Assert.True(File.Exists(Path.Combine(folder, "UserSettings.xml")));

            // Another site has its own group in the same file.
            site.Value = new SettingsGroupSerializable { Id = Guid.NewGuid(), Name = "Office" };
            Assert.Equal(string.Empty, new SitePassword().With(service).Value);
        }

        [Fact]
        public void AFileOfAnOlderVersionIsUpgradedAndItsSettingsDropped()
        {
            var folder = TestSettings.NewFolder();
            var file = Path.Combine(folder, "ApplicationSettings.xml");
            File.WriteAllText(file, "<settings version=\"1\" description=\"ApplicationSettings\"><group><SendTelemetry><boolean>false</boolean></SendTelemetry></group></settings>");

            var setting = new SendTelemetry().With(TestSettings.CreateService(folder, new CurrentSite()));

            Assert.True(setting.Value);
            Assert.Equal("2", XDocument.Load(file).Root.Attribute("version").Value);
        }

        [Fact]
        public void ACorruptFileIsReplacedByDefaults()
        {
            var folder = TestSettings.NewFolder();
            File.WriteAllText(Path.Combine(folder, "UserSettings.xml"), "<settings version=");

            var service = TestSettings.CreateService(folder, new CurrentSite());

            Assert.Equal(75, new Volume().With(service).Value);
            new Volume().With(service).Value = 10;
            Assert.Equal(10, new Volume().With(TestSettings.CreateService(folder, new CurrentSite())).Value);
        }
    }
}
