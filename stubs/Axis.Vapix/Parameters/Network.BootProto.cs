// Stand-in for the Axis.Vapix parameter name Network.BootProto (how the device gets its address: "dhcp" or "none").
namespace Axis.Vapix.Parameters
{
    public static partial class Network
    {
        public const string BootProto = "Network.BootProto";
    }
}
