/*
 * Builds name-value request parameters for adding a motion detection window and for setting one.
 */
using System.Collections.Specialized;

using CameraCompanion.Recordings.MotionDetection.Vmd1;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    internal interface IMotionDetectionRequestBuilder
    {
        NameValueCollection MakeAddMotionDetectionWindowParametersRequest(MotionDetectionWindow window);
        NameValueCollection MakeSetMotionDetectionWindowRequest(MotionDetectionWindow motionDetectionWindow);
    }
}
