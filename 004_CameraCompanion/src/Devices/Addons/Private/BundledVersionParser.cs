/*
 * Classifies a bundled add-on version against the installed one, which it finds by matching the
 * add-on id in the device's list. A missing add-on yields NoneInstalled. An installed version
 * string that does not parse is treated as NewerThanInstalled. Otherwise a higher installed major
 * version means ClientOutOfDate, and a full Version comparison picks among the remaining three
 * outcomes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Logging;
using Axis.RemoteAccess.Connection;
using Axis.Vapix.Addon;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Devices.Addons.Private
{
    internal class BundledVersionParser : IBundledVersionParser
    {
        public BundledVersionStatus GetBundledVersionStatus(string addonId, Version bundledVersion, IEnumerable<Addon> installedAddons)
        {
            RequiresNotNullOrWhiteSpace(addonId);
            RequiresNotNull(bundledVersion);
            RequiresNotNull(installedAddons);

            // Ids are compared with exact, case-sensitive string equality, and only the first
            // match is used if several entries share an id.
            var installedAddon = installedAddons.FirstOrDefault(a => a.Id == addonId);

            if (installedAddon == null)
            {
                LogAddonVersion(addonId, bundledVersion);
                return BundledVersionStatus.NoneInstalled;
            }

            Version installedVersion;

            try
            {
                installedVersion = GetAddonVersion(installedAddon.VersionName);
            }
            catch (FormatException)
            {
                Log.Error($"Illegal version format of installed addon: {installedAddon.VersionName}");
                return BundledVersionStatus.NewerThanInstalled;
            }
            
            LogAddonVersion(addonId, bundledVersion, installedVersion);

            // Major is checked first, so installed 2.0 against bundled 1.24 gives ClientOutOfDate,
            // while installed 1.30 against bundled 1.24 gives OlderThanInstalled and installed
            // 1.20 gives NewerThanInstalled.
            if (installedVersion.Major > bundledVersion.Major)
                return BundledVersionStatus.ClientOutOfDate;
            if (installedVersion > bundledVersion)
                return BundledVersionStatus.OlderThanInstalled;
            if (installedVersion < bundledVersion)
                return BundledVersionStatus.NewerThanInstalled;
        
            return BundledVersionStatus.SameAsInstalled;
        }

        private static void LogAddonVersion(string addonId, Version bundledVersion, Version installedVersion = null)
        {
            var previousVersion = installedVersion != null ? installedVersion.ToString() : "None";
            Log.Info($"Addon: {addonId}, Bundled Ver: {bundledVersion}, Previous Ver: {previousVersion}");
        }

        private static Version GetAddonVersion(string version)
        {
            //remove leading r
            if (version.Length > 0 && version[0] == 'r')
                version = version.Remove(0, 1);

            // For example "r1.24" becomes "1.24" before parsing; non-numeric parts make new
            // Version throw the FormatException handled by the caller.
            return new Version(version);
        }
    }
}
