// Stand-in for the maker's Axis.UI MVVM library: finds the view of a view model by name
// (FooControlViewModel -> FooControl, FooViewModel -> Foo or FooView, FooDialogViewModel -> FooDialog) in the
// view model's assembly, preferring its own namespace, and calls the view model's OnLoaded when its view loads.
namespace Axis.UI.Mvvm
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Threading.Tasks;

    public static class ViewLocator
    {
        private static readonly ConcurrentDictionary<Type, Type> Views = new ConcurrentDictionary<Type, Type>();

        /// <summary>
        /// The view type of the view model, or null when it has none.
        /// </summary>
        public static Type FindViewType(object viewModel)
        {
            return viewModel == null ? null : Views.GetOrAdd(viewModel.GetType(), Find);
        }

        /// <summary>
        /// Calls OnLoaded() of the view model, where it has one.
        /// </summary>
        public static void NotifyLoaded(object viewModel)
        {
            if (viewModel is ViewModelBase viewModelBase)
            {
                viewModelBase.OnLoaded();
                viewModelBase.OnLoadedAsync().FailOnFaulted();
                return;
            }

            viewModel?.GetType().GetMethod("OnLoaded", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null)
                ?.Invoke(viewModel, null);
        }

        /// <summary>
        /// Calls OnUnloaded() and OnUnloadedAsync() of the view model, where it has them.
        /// </summary>
        public static void NotifyUnloaded(object viewModel)
        {
            if (viewModel is ViewModelBase viewModelBase)
            {
                viewModelBase.OnUnloaded();
                viewModelBase.OnUnloadedAsync().FailOnFaulted();
            }
        }

        private static Type Find(Type viewModelType)
        {
            var name = viewModelType.Name;
            var viewName = name.EndsWith("ViewModel", StringComparison.Ordinal) ? name.Substring(0, name.Length - "ViewModel".Length) : name;
            var views = viewModelType.Assembly.GetTypes()
                .Where(t => typeof(FrameworkElement).IsAssignableFrom(t) && !t.IsAbstract &&
                            (string.Equals(t.Name, viewName, StringComparison.OrdinalIgnoreCase) ||
                             string.Equals(t.Name, viewName + "View", StringComparison.OrdinalIgnoreCase)))
                .ToList();
            return views.FirstOrDefault(t => t.Namespace == viewModelType.Namespace) ??
                   views.FirstOrDefault(t => viewModelType.Namespace != null && viewModelType.Namespace.StartsWith(t.Namespace ?? string.Empty, StringComparison.Ordinal)) ??
                   views.FirstOrDefault();
        }
    }
}
