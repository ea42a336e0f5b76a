/*
 * Gathers hardware and operating-system facts for telemetry, most through WMI queries built from a
 * Win32_ class name and a property key, and the rest from Environment, CultureInfo and Windows
 * Forms screens. The single-key GetSysInfo returns the first value or an empty string. The
 * key-list GetSysInfo returns every value from every matching object. Non-fatal WMI failures are
 * logged and turned into an empty result, so those getters give empty text or zero rather than
 * throwing.
 */
using Axis.Core.Logging;
using Axis.Core.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Windows.Forms;

namespace Common.Telemetry.Private
{
    internal class SystemInformationService : ISystemInformationService
    {
        /// <summary>
        /// These are WMI property names. Each query selects one of them from the Win32_ class named
        /// by SystemInformationType.
        /// </summary>
        private const string NameKey = "Name";
        private const string DriverVerKey = "DriverVersion";
        private const string RamSizeKey = "Capacity";
        private const string OperatingSystemKey = "Caption";

        public string GetOperatingSystem()
        {
            return GetSysInfo(SystemInformationType.OperatingSystem, OperatingSystemKey);
        }

        public string GetSystemType()
        {
            return Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit";
        }

        public string GetOperatingSystemLanguage()
        {
            return CultureInfo.InstalledUICulture.EnglishName;
        }

        public string GetCpu()
        {
            return GetSysInfo(SystemInformationType.Processor, NameKey);
        }

        public int GetRamSizeGB()
        {
            IEnumerable<string> capacityBytes = GetSysInfo(SystemInformationType.PhysicalMemory, new List<string> { RamSizeKey });
            // Each memory module reports its capacity in bytes, and the sum is integer-divided by
            // 1024 three times. Two 8 GiB modules (17179869184 bytes) give 16, and anything under
            // 1 GiB gives 0.
            return (int)(capacityBytes.Sum(s => long.Parse(s, CultureInfo.InvariantCulture)) / 1024 / 1024 / 1024);
        }

        public string GetGpu()
        {
            return GetSysInfo(SystemInformationType.VideoController, NameKey);
        }

        public string GetGpuDriverVersion()
        {
            return GetSysInfo(SystemInformationType.VideoController, DriverVerKey);
        }

        public int GetNumberOfScreens()
        {
            return Screen.AllScreens.Length;
        }

        public string GetHighestResolution()
        {
            // Screens are ranked by pixel area, so this is "WidthxHeight" of the largest one.
            // First throws if the screen list is empty.
            return Screen.AllScreens
                .OrderByDescending(s => s.Bounds.Height * s.Bounds.Width)
                .Select(s => FormattableString.Invariant($"{s.Bounds.Width}x{s.Bounds.Height}"))
                .First();
        }

        private static string GetSysInfo(SystemInformationType type, string key)
        {
            // When several objects match, for example two video controllers, only the first value
            // is kept.
            return (GetSysInfo(type, new[] { key }).FirstOrDefault() ?? string.Empty);
        }

        private static IEnumerable<string> GetSysInfo(SystemInformationType type, IEnumerable<string> keys)
        {
            try
            {
                var result = new List<string>();
                var managementObjectSearcher = new ManagementObjectSearcher();
                foreach (string key in keys)
                {
                    // The enum member name is concatenated in, giving for example "SELECT Name
                    // FROM Win32_Processor".
                    string queryString = "SELECT " + key + " FROM Win32_" + type;

                    managementObjectSearcher.Query.QueryString = queryString;
                    // Get runs the query once for the count and again for the values. An empty
                    // result adds nothing for that key.
                    if (managementObjectSearcher.Get().Count > 0)
                    {
                        result.AddRange(
                            managementObjectSearcher
                                .Get()
                                .Cast<ManagementBaseObject>()
                                .Select(managementObject => managementObject[key].ToString()));
                    }
                }
                return result;
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Log.Warn($"Could not query WMI, Exception: {ex}");
                return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// Member names must match the Win32_ class suffixes because they are pasted into the query
        /// text.
        /// </summary>
        private enum SystemInformationType
        {
            Processor,
            VideoController,
            PhysicalMemory,
            OperatingSystem
        }
    }
}
