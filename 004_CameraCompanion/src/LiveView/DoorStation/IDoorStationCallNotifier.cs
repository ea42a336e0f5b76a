using System;

namespace CameraCompanion.LiveView.DoorStation
{
    /// <summary>
    /// The members of <see cref="Private.DoorStationCallNotifier"/> that its callers use.
    /// </summary>
    public interface IDoorStationCallNotifier
    {
        event EventHandler FirstCall;

        event EventHandler NoMoreCalls;

        void NotifyCallAnswered(string serialNumber);

        void NotifyCallEnded(string serialNumber);
    }
}
