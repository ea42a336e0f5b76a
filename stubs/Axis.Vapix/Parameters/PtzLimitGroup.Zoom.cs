// Stand-in for the maker's Axis.Vapix parameter names: the zoom and focus limits of a PTZ limit group.
namespace Axis.Vapix.Parameters
{
    public partial class PtzLimitGroup
    {
        public string MaxZoom => name + ".MaxZoom";

        public string MinZoom => name + ".MinZoom";

        public string MaxFocus => name + ".MaxFocus";

        public string MinFocus => name + ".MinFocus";
    }
}
