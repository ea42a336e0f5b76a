/*
 * Decides support for each motion detection variant from an embedded development version and
 * device traits; the Lite check works from a raw parameter collection instead.
 */
using System.Collections.Specialized;

namespace CameraCompanion.Recordings.MotionDetection
{
    public interface IVmdSupportService
    {
        bool IsVmd2Supported(System.Version embeddedDevelopmentVersion, bool isMultiplePortButNotMultipleView);

        /// <summary>
        /// The Vmd3 and Vmd4 checks also weigh multiple-configuration support and product type.
        /// </summary>
        bool IsVmd3Supported(System.Version embeddedDevelopmentVersion, bool isMultiplePortButNotMultipleView, bool supportsMultipleConfiguration, string productType);

        bool IsVmd4Supported(System.Version embeddedDevelopmentVersion, bool isMultiplePortButNotMultipleView, bool supportsMultipleConfiguration, string productType);

        bool IsVmdLiteSupported(NameValueCollection paramResult);
    }
}
