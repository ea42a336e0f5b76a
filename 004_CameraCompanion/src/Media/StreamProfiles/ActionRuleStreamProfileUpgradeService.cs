/*
 * Migrates a camera's recording setup when stream profiles with the old default motion or
 * continuous names are found on it. UpgradeAsync checks IsUpgradeNeeded and, only if it passes,
 * runs three steps in order. First it deletes the profiles with the default motion and continuous
 * names. Next it creates any missing default high and low profiles, reusing a deleted profile's
 * resolution and frame rate where it qualifies. Last it points the motion and continuous record
 * action rules at those profiles and updates or creates the low action rule. The profile steps all
 * read the streamProfiles sequence passed in, so the deleted profiles still shape the later
 * choices.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Media.StreamProfiles
{
	public class ActionRuleStreamProfileUpgradeService : IActionRuleStreamProfileUpgradeService
	{
		private readonly IActionRuleService actionRuleService;
		private readonly IActionRuleHelper actionRuleHelper;
		private readonly IRecordActionRuleNameBuilder recordActionRuleNameBuilder;
		private readonly IStreamProfileService streamProfileService;
		private readonly IDefaultStreamProfileService defaultStreamProfileService;
		private readonly IRecordActionRuleBuilder recordActionRuleBuilder;
		private readonly IStreamProfileBuilderService streamProfileBuilderService;

		public ActionRuleStreamProfileUpgradeService(IActionRuleService actionRuleService, IActionRuleHelper actionRuleHelper, IRecordActionRuleNameBuilder recordActionRuleNameBuilder, IStreamProfileService streamProfileService, IDefaultStreamProfileService defaultStreamProfileService, IRecordActionRuleBuilder recordActionRuleBuilder, IStreamProfileBuilderService streamProfileBuilderService)
		{
			this.actionRuleService = actionRuleService;
			this.actionRuleHelper = actionRuleHelper;
			this.recordActionRuleNameBuilder = recordActionRuleNameBuilder;
			this.streamProfileService = streamProfileService;
			this.defaultStreamProfileService = defaultStreamProfileService;
			this.recordActionRuleBuilder = recordActionRuleBuilder;
			this.streamProfileBuilderService = streamProfileBuilderService;
		}

		/// <summary>
		/// Returns true only when an upgrade ran. False means no profile had an old default name,
		/// and nothing on the device was touched. onDevice is the device holding the action rules
		/// and is not checked for null here.
		/// </summary>
		public async Task<bool> UpgradeAsync(Device onDevice, VapixCamera camera, IEnumerable<ActionRule> actionRules, IEnumerable<StreamProfile> streamProfiles, CancellationToken ct)
		{
			Parameter.RequiresNotNull(camera);
			Parameter.RequiresNotNull(actionRules);
			Parameter.RequiresNotNull(streamProfiles);

			if (IsUpgradeNeeded(camera, streamProfiles))
			{
				await PerformUpgradeAsync(onDevice, camera, actionRules, streamProfiles, ct);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Any profile whose name equals the old default motion or continuous name for this camera
		/// triggers an upgrade; an empty profile list gives false.
		/// </summary>
		public bool IsUpgradeNeeded(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles)
		{
			Parameter.RequiresNotNull(camera);
			Parameter.RequiresNotNull(streamProfiles);

			string motionName = defaultStreamProfileService.GetOldDefaultMotionProfileName(camera);
			string continuousName = defaultStreamProfileService.GetOldDefaultContinuousProfileName(camera);

			return streamProfiles.Any(profile => profile.Name == motionName || profile.Name == continuousName);
		}

		/// <summary>
		/// The steps run one after another and nothing here catches their exceptions, so a failure
		/// in one step skips the remaining steps and the closing log line.
		/// </summary>
		private async Task PerformUpgradeAsync(Device onDevice, VapixCamera camera, IEnumerable<ActionRule> actionRules, IEnumerable<StreamProfile> streamProfiles, CancellationToken ct)
		{
			Log.Info($"Performing upgrade for camera {camera}");
			await DeleteOldStreamProfilesAsync(camera, streamProfiles, ct);
			await CreateMissingStreamProfilesAsync(camera, streamProfiles, ct);
			await UpdateActionRulesAsync(onDevice, camera, streamProfiles, actionRules, ct);
			Log.Info($"Upgrade finished for camera {camera}");
		}

		private async Task DeleteOldStreamProfilesAsync(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles, CancellationToken ct)
		{
			string motion = await defaultStreamProfileService.GetDefaultMotionProfileNameAsync(camera);
			string continuous = await defaultStreamProfileService.GetDefaultContinuousProfileNameAsync(camera);

			// Matches the current default motion and continuous names, not the old names that
			// IsUpgradeNeeded checked.
			IEnumerable<StreamProfile> oldProfiles = streamProfiles.Where(profile => profile.Name.Equals(motion) || profile.Name.Equals(continuous));
			await streamProfileService.RemoveStreamProfilesAsync(camera.Device, oldProfiles, ct);
		}

		private async Task CreateMissingStreamProfilesAsync(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles, CancellationToken ct)
		{
			string defaultHighName = await defaultStreamProfileService.GetDefaultHighProfileNameAsync(camera);
			string defaultLowName = await defaultStreamProfileService.GetDefaultLowProfileNameAsync(camera);

			// Taken from the caller's original sequence, so these are the profiles just removed in
			// the previous step, if they existed; either may be null.
			StreamProfile motionProfile = await TryExtractMotionProfileAsync(camera, streamProfiles);
			StreamProfile continuousProfile = await TryExtractContinuousProfileAsync(camera, streamProfiles);

			List<StreamProfile> streamProfilesToAdd = new();

			if (!streamProfiles.Contains(profile => profile.Name.Equals(defaultHighName)))
			{
				StreamProfile highProfile = await DetermineHighProfileAsync(camera, motionProfile, continuousProfile, ct);
				streamProfilesToAdd.Add(highProfile);
			}

			if (!streamProfiles.Contains(profile => profile.Name.Equals(defaultLowName)))
			{
				StreamProfile lowProfile = await DetermineLowProfileAsync(camera, motionProfile, continuousProfile, ct);
				streamProfilesToAdd.Add(lowProfile);
			}

			// Called even when both defaults already exist, in which case the list is empty.
			await streamProfileService.CreateStreamProfilesAsync(camera.Device, camera.IsMultipleViewDevice, streamProfilesToAdd, ct);
		}

		/// <summary>
		/// A high-resolution motion or continuous profile keeps its resolution, frame rate and
		/// other settings but takes the builder's name, description and video encoding. If both
		/// qualify, GetHighest picks one, and if neither does, the builder's profile is used
		/// unchanged. Example: motion 1920x1080 at 15 fps and continuous 1920x1080 at 30 fps have
		/// equal pixel counts, so the 30 fps continuous settings win.
		/// </summary>
		private async Task<StreamProfile> DetermineHighProfileAsync(VapixCamera camera, StreamProfile motionProfile, StreamProfile continuousProfile, CancellationToken ct)
		{
			StreamProfile newHighProfile = await streamProfileBuilderService.GetHighStreamProfileAsync(camera, ct);

			StreamProfile updatedMotion = null;
			if (IsHigh(motionProfile))
			{
				updatedMotion = motionProfile.With(name: newHighProfile.Name, description: newHighProfile.Description, videoEncoding: newHighProfile.VideoEncoding);
			}
			// If motion was not high, updatedMotion is null and GetHighest returns the continuous
			// profile directly.
			if (IsHigh(continuousProfile))
			{
				StreamProfile updatedContinuous = continuousProfile.With(name: newHighProfile.Name, description: newHighProfile.Description, videoEncoding: newHighProfile.VideoEncoding);
				return GetHighest(updatedMotion, updatedContinuous);
			}

			return updatedMotion ?? newHighProfile;
		}

		/// <summary>
		/// Mirrors DetermineHighProfileAsync for the low profile, using IsLow and GetLowest, so the
		/// smaller resolution wins and then the lower frame rate.
		/// </summary>
		private async Task<StreamProfile> DetermineLowProfileAsync(VapixCamera camera, StreamProfile motionProfile, StreamProfile continuousProfile, CancellationToken ct)
		{
			StreamProfile newLowProfile = await streamProfileBuilderService.GetLowStreamProfileAsync(camera, ct);

			StreamProfile updatedMotion = null;
			if (IsLow(motionProfile))
			{
				updatedMotion = motionProfile.With(name: newLowProfile.Name, description: newLowProfile.Description, videoEncoding: newLowProfile.VideoEncoding);
			}
			if (IsLow(continuousProfile))
			{
				StreamProfile updatedContinuous = continuousProfile.With(name: newLowProfile.Name, description: newLowProfile.Description, videoEncoding: newLowProfile.VideoEncoding);
				return GetLowest(updatedMotion, updatedContinuous);
			}

			return updatedMotion ?? newLowProfile;
		}

		/// <summary>
		/// Each rule is rebuilt from the pre-deletion profile with the same role. A high or low
		/// profile maps to the matching new default name; otherwise motion falls back to high and
		/// continuous to low.
		/// </summary>
		private async Task UpdateActionRulesAsync(Device onDevice, VapixCamera camera, IEnumerable<StreamProfile> streamProfiles, IEnumerable<ActionRule> actionRules, CancellationToken ct)
		{
			StreamProfile motionProfile = await TryExtractMotionProfileAsync(camera, streamProfiles);
			StreamProfile continuousProfile = await TryExtractContinuousProfileAsync(camera, streamProfiles);

			ActionRule newMotionRule = await TryUpdateMotionActionRuleAsync(camera, motionProfile, actionRules);
			ActionRule newContinuousRule = await TryUpdateContinuousActionRuleAsync(camera, continuousProfile, actionRules);

			// A rule not found in actionRules comes back null and is left out, and
			// UpdateActionRulesAsync is still called if the list ends up empty.
			List<ActionRule> rules = new();
			if (newMotionRule != null)
			{
				rules.Add(newMotionRule);
			}
			if (newContinuousRule != null)
			{
				rules.Add(newContinuousRule);
			}

			await actionRuleService.UpdateActionRulesAsync(onDevice, rules, ct);

			await UpdateOrCreateLowActionRuleDuringUpgradeAsync(onDevice, camera, ct);
		}

		/// <summary>
		/// Does nothing when the camera lacks multi-streaming. An existing low rule is updated;
		/// otherwise one may be created. A VapixException from the update or create call is logged
		/// as a warning and swallowed, so UpgradeAsync still returns true, while other exceptions
		/// propagate.
		/// </summary>
		private async Task UpdateOrCreateLowActionRuleDuringUpgradeAsync(Device onDevice, VapixCamera camera, CancellationToken ct)
		{
			if (!await actionRuleHelper.IsMultiStreamingSupportedAsync(camera))
			{
				return;
			}

			if (await actionRuleService.IsLowActionRulePresentAsync(onDevice, camera, ct))
			{
				try
				{
					await actionRuleService.UpdateLowActionRulesIfPresentAsync(onDevice, camera, ct);
				}
				catch (VapixException e)
				{
					Log.Warn($"Failed to update existing low action rule {camera}, {e}");
				}
			}
			else
			{
				await UpdateOrLowActionRuleDuringUpgradeAsync(onDevice, camera, ct);
			}
		}

		/// <summary>
		/// Lists recording rules from the device by the camera's serial number instead of using the
		/// caller's list. The low rule is created only when both the motion and the continuous rule
		/// are found there.
		/// </summary>
		private async Task UpdateOrLowActionRuleDuringUpgradeAsync(Device onDevice, VapixCamera camera, CancellationToken ct)
		{
			IReadOnlyList<ActionRule> actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(onDevice, camera.Device.SerialNumber, ct);

			string continuousName = recordActionRuleNameBuilder.GetContinuousActionRuleName(camera);
			string motionName = recordActionRuleNameBuilder.GetMotionActionRuleName(camera);

			bool continuousActionRulePresent = actionRules.Any(rule => rule.Name.Equals(continuousName));
			if (actionRules.Any(rule => rule.Name.Equals(motionName)) && continuousActionRulePresent)
			{
				try
				{
					await actionRuleService.CreateOrUpdateLowActionRuleAsync(onDevice, camera, true, actionRules, ct);
				}
				catch (VapixException e)
				{
					Log.Warn($"Failed to create the low action rule {camera}, {e}");
				}
			}
		}

		private async Task<ActionRule> TryUpdateMotionActionRuleAsync(VapixCamera camera, StreamProfile motionProfile, IEnumerable<ActionRule> actionRules)
		{
			string actionRuleName = recordActionRuleNameBuilder.GetMotionActionRuleName(camera);
			return await TryUpdateActionRuleAsync(camera, motionProfile, actionRules, actionRuleName, true);
		}
		private async Task<ActionRule> TryUpdateContinuousActionRuleAsync(VapixCamera camera, StreamProfile continuousProfile, IEnumerable<ActionRule> actionRules)
		{
			string actionRuleName = recordActionRuleNameBuilder.GetContinuousActionRuleName(camera);
			return await TryUpdateActionRuleAsync(camera, continuousProfile, actionRules, actionRuleName, false);
		}

		/// <summary>
		/// Returns null with a warning when no rule has the given name. Otherwise it returns the
		/// first matching rule as rebuilt by recordActionRuleBuilder with the chosen profile name.
		/// </summary>
		private async Task<ActionRule> TryUpdateActionRuleAsync(VapixCamera camera, StreamProfile streamProfile, IEnumerable<ActionRule> actionRules, string actionRuleName, bool useHighProfileAsDefault)
		{
			ActionRule actionRule = actionRules.FirstOrDefault(rule => rule.Name.Equals(actionRuleName));
			if (actionRule == null)
			{
				Log.Warn("Action rule {0} does not exist.", actionRuleName);
				return null;
			}

			string profileName = await GetProfileNameAsync(camera, streamProfile, useHighProfileAsDefault);
			ActionRule updateActionRule = recordActionRuleBuilder.UpdateActionRuleWithStreamProfile(camera, actionRule, profileName);
			return updateActionRule;
		}

		/// <summary>
		/// A profile that is both IsHigh and IsLow ends with the low name, because that check runs
		/// second. A null profile, or one that is neither, gets the high name when
		/// useHighProfileAsDefault is true (motion) and the low name otherwise (continuous).
		/// </summary>
		private async Task<string> GetProfileNameAsync(VapixCamera camera, StreamProfile streamProfile, bool useHighProfileAsDefault)
		{
			string profileName = null;

			if (IsHigh(streamProfile))
			{
				profileName = await defaultStreamProfileService.GetDefaultHighProfileNameAsync(camera);
			}
			if (IsLow(streamProfile))
			{
				profileName = await defaultStreamProfileService.GetDefaultLowProfileNameAsync(camera);
			}

			profileName ??= useHighProfileAsDefault
				? await defaultStreamProfileService.GetDefaultHighProfileNameAsync(camera)
				: await defaultStreamProfileService.GetDefaultLowProfileNameAsync(camera);

			return profileName;
		}

		/// <summary>
		/// Returns null when no profile has the current default motion name; string.Equals here
		/// compares ordinally and is case-sensitive.
		/// </summary>
		private async Task<StreamProfile> TryExtractMotionProfileAsync(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles)
		{
			string motionName = await defaultStreamProfileService.GetDefaultMotionProfileNameAsync(camera);

			return streamProfiles.FirstOrDefault(profile => profile.Name.Equals(motionName));
		}

		private async Task<StreamProfile> TryExtractContinuousProfileAsync(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles)
		{
			string continuousName = await defaultStreamProfileService.GetDefaultContinuousProfileNameAsync(camera);

			return streamProfiles.FirstOrDefault(profile => profile.Name.Equals(continuousName));
		}

		/// <summary>
		/// Ranks by pixel count first, then by frame rate; on a frame-rate tie the second profile
		/// is returned. A null first returns second unchecked. The only caller passes a second
		/// profile that has just passed IsHigh, so second is never null there.
		/// </summary>
		private static StreamProfile GetHighest(StreamProfile first, StreamProfile second)
		{
			if (first == null)
			{
				return second;
			}
			if (first.VideoResolution.PixelCount > second.VideoResolution.PixelCount)
			{
				return first;
			}
			if (first.VideoResolution.PixelCount == second.VideoResolution.PixelCount)
			{
				return first.FrameRate > second.FrameRate ? first : second;
			}
			return second;
		}

		/// <summary>
		/// Same ranking as GetHighest reversed: the fewer pixels win, then the lower frame rate,
		/// with ties going to second. The only caller passes a second profile that has just passed
		/// IsLow.
		/// </summary>
		private static StreamProfile GetLowest(StreamProfile first, StreamProfile second)
		{
			if (first == null)
			{
				return second;
			}
			if (first.VideoResolution.PixelCount < second.VideoResolution.PixelCount)
			{
				return first;
			}
			if (first.VideoResolution.PixelCount == second.VideoResolution.PixelCount)
			{
				return first.FrameRate < second.FrameRate ? first : second;
			}
			return second;
		}

		/// <summary>
		/// A null profile counts as neither high nor low, which lets callers pass profiles that
		/// were not found.
		/// </summary>
		private static bool IsHigh(StreamProfile streamProfile)
		{
			return streamProfile != null && streamProfile.VideoResolution.IsHigh;
		}

		private static bool IsLow(StreamProfile streamProfile)
		{
			return streamProfile != null && streamProfile.VideoResolution.IsLow;
		}
	}
}
