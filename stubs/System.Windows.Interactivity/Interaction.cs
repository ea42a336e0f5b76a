// Stand-in for Microsoft's System.Windows.Interactivity (Blend SDK): the Interaction.Behaviors
// collection that XAML fills; each behaviour added is attached to the element, each removed one detached.
namespace System.Windows.Interactivity
{
    using System.Collections.Specialized;

    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }

            return behaviors;
        }
    }

    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly DependencyObject owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            this.owner = owner;
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection(null);

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (owner == null)
            {
                return;
            }

            foreach (Behavior behavior in e.OldItems ?? new Behavior[0])
            {
                behavior.Detach();
            }

            foreach (Behavior behavior in e.NewItems ?? new Behavior[0])
            {
                behavior.Attach(owner);
            }
        }
    }
}
