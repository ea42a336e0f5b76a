/*
 * Groups the two callbacks the get-started page needs, one opening the wizard and one showing
 * log-in, each passed through Parameter.RequiresNotNull before being stored.
 */
using System;
using Axis.Core.Contracts;

namespace CameraCompanion.LogIn
{
	internal class GetStartedExecuteActions
	{
		public GetStartedExecuteActions(Action showWizardAction, Action showLogInAction)
		{
			Parameter.RequiresNotNull(showWizardAction);
			Parameter.RequiresNotNull(showLogInAction);
			this.ShowWizardAction = showWizardAction;
			this.ShowLogInAction = showLogInAction;
		}

		public Action ShowWizardAction { get; private set; }

		public Action ShowLogInAction { get; private set; }
	}
}
