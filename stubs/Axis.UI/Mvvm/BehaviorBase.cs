// Stand-in for the maker's Axis.UI MVVM library: base of the program's behaviours.
namespace Axis.UI.Mvvm
{
    using System.Windows;
    using System.Windows.Interactivity;

    /// <summary>
    /// A behaviour that sets itself up when attached to its element and undoes that when detached.
    /// </summary>
    public abstract class BehaviorBase<T> : Behavior<T>
        where T : DependencyObject
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.Initialize();
        }

        protected override void OnDetaching()
        {
            this.Uninitialize();
            base.OnDetaching();
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void Uninitialize()
        {
        }
    }
}
