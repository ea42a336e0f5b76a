/*
 * Bundles two callbacks, one for showing workspaces and one for showing the wizard, so they travel
 * as one object; both must be non-null at construction and are never replaced.
 */
using System;
using Axis.Core.Contracts;

namespace CameraCompanion.Sites.LogIn.NorraRia.Private
{
    internal class ConnectSitesExecuteActions
    {
        public ConnectSitesExecuteActions(Action showWorkspaceAction, Action showWizardAction)
        {
            Parameter.RequiresNotNull(showWorkspaceAction);
            Parameter.RequiresNotNull(showWizardAction);
            ShowWorkspacesAction = showWorkspaceAction;
            ShowWizardAction = showWizardAction;
        }

        public Action ShowWorkspacesAction { get; }

        public Action ShowWizardAction { get; }
    }
}
