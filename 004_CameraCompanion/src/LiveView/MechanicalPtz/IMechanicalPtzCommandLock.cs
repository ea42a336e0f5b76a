/*
 * Declares a lock flag that can be read, set directly, or claimed through TrySetLock.
 */
namespace CameraCompanion.LiveView.MechanicalPtz
{
    internal interface IMechanicalPtzCommandLock
    {
        bool IsLocked { get; set; }

        bool TrySetLock();
    }
}
