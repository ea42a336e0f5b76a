/*
 * Turns a remote-access upgrade result that blocks login into a warning for the user. It logs the
 * user out, shows either an upgrade-needed dialog or an informational message box, and reports the
 * login as canceled.
 */
using CameraCompanion.Properties;
using CameraCompanion.RemoteAccess;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using System;
using CameraCompanion.LogIn;
using System.Windows;

namespace CameraCompanion.LogIn.Private
{
	internal class LogInWarningDialogService : ILogInWarningDialogService
	{
		private readonly ILogOutService logOutService;
		private readonly IViewService viewService;
		private readonly Func<IClientNeedUpgradeWarningViewModel> clientNeedUpgradeWarningViewModel;

		public LogInWarningDialogService(
			ILogOutService logOutService,
			IViewService viewService,
			Func<IClientNeedUpgradeWarningViewModel> clientNeedUpgradeWarningViewModel
		)
		{
			this.logOutService = logOutService;
			this.viewService = viewService;
			this.clientNeedUpgradeWarningViewModel = clientNeedUpgradeWarningViewModel;
		}

		public LogInResult ShowWarningDialog(RemoteAccessUpgradeResult installUpgradeRemoteAccessResult)
		{
			switch (installUpgradeRemoteAccessResult)
			{
				case RemoteAccessUpgradeResult.ClientUpgradeNeeded:
					// Logout runs before anything is shown, so the session has already ended while
					// the warning is displayed.
					logOutService.LogOut();
					// The factory creates a new view model for each dialog shown.
					viewService.ShowDialog<ClientNeedUpgradeWarningDialog>(clientNeedUpgradeWarningViewModel());
					return LogInResult.Canceled;
				case RemoteAccessUpgradeResult.ApplicationIncompatibleAndRemote:
					logOutService.LogOut();
					viewService.ShowMessageBox(
						Resources.LogInWarningDialogGoLocalText,
						Resources.LogInWarningDialogGoLocalTitle,
						MessageBoxButton.OK,
						MessageBoxImage.Information
					);
					return LogInResult.Canceled;
				// Only the two cases above are handled; any other value throws the exception built
				// by Asserter.FailException.
				default:
					throw Asserter.FailException("Invalid result: {0}", installUpgradeRemoteAccessResult);
			}
		}
	}
}
