/*
 * Mediator message carrying one site session state, which SessionChangedHandler switches on to
 * announce or withdraw devices.
 */
using Common.Mediating;

namespace CameraCompanion.Sites.Private
{
    internal class SessionStateNotification : IMediatorData
    {
        public enum SiteSessionState
        {
            Started,
            /// <summary>
            /// SessionChangedHandler receives this state but ignores it.
            /// </summary>
            Ending,
            Ended
        }

        public SessionStateNotification(SiteSessionState state)
        {
            State = state;
        }

        public SiteSessionState State { get; }
    }
}
