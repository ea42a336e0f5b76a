namespace Common.Mediating
{
    using System;

    /// <summary>
    /// A base interface for a mediator.
    /// </summary>
    public interface IMediator
    {
        /// <summary>
        /// Publishes data to subscribers of its type.
        /// </summary>
        void NotifyNewData(IMediatorData mediatorData);

        /// <summary>
        /// Observes published data of type T.
        /// </summary>
        IObservable<T> DataObservable<T>() where T : IMediatorData;
    }
}
