namespace CameraCompanion.LiveView.DoorStation.Private
{
    /// <summary>
    /// The members of <see cref="SoundService"/> that its callers use.
    /// </summary>
    internal interface ISoundService
    {
        void PlayIncomingCallSound(object soundRequester);

        void StopCallSound(object soundRequester);
    }
}
