namespace CameraCompanion.LiveView.DoorStation
{
    /// <summary>
    /// Call state of a door station, from its tnsaxis:Call/State events.
    /// </summary>
    public enum CallState
    {
        NoCall,
        IncomingCall,
        OngoingCall
    }
}
