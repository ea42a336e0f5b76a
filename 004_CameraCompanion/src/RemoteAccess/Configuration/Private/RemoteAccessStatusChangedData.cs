/*
 * Mediator payload with no members, so only its type carries meaning.
 */
using Common.Mediating;

namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    internal class RemoteAccessStatusChangedData : IMediatorData
    {
    }
}
