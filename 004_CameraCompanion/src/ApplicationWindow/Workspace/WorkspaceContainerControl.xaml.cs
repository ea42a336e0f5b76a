namespace CameraCompanion.ApplicationWindow.Workspace
{
    /// <summary>
    /// View of the workspace container, shown as a page of the main window.
    /// </summary>
    internal partial class WorkspaceContainerControl
    {
        public WorkspaceContainerControl()
        {
            InitializeComponent();
        }
    }
}
