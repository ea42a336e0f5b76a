using System;
using System.Reactive.Subjects;
using Axis.Core.DependencyInjection;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo
{
    /// <summary>
    /// Carries the picked profile settings from the settings control to the view models of the
    /// same dialog. Completing (the settings control unloads) ends the current subscriptions and
    /// leaves the channel open for the next dialog.
    /// </summary>
    [SingleInstance]
    internal class ProfileSettingsChannel : IObservableProfileSettings, IProfileSettingsObserver
    {
        private readonly object syncRoot = new object();
        private Subject<ProfileData> subject = new Subject<ProfileData>();

        public IDisposable Subscribe(IObserver<ProfileData> observer)
        {
            lock (syncRoot)
            {
                return subject.Subscribe(observer);
            }
        }

        public void OnNext(ProfileData value)
        {
            Current().OnNext(value);
        }

        public void OnError(Exception error)
        {
            Replace().OnError(error);
        }

        public void OnCompleted()
        {
            Replace().OnCompleted();
        }

        private Subject<ProfileData> Current()
        {
            lock (syncRoot)
            {
                return subject;
            }
        }

        private Subject<ProfileData> Replace()
        {
            lock (syncRoot)
            {
                var ended = subject;
                subject = new Subject<ProfileData>();
                return ended;
            }
        }
    }
}
