using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Configuration;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.Workspace;
using CameraCompanion.Telemetry;
using Common.Help;

namespace CameraCompanion.ApplicationWindow.Workspace.Private
{
    /// <summary>
    /// Holds every registered workspace, the live view first, shows the first at start, and reports each switch to the
    /// time tracker. Help is that of the workspace shown. While configuration protection is on and the site has a
    /// password, switching to the configuration workspace asks for that password first.
    /// </summary>
    [SingleInstance]
    internal class WorkspaceContainerControlViewModel : ViewModelBase, IWorkspaceContainerControlViewModel
    {
        private readonly ITimeTracker timeTracker;
        private readonly IConfigurationAccess configurationAccess;
        private readonly IChangePasswordService changePasswordService;
        private readonly IViewService viewService;
        private readonly Func<IEnterPasswordDialogViewModel> enterPasswordDialogProvider;

        public WorkspaceContainerControlViewModel(IEnumerable<IWorkspace> workspaces, ITimeTracker timeTracker, IConfigurationAccess configurationAccess,
            IChangePasswordService changePasswordService, IViewService viewService, Func<IEnterPasswordDialogViewModel> enterPasswordDialogProvider)
        {
            this.timeTracker = timeTracker;
            this.configurationAccess = configurationAccess;
            this.changePasswordService = changePasswordService;
            this.viewService = viewService;
            this.enterPasswordDialogProvider = enterPasswordDialogProvider;
            Workspaces = workspaces.OrderBy(workspace => !(workspace is LiveView.Private.LiveViewControlViewModel)).ToList();
            CurrentWorkspace = Workspaces.FirstOrDefault();
        }

        public IReadOnlyList<IWorkspace> Workspaces { get; }

        public IWorkspace CurrentWorkspace
        {
            get => Get<IWorkspace>();
            set
            {
                if (CurrentWorkspace != null && value is IConfigurationControlViewModel && configurationAccess.Value && changePasswordService.IsPasswordProtected
                    && viewService.ShowDialog<EnterPasswordDialog>(this, enterPasswordDialogProvider()) != true)
                {
                    NotifyAllPropertiesChanged();
                    return;
                }

                Log.Info("ControlEvent - Changing workspace to {0}", value?.TrackName);
                Set(value);
                timeTracker.TrackWorkspaceSwitched(value);
            }
        }

        public HelpId HelpId => ((IHelpSource)CurrentWorkspace).HelpId;
    }
}
