/*
 * Decides whether a camera's stream profiles and recording rules follow its defaults. The only
 * profile names accepted are the default high and low names returned for that camera.
 */
using System.Collections.Generic;
using System.Linq;
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.ActionRules;
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.ConfigurationTasks
{
	internal class ConfigurationErrorValidator : IConfigurationErrorValidator
	{
		private readonly IDefaultStreamProfileService defaultStreamProfileService;
		private readonly IRecordActionRuleParser recordActionRuleParser;

		public ConfigurationErrorValidator(IDefaultStreamProfileService defaultStreamProfileService, IRecordActionRuleParser recordActionRuleParser)
		{
			this.defaultStreamProfileService = defaultStreamProfileService;
			this.recordActionRuleParser = recordActionRuleParser;
		}

		public async Task<bool> IsValidStreamProfileNameAsync(VapixCamera vapixCamera, string profileName)
		{
			// Short-circuits, so the low name is fetched only when the name differs from the high
			// name.
			return profileName == await defaultStreamProfileService.GetDefaultHighProfileNameAsync(vapixCamera) ||
				profileName == await defaultStreamProfileService.GetDefaultLowProfileNameAsync(vapixCamera);
		}

		/// <summary>
		/// Returns false only when profiles with both default names are present. An empty sequence
		/// returns true.
		/// </summary>
		public async Task<bool> IsDefaultStreamProfilesMissingAsync(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles)
		{
			var highProfileName = await defaultStreamProfileService.GetDefaultHighProfileNameAsync(camera);
			var lowProfileName = await defaultStreamProfileService.GetDefaultLowProfileNameAsync(camera);

			if (streamProfiles.Contains(profile => profile.Name.Equals(highProfileName)) &&
			    streamProfiles.Contains(profile => profile.Name.Equals(lowProfileName)))
			{
				return false;
			}

			return true;
		}

		public async Task<bool> IsUsingValidStreamProfileAsync(VapixCamera camera, ActionRule actionRule)
		{
			// A missing rule is treated as valid, so callers see no stream profile error for it.
			if (actionRule == null)
				return true;

			// The profile name is parsed from the rule using the camera's port and view flags
			// before it is checked against the defaults.
			var streamProfileName = await recordActionRuleParser.ParseActionRuleStreamProfileNameAsync(actionRule, camera.IsMultiplePortDevice, camera.IsMultipleViewDevice);

			return await IsValidStreamProfileNameAsync(camera, streamProfileName);
		}
	}
}
