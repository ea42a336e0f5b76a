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
using Ionic.Zip;
using Xunit;

namespace ObbeVia.Tests
{
    public class MenuSettingsTests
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

        [Fact]
        public async Task FeedbackMailWithReportGoesToTheMailServerOfTheSetting()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var received = ReceiveOneMailAsync(listener);
            var report = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "_server_report.zip");
            File.WriteAllText(report, "report");
            try
            {
                var mailing = new MailingService(new LocalMailServer("127.0.0.1:" + port));
                using (var mail = new MailMessage("feedback.sender@mail.example", "feedback@company.example", "[ERROR] A B <a@b.example>", "It broke"))
                {
                    await mailing.SendMessageAsync(mail, new[] { report }, CancellationToken.None);
                }

                var text = await received;
                Assert.Contains("[ERROR] A B", text);
                Assert.Contains(Path.GetFileName(report), text);
            }
            finally
            {
                listener.Stop();
                File.Delete(report);
            }
        }

        [Fact]
        public async Task SystemReportZipHoldsLogsSettingsAndDeviceReports()
        {
            var root = Path.Combine(Path.GetTempPath(), "ACC_test_" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(root, "data", "DebugLogs"));
            Directory.CreateDirectory(Path.Combine(root, "user"));
            Directory.CreateDirectory(Path.Combine(root, "reports", "CameraLogs"));
            File.WriteAllText(Path.Combine(root, "data", "DebugLogs", "app.log"), "log");
            File.WriteAllText(Path.Combine(root, "user", "UserSettings.xml"), "<Settings/>");
            File.WriteAllText(Path.Combine(root, "reports", "CameraLogs", "ACCC8E000001.txt"), "server report");
            var zipPath = Path.Combine(root, "report.zip");
            try
            {
                var writer = new ZipArchiveWriter();
                writer.AddFilesFromDirectory(Path.Combine(root, "data"), "ApplicationData");
                writer.AddFilesFromDirectory(Path.Combine(root, "user"), "UserSettings");
                writer.AddFilesFromDirectory(Path.Combine(root, "reports"));
                await writer.SaveAsync(zipPath);

                using (var zip = ZipFile.Read(zipPath))
                {
                    var names = zip.Entries.Where(e => !e.IsDirectory).Select(e => e.FileName).ToList();
                    Assert.Contains("ApplicationData/DebugLogs/app.log", names);
                    Assert.Contains("UserSettings/UserSettings.xml", names);
                    Assert.Contains("CameraLogs/ACCC8E000001.txt", names);
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
