using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using Common.Mediating;

namespace CameraCompanion.Sites.Private
{
    /// <summary>
    /// Holds the log-in state of the current site. Starting a session keeps the password and the
    /// access level and announces Started; ending it announces Ending, forgets the in-memory
    /// password and the user, and announces Ended.
    /// </summary>
    [SingleInstance]
    internal class SiteSession : ISiteSession
    {
        private readonly IPasswordService passwordService;
        private readonly ICurrentUserService currentUserService;
        private readonly IMediator mediator;

        public SiteSession(IPasswordService passwordService, ICurrentUserService currentUserService, IMediator mediator)
        {
            this.passwordService = passwordService;
            this.currentUserService = currentUserService;
            this.mediator = mediator;
        }

        public bool IsLoggedIn { get; private set; }

        public void StartSession(UserAccessLevel userAccessLevel, string password, bool savePassword)
        {
            Log.Info("Site session started, access level: {0}", userAccessLevel);
            passwordService.SetPassword(password, savePassword);
            currentUserService.SetCurrentUser(userAccessLevel);
            IsLoggedIn = true;
            mediator.NotifyNewData(new SessionStateNotification(SessionStateNotification.SiteSessionState.Started));
        }

        public void EndSession()
        {
            if (!IsLoggedIn)
            {
                return;
            }

            Log.Info("Site session ending");
            mediator.NotifyNewData(new SessionStateNotification(SessionStateNotification.SiteSessionState.Ending));
            IsLoggedIn = false;
            passwordService.ResetInMemoryPassword();
            currentUserService.SetCurrentUser(UserAccessLevel.Unknown);
            mediator.NotifyNewData(new SessionStateNotification(SessionStateNotification.SiteSessionState.Ended));
        }
    }
}
