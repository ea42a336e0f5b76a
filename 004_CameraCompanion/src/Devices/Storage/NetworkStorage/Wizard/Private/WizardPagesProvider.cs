/*
 * Builds the ordered list of wizard pages from factory delegates and two page instances injected
 * through the constructor. GetPages wraps the caller's page-changed callback so that each change
 * first asks the command manager to re-evaluate commands. It then hands that wrapped callback, and
 * the caller's navigation task, to the factories that accept them. The two injected pages come
 * back as the same instances on every call, while the other pages come from calling the factories
 * each time.
 */
using System;
using System.Collections.Generic;

using Axis.UI.Mvvm;

using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.AddManually;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.AddUsers;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.Discovery;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.Information;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.ShareCredentials;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.ShareSelection;

using IWizardPage = CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.IWizardPage;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Automatic;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;


namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private
{
	internal class WizardPagesProvider : IWizardPagesProvider
	{
		private readonly Func<NetworkShareDiscoveryParameters, INetworkShareDiscoveryControlViewModel> discoveryProvider;
		/// <summary>
		/// The flag chooses between the two credential pages; GetPages asks for both.
		/// </summary>
		private readonly Func<bool, IShareCredentialsControlViewModel> shareCredentialsControlViewModelProvider;
		/// <summary>
		/// Takes the navigation task and the page-changed action, in that order, as do the
		/// auto-configuration factory's arguments.
		/// </summary>
		private readonly Func<Func<System.Threading.Tasks.Task>, Action, IShareSelectionControlViewModel> shareSelectionProvider;
		/// <summary>
		/// A single instance that is placed in the list as is, with no callbacks passed to it.
		/// </summary>
		private readonly INetworkShareControlViewModel networkShareControlViewModel;
		private readonly Func<Func<System.Threading.Tasks.Task>, Action, INetworkShareAutoConfigControlViewModel> shareAutoConfigProvider;
		private readonly INetworkShareInfoControlViewModel networkShareInfoControlViewModel;
		private readonly Func<Action, IAddStorageUserControlViewModel> userControlViewModelProvider;
		/// <summary>
		/// Only used to invalidate command requery whenever a page reports a change.
		/// </summary>
		private readonly ICommandManagerService commandManagerService;

		public WizardPagesProvider(
			Func<NetworkShareDiscoveryParameters, INetworkShareDiscoveryControlViewModel> discoveryProvider,
			Func<bool, IShareCredentialsControlViewModel> shareCredentialsControlViewModelProvider,
			Func<Func<System.Threading.Tasks.Task>, Action, IShareSelectionControlViewModel> shareSelectionProvider,
			INetworkShareControlViewModel networkShareControlViewModel,
			Func<Func<System.Threading.Tasks.Task>, Action, INetworkShareAutoConfigControlViewModel> shareAutoConfigProvider,
			INetworkShareInfoControlViewModel networkShareInfoControlViewModel,
			Func<Action, IAddStorageUserControlViewModel> userControlViewModelProvider,
			ICommandManagerService commandManagerService)
		{
			this.discoveryProvider = discoveryProvider;
			this.shareCredentialsControlViewModelProvider = shareCredentialsControlViewModelProvider;
			this.shareSelectionProvider = shareSelectionProvider;
			this.networkShareControlViewModel = networkShareControlViewModel;
			this.shareAutoConfigProvider = shareAutoConfigProvider;
			this.networkShareInfoControlViewModel = networkShareInfoControlViewModel;
			this.userControlViewModelProvider = userControlViewModelProvider;
			this.commandManagerService = commandManagerService;
		}

		/// <summary>
		/// Discovery, then credentials for other devices or for a NAS administrator, share selection,
		/// manual entry, the automatic NAS check, the camera users and the summary; each page skips
		/// itself when the configuration does not need it.
		/// </summary>
		public IReadOnlyList<IWizardPage> GetPages(Func<System.Threading.Tasks.Task> navigateTriggeredAction, Action pageChangedAction, bool someCamerasRequireAcr)
		{
			// Invalidation runs before the caller's callback, so the caller sees command states
			// already flagged for re-evaluation.
			Action changed = () =>
			{
				commandManagerService.InvalidateRequerySuggested();
				pageChangedAction();
			};
			// List order is page order. Only the discovery page receives someCamerasRequireAcr.
			// The users page gets the change callback but no navigation task, and the manual entry
			// and information pages get neither.
			return new List<IWizardPage>
			{
				discoveryProvider(new NetworkShareDiscoveryParameters(navigateTriggeredAction, changed, someCamerasRequireAcr)),
				shareCredentialsControlViewModelProvider(false),
				shareCredentialsControlViewModelProvider(true),
				shareSelectionProvider(navigateTriggeredAction, changed),
				networkShareControlViewModel,
				shareAutoConfigProvider(navigateTriggeredAction, changed),
				userControlViewModelProvider(changed),
				networkShareInfoControlViewModel
			};
		}
	}
}
