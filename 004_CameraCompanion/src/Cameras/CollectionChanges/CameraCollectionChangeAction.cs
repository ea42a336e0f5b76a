namespace CameraCompanion.Cameras.CollectionChanges
{
    /// <summary>
    /// What happened to the cameras of a <see cref="CameraCollectionChangeNotification"/>; the
    /// "-ing" values are raised before the stored list changes, the others after.
    /// </summary>
    public enum CameraCollectionChangeAction
    {
        Adding,
        Added,
        Removing,
        Removed,
        Updated,
        Reordered,
    }
}
