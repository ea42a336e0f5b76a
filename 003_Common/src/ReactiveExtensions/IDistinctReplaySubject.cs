namespace Common.ReactiveExtensions
{
    using System;
    using System.Reactive.Subjects;

    /// <summary>
    /// A subject that replays to each new subscriber the latest value of every key.
    /// </summary>
    /// <typeparam name="T">Type of the values.</typeparam>
    public interface IDistinctReplaySubject<T> : ISubject<T>, IDisposable
    {
    }
}
