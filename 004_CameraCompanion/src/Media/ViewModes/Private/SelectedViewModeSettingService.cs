/*
 * Persists the view mode chosen for each area, keeping one ViewModeSettingSerializable entry per
 * area identifier together with the camera shown there. All reads and writes run under a single
 * lock. Every change works on a list copy and is then written back as a new SerializableList
 * sorted by AreaIdentifier. A read that finds an entry belonging to a different camera deletes
 * that entry instead of returning it.
 */
namespace CameraCompanion.Media.ViewModes.Private
{
	using System.Collections.Generic;
	using System.Linq;
	using Axis.Core.Contracts;
	using Axis.Core.DependencyInjection;

	using CameraCompanion.Cameras;
	using CameraCompanion.Settings;

	using global::Common.Settings;

	/// <summary>
	/// Combined with the instance lock, the single registration means all callers share one lock
	/// around the setting.
	/// </summary>
	[SingleInstance]
	internal class SelectedViewModeSettingService : ISelectedViewModeSettingService, ICameraSettingHandler
	{
		private readonly ISelectedViewModesSetting selectedViewModesSetting;
		private readonly object locker = new object();

		public SelectedViewModeSettingService(ISelectedViewModesSetting selectedViewModesSetting)
		{
			this.selectedViewModesSetting = selectedViewModesSetting;
		}

		public void StoreSelectedViewMode(CameraId cameraId, string areaIdentifier, ViewMode selectedViewMode)
		{
			Parameter.RequiresNotNullOrWhiteSpace(areaIdentifier);

			lock (this.locker)
			{
				var serializedSettings = this.selectedViewModesSetting.Value.List.ToList();
				// Entries are keyed by area only, so storing a mode for a different camera in the
				// same area replaces the previous camera's entry.
				var viewMode = serializedSettings.FirstOrDefault(setting => setting.AreaIdentifier == areaIdentifier);
				if (viewMode != null)
				{
					viewMode.CameraId = cameraId;
					viewMode.ViewMode = selectedViewMode;
				}
				else
				{
					viewMode = new ViewModeSettingSerializable
					{
						CameraId = cameraId,
						AreaIdentifier = areaIdentifier,
						ViewMode = selectedViewMode
					};
					serializedSettings.Add(viewMode);
				}

				this.UpdateSetting(serializedSettings);
			}
		}

		public bool TryGetSelectedViewMode(CameraId cameraId, string identifier, out ViewMode viewMode)
		{
			Parameter.RequiresNotNullOrWhiteSpace(identifier);
			lock (this.locker)
			{
				var statesViewModesList = this.selectedViewModesSetting.Value.List.ToList();
				var setting = statesViewModesList.FirstOrDefault(s => s.AreaIdentifier == identifier);
				if (setting != null)
				{
					// The area now shows another camera, so the stale entry is removed and saved
					// before falling back to the default.
					if (setting.CameraId == cameraId)
					{
						viewMode = setting.ViewMode;
						return true;
					}

					var listCopy = this.selectedViewModesSetting.Value.List.ToList();
					listCopy.Remove(setting);
					this.UpdateSetting(listCopy);
				}

				// Single is the result whenever no entry exists for the area or the entry belonged
				// to another camera.
				viewMode = ViewMode.Single;
				return false;
			}
		}

		/// <summary>
		/// Even with no ids supplied, the setting is still rewritten, in sorted order.
		/// </summary>
		public void Cleanup(params CameraId[] cameraIds)
		{
			lock (this.locker)
			{
				this.RemoveAllSettingsForCameras(cameraIds);
			}
		}

		private void RemoveAllSettingsForCameras(IEnumerable<CameraId> cameraIds)
		{
			var settings = this.selectedViewModesSetting.Value.List.ToList();

			foreach (var cameraId in cameraIds)
			{
				// The matches are copied with ToList before removal, so the list being enumerated
				// is not modified during the loop.
				settings.Where(s => s.CameraId == cameraId).ToList().ForEach(s => settings.Remove(s));
			}

			this.UpdateSetting(settings);
		}

		private void UpdateSetting(List<ViewModeSettingSerializable> updatedList)
		{
			// Sorting by AreaIdentifier makes the stored order independent of the order in which
			// entries were added.
			this.selectedViewModesSetting.Value = new SerializableList<ViewModeSettingSerializable>(updatedList.OrderBy(s => s.AreaIdentifier));
		}
	}
}
