/*
 * Builds the embedded sign-in view model with this window as its parent, and opens the sign-in
 * help topic when help is requested.
 */
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Common.Help;
using System;

namespace CameraCompanion.SignIn.SolmeBex.Private
{
	internal class SignInWindowViewModel : ExtendedWindowViewModelBase, ISignInWindowViewModel
	{
		private readonly IHelpService helpService;
		public SignInWindowViewModel(Func<SignInViewModelParameters, ISignInViewModel> signInViewModelProvider, IHelpService helpService)
		{
			this.helpService = helpService;
			// This window passes itself as the parent, with both flags false.
			SignInViewModel = signInViewModelProvider(new SignInViewModelParameters(this, false, false));
		}

		#region Implementation of ISignInWindowViewModel

		public ISignInViewModel SignInViewModel { get; }

		#endregion

		protected override void ShowHelp()
		{
			// The help id is logged before the help service shows that topic for this window.
			Log.Info("ControlEvent - show help id: {0}", HelpId.Signin);
			helpService.ShowHelp(this, HelpId.Signin);
		}
	}
}
