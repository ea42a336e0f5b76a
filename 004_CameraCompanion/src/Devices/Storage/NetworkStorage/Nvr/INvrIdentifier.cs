/*
 * Tests whether a share belongs to a companion recorder. The input is a NetworkShare with a
 * serial, a raw share path with a serial, or a NetworkShareInfo alone.
 */
using Axis.Vapix.Shares;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    public interface INvrIdentifier
    {
        bool IsCompanionRecorderPath(NetworkShare networkShare, string serialNumber);
        bool IsCompanionRecorderSharePath(string sharePath, string serialNumber);
        bool IsCompanionRecorderShare(NetworkShareInfo networkShareInfo);
    }
}
