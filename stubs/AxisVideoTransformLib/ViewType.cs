// Stand-in for the maker's COM video transform library (AxisVideoTransformLib interop): view types of
// the dewarping transform. Only the single views the dewarp behaviours compare with.
namespace AxisVideoTransformLib
{
    public enum ViewType
    {
        device = 0,
        singleOverview = 4,
    }
}
