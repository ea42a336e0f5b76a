/*
 * Backs the get-started page: it turns the wizard callback into a command and builds the site
 * import view model from a factory, giving it the log-in callback and an always-true availability
 * check.
 */
using System;
using System.Windows.Input;
using CameraCompanion.ApplicationWindow;
using CameraCompanion.Sites.Import;
using Axis.UI.Mvvm;
using Common.Help;

namespace CameraCompanion.LogIn
{
	internal class GetStartedControlViewModel : ViewModelBase, IGetStartedControlViewModel, IMainWindowContent
	{
		public GetStartedControlViewModel(GetStartedExecuteActions executeActions, Func<Action, Func<bool>, IImportSiteControlViewModel> importSiteControlViewModelProvider)
		{
			this.ShowWizardCommand = new RelayCommand(executeActions.ShowWizardAction);
			// This page never runs a long operation, so import is always allowed; the log-in page
			// gives the same factory its own in-progress check instead.
			Func<bool> isNotInProgress = () => true;
			this.ImportSiteControlViewModel = importSiteControlViewModelProvider(executeActions.ShowLogInAction, isNotInProgress);
		}

		public IImportSiteControlViewModel ImportSiteControlViewModel { get; private set; }

		public ICommand ShowWizardCommand { get; private set; }

		public HelpId HelpId => HelpId.GetStartedPage;
	}
}
