// Stand-in for the maker's Axis.UI MVVM library: calls a handler with the source whenever the
// source raises PropertyChanged for a registered property.
namespace Axis.UI.Mvvm
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq.Expressions;

    public class PropertyObserver<TSource>
        where TSource : class
    {
        private readonly TSource source;
        private readonly Dictionary<string, Action<TSource>> handlers = new Dictionary<string, Action<TSource>>();

        public PropertyObserver(TSource source)
        {
            this.source = source ?? throw new ArgumentNullException(nameof(source));
            if (source is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged += OnPropertyChanged;
            }
        }

        public PropertyObserver<TSource> RegisterHandler<TProperty>(Expression<Func<TSource, TProperty>> property, Action<TSource> handler)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            var name = ((MemberExpression)body).Member.Name;
            handlers[name] = handlers.TryGetValue(name, out var existing) ? existing + handler : handler;
            return this;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName))
            {
                foreach (var handler in new List<Action<TSource>>(handlers.Values))
                {
                    handler(source);
                }
            }
            else if (handlers.TryGetValue(e.PropertyName, out var handler))
            {
                handler(source);
            }
        }
    }
}
