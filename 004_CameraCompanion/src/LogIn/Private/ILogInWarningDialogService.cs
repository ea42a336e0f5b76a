/*
 * Contract for showing a warning dialog about a Remote Access upgrade result and returning the
 * resulting log-in outcome.
 */
using CameraCompanion.RemoteAccess;

namespace CameraCompanion.LogIn.Private
{
    internal interface ILogInWarningDialogService
    {
        LogInResult ShowWarningDialog(RemoteAccessUpgradeResult installUpgradeRemoteAccessResult);
    }
}
