/*
 * Answers device-shape questions from VAPIX parameters held in a NameValueCollection: multiple
 * views or ports, fisheye, and source counts.
 */
using System.Collections.Specialized;

namespace CameraCompanion.Devices.Parameters
{
    public interface IVapixParametersParser
    {
        bool IsMultipleViewDevice(NameValueCollection parameters);
        bool IsMultiplePortDevice(NameValueCollection parameters);

        /// <summary>
        /// The nullable result lets the count be absent rather than zero.
        /// </summary>
        int? GetSourceCount(NameValueCollection parameters);

        bool IsFisheyeCamera(NameValueCollection parameters);

        int? GetVideoSourceCount(NameValueCollection parameters);
    }
}
