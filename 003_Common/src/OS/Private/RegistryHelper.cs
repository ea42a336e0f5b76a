namespace Common.OS.Private
{
    using System;
    using System.IO;
    using System.Security;

    using Axis.Core.Logging;

    using Microsoft.Win32;

    /// <summary>
    /// Class to assist with handling information on the current operating system.
    /// </summary>
    /// <remarks>
    /// Registry keys are owned by a service, in this case the operating system
    /// its public API will never change, but it could conceivably start working in a different way.
    /// </remarks>
    internal class RegistryHelper : IRegistryHelper
    {
        /// <summary>
        /// Location of time zone information in the registry.
        /// </summary>
        private const string TimeZoneInformationKey = @"SYSTEM\CurrentControlSet\Control\TimeZoneInformation";

        /// <summary>
        /// The name of the registry subkey that the status of automatically adjusting the clock for daylight saving time is stored.
        /// </summary>
        private const string DisableAutoDaylightSubKey = "DisableAutoDaylightTimeSet";

        /// <summary>
        /// An integer value that corresponds to the state of the feature Automatically adjust clock for daylight saving time.
        /// </summary>
        private const int IsEnabled = 0;

        /// <summary>
        /// Checks whether the operating system's Automatically adjust clock for daylight saving time feature is enabled.
        /// </summary>
        /// <returns>True if the option is enabled, false otherwise.</returns>
        public bool IsAutomaticallyAdjustClockForDstEnabled()
        {
            // The value is read as a nullable int, so a missing key, a missing value or a value of
            // any other registry type all become null here rather than throwing.
            var disableAdjustForDstChange = ReadRegistry(TimeZoneInformationKey, DisableAutoDaylightSubKey) as int?;

            // This was adapted from http://stackoverflow.com/questions/3859568/check-if-automatically-adjust-clock-for-daylight-saving-time-checkbox-is-checked
            return !disableAdjustForDstChange.HasValue || disableAdjustForDstChange == IsEnabled;
        }

        /// <summary>
        /// Reads values from the registry.
        /// </summary>
        /// <param name="keyName">The name of the registry key.</param>
        /// <param name="subkey">The subkey that the is being read.</param>
        /// <returns>The value for the sepcified subkey, or null if not specified.</returns>
        private static object ReadRegistry(string keyName, string subkey)
        {
            // Any failure to read is logged and treated like an absent value, so the caller falls
            // back to its default instead of crashing.
            try
            {
                // The key is opened read-only and disposed on every path, including the early
                // return from inside the block.
                using (var key = Registry.LocalMachine.OpenSubKey(keyName))
                {
                    // OpenSubKey returns null when the key does not exist, which is handled the
                    // same way as an absent value.
                    if (key != null)
                    {
                        return key.GetValue(subkey);
                    }
                }
            }
            catch (SecurityException e)
            {
                Log.Warn("No permission to read registry key: {0} value: {1}, {2}", keyName, subkey, e);
            }
            catch (UnauthorizedAccessException e)
            {
                Log.Warn("Not authorized to read registry key: {0} value: {1}, {2}", keyName, subkey, e);
            }
            catch (IOException e)
            {
                Log.Warn("IO exception when read registry key: {0} value: {1}, {2}", keyName, subkey, e);
            }

            // Reached when the key is missing or a read failed; GetValue itself also returns null
            // when the value is absent.
            return null;
        }
    }
}
