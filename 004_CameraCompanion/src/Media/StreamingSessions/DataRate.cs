namespace CameraCompanion.Media.StreamingSessions
{
    /// <summary>
    /// The data rate of a live stream as the data rate calculator gives it, in bytes per second.
    /// </summary>
    public class DataRate
    {
        public DataRate(double bytesPerSecond)
        {
            BytesPerSecond = bytesPerSecond;
        }

        public double BytesPerSecond { get; }
    }
}
