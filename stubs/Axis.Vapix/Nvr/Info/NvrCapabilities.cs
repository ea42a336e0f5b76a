// Stand-in for the maker's Axis.Vapix recorder info API: what a recorder can hold.
namespace Axis.Vapix.Nvr.Info
{
    public class NvrCapabilities
    {
        public NvrCapabilities(int maxDevices, int storageCapacityInMB)
        {
            MaxDevices = maxDevices;
            StorageCapacityInMB = storageCapacityInMB;
        }

        public int MaxDevices { get; }

        public int StorageCapacityInMB { get; }
    }
}
