/*
 * Declares a single-instance sign-out, with settable delegates for showing the sign-in page and
 * for checking whether the wizard is active.
 */
using Axis.Core.DependencyInjection;
using System;

namespace CameraCompanion.SignIn.SolmeBex {
    [SingleInstance]
    internal interface ISignOutService {
        Action ShowSignInPageAction { get; set; }
        Func<bool> IsInWizard { get; set; }

        void SignOut();
    }
}
