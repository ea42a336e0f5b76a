/*
 * Supplies the user's nation geo id, worked out once and cached for the life of the single
 * instance. The Windows GetUserGeoID lookup runs on the first GetCurrentLocation call. If it
 * returns -1 or throws one of the three listed native-call exceptions, the geo id of
 * RegionInfo.CurrentRegion is used instead.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    [SingleInstance]
    class LocationService : ILocationService
    {
        public int GetCurrentLocation()
        {
            return geoId.Value;
        }

        static int GetLocation()
        {
            try
            {
                int geoId = NativeMethods.GetUserGeoID(NativeMethods.GeoIdType.Nation);
                Log.Info("Current location: {0}", geoId);

                // GetUserGeoID gives GEOID_NOT_AVAILABLE (-1) rather than throwing.
                if (geoId != -1)
                {
                    return geoId;
                }
            }
            catch (Exception e) when (e is Win32Exception || e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                Log.Error("Failed to get current location: {0}", e);
            }

            // Fallback when the native lookup fails or throws: the geo id of the current region is used
            // instead.
            Log.Info("Current location will be set to: {0}", RegionInfo.CurrentRegion.GeoId);

            return RegionInfo.CurrentRegion.GeoId;
        }

        /// <summary>
        /// Lazy&lt;int&gt; in its default thread-safe mode runs GetLocation at most once, even with
        /// concurrent first callers. An exception type not caught inside GetLocation would be
        /// cached and rethrown on every later call.
        /// </summary>
        readonly Lazy<int> geoId = new Lazy<int>(GetLocation);
    }
}
