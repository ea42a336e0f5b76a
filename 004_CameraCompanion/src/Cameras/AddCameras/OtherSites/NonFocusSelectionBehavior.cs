/*
 * Turns the Space key in an attached TextBox into a command. In the preview phase, before the
 * TextBox handles the key, Space runs the bound Command with a null parameter when CanExecute
 * allows, then marks the event handled so no space is typed. Other keys pass through untouched.
 */
namespace CameraCompanion.Cameras.AddCameras.OtherSites
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interactivity;

    internal class NonFocusSelectionBehavior : Behavior<TextBox>
    {
        private static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(NonFocusSelectionBehavior));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewKeyDown += this.PreviewKeyDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unsubscribing here pairs with OnAttached, so a detached behavior no longer acts on
            // its former TextBox.
            this.AssociatedObject.PreviewKeyDown -= this.PreviewKeyDown;
        }

        private void PreviewKeyDown(object sender, KeyEventArgs e)
        {
            const Key key = Key.Space;

            if (e.Key == key && this.Command != null && this.Command.CanExecute(null))
            {
                this.Command.Execute(null);
                e.Handled = true;
            }
        }
    }
}
