/*
 * Bundles the two callbacks the wizard uses to cancel or to finish. Both must be non-null and are
 * checked through Parameter.RequiresNotNull before they are stored.
 */
using System;

using Axis.Core.Contracts;

namespace CameraCompanion.SetupWizard
{
    internal class WizardExecuteActions
    {
        public WizardExecuteActions(
            Action cancelWizardAction,
            Action completeWizardAction)
        {
            Parameter.RequiresNotNull(cancelWizardAction);
            Parameter.RequiresNotNull(completeWizardAction);

            CancelWizardAction = cancelWizardAction;
            CompleteWizardAction = completeWizardAction;
        }

        public Action CancelWizardAction { get; }
        public Action CompleteWizardAction { get; }
    }
}
