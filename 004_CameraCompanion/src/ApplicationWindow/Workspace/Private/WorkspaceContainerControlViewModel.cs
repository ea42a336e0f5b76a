using System.Collections.Generic;
using System.Linq;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Telemetry;
using Common.Help;

namespace CameraCompanion.ApplicationWindow.Workspace.Private
{
    /// <summary>
    /// Holds every registered workspace, shows the first at start, and reports each switch to the
    /// time tracker. Help is that of the workspace shown.
    /// </summary>
    [SingleInstance]
    internal class WorkspaceContainerControlViewModel : ViewModelBase, IWorkspaceContainerControlViewModel
    {
        private readonly ITimeTracker timeTracker;

        public WorkspaceContainerControlViewModel(IEnumerable<IWorkspace> workspaces, ITimeTracker timeTracker)
        {
            this.timeTracker = timeTracker;
            Workspaces = workspaces.ToList();
            CurrentWorkspace = Workspaces.FirstOrDefault();
        }

        public IReadOnlyList<IWorkspace> Workspaces { get; }

        public IWorkspace CurrentWorkspace
        {
            get => Get<IWorkspace>();
            set
            {
                Log.Info("ControlEvent - Changing workspace to {0}", value?.TrackName);
                Set(value);
                timeTracker.TrackWorkspaceSwitched(value);
            }
        }

        public HelpId HelpId => ((IHelpSource)CurrentWorkspace).HelpId;
    }
}
