namespace System
{
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;

    /// <summary>
    /// Extension to System.Reactive.
    /// </summary>
    public static class ObservableExtensions
    {
        /// <summary>
        /// Extension method to create an observable that listens to #notifier and get the value of #property that
        /// has changed.
        /// </summary>
        /// <typeparam name="T">Generic type of the notifier.</typeparam>
        /// <typeparam name="TResult">Generic type of the property to be observered.</typeparam>
        /// <param name="notifier">The notifier instance that is notifing its changes.</param>
        /// <param name="property">Expression refering to the notifiers property name that is of interest.</param>
        /// <returns>An observable that triggers on value changes of #property.</returns>
        public static IObservable<TResult> ToObservable<T, TResult>(
            this T notifier,
            Expression<Func<T, TResult>> property) where T : INotifyPropertyChanged
        {
            // Only a plain member access such as x => x.Name is accepted. A conversion, a method
            // call or a chained path fails here or watches only the last member name.
            var memberExpression = property.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new NotSupportedException("Only use expressions that call a single property");
            }

            var propertyName = memberExpression.Member.Name;
            // The compiled getter is built once and shared by every subscription. Each change
            // notification calls it again, so the current value is read at that moment.
            var getValueFunc = property.Compile();

            return Observable.Create<TResult>(
                observer =>
                {
                    var eventHandler = new PropertyChangedEventHandler(
                        (sender, propertyChangedEventArgs) =>
                        {
                            // A null or empty property name means that all properties may have
                            // changed, so the value is read again and emitted even if it is
                            // unchanged.
                            if (string.IsNullOrEmpty(propertyChangedEventArgs.PropertyName)
                                || propertyChangedEventArgs.PropertyName == propertyName)
                            {
                                observer.OnNext(getValueFunc(notifier));
                            }
                        });

                    notifier.PropertyChanged += eventHandler;
                    // Disposing the subscription detaches the handler. Without this the notifier
                    // would keep the observer alive and keep calling it.
                    return Disposable.Create(() => notifier.PropertyChanged -= eventHandler);
                });
        }
    }
}
