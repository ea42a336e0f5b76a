using CameraCompanion.Recordings.MotionDetection.Vmd1;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    /// <summary>
    /// Object size, history and sensitivity of a VMD1 window under a preset name. Two values are
    /// equal when their three numbers are, whatever their names.
    /// </summary>
    internal class VideoMotionSensitivity
    {
        public VideoMotionSensitivity(int objectSize, int history, int sensitivity, MotionDetectionSensitivity name)
        {
            ObjectSize = objectSize;
            History = history;
            Sensitivity = sensitivity;
            Name = name;
        }

        public int ObjectSize { get; }

        public int History { get; }

        public int Sensitivity { get; }

        public MotionDetectionSensitivity Name { get; }

        public override bool Equals(object obj)
        {
            return obj is VideoMotionSensitivity other && other.ObjectSize == ObjectSize && other.History == History && other.Sensitivity == Sensitivity;
        }

        public override int GetHashCode()
        {
            return (((ObjectSize * 397) ^ History) * 397) ^ Sensitivity;
        }
    }
}
