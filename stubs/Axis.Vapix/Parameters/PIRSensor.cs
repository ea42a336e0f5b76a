// Stand-in for the maker's VAPIX parameter name constants: PIRSensor group.
namespace Axis.Vapix.Parameters
{
    public static class PIRSensor
    {
        public const string Sensitivity = "PIRSensor.Sensitivity";
    }
}
