/*
 * Provides one stream of StorageType values that acts as both observer and observable. Whatever is
 * pushed in through OnNext, OnError or OnCompleted is relayed to every current subscriber of the
 * wrapped Rx Subject. A plain Subject keeps no history, so subscribers receive only values pushed
 * after they subscribe.
 */
using Axis.Core.DependencyInjection;
using System;
using System.Reactive.Subjects;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard
{
    [SingleInstance]
    internal class SelectedStorageTypeSubject : ISelectedStorageTypeObserver
    {
        #region fields

        /// <summary>
        /// After OnError or OnCompleted the subject delivers no further values, and after Dispose
        /// calls on it throw ObjectDisposedException.
        /// </summary>
        private readonly Subject<StorageType> storageTypeSubject = new Subject<StorageType>();

        #endregion

        #region observer methods

        public void OnNext(StorageType value)
        {
            storageTypeSubject.OnNext(value);
        }

        public void OnError(Exception error)
        {
            storageTypeSubject.OnError(error);
        }

        public void OnCompleted()
        {
            storageTypeSubject.OnCompleted();
        }

        #endregion

        #region observable methods

        public IDisposable Subscribe(IObserver<StorageType> observer)
        {
            return storageTypeSubject.Subscribe(observer);
        }

        #endregion

        #region idisposable methods

        public void Dispose()
        {
            storageTypeSubject.Dispose();
        }

        #endregion
    }
}
