/*
 * Sets up log4net under a shared, machine-wide application data folder. The folder path is built
 * from the entry assembly's company and product names. InitializeLog4Net builds that folder path
 * and a DebugLogs path beneath it. ActivateLogging then loads the configuration template, resolves
 * it and activates it.
 */
using System.Diagnostics;
using System.Reflection;
using Axis.Log4NetLogger;

namespace CameraCompanion.ApplicationStartup
{
    public static class LoggingConfigurator
    {
        private const string Log4NetConfigurationFileName = "log4net.config";
        private const string DebugLogsFolderName = "DebugLogs";

        /// <summary>
        /// Each read of this property or CompanyName reads the file version info from disk again.
        /// </summary>
        private static string ProductName => EntryAssemblyFileVersionInfo().ProductName;

        private static string CompanyName => EntryAssemblyFileVersionInfo().CompanyName;

        public static void InitializeLog4Net()
        {
            // For example, with CommonApplicationData at C:\ProgramData, the folder is
            // C:\ProgramData\<CompanyName>\<ProductName>.
            string companionApplicationDataPath = System.IO.Path.Combine(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), CompanyName), ProductName);

            string companionDebugLogPath = System.IO.Path.Combine(companionApplicationDataPath, DebugLogsFolderName);

            ActivateLogging(companionApplicationDataPath, companionDebugLogPath);
        }

        private static void ActivateLogging(string companionApplicationDataPath, string companionDebugLogPath)
        {
            // The template is located by the config file name and the data folder. It is filled
            // with the AppDomain's friendly name and the debug log folder, and then activated.
            Log4NetConfigurationTemplate.GetConfigurationTemplate(Log4NetConfigurationFileName, companionApplicationDataPath)
                .Resolve(System.AppDomain.CurrentDomain.FriendlyName, companionDebugLogPath)
                .Activate();
        }

        private static FileVersionInfo EntryAssemblyFileVersionInfo()
        {
            return System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
        }
    }
}
