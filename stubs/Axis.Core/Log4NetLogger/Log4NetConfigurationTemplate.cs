// Stand-in for the maker's Axis.Log4NetLogger library: a log4net configuration template that is
// read from a file, filled in with the application name and log folder, and activated.
namespace Axis.Log4NetLogger
{
    using System;
    using System.IO;
    using System.Xml;
    using log4net.Config;

    public sealed class Log4NetConfigurationTemplate
    {
        public const string ApplicationNameToken = "$(ApplicationName)";
        public const string LogFolderToken = "$(LogFolder)";

        private const string DefaultTemplate =
            "<log4net><appender name=\"File\" type=\"log4net.Appender.RollingFileAppender\">" +
            "<file value=\"$(LogFolder)\\$(ApplicationName).log\" /><appendToFile value=\"true\" />" +
            "<maximumFileSize value=\"10MB\" /><maxSizeRollBackups value=\"5\" />" +
            "<layout type=\"log4net.Layout.PatternLayout\"><conversionPattern value=\"%date [%thread] %-5level %message%newline\" /></layout>" +
            "</appender><root><level value=\"INFO\" /><appender-ref ref=\"File\" /></root></log4net>";

        private readonly string text;

        private Log4NetConfigurationTemplate(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// Reads the template from the folder given, else from the program folder, else takes the
        /// built-in one (a rolling file in the log folder).
        /// </summary>
        public static Log4NetConfigurationTemplate GetConfigurationTemplate(string fileName, string folder)
        {
            foreach (var path in new[] { Path.Combine(folder, fileName), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName) })
            {
                if (File.Exists(path))
                {
                    return new Log4NetConfigurationTemplate(File.ReadAllText(path));
                }
            }

            return new Log4NetConfigurationTemplate(DefaultTemplate);
        }

        public Log4NetConfigurationTemplate Resolve(string applicationName, string logFolder)
        {
            return new Log4NetConfigurationTemplate(text
                .Replace(ApplicationNameToken, applicationName)
                .Replace(LogFolderToken, logFolder));
        }

        public void Activate()
        {
            var document = new XmlDocument();
            document.LoadXml(text);
            XmlConfigurator.Configure(document.DocumentElement);
        }
    }
}
