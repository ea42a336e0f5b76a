using System.Collections.Specialized;
using System.Globalization;

using CameraCompanion.Recordings.MotionDetection.Vmd1;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    /// <summary>
    /// Writes a motion window's fields as device parameters: below the add template for a new
    /// window (the device picks its index), below the window's own group for an existing one.
    /// </summary>
    internal class MotionDetectionRequestBuilder : IMotionDetectionRequestBuilder
    {
        public NameValueCollection MakeAddMotionDetectionWindowParametersRequest(MotionDetectionWindow window)
        {
            return MakeRequest(VapixParameters.MotionDetectionAddTemplate, window);
        }

        public NameValueCollection MakeSetMotionDetectionWindowRequest(MotionDetectionWindow motionDetectionWindow)
        {
            // A window read from the device knows its group (e.g. Motion.M0); otherwise the group is
            // named from its id.
            var group = motionDetectionWindow.Group ?? VapixParameters.MotionDetectionIdPrefix + motionDetectionWindow.Id;
            return MakeRequest(group + ".", motionDetectionWindow);
        }

        private static NameValueCollection MakeRequest(string prefix, MotionDetectionWindow window)
        {
            return new NameValueCollection
            {
                { prefix + VapixParameters.MotionDetectionNameParameter, window.Name },
                { prefix + VapixParameters.MotionDetectionImageSourceParameter, ToInvariant(window.ImageSource) },
                { prefix + VapixParameters.MotionDetectionLeftParameter, ToInvariant(window.Left) },
                { prefix + VapixParameters.MotionDetectionRightParameter, ToInvariant(window.Right) },
                { prefix + VapixParameters.MotionDetectionTopParameter, ToInvariant(window.Top) },
                { prefix + VapixParameters.MotionDetectionBottomParameter, ToInvariant(window.Bottom) },
                {
                    prefix + VapixParameters.MotionDetectionWindowTypeParameter,
                    window.IsExclude ? VapixParameters.MotionDetectionWindowTypeExcludeValue : VapixParameters.MotionDetectionWindowTypeIncludeValue
                },
                { prefix + VapixParameters.MotionDetectionSensitivityParameter, ToInvariant(window.Sensitivity) },
                { prefix + VapixParameters.MotionDetectionHistoryParameter, ToInvariant(window.History) },
                { prefix + VapixParameters.MotionDetectionObjectSizeParameter, ToInvariant(window.ObjectSize) },
            };
        }

        private static string ToInvariant(int value) => value.ToString(CultureInfo.InvariantCulture);
    }
}
