/*
 * Builds a flat string-to-string property set for a telemetry event through chained calls, each
 * returning the same instance. Named helpers store values under fixed display labels. The Add
 * overloads take any key, turn the value into invariant text, and write Unavailable for a null
 * string or null int. Every write uses Dictionary.Add, so a key used twice, including through
 * Append, throws ArgumentException.
 */
using System;
using System.Collections.Generic;

namespace Common.Telemetry
{
    public class TrackData
    {
        /// <summary>
        /// Text stored by the string and int? Add overloads when the value is null.
        /// </summary>
        public const string Unavailable = "Unavailable";

        private const string SystemArchitectureType = "System architecture type";
        private const string OperatingSystemLanguage = "Operating system language";
        private const string InstalledMemoryGB = "Installed memory (GB)";
        private const string Cpu = "CPU";
        private const string Gpu = "GPU";
        private const string GpuDriverVersion = "Gpu driver version";
        private const string NumberOfScreens = "Number of screens";
        private const string HighestScreenResolution = "Highest screen resolution";
        private const string ApplicationLanguage = "Application language";
        private const string SessionStartedUtc = "Session started (UTC)";
        private const string SessionEndedUtc = "Session ended (UTC)";
        private const string SessionDurationMinutes = "Session duration (min)";
        private const string Name = "Name";
        private const string SettingName = "Setting name";
        private const string SettingValue = "Setting value";

        private readonly Dictionary<string, string> data = new Dictionary<string, string>();

        /// <summary>
        /// Starts a chain, for example TrackData.Create().AddCpu(cpu).AddGpu(gpu).
        /// </summary>
        public static TrackData Create()
        {
            return new TrackData();
        }

        public TrackData AddSystemArchitectureType(string systemArchitectureType)
        {
            // Named helpers store the value as given, null included, unlike Add(string, string).
            data.Add(SystemArchitectureType, systemArchitectureType);
            return this;
        }

        public TrackData AddOperatingSystemLanguage(string operatingSystemLanguage)
        {
            data.Add(OperatingSystemLanguage, operatingSystemLanguage);
            return this;
        }

        public TrackData AddInstalledMemory(int installedMemory)
        {
            data.Add(InstalledMemoryGB, installedMemory.ToInvariantString());
            return this;
        }

        public TrackData AddCpu(string cpu)
        {
            data.Add(Cpu, cpu);
            return this;
        }

        public TrackData AddGpu(string gpu)
        {
            data.Add(Gpu, gpu);
            return this;
        }

        public TrackData AddGpuDriverVersion(string gpuDriverVersion)
        {
            data.Add(GpuDriverVersion, gpuDriverVersion);
            return this;
        }

        public TrackData AddNumberOfScreens(int numberOfScreens)
        {
            data.Add(NumberOfScreens, numberOfScreens.ToInvariantString());
            return this;
        }

        public TrackData AddHighestScreenResolution(string highestScreenResolution)
        {
            data.Add(HighestScreenResolution, highestScreenResolution);
            return this;
        }

        public TrackData AddApplicationLanguage(string applicationLanguage)
        {
            data.Add(ApplicationLanguage, applicationLanguage);
            return this;
        }

        public TrackData AddSessionStarted(string sessionStarted)
        {
            data.Add(SessionStartedUtc, sessionStarted);
            return this;
        }

        public TrackData AddSessionEnded(string sessionEnded)
        {
            data.Add(SessionEndedUtc, sessionEnded);
            return this;
        }

        public TrackData AddSessionDurationMinutes(string sessionDurationMinutes)
        {
            data.Add(SessionDurationMinutes, sessionDurationMinutes);
            return this;
        }

        public TrackData AddName(string name)
        {
            data.Add(Name, name);
            return this;
        }

        /// <summary>
        /// A null value becomes Unavailable; any other value is passed through FormatInvariant.
        /// </summary>
        public TrackData Add(string key, string value)
        {
            if (value is null)
            {
                data.Add(key, Unavailable);
                return this;
            }
            data.Add(key, value.FormatInvariant());
            return this;
        }

        public TrackData Add(string key, uint value)
        {
            data.Add(key, value.ToInvariantString());
            return this;
        }

        public TrackData Add(string key, int value)
        {
            data.Add(key, value.ToInvariantString());
            return this;
        }

        public TrackData Add(string key, int? value)
        {
            if (value is null)
            {
                data.Add(key, Unavailable);
                return this;
            }
            data.Add(key, value.ToInvariantString());
            return this;
        }

        public TrackData Add(string key, bool value)
        {
            // bool.ToString gives "True" or "False" before FormatInvariant is applied.
            data.Add(key, value.ToString().FormatInvariant());
            return this;
        }

        public TrackData Add(string key, double value)
        {
            // The value is rounded to two places first, using the default round-half-to-even mode,
            // so 3.14159 becomes 3.14 and 0.125 becomes 0.12.
            value = Math.Round(value, 2);
            data.Add(key, value.ToInvariantString());
            return this;
        }

        /// <summary>
        /// Both labels are fixed, so one instance holds a single setting pair, and a second call
        /// throws on the duplicate key.
        /// </summary>
        public TrackData AddApplicationSetting(string name, string value)
        {
            data.Add(SettingName, name.FormatInvariant());
            data.Add(SettingValue, value.FormatInvariant());
            return this;
        }

        /// <summary>
        /// If a duplicate key throws partway through, the entries copied before it stay in this
        /// instance.
        /// </summary>
        public TrackData Append(TrackData trackData)
        {
            foreach (KeyValuePair<string, string> keyValuePair in trackData.GetDictionary())
            {
                data.Add(keyValuePair.Key, keyValuePair.Value);
            }
            return this;
        }

        /// <summary>
        /// Returns a new dictionary on each call, so changes to it do not reach this instance.
        /// </summary>
        internal Dictionary<string, string> GetDictionary()
        {
            var result = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> keyValuePair in data)
            {
                result.Add(keyValuePair.Key, keyValuePair.Value);
            }
            return result;
        }
    }
}
