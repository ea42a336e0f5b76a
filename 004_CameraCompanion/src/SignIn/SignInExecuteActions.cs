/*
 * Bundles the two callbacks the sign-in flow invokes to show the get-started view or the log-in
 * view; both are checked non-null at construction and never reassigned afterwards.
 */
using System;
using Axis.Core.Contracts;

namespace CameraCompanion.SignIn
{
    internal class SignInExecuteActions
    {
        public SignInExecuteActions(Action showGetStartedAction, Action showLogInAction)
        {
            Parameter.RequiresNotNull(showGetStartedAction);
            Parameter.RequiresNotNull(showLogInAction);

            ShowGetStartedAction = showGetStartedAction;
            ShowLogInAction = showLogInAction;
        }

        public Action ShowGetStartedAction { get; private set; }
        public Action ShowLogInAction { get; private set; }
    }
}
