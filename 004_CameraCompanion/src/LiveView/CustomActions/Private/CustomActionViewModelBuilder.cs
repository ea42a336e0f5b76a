/*
 * Turns a camera's action rules into custom action view models and skips any rule that cannot be
 * used. Each rule must be an enabled custom action rule, and its action's template type must
 * contain "fixed" or "unlimited". A port number must also be parsed from an event message filter.
 * A rule failing any check yields no view model, and failing either of the last two checks also
 * logs a warning. Rules that pass become parameter objects for the injected factory, and the
 * results are returned in rule order.
 */
namespace CameraCompanion.LiveView.CustomActions.Private
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix.ActionRules;
    using CameraCompanion.Devices.ActionRules;
    using CameraCompanion.Devices.ActionRules.CustomAction;
    using Cameras;

    /// <inheritdoc cref="ICustomActionViewModelBuilder" />
    internal class CustomActionViewModelBuilder : ICustomActionViewModelBuilder
    {
        private const string PortIdentifier = "port";

        private const string FixedCustomActionIdentifier = "fixed";
        private const string UnlimitedCustomActionIdentifier = "unlimited";

        private const string PortCaptureGroupName = "value";

        private readonly Func<CustomActionViewModelParameters, CustomActionViewModel> customActionviewModelProvider;
        private readonly Regex portRegex = new Regex(
            $"Name=\"{PortIdentifier}\" and @Value=\"(?<{PortCaptureGroupName}>[^\"]+)\"");

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomActionViewModelBuilder"/> class.
        /// </summary>
        /// <param name="customActionviewModelProvider">A provider that can create a view model for a custom action.</param>
        public CustomActionViewModelBuilder(
            Func<CustomActionViewModelParameters, CustomActionViewModel> customActionviewModelProvider)
        {
            this.customActionviewModelProvider = customActionviewModelProvider;
        }
        
        /// <inheritdoc/>
        public IEnumerable<CustomActionViewModel> BuildCustomActionViewModels(
            Camera camera,
            IEnumerable<ActionRule> customActionRules)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(customActionRules);
            
            IList<CustomActionViewModel> customActionViewModels = new List<CustomActionViewModel>();
            // Rules that yield null are left out, so the returned list can be shorter than the
            // input or empty, but it holds no null entries.
            foreach (ActionRule customActionRule in customActionRules)
            {
                CustomActionViewModel customActionViewModel = this.BuildCustomActionViewModel(camera, customActionRule);
                if (customActionViewModel != null)
                {
                    customActionViewModels.Add(customActionViewModel);
                }
            }

            return customActionViewModels;
        }

        private CustomActionViewModel BuildCustomActionViewModel(Camera camera, ActionRule actionRule)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(actionRule);

            // Rules that are not custom actions, or are disabled, are logged at info level and
            // skipped without a warning.
            if (!IsEnabledCustomAction(camera, actionRule))
            {
                return null;
            }

            if (!TryParseCustomActionType(actionRule, out CustomActionType customActionType))
            {
                Log.Warn($"Failed build custom action view model for {actionRule.Name} on {camera}.");

                return null;
            }
            
            if (!this.TryParseVirtualPort(actionRule, out uint virtualPort))
            {
                Log.Warn($"Failed to parse virtual port for custom action {actionRule.Name}, on {camera}");
                
                return null;
            }

            var customActionViewModelParameters = new CustomActionViewModelParameters(
                actionRule.Name,
                camera,
                virtualPort,
                customActionType);
            
            return this.customActionviewModelProvider(customActionViewModelParameters);
        }

        private static bool IsEnabledCustomAction(Camera camera, ActionRule actionRule)
        {
            if (!actionRule.IsCustomAction())
            {
                Log.Info($"Action rule {actionRule.Name} on {camera} is not a custom action rule.");
                return false;
            }

            if (!actionRule.IsEnabled)
            {
                Log.Info($"Action rule {actionRule.Name} is disabled on {camera}.");
                return false;
            }

            return true;
        }

        private static bool TryParseCustomActionType(ActionRule actionRule, out CustomActionType customActionType)
        {
            // Unknown is assigned first so the out value is defined on every return path,
            // including when the rule has no template type.
            customActionType = CustomActionType.Unknown;

            if (!TryParseTemplateType(actionRule, out string templateType))
            {
                return false;
            }

            customActionType = ParseCustomActionType(templateType);

            // A template type containing neither keyword parses as Unknown, which counts as a
            // failure.
            return customActionType != CustomActionType.Unknown;
        }

        private static CustomActionType ParseCustomActionType(string templateType)
        {
            // Fixed is tested first, so a template type containing both keywords becomes Fixed.
            // The match is a case-sensitive substring search, so "FIXED" matches neither keyword.
            if (templateType.Contains(FixedCustomActionIdentifier))
            {
                return CustomActionType.Fixed;
            }

            return templateType.Contains(UnlimitedCustomActionIdentifier)
                ? CustomActionType.Unlimited
                : CustomActionType.Unknown;
        }

        private bool TryParseVirtualPort(ActionRule virtualActionRule, out uint virtualPort)
        {
            EventDescription eventDescription = GetEventDescription(virtualActionRule);
            if (eventDescription?.MessageFilter == null)
            {
                virtualPort = 0;
                return false;
            }
            
            Match match = this.portRegex.Match(eventDescription.MessageFilter);
            // When the regex does not match, null goes to uint.TryParse, which returns false and
            // sets the port to 0. A capture such as "12" yields 12, while "a1" fails.
            string virtualPortMaybe = match.Success ? match.Groups[PortCaptureGroupName].Value : null;
            
            return uint.TryParse(virtualPortMaybe, out virtualPort);
        }

        private static EventDescription GetEventDescription(ActionRule virtualActionRule)
        {
            // When conditions exist, the first one whose filter contains "port" is used. The start
            // event is then ignored even if no condition matches, in which case null is returned
            // and port parsing fails.
            if (virtualActionRule.ConditionDescriptions != null && virtualActionRule.ConditionDescriptions.Any())
            {
                return virtualActionRule.ConditionDescriptions.FirstOrDefault(
                    cd => cd.MessageFilter != null && cd.MessageFilter.Contains(PortIdentifier));
            }

            // Only a rule with no conditions takes its port from the start event's filter.
            return virtualActionRule.StartEventDescription;
        }

        private static bool TryParseTemplateType(ActionRule virtualActionRule, out string templateType)
        {
            // A rule without an action yields a null template type and so fails type parsing.
            templateType = virtualActionRule.Action?.TemplateType;
            return templateType != null;
        }
    }
}
