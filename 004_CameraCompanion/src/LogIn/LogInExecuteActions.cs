/*
 * Groups the four navigation callbacks the log-in page uses, for the wizard, the workspaces, the
 * get-started page and the sign-in page, each checked with Parameter.RequiresNotNull before being
 * stored.
 */
using System;
using Axis.Core.Contracts;

namespace CameraCompanion.LogIn
{
	internal class LogInExecuteActions
	{
		/// <summary>
		/// LogInControlViewModel wraps the wizard, workspaces and get-started actions in commands,
		/// and hands the sign-in page action to both the site selection and the import view models.
		/// </summary>
		public LogInExecuteActions(Action showWizardAction, Action showWorkspaceAction, Action showGetStartedPage, Action showSignInPage)
		{
			Parameter.RequiresNotNull(showWizardAction);
			Parameter.RequiresNotNull(showWorkspaceAction);
			Parameter.RequiresNotNull(showGetStartedPage);
			Parameter.RequiresNotNull(showSignInPage);
			this.ShowWizardAction = showWizardAction;
			this.ShowWorkspacesAction = showWorkspaceAction;
			this.ShowGetStartedPageAction = showGetStartedPage;
			this.ShowSignInPageAction = showSignInPage;
		}

		public Action ShowWizardAction { get; private set; }

		public Action ShowWorkspacesAction { get; private set; }

		public Action ShowGetStartedPageAction { get; private set; }

		public Action ShowSignInPageAction { get; private set; }
	}
}
