using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Bits;
using Common.Commands;
using Common.Extensions;
using Common.FeatureToggling;
using Common.FeatureToggling.Private;
using Common.FileDownload.Private;
using Common.Mediating;
using Common.Mediating.Private;
using Common.Security;
using Common.Security.Private;
using Common.SystemServices;
using Xunit;

namespace Common.Tests
{
    public class ServicesTests
    {
        private class Note : IMediatorData
        {
        }

        private class FailingCommand : AsyncCommandBase
        {
            public override string TrackName => "Failing command";

            public override bool CanExecute(object parameter = null) => true;

            public override Task ExecuteAsync(object parameter = null) => Task.Run(() => throw new InvalidOperationException("boom"));
        }

        [Fact]
        public void SecretsHashesAndPasswords()
        {
            var secretService = new SharedSecretService();
            var hash = new HashCalculator(secretService).ComputeHash("device-1");

            Assert.Equal(40, hash.Length);
            Assert.Equal(hash, new HashCalculator(secretService).ComputeHash("device-1"));
            Assert.NotEqual(hash, new HashCalculator(new SharedSecretService()).ComputeHash("device-1"));

            var password = new SecurePasswordGenerator().CreateSecurePassword(16, 3).ToUnsecureString();
            Assert.Equal(16, password.Length);
            Assert.True(password.Count(c => !char.IsLetterOrDigit(c)) >= 3);
        }

        [Fact]
        public void FeatureTogglesAreDescribed()
        {
            Assert.False(new FeatureToggleService().FeedbackEnabled);
            Assert.Equal(
                "Feature toggles: Feedback is disabled, ContinuousLow is disabled, ImageSettingsFocusZoom is disabled, NorraRia is disabled, ConnectNotifications is disabled, CaptureMode is disabled, FrameRateMonitoring is disabled",
                new FeatureTogglesDescriptionBuilder().GetFeatureTogglesDescription(typeof(Features)));
        }

        [Fact]
        public void TheMediatorHandsDataToSubscribersOfItsType()
        {
            var mediator = new Mediator();
            var received = 0;
            using (mediator.DataObservable<Note>().Subscribe(_ => received++))
            {
                mediator.NotifyNewData(new Note());
            }

            Assert.Equal(1, received);
        }

        [Fact]
        public async Task TheBackgroundDownloaderFetchesThroughBits()
        {
            using (var server = new LocalHttpServer(c => c.Request.Url.AbsolutePath == "/setup.exe" ? "installer" : null))
            {
                var downloader = new BackgroundDownloader(new Lazy<IBitsJobsManager>(() => new BitsJobsManager()));
                var local = Path.Combine(TestSettings.NewFolder(), "setup.exe");

                Assert.True(await downloader.DownloadFileAsync("Update", new Uri(server.BaseUri, "setup.exe").ToString(), local));
                Assert.Equal("installer", File.ReadAllText(local));
                Assert.False(await downloader.DownloadFileAsync("Update", new Uri(server.BaseUri, "missing.exe").ToString(), local + "2"));
            }
        }

        [Fact]
        public async Task AFaultedCommandIsReportedForFailFast()
        {
            var reported = new TaskCompletionSource<Exception>();
            EventHandler<FailOnFaultedTaskEventArgs> handler = (s, e) => reported.TrySetResult(e.FaultedTask.Exception.InnerException);
            FailOnFaultedTaskExtensions.FailOnFaultedTask += handler;
            try
            {
                new FailingCommand().Execute();
                Assert.Equal("boom", (await reported.Task).Message);
            }
            finally
            {
                FailOnFaultedTaskExtensions.FailOnFaultedTask -= handler;
            }

            Assert.Contains("{0}", Properties.Resources.UnhandledExceptionMessage);
        }

        [Fact]
        public void TimeStringsAndDates()
        {
            var centralEurope = TimeZoneInfo.CreateCustomTimeZone("CE", TimeSpan.FromHours(1), "CE", "CE", "CES", new[]
            {
                TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(new DateTime(2000, 1, 1), new DateTime(2099, 12, 31), TimeSpan.FromHours(1),
                    TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 2, 0, 0), 3, 5, DayOfWeek.Sunday),
                    TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 3, 0, 0), 10, 5, DayOfWeek.Sunday)),
            });
            var converter = new PosixTimeConverter();
            var posix = converter.CreatePosixString(centralEurope, new DateTime(2024, 6, 1));

            // Mono turns every rule into a fixed-date rule, so only the offsets are checked here.
            Assert.StartsWith("ACC-01:00:00ACC-02:00:00,", posix);
            Assert.True(converter.HasCorrectId(posix.ToLowerInvariant()));
            Assert.Equal("ACC-01:00:00ACC", converter.CreatePosixString(centralEurope, new DateTime(2100, 6, 1)));

            var ntp = new NtpValidator();
            Assert.True(ntp.IsNtpServerValid("pool.example"));
            Assert.False(ntp.IsNtpServerValid("0.0.0.0"));
            Assert.False(ntp.IsNtpServerValid(" "));

            Assert.True("Camera".Contains("MER", StringComparison.OrdinalIgnoreCase));
            Assert.True("abc".EqualsIgnoreCase("ABC"));
            Assert.Equal("1.5 of 2", "{0} of {1}".FormatInvariant(1.5, 2));
            Assert.Equal("2020-01-02T03:04:05.0000000Z", new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc).AsIso8601());
            Assert.Equal("2020-01-02 03:04:05.0000000", new DateTime(2020, 1, 2, 3, 4, 5).AsLogFormat());
        }
    }
}
