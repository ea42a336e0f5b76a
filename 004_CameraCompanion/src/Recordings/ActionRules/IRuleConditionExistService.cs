/*
 * Checks a sequence of available condition topics for four storage events (disruption, available,
 * locked and full), each answered as a bool.
 */
using System.Collections.Generic;
using Axis.Vapix.ActionRules.Events;

namespace CameraCompanion.Recordings.ActionRules
{
    public interface IRuleConditionExistService
    {
        bool SupportsStorageDisruptionEvent(IEnumerable<Topic> availableConditions);

        bool SupportsStorageAvailableEvent(IEnumerable<Topic> availableConditions);

        bool SupportsStorageLockedEvent(IEnumerable<Topic> availableConditions);

        bool SupportsStorageFullEvent(IEnumerable<Topic> availableConditions);
    }
}
