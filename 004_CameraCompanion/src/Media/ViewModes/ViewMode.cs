/*
 * Lists the view modes from single view to quad; Single is zero and is the default.
 */
namespace CameraCompanion.Media.ViewModes
{
    public enum ViewMode
    {
        Single,
        SingleOverview,
        Panorama,
        DoublePanorama,
        Quad
    }
}
