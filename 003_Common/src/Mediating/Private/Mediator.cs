/*
 * Publish-subscribe hub: NotifyNewData pushes any IMediatorData into one shared Rx subject, and
 * DataObservable<T> filters that stream by type. Subscribers receive only T items published after
 * they subscribe.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;

namespace Common.Mediating.Private
{
    [Implements(typeof (IMediator))]
    [SingleInstance]
    internal class Mediator : IMediator
    {
        private readonly Subject<IMediatorData> dataSubject = new Subject<IMediatorData>();

        public void NotifyNewData(IMediatorData mediatorData)
        {
            dataSubject.OnNext(mediatorData);
        }

        public IObservable<T> DataObservable<T>() where T : IMediatorData
        {
            return dataSubject.OfType<T>();
        }

        /// <summary>
        /// After disposal, publishing through NotifyNewData is no longer possible.
        /// </summary>
        public void Dispose()
        {
            dataSubject.Dispose();
        }
    }
}
