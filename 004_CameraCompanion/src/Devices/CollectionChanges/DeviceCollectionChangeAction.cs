/*
 * Names device collection changes, with in-progress and completed forms for adding and removing.
 */
namespace CameraCompanion.Devices.CollectionChanges
{
    public enum DeviceCollectionChangeAction
    {
        Adding,
        Added,
        Removing,
        Removed,
        Updated
    }
}
