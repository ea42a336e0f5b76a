/*
 * Holds the two callbacks exposed as ShowGetStartedAction and ShowLogInAction; the constructor
 * checks each with Parameter.RequiresNotNull before storing it, and the getter-only properties
 * keep both fixed afterwards.
 */
using Axis.Core.Contracts;

using System;

namespace CameraCompanion.SignIn.SolmeBex
{
    internal class SignInExecuteActions
    {
        public Action ShowGetStartedAction { get; }

        public Action ShowLogInAction { get; }

        public SignInExecuteActions(Action showGetStartedAction, Action showLogInAction)
        {
            Parameter.RequiresNotNull(showGetStartedAction);
            Parameter.RequiresNotNull(showLogInAction);

            ShowGetStartedAction = showGetStartedAction;
            ShowLogInAction = showLogInAction;
        }
    }
}
