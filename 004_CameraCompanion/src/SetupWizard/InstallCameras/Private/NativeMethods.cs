/*
 * Imports the Windows GetUserGeoID call, which reads the user's geographic location identifier.
 */
using System.Runtime.InteropServices;

namespace CameraCompanion.SetupWizard.InstallCameras.Private {
    internal static class NativeMethods {
        /// <summary>
        /// The numbers are the Windows geo class values the call expects, so renumbering them
        /// breaks the lookup.
        /// </summary>
        internal enum GeoIdType {
            Nation = 16,
            Region = 14
        }
        
        [DllImport("kernel32.dll", EntryPoint = "GetUserGeoID", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        internal static extern int GetUserGeoID(GeoIdType geoIdType);
    }
}
