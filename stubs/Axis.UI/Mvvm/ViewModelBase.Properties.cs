// Stand-in for the maker's Axis.UI MVVM library: property values of a view model kept by name,
// with change notification.
namespace Axis.UI.Mvvm
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    public abstract partial class ViewModelBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The value last set under the name, else the default of T.
        /// </summary>
        protected T Get<T>([CallerMemberName] string propertyName = null)
        {
            lock (values)
            {
                return values.TryGetValue(propertyName, out var value) && value is T typed ? typed : default(T);
            }
        }

        /// <summary>
        /// The value last set under the name, typed by the property it is read into; a value-typed
        /// property never set reads as its type's default.
        /// </summary>
        protected dynamic Get([CallerMemberName] string propertyName = null)
        {
            lock (values)
            {
                if (values.TryGetValue(propertyName, out var value))
                {
                    return value;
                }
            }

            var type = GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.PropertyType;
            return type != null && type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged when it differs from the stored one.
        /// </summary>
        protected bool Set<T>(T value, [CallerMemberName] string propertyName = null)
        {
            lock (values)
            {
                if (values.TryGetValue(propertyName, out var old) && Equals(old, value))
                {
                    return false;
                }

                values[propertyName] = value;
            }

            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertiesChanged<T>(params Expression<Func<T>>[] properties)
        {
            foreach (var property in properties)
            {
                OnPropertyChanged(PropertyName(property));
            }
        }

        /// <summary>
        /// Refreshes every binding on the view model.
        /// </summary>
        protected void NotifyAllPropertiesChanged()
        {
            OnPropertyChanged(string.Empty);
        }

        private static string PropertyName<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
