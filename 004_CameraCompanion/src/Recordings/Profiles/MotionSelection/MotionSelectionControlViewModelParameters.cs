/*
 * Groups a camera, four capability flags and a recording type into one immutable value. Only the
 * camera is checked; the other values are stored exactly as given.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.ActionRules;
using Axis.Core.Contracts;

namespace CameraCompanion.Recordings.Profiles.MotionSelection
{
    public class MotionSelectionControlViewModelParameters
    {
        public MotionSelectionControlViewModelParameters(Camera camera,
            bool hasApplicationSupport,
            bool hasVmd3Support,
            bool hasVmd4Support,
            bool hasPirSupport,
            RecordingType recordingType)
        {
            // The camera is the only argument that goes through the not-null guard, and the check
            // runs before any property is assigned.
            Parameter.RequiresNotNull(camera);
            Camera = camera;
            HasApplicationSupport = hasApplicationSupport;
            HasVmd3Support = hasVmd3Support;
            HasVmd4Support = hasVmd4Support;
            HasPirSupport = hasPirSupport;
            RecordingType = recordingType;
        }

        public Camera Camera { get; }

        public bool HasApplicationSupport { get; }

        public bool HasVmd3Support { get; }

        public bool HasVmd4Support { get; }

        public bool HasPirSupport { get; }

        public RecordingType RecordingType { get; }
    }
}
