/*
 * Single-instance sign-out service; callers supply, as settable delegates, the action that shows
 * the sign-in page and the wizard check.
 */
using System;
using Axis.Core.DependencyInjection;

namespace CameraCompanion.SignIn
{
    [SingleInstance]
    interface ISignOutService
    {
        Action ShowSignInPageAction { get; set; }

        Func<bool> IsInWizard { get; set; }

        void SignOut();
    }
}
