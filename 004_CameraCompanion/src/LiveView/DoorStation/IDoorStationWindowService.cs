namespace CameraCompanion.LiveView.DoorStation
{
    /// <summary>
    /// Shows the call window of a door station; the call-state mediator calls it on an incoming call.
    /// </summary>
    public interface IDoorStationWindowService
    {
        void ShowDoorStationWindow(string serialNumber);
    }
}
