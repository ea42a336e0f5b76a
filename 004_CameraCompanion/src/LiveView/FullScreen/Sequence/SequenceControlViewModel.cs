/*
 * Drives the full-screen sequence, which shows the grid's non-empty cameras one at a time. It
 * builds one item per camera into a linked list and keeps two slots, First and Second. On each
 * timer tick it flips which slot is shown and loads the next camera from the list into the hidden
 * slot. A new timer is created each time the sequence is initialised, and it is stopped on unload
 * and before a rebuild. Changing stream quality rebuilds all items with the new quality and
 * resumes at the camera that was showing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.LiveView.FullScreen.Private;
using CameraCompanion.LiveView.FullScreen.Sequence.Private;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.Playback;

namespace CameraCompanion.LiveView.FullScreen.Sequence
{
    internal class SequenceControlViewModel : ViewModelBase, ISequenceControlViewModel
    {
        private readonly uint rows;
        private readonly uint columns;
        private readonly SequenceWindowCommands sequenceWindowCommands;
        /// <summary>
        /// Items for the non-empty cameras, in the order GetCameras returns them;
        /// CreateSequenceItems rebuilds the list.
        /// </summary>
        private readonly LinkedList<ISequenceItemControlViewModel> sequenceItems = new LinkedList<ISequenceItemControlViewModel>();
        private readonly IFullScreenSettingsService fullScreenSettingsService;
        private readonly IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting;
        private readonly Func<Action, ISequenceTimer> sequenceTimerProvider;
        private readonly Func<SequenceItemParameters, ISequenceItemControlViewModel> sequenceItemProvider;
        private ISequenceTimer sequenceTimer;
        /// <summary>
        /// Cursor pointing at the item most recently placed in a slot; advancing wraps from the
        /// last node back to the first.
        /// </summary>
        private LinkedListNode<ISequenceItemControlViewModel> sequenceItem;

        public SequenceControlViewModel(SequenceControlViewModelParameters parameters, Func<SequenceItemParameters, ISequenceItemControlViewModel> sequenceItemProvider, IFullScreenSettingsService fullScreenSettingsService, IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting, Func<Action, ISequenceTimer> sequenceTimerProvider)
        {
            Parameter.RequiresNotNull(parameters);
            this.sequenceItemProvider = sequenceItemProvider;
            this.fullScreenSettingsService = fullScreenSettingsService;
            this.preferHigherQualityVideoSetting = preferHigherQualityVideoSetting;
            this.sequenceTimerProvider = sequenceTimerProvider;

            sequenceWindowCommands = parameters.SequenceWindowCommands;
            rows = parameters.Rows;
            columns = parameters.Columns;
        }

        public IEnumerable<ISequenceItemControlViewModel> SequenceItems => sequenceItems;

        public ISequenceItemControlViewModel FirstSequenceItem { get => Get(); private set => Set(value); }

        public ISequenceItemControlViewModel SecondSequenceItem { get => Get(); private set => Set(value); }

        public bool IsShowingFirstSequenceItem { get => Get(); private set => Set(value); }

        /// <summary>
        /// The slot currently on screen; the other slot holds the item that comes next.
        /// </summary>
        private ISequenceItemControlViewModel CurrentItem => IsShowingFirstSequenceItem ? FirstSequenceItem : SecondSequenceItem;

        public void ChangeStretchMode(bool isStretching)
        {
            FirstSequenceItem.IsStretchingVideo = isStretching;
            SecondSequenceItem.IsStretchingVideo = isStretching;

            foreach (var sequenceItem in SequenceItems)
            {
                sequenceItem.IsStretchingVideo = isStretching;
            }
        }

        public void ChangeStreamQuality()
        {
            StopTimer();
            // Captured before the rebuild, because CreateSequenceItems replaces every item and the
            // slots still point at the old ones.
            var currentItem = CurrentItem;

            CreateSequenceItems();

            // Finds the new item for the same camera; First throws if that camera is no longer in
            // the list.
            var item = SequenceItems.First(candidate => candidate.CameraId == currentItem.CameraId);
            // Find returns the list node, so InitSequence can carry on walking from it.
            var firstItem = sequenceItems.Find(item);

            InitSequence(firstItem);
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            CreateSequenceItems();
            InitSequence();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            StopTimer();
        }

        private void CreateSequenceItems()
        {
            Log.Debug("Create sequence items for the sequence, rows:{0}, columns:{1}", rows, columns);

            // Clearing first makes repeated calls rebuild the list instead of appending to it.
            sequenceItems.Clear();
            var cameras = fullScreenSettingsService.GetCameras(rows, columns).ToList();

            for (uint i = 0; i < cameras.Count; i++)
            {
                var camera = cameras[(int)i];

                // Empty cells get no item, but i still advances, so Index keeps the cell's grid
                // position: cameras A, empty, B give A index 0 and B index 2.
                if (camera is EmptyCamera)
                {
                    continue;
                }

                sequenceItems.AddLast(sequenceItemProvider(new SequenceItemParameters(GetStreamProfileQuality(), sequenceWindowCommands, camera, rows, columns, i)));
            }
        }

        [SuppressMessage("Performance", "CA1806:Do not ignore method results", Justification = "")]
        private void InitSequence(LinkedListNode<ISequenceItemControlViewModel> firstItem = null)
        {
            StopTimer();
            // Without an argument the sequence starts at the first camera; there must be at least
            // one item, since sequenceItems.First is null for an empty list.
            sequenceItem = firstItem ?? sequenceItems.First;

            FirstSequenceItem = sequenceItem.Value;

            // The second slot takes the following item and wraps when needed: with A, B, C and a
            // start at C, First gets C and Second gets A. With one camera both slots hold the same
            // item.
            sequenceItem = sequenceItem.Next ?? sequenceItem.List.First;
            SecondSequenceItem = sequenceItem.Value;
            IsShowingFirstSequenceItem = true;

            StartTimer();
        }

        private void StopTimer() => sequenceTimer?.Stop();

        private void StartTimer()
        {
            // A new timer is created on every start; InitSequence stops the previous one first.
            sequenceTimer = sequenceTimerProvider(SwitchSequenceItem);
            sequenceTimer.Start();
        }

        private void SwitchSequenceItem()
        {
            // The tick is skipped while either slot's context menu is open, so the shown camera
            // does not change under the menu; the next tick tries again.
            if (FirstSequenceItem.IsContextMenuOpen || SecondSequenceItem.IsContextMenuOpen)
                return;

            // Flips the visible slot, then loads the next camera into the slot just hidden: with
            // A, B, C, starting at First A and Second B, tick one shows B and puts C into First,
            // and tick two shows C and puts A into Second.
            IsShowingFirstSequenceItem = !IsShowingFirstSequenceItem;

            sequenceItem = sequenceItem.Next ?? sequenceItem.List.First;

            if (IsShowingFirstSequenceItem)
            {
                SecondSequenceItem = sequenceItem.Value;
            }
            else
            {
                FirstSequenceItem = sequenceItem.Value;
            }
        }

        /// <summary>
        /// Read each time items are built, so ChangeStreamQuality picks up a changed setting.
        /// </summary>
        private StreamProfileQuality GetStreamProfileQuality() => preferHigherQualityVideoSetting.Value ? StreamProfileQuality.High : StreamProfileQuality.Low;
    }
}
