/*
 * Builds the cell view models for a full-screen grid of a fixed number of rows and columns,
 * filling cells with the cameras the settings service holds for that size. The constructor builds
 * the cells at once, and ChangeStreamQuality clears and rebuilds them at the current quality. Each
 * new cell is watched, so a camera change in any cell saves the whole grid's camera list back
 * under this grid size. Quality is Low for grids of more than four cells, or when higher quality
 * video is not preferred.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using Axis.Core.Logging;
using Axis.UI.Mvvm;

using Common.Settings;

using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.LiveView.FullScreen.Private;
using CameraCompanion.LiveView.Joystick;
using CameraCompanion.Recordings.Playback;
using CameraCompanion;

using Camera = CameraCompanion.Cameras.Camera;


namespace CameraCompanion.LiveView.FullScreen.Split.Private
{
  internal class SplitControlViewModel : ViewModelBase, ISplitControlViewModel
  {
    /// <summary>
    /// Caps how many cameras from the saved list get cells.
    /// </summary>
    private const int MaxNumberOfCameras = 25;

    private readonly FullScreenWindowCommands fullScreenCommands;
    private readonly Func<SplitItemParameters, ISplitItemControlViewModel> splitItemControlProvider;
    private readonly IFullScreenSettingsService fullScreenSettingsService;
    private readonly ICameraJoystickService cameraJoystickService;
    private readonly IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting;

    /// <summary>
    /// Fixed for the life of the view model, so every rebuild and save uses the same grid size.
    /// </summary>
    private readonly uint currentRows;
    private readonly uint currentColumns;

    public SplitControlViewModel(SplitControlViewModelParameters splitControlViewModelParameters, 
                                 Func<SplitItemParameters, ISplitItemControlViewModel> splitItemProvider, 
                                 IFullScreenSettingsService fullScreenSettingsService,
                                 ICameraJoystickService cameraJoystickService, 
                                 IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting)
    {
      this.fullScreenSettingsService = fullScreenSettingsService;
      this.cameraJoystickService = cameraJoystickService;
      this.preferHigherQualityVideoSetting = preferHigherQualityVideoSetting;

      fullScreenCommands = splitControlViewModelParameters.Commands;
      splitItemControlProvider = splitItemProvider;

      currentColumns = splitControlViewModelParameters.CurrentColumns;
      currentRows = splitControlViewModelParameters.CurrentRows;

      SplitItems = new ObservableCollection<ISplitItemControlViewModel>();
      CreateSplitItems(splitControlViewModelParameters.SelectedItem);
    }

    public ObservableCollection<ISplitItemControlViewModel> SplitItems { get; }

    public ISplitItemControlViewModel SelectedItem
    {
      get { return Get<ISplitItemControlViewModel>(); }
      set { Set(value); }
    }

    public void ChangeStretchMode(bool isStretching)
    {
      foreach (ISplitItemControlViewModel splitItem in SplitItems)
      {
        splitItem.IsStretchingVideo = isStretching;
      }

    }

    public void ChangeStreamQuality()
    {
      // Rebuilding also reads the quality preference again. In a one-cell grid, the selected
      // cell's camera is kept.
      CreateSplitItems(SelectedItem);
    }

    private void CreateSplitItems(ISplitItemControlViewModel selectedItem)
    {
      Log.Debug("Create split items, rows:{0}, columns:{1}", currentRows, currentColumns);

      // Cell indexes come from SplitItems.Count, so the list must be empty first for them to start
      // at 0.
      SplitItems.Clear();

      var fullScreenCameras = fullScreenSettingsService.GetCameras(currentRows, currentColumns);
      var quality = GetQuality(currentRows, currentColumns);

      // A single camera in a one-cell grid keeps the selected cell's camera, so switching quality
      // does not change what is shown.
      if (fullScreenCameras.Count() == 1 && currentRows == 1 && currentColumns == 1)
      {
        // With no selected cell, as on first build, the grid shows the first saved camera.
        var camera = selectedItem == null ? fullScreenCameras.First() : selectedItem.Camera;
        SplitItems.Add(splitItemControlProvider(new SplitItemParameters(quality, fullScreenCommands, currentRows, currentColumns, 0, camera)));
      }
      else
      {
        foreach (Camera camera in fullScreenCameras.Take(MaxNumberOfCameras))
        {
          SplitItems.Add(splitItemControlProvider(new SplitItemParameters(quality, fullScreenCommands, currentRows,
            currentColumns, (uint) SplitItems.Count, camera)));
        }

        // A 3x3 grid with 5 cameras gives 9 - 5 = 4 empty cells, indexed 5 to 8. With at least as
        // many cameras as cells, this is zero or negative and the loop adds nothing.
        long emptiesToAdd = currentRows*currentColumns - fullScreenCameras.Count();
        for (uint i = 0; i < emptiesToAdd; i++)
        {
          // Empty cells are indexed after the camera cells, and have no initial
          // camera.
          SplitItems.Add(splitItemControlProvider(new SplitItemParameters(quality, fullScreenCommands, currentRows, currentColumns, (uint) SplitItems.Count)));
        }

        // Only multi-cell grids reach this call, so a one-cell grid leaves the joystick state
        // unchanged.
        cameraJoystickService.DeactivateJoystickSetCamera();
      }

      // A camera picked in a cell is kept in this size's layout.
      foreach (var item in SplitItems.OfType<INotifyPropertyChanged>())
      {
        item.PropertyChanged += SaveCameras;
      }
    }

    private void SaveCameras(object sender, PropertyChangedEventArgs e)
    {
      // An empty or null property name signals that all properties changed, so it also triggers a
      // save.
      if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(ISplitItemControlViewModel.Camera))
      {
        // The saved list follows cell order, so each camera keeps its position on the next build
        // of this grid size.
        fullScreenSettingsService.SaveSplitConfiguration(SplitItems.Select(item => item.Camera).ToList(), currentRows, currentColumns);
      }
    }

    private StreamProfileQuality GetQuality(uint rows, uint columns)
    {
      // For example, 2x3 gives 6 cells and Low quality. 2x2 gives 4 cells and High quality, if
      // higher quality is preferred.
      if(MoreThanFourCameraCells(rows, columns) || IsLowQualityDesired() )
        return StreamProfileQuality.Low;

      return StreamProfileQuality.High;
    }

    private bool IsLowQualityDesired()
    => !preferHigherQualityVideoSetting.Value;

    private static bool MoreThanFourCameraCells(uint rows, uint columns)
      => rows*columns > 4;
  }
}
