// Stand-in for the maker's Axis.Vapix parameter names: Properties.Serial.Serial. C# forbids a member
// named like its class, so the constant sits in SerialNames and is reached through the derived class.
namespace Axis.Vapix.Parameters.Properties
{
    public class SerialNames
    {
        public const string Serial = "Properties.Serial.Serial";
    }

    public class Serial : SerialNames
    {
    }
}
