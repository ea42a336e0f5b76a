/*
 * Records camera and recording metadata as named attributes in an attribute store for an exported
 * file. WriteAttributes takes the camera's identity from Camera and the recording details from
 * AsfFileAttributes. It converts each value to the type it is stored as: text, unsigned integer or
 * boolean. Values with no meaningful content are left out rather than written empty, such as the
 * trigger of an unknown recording category.
 */
using System.Globalization;

using Axis.Core.Contracts;

using Common.Extensions;

using AXISFILEWRITERLib;

using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    internal class FileAttributesWriter : IFileAttributesWriter
    {
        /// <summary>
        /// These are the attribute names used as keys in the store; all but the tool name sit under
        /// an Axis/ prefix.
        /// </summary>
        private const string AxisTiltOrientation = "Axis/TiltOrientation";
        private const string AxisIsFisheye = "Axis/IsFisheye";
        private const string AxisCameraId = "Axis/CameraId";
        private const string AxisCameraName = "Axis/CameraName";
        private const string AxisVideoPort = "Axis/VideoPort";
        private const string AxisStartTime = "Axis/StartTime";
        private const string AxisStopTime = "Axis/StopTime";
        private const string AxisFrameRate = "Axis/FrameRate";
        private const string AxisFrameWidth = "Axis/FrameWidth";
        private const string AxisFrameHeight = "Axis/FrameHeight";
        private const string AxisToolName = "WM/ToolName";
        private const string AxisTriggerName = "Axis/TriggerName";

        private const string CameraCompanion = "Camera Companion";

        public void WriteAttributes(IAxisAttributeStore attributeStore, Camera camera, AsfFileAttributes fileAttributes)
        {
            // Orientation and the fisheye flag are written only for a fisheye (a known mount;
            // NotApplicable is an ordinary camera), so the flag is never written as false.
            if (fileAttributes.TiltOrientation != Devices.TiltOrientations.TiltOrientation.Unknown &&
                fileAttributes.TiltOrientation != Devices.TiltOrientations.TiltOrientation.NotApplicable)
            {
                attributeStore.Set(AxisTiltOrientation, (uint)AmcTiltOrientationConverter.Convert(fileAttributes.TiltOrientation));
                attributeStore.Set(AxisIsFisheye, true);
            }

            // The camera identifier stored is the serial number, not the internal camera Id.
            attributeStore.Set(AxisCameraId, camera.SerialNumber);
            attributeStore.Set(AxisVideoPort, GetVideoPort(camera));
            attributeStore.Set(AxisCameraName, camera.Name);

            attributeStore.Set(AxisStartTime, fileAttributes.StartTimeUtc.AsIso8601());
            attributeStore.Set(AxisStopTime, fileAttributes.StopTimeUtc.AsIso8601());

            attributeStore.Set(AxisFrameRate, FrameRateAsString(fileAttributes.FrameRate));

            attributeStore.Set(AxisFrameWidth, (uint)fileAttributes.VideoSize.Width);
            attributeStore.Set(AxisFrameHeight, (uint)fileAttributes.VideoSize.Height);

            if (fileAttributes.RecordingCategory != RecordingCategory.Unknown)
            {
                attributeStore.Set(AxisTriggerName, ToTriggerName(fileAttributes.RecordingCategory));
            }

            attributeStore.Set(AxisToolName, CameraCompanion);
        }

        public void WriteStartTimeAttribute(IAxisAttributeStore attributeStore, System.DateTime startTime)
        {
        }

        /// <summary>
        /// Invariant culture keeps a dot as the decimal separator: 25 gives "25:1" and 29.97 gives
        /// "29.97:1" on any system locale.
        /// </summary>
        private static string FrameRateAsString(float frameRate)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:1", frameRate);
        }

        /// <summary>
        /// Converts the zero-based source index to a one-based port number: index 0 gives "1", and
        /// index 3 gives "4".
        /// </summary>
        private static string GetVideoPort(Camera camera)
        {
            return (camera.VideoSourceIndex + 1).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// WriteAttributes skips Unknown before calling here, so it never reaches the empty-string
        /// case. For a category outside the listed ones, Asserter.Fail is called and, if it
        /// returns, an empty name is used.
        /// </summary>
        private static string ToTriggerName(RecordingCategory category)
        {
            switch (category)
            {
                case RecordingCategory.Unknown:
                    return string.Empty;
                case RecordingCategory.Motion:
                    return "ACC_Motion";
                case RecordingCategory.Continuous:
                    return "ACC_Continuous";
                case RecordingCategory.Low:
                    return "ACC_Low";
                default:
                    Asserter.Fail("Unknown recording category");
                    return string.Empty;
            }
        }
    }
}
