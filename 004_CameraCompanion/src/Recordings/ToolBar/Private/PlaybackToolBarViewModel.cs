/*
 * Backs a playback toolbar by forwarding five logged commands to the playback service and mapping
 * a slider position to a speed ratio. All commands are enabled only once the selected camera's
 * search has reported Completed. Search statuses arrive by event, are stored under a lock, and
 * trigger a command requery on the UI thread. Handlers are attached in OnLoaded and detached in
 * OnUnloaded, so status and IsPlaying updates only flow in between.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.UI.Mvvm;
using Axis.UI.UIDispatcher;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Playback;

namespace CameraCompanion.Recordings.ToolBar.Private
{
  internal class PlaybackToolBarViewModel : ViewModelBase, IPlaybackToolBarViewModel
  {
    /// <summary>
    /// Index 3 of speedRatioSteps is 1.0, normal speed; it serves as the default and as the
    /// fallback when a ratio is not in the table.
    /// </summary>
    private const int SpeedRatioMiddleSliderValue = 3;
    /// <summary>
    /// Milliseconds a slider change waits before it is pushed to the playback service.
    /// </summary>
    private const int SpeedRatioUpdateDelay = 250;

    private readonly IPlaybackService playbackService;
    private readonly IDispatcherService dispatcherService;
    /// <summary>
    /// Last reported search status per camera, written by HandleSearchStatusUpdated and read by
    /// CanExecuteCommands, both under a lock on this dictionary.
    /// </summary>
    private readonly Dictionary<CameraId, SearchStatus> searchStatuses;
    /// <summary>
    /// Slider positions index this array directly, so the slider range is 0 to 6 and any other
    /// value throws.
    /// </summary>
    private readonly double[] speedRatioSteps = new[] { 0.125, 0.25, 0.5, 1, 2, 4, 8 };
    /// <summary>
    /// Latest ratio picked on the slider; it can run ahead of the service's ratio until the delayed
    /// update applies it.
    /// </summary>
    private double currentSpeedRatio = 1;

    public PlaybackToolBarViewModel(IPlaybackService playbackService, IDispatcherService dispatcherService)
    {
      this.playbackService = playbackService;
      this.dispatcherService = dispatcherService;

      searchStatuses = new Dictionary<CameraId, SearchStatus>();

      PlayPauseCommand = new RelayCommand(PlayPause, CanExecuteCommands);
      NextRecordingCommand = new RelayCommand(NextRecording, CanExecuteCommands);
      PreviousRecordingCommand = new RelayCommand(PreviousRecording, CanExecuteCommands);
      JumpForwardCommand = new RelayCommand(JumpForward, CanExecuteCommands);
      JumpBackwardCommand = new RelayCommand(JumpBackward, CanExecuteCommands);
    }

    public bool IsPlaying => playbackService.CurrentState == PlaybackState.Playing;
    public ICommand PlayPauseCommand { get; }
    public ICommand NextRecordingCommand { get; }
    public ICommand PreviousRecordingCommand { get; }
    public ICommand JumpForwardCommand { get; }
    public ICommand JumpBackwardCommand { get; }

    public int SpeedRatio
    {
      get => ConvertSpeedRatioToSlider(currentSpeedRatio);
      set
      {
        var newSpeedRatio = ConvertSliderToSpeedRatio(value);
        currentSpeedRatio = newSpeedRatio;

        if (playbackService.SpeedRatio != newSpeedRatio)
        {
          OnPropertiesChanged(() => SpeedRatio);

          // Debounce: moving the slider 3→4→5 sets currentSpeedRatio to 2 then 4, the callback
          // queued for 2 finds 2 != 4 and does nothing, and only 4 reaches the service.
          TaskBuilder.Delay(SpeedRatioUpdateDelay).Then((Action) (() =>
          {
            if (newSpeedRatio == currentSpeedRatio)
            {
              playbackService.SpeedRatio = newSpeedRatio;
            }
          }));
        }
      }
    }

    public int DefaultSpeedRatio => SpeedRatioMiddleSliderValue;

    public override void OnLoaded()
    {
      base.OnLoaded();

      playbackService.CurrentStateChanged += HandleCurrentStateChanged;
      playbackService.SearchStatusUpdated += HandleSearchStatusUpdated;
    }

    public override void OnUnloaded()
    {
      base.OnUnloaded();

      playbackService.CurrentStateChanged -= HandleCurrentStateChanged;
      playbackService.SearchStatusUpdated -= HandleSearchStatusUpdated;
    }

    private void PlayPause()
    {
      // The pause path returns without raising IsPlaying itself, unlike the play path below.
      if (playbackService.CurrentState == PlaybackState.Playing)
      {
        Log.Info("ControlEvent - Pause");
        playbackService.Pause();
        return;
      }

      Log.Info("ControlEvent - Play");
      playbackService.Play();

      OnPropertiesChanged(() => IsPlaying);
    }

    private void NextRecording()
    {
      Log.Info("ControlEvent - NextRecording");
      playbackService.NextRecording();
    }

    private void PreviousRecording()
    {
      Log.Info("ControlEvent - PreviousRecording");
      playbackService.PreviousRecording();
    }

    private void JumpForward()
    {
      Log.Info("ControlEvent - JumpForward");
      playbackService.JumpForward();
    }

    private void JumpBackward()
    {
      Log.Info("ControlEvent - BackForward");
      playbackService.JumpBackward();
    }

    /// <summary>
    /// Returns false when no camera is selected or no status has been reported for it yet, which
    /// disables all five commands.
    /// </summary>
    private bool CanExecuteCommands()
    {
      if (playbackService.SelectedCamera != null)
      {
        lock (searchStatuses)
        {
          if (searchStatuses.TryGetValue(playbackService.SelectedCamera.Id, out var searchStatus))
          {
            return searchStatus == SearchStatus.Completed;
          }
        }
      }

      return false;
    }

    private void HandleSearchStatusUpdated(object sender, SearchStatusEventArgs e)
    {
      lock (searchStatuses)
      {
        searchStatuses[e.CameraId] = e.SearchStatus;
      }

      // Marshalled to the UI thread so WPF re-evaluates CanExecute for the commands after a status
      // change.
      dispatcherService.BeginDispatchOnUIThread(CommandManager.InvalidateRequerySuggested);
    }

    private void HandleCurrentStateChanged(object sender, EventArgs e)
    {
      OnPropertiesChanged(() => IsPlaying);
    }

    private double ConvertSliderToSpeedRatio(int value)
    {
      return speedRatioSteps[value];
    }

    /// <summary>
    /// Exact comparison works because currentSpeedRatio only ever holds 1 or a value taken from
    /// this same array.
    /// </summary>
    private int ConvertSpeedRatioToSlider(double value)
    {
      for (var i = 0; i < speedRatioSteps.Length; i++)
      {
        if (value == speedRatioSteps[i])
          return i;
      }

      // Default is the middle slider value
      return SpeedRatioMiddleSliderValue;
    }
  }
}
