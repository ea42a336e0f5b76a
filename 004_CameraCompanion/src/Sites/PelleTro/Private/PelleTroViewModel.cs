/*
 * Manages the list of users who have access to a site and lets the user invite contacts and revoke
 * access. OnLoadedAsync fetches the current user, the collaborators and the contacts concurrently,
 * then builds one view model per collaborator, leaving out the current user. Adding and revoking
 * update CollaboratorViewModels before the service call and undo that change, with an error
 * message, when the call fails. A CollectionChanged handler, attached on load and detached on
 * unload, keeps SiteHasCollaborators in step with the list. The add command becomes available only
 * after loading finishes without error.
 */
namespace CameraCompanion.Sites.PelleTro.Private
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using NorraRia.Users;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    using global::Common.FeatureToggling;
    using Common.Service.Dialog;
    using Properties;
    using Sites.Access.User;
    using Wrappers.Connect.Users;

    internal class PelleTroViewModel : ViewModelBase, IPelleTroViewModel
    {
        private readonly IViewService viewService;
        private readonly ICommandManagerService commandManagerService;
        private readonly Func<IEnumerable<NorraRiaUser>, IAddUserDialogViewModel> addViewModelProvider;
        private readonly IUsersClientWrapper usersClientWrapper;
        private readonly IErrorMessageService errorMessageService;
        private readonly IFeatureToggleService featureToggleService;
        private readonly ICurrentConnectUserService currentConnectUserService;
        private readonly Func<CollaboratorViewModelParameters, ICollaboratorViewModel> collaboratorViewModelProvider;
        /// <summary>
        /// Stays null until OnLoadedAsync has run past its feature check; the add command's
        /// CanExecute needs IsDataRetrieved, which keeps OpenAddDialogAsync from reading it
        /// earlier.
        /// </summary>
        private IList<NorraRiaUser> allUserContacts;
        /// <summary>
        /// Serialises the add, remove and clear operations on CollaboratorViewModels; reads of the
        /// collection do not take this lock.
        /// </summary>
        private readonly object collaboratorLock = new object();

        public PelleTroViewModel(
            IUsersClientWrapper usersClientWrapper,
            IErrorMessageService errorMessageService,
            IViewService viewService,
            ICommandManagerService commandManagerService,
            IFeatureToggleService featureToggleService,
            ICurrentConnectUserService currentConnectUserService,
            Func<IEnumerable<NorraRiaUser>, IAddUserDialogViewModel> addViewModelProvider,
            Func<CollaboratorViewModelParameters, ICollaboratorViewModel> collaboratorViewModelProvider)
        {
            this.usersClientWrapper = usersClientWrapper;
            this.collaboratorViewModelProvider = collaboratorViewModelProvider;
            this.featureToggleService = featureToggleService;
            this.currentConnectUserService = currentConnectUserService;
            this.errorMessageService = errorMessageService;
            this.viewService = viewService;
            this.commandManagerService = commandManagerService;
            this.addViewModelProvider = addViewModelProvider;

            CollaboratorViewModels = new ObservableCollection<ICollaboratorViewModel>();
            // Enabled only once loading has completed and no load or revoke error is flagged.
            OpenAddDialogCommand = new RelayCommandAsync(OpenAddDialogAsync, () => IsDataRetrieved && !HasError);
        }

        public ObservableCollection<ICollaboratorViewModel> CollaboratorViewModels { get; }

        public RelayCommandAsync OpenAddDialogCommand { get; }

        public bool SiteHasCollaborators
        {
            get
            {
                return Get<bool>();
            }

            private set
            {
                Set(value);
            }
        }

        public bool HasError
        {
            get
            {
                return Get<bool>();
            }

            private set
            {
                Set(value);
            }
        }

        public bool IsDataRetrieved
        {
            get
            {
                return Get<bool>();
            }

            private set
            {
                Set(value);
            }
        }

        public override async Task OnLoadedAsync()
        {
            // With the feature off, nothing is loaded, IsDataRetrieved stays false and the add
            // command remains disabled.
            if (!featureToggleService.NorraRiaIsEnabled)
            {
                return;
            }

            HasError = false;

            // Attached before the list is populated, so SiteHasCollaborators updates as each view
            // model is added.
            CollaboratorViewModels.CollectionChanged += HandleCollaboratorViewModelsCollectionChanged;

            var currentUserTask = currentConnectUserService.GetCurrentUserAsync(CancellationToken.None);
            var collaboratorTask = usersClientWrapper.GetCollaboratorsWithAccessToFolderAsync(CancellationToken.None);
            var contactsTask = usersClientWrapper.GetContactsAsync(CancellationToken.None);

            // If any of the three calls throws, WhenAll rethrows and the rest of the method is
            // skipped; awaiting the completed tasks afterwards only retrieves their results.
            await Task.WhenAll(currentUserTask, collaboratorTask, contactsTask);

            var currentUser = await currentUserTask;
            var collaborators = await collaboratorTask;
            var contacts = await contactsTask;

            // If any result is null, no view models are created and HasError disables the add
            // command.
            if (currentUser != null && collaborators != null && contacts != null)
            {
                PopulateViewModels(currentUser, collaborators);
            }
            else
            {
                HasError = true;
            }

            // Contacts are stored even when loading failed; a null result becomes an empty list.
            allUserContacts = contacts?.ToList() ?? new List<NorraRiaUser>();

            IsDataRetrieved = true;
            // Asks WPF to re-query CanExecute now that IsDataRetrieved and HasError have changed.
            commandManagerService.InvalidateRequerySuggested();
        }

        public override void OnUnloaded()
        {
            // Detached before the clear, so SiteHasCollaborators keeps its last value instead of
            // being set to false.
            CollaboratorViewModels.CollectionChanged -= HandleCollaboratorViewModelsCollectionChanged;
            ThreadSafeClearCollaborators();
        }

        private void HandleCollaboratorViewModelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SiteHasCollaborators = CollaboratorViewModels.Any();
        }

        private void PopulateViewModels(NorraRiaUser currentUser, IEnumerable<Collaborator> collaborators)
        {
            collaborators = collaborators
                .Where(u => !IsEqualEmails(u.Email, currentUser.Email))
                .ToList();

            foreach (var collaborator in collaborators)
            {
                CreateAndAddCollaboratorViewModel(collaborator);
            }
        }

        private void CreateAndAddCollaboratorViewModel(Collaborator collaborator)
        {
            var parameters = new CollaboratorViewModelParameters(collaborator, RevokeUserAsync);
            var viewModel = collaboratorViewModelProvider(parameters);

            ThreadSafeAddCollaborator(viewModel);
        }

        private async Task OpenAddDialogAsync()
        {
            // This query is deferred, so it runs when the dialog view model enumerates it. It uses
            // case-sensitive != here, unlike the case-insensitive IsEqualEmails used elsewhere.
            var selectableUsers = allUserContacts.Where(c => CollaboratorViewModels.All(s => s.Email != c.Email));
            var addUsersViewModel = addViewModelProvider(selectableUsers);
            var result = viewService.ShowDialog<AddUserDialog>(this, addUsersViewModel);

            // ShowDialog returns bool?; false or null means the dialog was cancelled, and nothing
            // is added.
            if (result == true)
            {
                await AddUserAsync(addUsersViewModel.UserToAdd);
            }
        }

        private async Task AddUserAsync(AddNorraRiaUserInfo addNorraRiaUserInfo)
        {
            // A second case-insensitive check rejects a user whose email is already listed, even
            // if the dialog offered them.
            if (CollaboratorViewModels.Any(u => IsEqualEmails(u.Email, addNorraRiaUserInfo.Email)))
            {
                ShowErrorMessage(string.Format(CultureInfo.CurrentCulture, Resources.NorraRia_UserAlreadyHasAccess, addNorraRiaUserInfo.Email));
                return;
            }

            var parameters = new CollaboratorViewModelParameters(addNorraRiaUserInfo, RevokeUserAsync);
            var collaboratorViewModel = collaboratorViewModelProvider(parameters);

            // Shown in the list before the invitation is sent; it is removed again below if the
            // invitation fails.
            ThreadSafeAddCollaborator(collaboratorViewModel);

            var invitationResult = await InviteNewUserAsync(addNorraRiaUserInfo.Email, addNorraRiaUserInfo.AccessLevel);

            if (!invitationResult)
            {
                ThreadSafeRemoveCollaborator(collaboratorViewModel);
                ShowErrorMessage(string.Format(CultureInfo.CurrentCulture, Resources.NorraRia_FailedToGrantAccessToUser, addNorraRiaUserInfo.Email));
            }
            else
            {
                Log.Info("Successfully added user with email {0} to the site.", addNorraRiaUserInfo.Email);
            }
        }

        private async Task<bool> InviteNewUserAsync(string email, UserAccessLevel accessLevel)
        {
            var wasInvitationSuccessful = await usersClientWrapper.InviteUserAsync(email, accessLevel, CancellationToken.None);
            // Success is judged only by a non-null result from InviteUserAsync.
            return wasInvitationSuccessful != null;
        }

        private async Task RevokeUserAsync(ICollaboratorViewModel collaborator)
        {
            // Removed before any service call, so the list updates at once;
            // HandleRevokeAccessError puts it back on failure.
            ThreadSafeRemoveCollaborator(collaborator);

            var collaboratorId = collaborator.Hid;

            if (collaboratorId.IsEmpty())
            {
                var collaborators = await usersClientWrapper.GetCollaboratorsAsync(CancellationToken.None);
                // The id is looked up by exact, case-sensitive email match; a null list or no
                // match leaves it empty, which counts as a failure below.
                collaboratorId = collaborators?.FirstOrDefault(c => c.Email.Equals(collaborator.Email))?.Hid ?? string.Empty;
            }

            if (collaboratorId.IsEmpty())
            {
                HandleRevokeAccessError(collaborator);
                return;
            }

            // Pending invitees have their invitation withdrawn; active users have their access
            // restricted.
            var hasRevokedUser = collaborator.IsPending
                ? await usersClientWrapper.RemovePendingInvitationAsync(collaboratorId, CancellationToken.None)
                : await usersClientWrapper.RestrictUserAccessAsync(collaboratorId, CancellationToken.None);

            if (hasRevokedUser)
            {
                // A successful revoke clears any earlier error flag.
                HasError = false;
                Log.Info("Successfully removed user with email {0} from the site.", collaborator.Email);
            }
            else
            {
                HandleRevokeAccessError(collaborator);
            }
        }

        private void HandleRevokeAccessError(ICollaboratorViewModel collaborator)
        {
            // Re-added at the end of the collection, so the user may appear in a different
            // position than before the revoke.
            ThreadSafeAddCollaborator(collaborator);
            ShowErrorMessage(string.Format(CultureInfo.CurrentCulture, Resources.NorraRia_FailedToRevokeAccessFromUser, collaborator.Email));
        }

        private void ShowErrorMessage(string message)
        {
            errorMessageService.ShowErrorMessage(Resources.NorraRia_FailureCaption, message);
        }

        private static bool IsEqualEmails(string emailA, string emailB)
        {
            // Throws NullReferenceException if emailA is null; emailB may be null and then yields
            // false.
            return emailA.Equals(emailB, StringComparison.OrdinalIgnoreCase);
        }

        private void ThreadSafeRemoveCollaborator(ICollaboratorViewModel collaborator)
        {
            lock (collaboratorLock)
            {
                // Remove and Add raise CollectionChanged while the lock is held, so
                // HandleCollaboratorViewModelsCollectionChanged also runs under it.
                CollaboratorViewModels.Remove(collaborator);
            }
        }

        private void ThreadSafeAddCollaborator(ICollaboratorViewModel collaborator)
        {
            lock (collaboratorLock)
            {
                CollaboratorViewModels.Add(collaborator);
            }
        }

        private void ThreadSafeClearCollaborators()
        {
            lock (collaboratorLock)
            {
                CollaboratorViewModels.Clear();
            }
        }
    }
}
