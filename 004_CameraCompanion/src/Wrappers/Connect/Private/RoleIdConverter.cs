/*
 * Maps between UserAccessLevel and the service's role id strings, using the same three pairs in
 * both directions. A listed id therefore round-trips: ToUserAccessLevel(ToRoleId(Operator)) gives
 * Operator.
 */
using System.Globalization;
using CameraCompanion.Sites.Access.User;
using Axis.Core.Contracts;

namespace CameraCompanion.Wrappers.Connect.Private
{
    internal static class RoleIdConverter
    {
        public static UserAccessLevel ToUserAccessLevel(string roleId)
        {
            switch (roleId)
            {
                case "db231d97-107c-4292-a036-78a491c2fe06":
                    return UserAccessLevel.Administrator;
                case "e7acfed7-4196-43a7-89b6-3512ebbeff19":
                    return UserAccessLevel.Operator;
                case "f7fe7e93-f741-4c06-bbc8-f4989d4d94d0":
                    return UserAccessLevel.Viewer;
                default:
                    // Any other string, including null, maps to Unknown, so this direction never
                    // throws.
                    return UserAccessLevel.Unknown;
            }
        }

        public static string ToRoleId(UserAccessLevel accessLevel)
        {
            switch (accessLevel)
            {
                case UserAccessLevel.Administrator:
                    return "db231d97-107c-4292-a036-78a491c2fe06";
                case UserAccessLevel.Operator:
                    return "e7acfed7-4196-43a7-89b6-3512ebbeff19";
                case UserAccessLevel.Viewer:
                    return "f7fe7e93-f741-4c06-bbc8-f4989d4d94d0";
                default:
                    // Unknown and any other level have no role id, so conversion fails with an
                    // exception; callers must pass one of the three listed levels.
                    throw Asserter.FailException(string.Format(CultureInfo.InvariantCulture, "Unable to convert {0} to a roleId in NorraRia", accessLevel));
            }
        }
    }
}
