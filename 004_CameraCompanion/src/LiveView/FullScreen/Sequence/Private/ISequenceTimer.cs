namespace CameraCompanion.LiveView.FullScreen.Sequence.Private
{
    internal interface ISequenceTimer
    {
        void Start();

        void Stop();
    }
}
