/*
 * Keeps the current user's access level as the only mutable state of the service and maps that
 * level to a user name from the admin, operator or viewer setting. CurrentUserName is worked out
 * on each read, so a changed setting takes effect without calling SetCurrentUser again.
 */
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Common.Settings;

namespace CameraCompanion.Sites.Access.User.Private.CameraUsers.Private
{
   [SingleInstance]
   internal class CurrentUserService : ICurrentUserService
   {
      private readonly IAdminUserNameSetting adminUserName;
      private readonly IOperatorUserNameSetting operatorUserName;
      private readonly IViewerUserNameSetting viewerUserName;
      private UserAccessLevel currentUserAccessLevel;

      public CurrentUserService(
         IAdminUserNameSetting adminUserName,
         IOperatorUserNameSetting operatorUserName,
         IViewerUserNameSetting viewerUserName)
      {
         this.adminUserName = adminUserName;
         this.operatorUserName = operatorUserName;
         this.viewerUserName = viewerUserName;
      }

      public UserAccessLevel CurrentUserAccessLevel => currentUserAccessLevel;

      public string CurrentUserName
      {
         get
         {
            // Until SetCurrentUser is called, the field holds the enum's default value. Any level
            // other than the three listed yields a null name.
            switch (currentUserAccessLevel)
            {
               case UserAccessLevel.Administrator:
                  return adminUserName.Value;
               case UserAccessLevel.Operator:
                  return operatorUserName.Value;
               case UserAccessLevel.Viewer:
                  return viewerUserName.Value;
               default:
                  return null;
            }
         }
      }

      public void SetCurrentUser(UserAccessLevel userAccessLevel)
      {
         Log.Info($"Setting current user access level: {userAccessLevel}");
         currentUserAccessLevel = userAccessLevel;
      }
   }
}
