// Stand-in for the maker's COM video transform library (AxisVideoTransformLib interop): view types of
// the dewarping transform: the single views the dewarp behaviours compare with and the views the view modes select.
namespace AxisVideoTransformLib
{
    public enum ViewType
    {
        device = 0,
        panorama = 1,
        doublePanorama = 2,
        quad = 3,
        singleOverview = 4,
    }
}
