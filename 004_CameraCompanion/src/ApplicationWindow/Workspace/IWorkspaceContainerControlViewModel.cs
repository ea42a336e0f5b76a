using System.Collections.Generic;

namespace CameraCompanion.ApplicationWindow.Workspace
{
    /// <summary>
    /// Main window page holding the workspaces (recordings, configuration ...) and the one shown.
    /// </summary>
    internal interface IWorkspaceContainerControlViewModel : IMainWindowContent
    {
        IReadOnlyList<IWorkspace> Workspaces { get; }

        IWorkspace CurrentWorkspace { get; set; }
    }
}
